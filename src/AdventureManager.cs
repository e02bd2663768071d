/*
 * Runs a timed adventure over up to three areas. A single Adventure holds all the run state, and
 * the manager's Tick advances it one frame at a time through move, idle and battle phases until
 * the cheese timer runs out. Each cleared enemy adds its HP to the seed reward, and MoveNext loads
 * the next stage. Skip replays many ticks at once without panel effects. The run is saved as one
 * '@'-separated string in SecurePlayerPrefs, so ParseData must read fields in exactly the order
 * StringData writes them.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System;
using System.Text;

public class AdventureManager : MonoBehaviour {    
    static AdventureManager _instance;

    Adventure adventure;
    public MenuAdventure menuAdventure;
    public int startStage;

    /// <summary>
    /// Lazily finds the scene's manager and creates a fresh Adventure on first access. Unity's
    /// overloaded null check means a destroyed manager is looked up and initialized again.
    /// </summary>
    public static AdventureManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<AdventureManager>();
                _instance.Init();
            }
            return _instance;
        }
    }

    void Init()
	{
		adventure = new Adventure(0);
	}
    
    /// <summary>
    /// Each frame does exactly one of three things: it counts down the move phase, counts down the
    /// idle phase, or runs battle. Buff timers and the cheese timer count down every frame
    /// regardless.
    /// </summary>
    public void Tick(bool isSkip = false)
    {
        if (adventure.state == Adventure.STATE.ING)
        {
	        //버프
	        for (int i=0; i<adventure.buff.Length; i++)
	        {
				if (adventure.buff[i].effectTick > 0)
				{
					adventure.buff[i].effectTick -= Time.deltaTime;
				}
	        }

			// The cheese HP works as the run's countdown: it starts at Const.Adventure_Time and
			// loses one unit per second.
			adventure.HitCheeze(Time.deltaTime);
			if (adventure.GetCheezeHp() <= 0)
			{
				// When time runs out, only the damage already dealt to the current enemy is added
				// to the reward.
				adventure.rewardSeed += adventure.enemyData.Hp - adventure.enemyHp;
				adventure.SetState(Adventure.STATE.END);
				return;
			}

			if (adventure.moveTick > 0)
			{
				adventure.moveTick -= Time.deltaTime;
			}
			else if (adventure.idleTick > 0)
			{
				adventure.idleTick -= Time.deltaTime;
				// An enemy that is already dead cuts the idle wait short, so battle resumes on the
				// next frame.
				if (adventure.enemyHp.isOverZero() == false)
				{
					adventure.idleTick = 0;
				}
			}
			else
			{
				// While buff 2 is active, the battle clock runs at double speed, so attacks come
				// twice as often.
				if (adventure.buff[2].effectTick > 0)
				{
					adventure.battleTime += Time.deltaTime;
				}
				adventure.battleTime += Time.deltaTime;

				for (int i = 0; i < adventure.areaList.Count; i++)
				{
					// Areas are staggered by 0.3 seconds, and each area attacks about once per
					// second. For example, area 0 first hits when battleTime passes 0.467 and area
					// 1 first hits at 0.767; after one hit, area 0 waits until 1.467.
					float attackTime = adventure.battleTime - (0.3f * i) - adventure.chzAttack[i];
					if (attackTime > 0.467f)//chze attack
					{
						if (isSkip == false)
						{
							menuAdventure.ingPanel.EnemyHit(adventure, i);
						}

						if (adventure.buff[0].effectTick > 0)
						{
							adventure.HitEnemy(adventure.chzProductPerOne*2);
						}
						else
						{
							adventure.HitEnemy(adventure.chzProductPerOne);
						}
						adventure.chzAttack[i]++;
					}
				}

				// A clear adds the enemy's full HP to rewardSeed, then MoveNext resets the timers
				// and the attack counters.
				if (adventure.enemyHp.isOverZero() == false)
				{
					if(isSkip == false)
					{
						menuAdventure.ingPanel.EnemyClear(adventure);
					}
					adventure.rewardSeed += adventure.enemyData.Hp;
					adventure.MoveNext();
				}
			}
        }
    }

	public void Skip(float dt)
	{
		// Replays as many ticks as dt covers at the current frame time, without the panel's hit
		// and clear effects; once the run leaves ING, the remaining iterations do nothing.
		float total = dt/Time.deltaTime;
		// Because total is a float, a fractional count rounds up: dt 0.05 at a frame time of 0.016
		// gives 3.125, which runs 4 ticks.
		for (int i=0; i<total; i++)
		{
			if (adventure.state == Adventure.STATE.ING)
			{
				Tick(true);
			}
		}
	}

	public Adventure GetAdventure()
	{
		return adventure;
	}

	// 섬에 모험이 진행중이라면 모험 반환
	public Adventure FindArea(Area area)
	{
		// An EMPTY adventure never matches. Areas are compared by Unity instance ID rather than by
		// reference.
		if (adventure.state == Adventure.STATE.ING || adventure.state == Adventure.STATE.END)
		{
			for (int i = 0; i < adventure.areaList.Count; i++)
			{
				if (adventure.areaList[i].GetInstanceID() == area.GetInstanceID())
				{
					return adventure;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Stores the raw string only; the live adventure is unchanged until LoadData parses it.
	/// </summary>
	public void SetBackupData(string data)
	{
		SecurePlayerPrefs.SetString("adventure", data);
	}

	public string GetBackUpData()
	{
		return adventure.StringData();
	}

	public void SaveData()
	{
		SecurePlayerPrefs.SetString("adventure", adventure.StringData());
	}

	public void LoadData()
	{
		if(SecurePlayerPrefs.HasKey("adventure"))
		{
			string data = SecurePlayerPrefs.GetString("adventure", null);
			if(string.IsNullOrEmpty(data) == false)
			{
				adventure.ParseData(data);

				// ParseData sets state without calling SetState, so a finished run has to refresh
				// the cheese animations here. Each area is wrapped in its own try block, so one
				// failing area does not stop the rest.
				if (adventure.state == Adventure.STATE.END)
				{
					for (int i = 0; i < adventure.areaList.Count; i++)
					{
						try
						{
							adventure.areaList[i].cheeze.SetAnimation();
						}
						catch (Exception e)
						{
							Debug.LogError(e.ToString());
						}
					}
				}
			}
		}
	}

	public class Adventure
	{
	    /// <summary>
	    /// Buff is a struct, so Active must be called on the array element itself
	    /// (buff[i].Active()); calling it on a copy changes nothing in the array.
	    /// </summary>
	    public struct Buff
	    {
	    	public int count;
	    	public float effectTick;

			public void Active()
			{
				MasterAudio.PlaySoundAndForget("adven_buff");
				effectTick = 20;
				count++;
			}
	    }

	    public enum STATE
	    {
	    	EMPTY,
	    	ING,
	    	END
	    }
	    
	    public int index;
		public STATE state;
		public List<Area> areaList;
		/// <summary>
		/// One attack counter per area. Its size, like rewardItem's 3 * 3, allows at most three
		/// areas.
		/// </summary>
		public int[] chzAttack;
		public Unit chzProduct;
		public Unit chzProductPerOne; //섬 한개 생산량
	    public int stage;    
		public Unit rewardSeed;
		public int rewardGem;
		public AdventureManager.REWARD[] rewardItem;//area * 3

	    double chzHp;
	    public Unit enemyHp;
		public float moveTick;
		public float idleTick;
		public float battleTime;

		public int helperEvent; //도우미 나올 시점의 몬스터 hp
		public Buff[] buff;

		public Data.AdventureEnemyData enemyData;

		public Adventure(int _idx)
		{
			index = _idx;
			areaList = new List<Area>();
			chzAttack = new int[3];
			rewardItem = new AdventureManager.REWARD[3 * 3];
			buff = new Buff[3];
		}
		
		public void SetState(STATE _state)
		{
			state = _state;
			switch(state)
			{	
				case STATE.EMPTY:
				{
					
				}
				break;
				
				case STATE.ING:
				{
					rewardSeed = Unit.zero;
					rewardGem = 0;
					for (int i = 0; i < rewardItem.Length; i++)
					{
						rewardItem[i] = 0;
					}

					// The stage is decremented here so that MoveNext's increment restarts the run
					// at the same stage. For example, stage 5 becomes 4 and then 5 again.
					stage--;

					chzProduct = Unit.zero;
					for (int i = 0; i < areaList.Count; i++)
					{
						chzProduct += areaList[i].GetProductAmount(0);
					}
					// The per-area production is the average over areaList, so the list must be
					// filled before entering ING.
					chzProductPerOne = chzProduct / areaList.Count;

					chzHp = GetCheezeMaxHp();
					MoveNext();
					
					for (int i=0; i<buff.Length; i++)
					{
						buff[i].count = 0;
						buff[i].effectTick = 0;
					}
					
					// The integer overload of Range excludes its maximum, so helperEvent is 5–9 or
					// 25–49, each with even odds.
					if (UnityEngine.Random.Range(0, 2) == 0)
						helperEvent = UnityEngine.Random.Range(5, 10);
					else
						helperEvent = UnityEngine.Random.Range(25, 50);
				}
				break;
				
				case STATE.END:
				{
					TapjoyUnity.Tapjoy.TrackEvent("adv", "adv_success", stage);
					for (int i = 0; i < areaList.Count; i++)
					{
						areaList[i].cheeze.SetAnimation();
					}
				}
				break;
			}
		}
		
		public double GetCheezeHp()
		{
			return chzHp;
		}

		public double GetCheezeMaxHp()
		{
			return Const.Adventure_Time;
		}
		
		public void HitCheeze(double amount)
		{
			chzHp -= amount;
		}

		public void HitEnemy(Unit amount)
		{
			enemyHp -= amount;
			if (enemyHp.value < 0)
			{
				enemyHp = Unit.zero;
			}
		}
		
		public void MoveNext()
		{
			stage++;

			enemyData = Data.Instance.GetAdventureEnemyData(stage);
			
			// Stages 1, 11, 21 and so on get a 2-second move phase before the idle phase; all
			// other stages skip straight to idle.
			if( (stage-1) % 10 == 0)
			{
				moveTick = 2;
			}
			else
			{
				moveTick = 0;
			}
			idleTick = 0.5f;
			battleTime = 0;        
	        
	        for (int i = 0; i < areaList.Count; i++)
			{	
				chzAttack[i] = 0;
			}
			
			enemyHp = enemyData.Hp;
		}

		public string StringData()
		{
			StringBuilder data = new StringBuilder();
			// The layout is
			// state@areas@chzProduct@stage@rewardSeed@rewardGem@chzHp@enemyHp@moveTick@idleTick@battleTime@helperEvent@buffs.
			// Areas are separated by '#' with '!' between their fields. Unit strings must not
			// contain any of these separators.
			data.AppendFormat("{0}@", (int)state);
			for (int i=0; i<areaList.Count; i++)
			{
				data.AppendFormat("{0}!{1}!{2}!{3}!{4}", areaList[i].areaIndex, chzAttack[i], (int)rewardItem[i*3], (int)rewardItem[i*3+1], (int)rewardItem[i*3+2]);
				if (i < areaList.Count - 1)
				{
					data.Append("#");
				}
			}
			data.Append("@");
			data.AppendFormat("{0}@{1}@{2}@{3}@", chzProduct.StringData(), stage, rewardSeed.StringData(), rewardGem);
			// Floats are written with one decimal place, so timers reload rounded. The trailing
			// '@' is what puts the buffs at split[12].
			data.AppendFormat("{0:F1}@{1:F1}@{2:F1}@{3:F1}@{4:F1}@{5}@", chzHp, enemyHp.StringData(), moveTick, idleTick, battleTime, helperEvent);
			for (int i = 0; i < buff.Length; i++)
			{
				data.AppendFormat("{0}!{1:F1}", buff[i].count, buff[i].effectTick);
				if (i < buff.Length - 1)
				{
					data.Append("#");
				}
			}
			return data.ToString();
		}

		public void ParseData(string data)
		{
			// The indices below mirror StringData's order. An empty area section leaves areaList
			// empty.
			string[] split = data.Split('@');
			state = (STATE)(int.Parse(split[0]));
			areaList.Clear();
			if (split[1].Length > 0)
			{
				string[] areaEntries = split[1].Split('#');
				for (int i = 0; i < areaEntries.Length; i++)
				{
					string[] areaFields = areaEntries[i].Split('!');
					areaList.Add(AreaManager.instance.GetArea(int.Parse(areaFields[0])));
					chzAttack[i] = int.Parse(areaFields[1]);
					rewardItem[i * 3] = (AdventureManager.REWARD)(int.Parse(areaFields[2]));
					rewardItem[i * 3 + 1] = (AdventureManager.REWARD)(int.Parse(areaFields[3]));
					rewardItem[i * 3 + 2] = (AdventureManager.REWARD)(int.Parse(areaFields[4]));
				}
			}
			chzProduct = Unit.Parse(split[2]);
			// With no areas, chzProductPerOne keeps its previous value rather than dividing by
			// zero.
			if (areaList.Count > 0) chzProductPerOne = chzProduct / areaList.Count;
			stage = int.Parse(split[3]);
			rewardSeed = Unit.Parse(split[4]);
			rewardGem = int.Parse(split[5]);
			chzHp = double.Parse(split[6]);
			enemyHp = Unit.Parse(split[7]);
			moveTick = float.Parse(split[8]);
			idleTick = float.Parse(split[9]);
			battleTime = float.Parse(split[10]);
			helperEvent = int.Parse(split[11]);
			string[] buffEntries = split[12].Split('#');
			for (int i = 0; i < buffEntries.Length; i++)
			{
				string[] buffFields = buffEntries[i].Split('!');
				buff[i].count = int.Parse(buffFields[0]);
				buff[i].effectTick = float.Parse(buffFields[1]);
			}
			// Enemy data is not saved, so it is fetched again from the restored stage.
			enemyData = Data.Instance.GetAdventureEnemyData(stage);
		}
	}
	
	/// <summary>
	/// Rewards are saved as their integer values, so reordering or inserting members changes the
	/// meaning of existing saves.
	/// </summary>
	public enum REWARD
	{
		EMPTY,
		SEED_1,
		SEED_2,
		SEED_3,
    	GEM,
    	ITEM_NAMETAG,
    	ITEM_HOUSE,
    	ITEM_DECO,
    	ITEM_FLOOR,
    	ARTIFACT_0,
    	ARTIFACT_1,
    	ARTIFACT_2,
    	ARTIFACT_3,
    	ARTIFACT_4,
    	ARTIFACT_5,
    	ARTIFACT_6
	}
}

/*
 * Keeps one Bonus per TYPE and moves each through its STATUS values: a notice marks a field
 * cheeze, and an active bonus counts its effectTick down to zero and then returns to NONE. The
 * singleton builds the list on first access and caches AreaManager's area array, so AreaManager
 * must already be usable then. CheckLoop handles noticed and ready bonuses and may start a new
 * random reward notice. Tick feeds both the notice timer and the countdowns. Saving stores one
 * "status@areaIndex@effectTick" string per bonus in enum order, and loading parses them back by
 * index.
 */
using UnityEngine;

public class BonusManager : MonoBehaviour 
{
    public enum TYPE
    {
        SEED        = 0,
        CHEEZE_STACK   = 1,
        CHEEZE_CARE    = 2,
        CHEEZE_PRODUCT = 3,
        PLAYER_PRODUCT = 4,
        AUTO_PRODUCT   = 5,
    }

	public enum STATUS
	{
		NONE	= 0,
		NOTICE	= 1,
		READY	= 2,
		ACTIVE 	= 3,
	}

    public class Bonus
    {
        public readonly TYPE type;
		public STATUS status;
		public int areaIndex;
		public float effectTick;
        public readonly double effectAmount;
        public readonly int effectTime;
		public int requireGem;

		public Bonus(TYPE _type)
        {
			type = _type;
			areaIndex = 0;
			effectTick = 0;
			effectAmount = 0;
			effectTime = 0;
			requireGem = 0;
            
            // Fields left at zero stay zero for a type; effectTime of zero means the bonus applies
            // instantly in BuyBonus instead of becoming ACTIVE.
            switch (type)
            {
			case TYPE.SEED:
				requireGem = 50;
				effectAmount = 60;	
				break;

			case TYPE.CHEEZE_STACK:
				requireGem = 30;
				// Seconds, because Skip subtracts Time.deltaTime: 6 * 60 * 60 = 21600, which
				// GetEffect shows as 21600 / 3600 = 6.
				effectTime = 6 * 60 * 60;
				break;

			case TYPE.CHEEZE_CARE:
				requireGem = 10;
                break;

			case TYPE.CHEEZE_PRODUCT:
				effectAmount = 2;
				effectTime = 20;
				break;
				
			case TYPE.PLAYER_PRODUCT:
				effectAmount = 3;
				effectTime = 20;
				break;
				
			case TYPE.AUTO_PRODUCT:
				effectTime = 20;
				break;
            }
        }

		/// <summary>
		/// Sets effectTick to the full duration now, so a later GetReward starts the countdown from
		/// effectTime without resetting it.
		/// </summary>
		public void NoticeBonus(Area area)
		{
			status = STATUS.NOTICE;
			areaIndex = area.areaIndex;
			area.cheeze.haveQuest = true;
			area.cheeze.SetAnimation();
			effectTick = effectTime;
		}
                
        public string GetTitle()
        {
			return I2.Loc.LocalizationManager.GetTermTranslation(string.Format("bonus_{0:D3}_title", (int)type));
        }
        
        public string GetDescription()
        {
			return I2.Loc.LocalizationManager.GetTermTranslation(string.Format("bonus_{0:D3}_description", (int)type));
        }
        
        public string GetEffect()
        {
            switch(type)
            {
			case TYPE.SEED:
				return I2.Loc.LocalizationManager.GetTermTranslation("bonus_000_effect");

			case TYPE.CHEEZE_STACK:
				return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("bonus_001_effect"), effectTime / 3600);

			case TYPE.CHEEZE_CARE:
				return I2.Loc.LocalizationManager.GetTermTranslation("bonus_002_effect");

			case TYPE.CHEEZE_PRODUCT:
				// effectAmount is a multiplier shown as a percentage, for example 2 * 100 = 200,
				// next to the remaining whole seconds.
				return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("bonus_003_effect"), (int)effectTick, effectAmount * 100);
				
			case TYPE.PLAYER_PRODUCT:
				return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("bonus_004_effect"), (int)effectTick, effectAmount * 100);
				
			case TYPE.AUTO_PRODUCT:
				return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("bonus_005_effect"), (int)effectTick);
            }
            return string.Empty;
        }
        
        public void BuyBonus()
        {
            TapjoyUnity.Tapjoy.TrackEvent("crystal", "use_crystal", string.Format("bonus_{0:D3}", (int)type), null, 0L);

            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("store_bonus", 1f, null, 0f, null);
            
			// SEED and CHEEZE_CARE have effectTime 0 and take effect here at once; timed types
			// become ACTIVE and Skip counts them down.
			if(effectTime == 0)
           	{
	            switch(type)
	            {
				case TYPE.SEED:
					Area[] areaList = AreaManager.instance.GetList();
					int openArea = 0;
					Unit soulPrice = Unit.zero;
					// Stops at the first empty area, so areas after a gap are not summed; with
					// costs 10, 20 and 30 before an empty slot, SEED produces 60 * 60 = 3600.
					for(int i = 0; i < areaList.Length; i ++)
					{
						if(areaList[i].IsEmpty())
							break;
						
						openArea ++;
						soulPrice += areaList[i].LevelUpCost();
					}
					
					SeedManager.instance.ProductSeed(soulPrice * effectAmount);
					break;
					
				case TYPE.CHEEZE_CARE:
					Area[] areaList2 = AreaManager.instance.GetList();
					// Unlike the SEED loop, empty areas are skipped with continue, so every
					// non-empty area is cared for even after a gap.
					for(int i = 0; i < areaList2.Length; i ++)
					{
						if(areaList2[i].IsEmpty())
							continue;
						
						areaList2[i].Care();
					}
					break;
	            }
	        }
	        else
	        {
				status = STATUS.ACTIVE;
				effectTick = effectTime;
			}
        }
                
		/// <summary>
		/// Called on a noticed bonus: it starts the countdown, credits the reward achievement and a
		/// PLAYER_REWARD quest, and resets bonusTermTick so the next notice waits a full
		/// bonusInterval.
		/// </summary>
		public void GetReward()
		{
			status = STATUS.ACTIVE;
			AchievementManager.instance.GetAchievement(AchievementManager.TYPE.REWARD_COUNT).Doing(Unit.one);
			QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
			if(quest != null && quest.type == QuestManager.TYPE.PLAYER_REWARD)
			{
				quest.Doing(1);
			}
			BonusManager.instance.bonusTermTick = 0;
			AreaManager.instance.GetArea(areaIndex).cheeze.haveQuest = false;
			AreaManager.instance.GetArea(areaIndex).cheeze.SetAnimation();
		}

		public bool IsActive()
		{
			return status == STATUS.ACTIVE;
		}
        
		/// <summary>
		/// Only these three types can be chosen by the random notice in CheckLoop.
		/// </summary>
		public bool isReward()
        {
			switch(type)
			{
			case TYPE.CHEEZE_PRODUCT:
			case TYPE.PLAYER_PRODUCT:
			case TYPE.AUTO_PRODUCT:
				return true;
			}

			return false;
        }

        /// <summary>
        /// Expects the three fields written by StringData; a shorter or non-numeric string makes
        /// Split indexing or Parse throw.
        /// </summary>
        public void ParseData(string data)
        {
            string[] dataSplit = data.Split('@');

			status = (STATUS)(int.Parse(dataSplit[0]));
			areaIndex = int.Parse(dataSplit[1]);
			effectTick = float.Parse(dataSplit[2]);
		}
		
		public string StringData()
		{
			// F1 keeps one decimal of the countdown, so 12.34 is saved as 12.3.
			return string.Format("{0}@{1}@{2:F1}",
			                     (int)status,
			                     areaIndex,
			                     effectTick);
        }
    }

    private static BonusManager _instance;
    private Bonus[] bonusList;
	private Area[] areaList;

	private float bonusTermTick;
	public float bonusInterval;
    private bool bonusNoti;

    public static BonusManager instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(BonusManager)) as BonusManager;
                _instance.Init();
            }
            return _instance;
        }
    }
                
    private void Init()
    {
		// One slot per enum value, indexed by (int)TYPE, which holds because the TYPE values run 0
		// to 5 without gaps.
		bonusList = new Bonus[System.Enum.GetValues(typeof(TYPE)).Length];
		
		for(int i = 0; i < bonusList.Length; i ++)
		{
			bonusList[i] = new Bonus((TYPE)i);
		}

		areaList = AreaManager.instance.GetList();
    }

	public void CheckLoop()
	{
		// Nothing is checked or offered while sharing is in progress.
		if(ShareScript.instance.isSharing)
			return;
        
        int activeCount = 0;

		for(int i = 0; i < bonusList.Length; i ++)
		{

			if(bonusList[i].status == STATUS.NONE)
				continue;
            
			if(bonusList[i].status == STATUS.NOTICE)
			{
                activeCount ++;
                
				// A notice lives only while its cheeze stays in FIELD. The quest flag is restored
				// if something cleared it. Otherwise the marker is removed and the notice is
				// dropped back to NONE.
				if(areaList[bonusList[i].areaIndex].cheeze.status == Cheeze.STATUS_TYPE.FIELD)
				{
					if(!areaList[bonusList[i].areaIndex].cheeze.haveQuest)
					{
						// 치이즈 애니메이션 추가
						areaList[bonusList[i].areaIndex].cheeze.haveQuest = true;
						areaList[bonusList[i].areaIndex].cheeze.SetAnimation();
					}
				}
				else
				{
					areaList[bonusList[i].areaIndex].cheeze.haveQuest = false;
					areaList[bonusList[i].areaIndex].cheeze.SetAnimation();
					bonusList[i].status = STATUS.NONE;
				}
            }
            else if(bonusList[i].status == STATUS.READY)
            {
                activeCount ++;
            
                // A READY bonus keeps counting as pending and its result popup is retried on each
                // pass until no popup is open.
                if(PopupManager.instance.isPopup())
                    continue;
                
				PopupManager.instance.popupBonus.ShowResult(bonusList[i]);
			}
		}

		// Only NOTICE and READY bonuses are counted, so ACTIVE ones do not stop a new notice from
		// being offered.
		bonusNoti = activeCount == 0 && bonusTermTick > bonusInterval;
		
		if(bonusNoti)
		{
			// The integer Random.Range excludes its upper bound, so the + 1 gives 3, 4 or 5.
			int randType = Random.Range((int)TYPE.CHEEZE_PRODUCT, (int)TYPE.AUTO_PRODUCT + 1);
			
			if(bonusList[randType].isReward() && bonusList[randType].status == STATUS.NONE)
			{
				// If the chosen area is focused in PET mode, the whole call returns. bonusTermTick
				// stays over the interval, so the next call tries again.
				int randArea = Random.Range(0, AreaManager.instance.openArea);

				if(UIController.instance.uiMode == UIController.UI_MODE.PET && UIController.instance.focusArea.GetInstanceID() == areaList[randArea].GetInstanceID())
					return;

				if(!areaList[randArea].IsEmpty() && areaList[randArea].cheeze.status == Cheeze.STATUS_TYPE.FIELD && 
                   !areaList[randArea].cheeze.haveQuest && !areaList[randArea].advGroup.gameObject.activeSelf)
				{
					bonusList[randType].NoticeBonus(areaList[randArea]);
				}
			}
		}
	}
	
	public void Tick()
	{
		bonusTermTick += Time.deltaTime;

		Skip(Time.deltaTime);
	}
	
	/// <summary>
	/// Only ACTIVE bonuses lose dt; a NOTICE keeps its full effectTick until it is rewarded.
	/// </summary>
	public void Skip(float dt)
	{
		for(int i = 0; i < bonusList.Length; i ++)
		{
			if(bonusList[i].IsActive())
			{
				bonusList[i].effectTick -= dt;
				
				if(bonusList[i].effectTick <= 0)
				{
					bonusList[i].status = STATUS.NONE;
				}
			}
		}
	}
	
	public bool IsActive(TYPE _type)
	{
		return bonusList[(int)_type].IsActive();
	}
	
	public Bonus GetBonus(TYPE _type)
    {
        return bonusList[(int)_type];
    }
            
    public Bonus[] GetList()
    {
        return bonusList;
	}

	public void LoadData()
	{
        bonusTermTick = SecurePlayerPrefs.GetFloat("bonusTermTick", 0f);

        if(SecurePlayerPrefs.HasKey("bonus_array"))
        {
        	string[] loadDatas = SecurePlayerPrefs.GetStringArray("bonus_array", null);
			if(loadDatas != null && loadDatas.Length > 0)
			{
				// The loop follows the saved array's length, so more saved entries than bonus
				// types would index past bonusList.
				for(int i = 0; i < loadDatas.Length; i++)
				{
					bonusList[i].ParseData(loadDatas[i]);
				}
			}
        }
	}
	
	public void SaveData()
	{
		SecurePlayerPrefs.SetFloat("bonusTermTick", bonusTermTick);
		SecurePlayerPrefs.SetStringArray("bonus_array", GetBackUpData());
	}

	/// <summary>
	/// Writes storage only; the bonuses change when LoadData next runs.
	/// </summary>
	public void SetBackupData(string[] data)
    {
        SecurePlayerPrefs.SetStringArray("bonus_array", data);
    }

	public string[] GetBackUpData()
	{
		string[] voList = new string[bonusList.Length];
		
		for(int i = 0; i < bonusList.Length; i ++)
		{
			voList[i] = bonusList[i].StringData();
		}
		
		return voList;
	}
}

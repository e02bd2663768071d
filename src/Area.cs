/*
 * Each Area component is one plot on the field that shows a cheeze or an empty placeholder house.
 * Awake loads shared sprite tables once for all plots, and Reset marks the plot empty. LoadData
 * then either places the cheeze for chzIndex and caches its level data, or draws a placeholder.
 * Tick fades the heart bar and talk bubble each frame. Touch, LevelUp, Care and the adventure
 * methods change the cheeze's careTick, level, items and quest progress, and the production and
 * bonus getters read from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Area : MonoBehaviour
{
	/// <summary>
	/// Position of the plot in the grid; LoadData takes areaIndex / 3 as the row, and quests match
	/// this value.
	/// </summary>
	public int areaIndex;
	/// <summary>
	/// A value of 0 or more indexes CheezeManager's list and the static items array; a negative
	/// value (-1 to -3) marks an empty plot and picks its placeholder house.
	/// </summary>
	public int chzIndex;
	public Cheeze cheeze;
	/// <summary>
	/// Shared by every Area and indexed by chzIndex, so each cheeze's own item sprites are loaded
	/// from Resources once, on first SetCheeze.
	/// </summary>
	static Dictionary<string, Sprite>[] items = null;
	
	public UnityEngine.UI.Text nameText;
	public CanvasGroup heartGroup;
	public UnityEngine.UI.Slider heartSlider;
	public CanvasGroup talkGroup;
	public UnityEngine.UI.Text talkText;
	public UnityEngine.UI.InputField talkInput;
	public RectTransform talkTail;
	
	public CanvasGroup advGroup;
	/// <summary>
	/// Shared sprites for default (negative index) and common (index 2 and up) items, keyed by
	/// sprite name and filled once by the first Awake.
	/// </summary>
	static Dictionary<string, Sprite> defaults = null;
	public GameObject advPick;
	public Transform advItem;
	public UnityEngine.UI.Text advProduct;
	public SpriteRenderer nameTag, house, floor;
	public Spine.Unity.SkeletonAnimation deco;

	/// <summary>
	/// Seconds the talk bubble stays up; ShowTalk sets it to 10 and Tick counts it down, except
	/// while sharing.
	/// </summary>
	public float talkTimer;
	public bool isValidData;
	
	/// <summary>
	/// Level data for the current and next level, filled by LoadData and LevelUp; Tick, StackValue,
	/// Care and the production getters assume LoadData or LevelUp has run first.
	/// </summary>
	Data.AreaData currentData, nextData;

	private void Awake()
	{
		// Sized to the length of the cheeze list so any valid chzIndex has a slot; the null check
		// keeps later plots from replacing the shared array.
		if (items == null) items = new Dictionary<string, Sprite>[CheezeManager.instance.GetList().Length];

		if (defaults == null)
		{
			defaults = new Dictionary<string, UnityEngine.Sprite>();
			for (int i = 1; i <= 3; i++)
			{
				foreach (Sprite p in Resources.LoadAll<Sprite>(string.Format("chz_default/default_item_{0:D3}", i)))
				{
					// Sprite names can repeat across sheets; the first one loaded is kept, so a
					// duplicate never throws from Add.
					if (!defaults.ContainsKey(p.name)) defaults.Add(p.name, p);
				}
			}

			for (int i = 2; i <= 4; i++)
			{
				foreach (Sprite p in Resources.LoadAll<Sprite>(string.Format("chz_default/item_{0:D3}/share_item_{0:D3}", i)))
				{
					if (!defaults.ContainsKey(p.name)) defaults.Add(p.name, p);
				}
			}
		}

		Reset();
	}

	public void Reset()
	{
		cheeze = null;
		// Random.Range with ints excludes the upper bound, so this gives -1, -2 or -3, one of
		// three placeholder house styles.
		chzIndex = -Random.Range(1, 4);
		nameText.text = string.Empty;
		heartGroup.alpha = 0f;
		talkGroup.alpha = 0f;
	}

	public void Tick()
	{
		// The heart bar hides while sharing, while the cheeze is off the field, or while this plot
		// is the one being petted. At 10 per second a full fade takes about 0.1 seconds.
		if (ShareScript.instance.isSharing || cheeze.status != Cheeze.STATUS_TYPE.FIELD || (UIController.instance.uiMode == UIController.UI_MODE.PET && UIController.instance.focusArea.GetInstanceID() == GetInstanceID()))
		{
			heartGroup.alpha -= Time.deltaTime * 10f;
		}
		else
		{
			heartGroup.alpha += Time.deltaTime * 10f;
		}

		if (!ShareScript.instance.isSharing) talkTimer -= Time.deltaTime;
		if (talkTimer > 0f)
		{
			if (talkGroup.alpha < 1f) talkGroup.alpha += Time.deltaTime * 5f;
			// Moves the bubble's tail to follow the cheeze sideways, e.g. a local x of 0.3 puts
			// the tail at 60.
			talkTail.anchoredPosition = new Vector2(cheeze.localTransform.localPosition.x * 200f, talkTail.anchoredPosition.y);
		}
		else if (talkGroup.alpha > 0f)
		{
			talkGroup.alpha -= Time.deltaTime * 5f;
			// The bubble object is turned off only once its fade-out ends, so ShowTalk must
			// activate it again.
			if (talkGroup.alpha <= 0f) talkGroup.gameObject.SetActive(false);
		}

		// Fill ratio of the care stack, e.g. careTick 30 with StackDelay 60 gives 0.5; cheeze must
		// be set, so Tick is only for occupied plots.
		heartSlider.value = cheeze.careTick / currentData.StackDelay;
	}

	public bool IsEmpty()
	{
		return cheeze == null;
	}

	public void SetCheeze(Cheeze _cheeze)
	{
		cheeze = _cheeze;
		cheeze.enabled = true;
		// Parenting to this plot and then placing the cheeze 0.26 units below it at half scale
		// fits it onto the plot's house.
		cheeze.transform.parent = transform;
		cheeze.transform.position = transform.position + new Vector3(0, -0.26f, 0);
		cheeze.transform.localScale = new Vector3(0.5f, 0.5f, 1);

		if (items[chzIndex] == null)
		{
			items[chzIndex] = new Dictionary<string, UnityEngine.Sprite>();
			// Sprites come from the "<name>/<name>_item" resource sheet, so the keys used in
			// SetItem for index 1 must start with the cheeze's name.
			foreach (Sprite p in Resources.LoadAll<Sprite>(string.Format("{0}/{0}_item", cheeze.name)))
			{
				if (!items[chzIndex].ContainsKey(p.name)) items[chzIndex].Add(p.name, p);
			}
		}

		nameText.text = cheeze.GetName();

		// Applies each saved slot so the sprites match the cheeze's stored choices before its
		// animation starts.
		SetItem("costume", cheeze.costume);
		SetItem("nametag", cheeze.nametag);
		SetItem("house", cheeze.house);
		SetItem("floor", cheeze.floor);
		SetItem("deco", cheeze.deco);

		cheeze.PlayRandomAnimation();
		cheeze.SetAnimation();
	}

	public void SetItem(string item, int index)
	{
		// Stores the index on the cheeze and redraws that slot. Index rules: negative selects
		// default_<slot>_00N with N = -index, 1 selects the cheeze's own item, and any other value
		// selects a shared item.
		if (item.Equals("costume"))
		{
			cheeze.costume = index;
			cheeze.SetCostume(string.Format("costume_{0:D3}", index));
		}
		else if (item.Equals("nametag"))
		{
			cheeze.nametag = index;
			nameTag.gameObject.SetActive(true);
			try
			{
				// A missing key throws from the dictionary; the catch then shows
				// default_nametag_001 and logs the error, so the plot never keeps a stale sprite.
				if (index < 0) nameTag.sprite = defaults[string.Format("default_nametag_{0:D3}", -index)];
				else if (index == 1) nameTag.sprite = items[chzIndex][string.Format("{0}_nametag_{1:D3}", cheeze.name, index)];
				else nameTag.sprite = defaults[string.Format("nametag_{0:D3}", index)];
			}
			catch(System.Exception e)
			{
                nameTag.sprite = defaults["default_nametag_001"];
				Debug.LogError(string.Format("SetItem Error!!! nametag[{0}] = '{1}'", cheeze.name, index));
				Debug.LogError(e.ToString());
			}
		}
		else if (item.Equals("house"))
		{
			cheeze.house = index;
			try
			{
				// Same index rules as nametag; for example, house -2 loads default_house_002 and
				// house 3 loads house_003.
				if (index < 0) house.sprite = defaults[string.Format("default_house_{0:D3}", -index)];
				else if (index == 1) house.sprite = items[chzIndex][string.Format("{0}_house_{1:D3}", cheeze.name, index)];
				else house.sprite = defaults[string.Format("house_{0:D3}", index)];
			}
			catch(System.Exception e)
			{
                house.sprite = defaults["default_house_001"];
				Debug.LogError(string.Format("SetItem Error!!! house[{0}] = '{1}'", cheeze.name, index));
				Debug.LogError(e.ToString());
			}
		}
		else if (item.Equals("floor"))
		{
			cheeze.floor = index;
			floor.gameObject.SetActive(true);
			try
			{
				if (index < 0) floor.sprite = defaults[string.Format("default_floor_{0:D3}", -index)];
				else if (index == 1) floor.sprite = items[chzIndex][string.Format("{0}_floor_{1:D3}", cheeze.name, index)];
				else floor.sprite = defaults[string.Format("floor_{0:D3}", index)];
			}
			catch(System.Exception e)
			{
                floor.sprite = defaults["default_floor_001"];
				Debug.LogError(string.Format("SetItem Error!!! floor[{0}] = '{1}'", cheeze.name, index));
				Debug.LogError(e.ToString());
			}
		}
		else if (item.Equals("deco"))
		{
			cheeze.deco = index;
			deco.gameObject.SetActive(true);
			
			// Only positive indexes show a deco; 0 and negative indexes both clear the skeleton.
			if (index > 0)
			{
				Google2u.ItemDecoOrderRow row = null;
				
				if (index == 1)
				{
					row = Google2u.ItemDecoOrder.Instance.GetRow(string.Format("{0}_deco_{1:D3}", cheeze.name, index));
					deco.skeletonDataAsset = Resources.Load<Spine.Unity.SkeletonDataAsset>(string.Format("{0}/{0}_deco_SkeletonData", cheeze.name));
				}
				else
				{
					row = Google2u.ItemDecoOrder.Instance.GetRow(string.Format("deco_{0:D3}", index));
					deco.skeletonDataAsset = Resources.Load<Spine.Unity.SkeletonDataAsset>(string.Format("chz_default/item_{0:D3}/deco_{0:D3}_SkeletonData", index));
				}

				// Initialize(true) rebuilds the skeleton from the asset just assigned, so the
				// animation named deco_00N must exist in it.
				deco.Initialize(true);
				deco.state.SetAnimation(0, string.Format("deco_{0:D3}", index), true);
				// The deco draws relative to the cheeze: a table order of 3 on a cheeze at order
				// 10 gives 13. A missing table row leaves row null.
				deco.GetComponent<Renderer>().sortingOrder = row._DecoOrder + cheeze.GetComponent<Renderer>().sortingOrder;
			}
			else
			{
				deco.skeletonDataAsset = null;
				deco.Initialize(true);
			}
		}
	}

	/// <summary>
	/// Looks up a sprite for previews without changing the cheeze. Unlike SetItem, it asks
	/// ItemManager whether the item is unique instead of testing for index 1, and it returns null
	/// when the key is absent instead of falling back.
	/// </summary>
	public Sprite GetItemSprite(string item, int index)
	{
		if (index > 0)
		{
			if (ItemManager.instance.IsUnique(item, index))
			{
				string key = string.Format("{0}_{1}_{2:D3}", cheeze.name, item, index);
				if (items[chzIndex].ContainsKey(key)) return items[chzIndex][key];
			}
			else
			{
				string key = string.Format("{0}_{1:D3}", item, index);
				if (defaults.ContainsKey(key)) return defaults[key];
			}
		}
		else
		{
			if (defaults.ContainsKey(string.Format("default_{0}_{1:D3}", item, -index))) return defaults[string.Format("default_{0}_{1:D3}", item, -index)];
		}

		return null;
	}

	/// <summary>
	/// Counts nametag, house, floor and deco slots holding a positive index; costume is not
	/// counted, so the result is 0 to 4.
	/// </summary>
	public int GetItemCount()
	{
		int count = 0;

		if (cheeze.nametag > 0) count++;
		// A value of 0 counts as empty here, the same as a negative default index.
		if (cheeze.house > 0) count++;
		if (cheeze.floor > 0) count++;
		if (cheeze.deco > 0) count++;

		return count;
	}

	public void Touch()
	{
		Data.AreaData data = Data.Instance.GetAreaData(this, cheeze.level);
		// Each touch adds a tenth of StackDelay, so ten touches fill an empty stack.
		cheeze.careTick += data.StackDelay * 0.1f;
		
		QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
		if (quest != null)
		{
			if (quest.type == QuestManager.TYPE.CHEEZE_STACK && quest.areaIndex == areaIndex)
			{
				quest.Doing(0);
			}
		}

		// Below the limit the cheeze forks without completing; reaching or passing it forks with
		// true and clamps careTick to exactly StackDelay.
		if (cheeze.careTick < data.StackDelay)
		{
			cheeze.Fork(false);
		}
		else
		{
			cheeze.Fork(true);
			cheeze.careTick = data.StackDelay;
		}
	}

	public void ShowTalk(bool isOwnText)
	{
		talkTimer = 10f;
		
		talkGroup.gameObject.SetActive(true);
		talkText.gameObject.SetActive(true);
		talkInput.gameObject.SetActive(false);

		if (isOwnText)
		{
			// Picks one of ten lines, keyed "<name>_talk_00" to "_09"; the other branch uses the
			// shared chz_000 lines.
			talkText.text = I2.Loc.ScriptLocalization.Get(string.Format("{0}_talk_{1:D2}", cheeze.name, Random.Range(0, 10)));
		}
		else
		{
			talkText.text = I2.Loc.ScriptLocalization.Get(string.Format("chz_000_talk_{0:D2}", Random.Range(0, 10)));
		}
	}

	public float StackValue()
	{
		return cheeze.careTick / currentData.StackDelay;
	}

	public void LevelUp(int count = 1)
	{
		// The level changes first so the data lookups below read the new level.
		cheeze.level += count;
		cheeze.LevelUp();

		isValidData = false;
		currentData = Data.Instance.GetAreaData(this, cheeze.level);
		nextData = Data.Instance.GetAreaData(this, cheeze.level + 1);

		// Unless the cheeze is in CARE, leveling up refills the stack to the new StackDelay.
		if (cheeze.status != Cheeze.STATUS_TYPE.CARE) cheeze.careTick = currentData.StackDelay;
	}

	public Unit LevelUpCost()
	{
		return currentData.LvUpCost;
	}

	public void Care()
	{
		cheeze.careTick = currentData.StackDelay;
		cheeze.Care();
	}

	/// <summary>
	/// A positive value previews next level's output; otherwise current output. Both multiply by
	/// the item bonus and the product artifact.
	/// </summary>
	public Unit GetProductAmount(int value = 0)
	{
		if (value > 0)
		{
			return nextData.Product * GetItemBonus() * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_PRODUCT).effectAmount;
		}
		else
		{
			return currentData.Product * GetItemBonus() * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_PRODUCT).effectAmount;
		}
	}

	public float GetItemBonus()
	{
		// Example: costume 4 and nametag 4 add 0.2; with nametag and house owned, the count adds
		// 0.2, so the bonus is 1.4. Owning all four slots adds 0.5, not 0.4.
		int count = GetItemCount();
		float bonus = 1;
		if (cheeze.costume == 4) bonus += 0.1f;
		if (cheeze.nametag == 4) bonus += 0.1f;
		if (cheeze.house == 4) bonus += 0.1f;
		if (cheeze.floor == 4) bonus += 0.1f;
		if (cheeze.deco == 4) bonus += 0.1f;
		
		if (count < 4)
		{
			bonus += count * 0.1f;
		}
		else
		{
			bonus += 0.5f;
		}
		return bonus;
	}

	public void LoadData()
	{
		try
		{
			// Non-negative chzIndex means an occupied plot; current and next level data are cached
			// only in this branch.
			if (chzIndex >= 0)
			{
				SetCheeze(CheezeManager.instance.GetCheeze(chzIndex));

				currentData = Data.Instance.GetAreaData(this, cheeze.level);
				nextData = Data.Instance.GetAreaData(this, cheeze.level + 1);
			}
			else
			{
				nameTag.gameObject.SetActive(false);
				// The row is areaIndex / 3; e.g. areaIndex 7 is row 2 and shows the open house
				// only when openHeight exceeds 2, else the line-locked house.
				if (areaIndex / 3 < AreaManager.instance.openHeight)
					house.sprite = defaults[string.Format("default_chouse_{0:D3}", -chzIndex)];
				else
					house.sprite = defaults[string.Format("default_house_linelock_{0:D3}", -chzIndex)];
				floor.gameObject.SetActive(false);
				deco.gameObject.SetActive(false);
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	public void SetNoti()
	{
		BonusManager.Bonus offlineBonus = BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_STACK);
		float time = 0;
		// Delay in seconds: the offline stack bonus's remaining tick, if active, plus careTick
		// scaled down by the stack artifact.
		if (offlineBonus.IsActive()) time += offlineBonus.effectTick;
		time += cheeze.careTick / ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_STACK).effectAmount;

		// Notifications are scheduled only for a cheeze on the field.
		if (cheeze.status == Cheeze.STATUS_TYPE.FIELD)
		{
			string title = I2.Loc.ScriptLocalization.Get("noti_condition_title");
			string desc = string.Format(I2.Loc.ScriptLocalization.Get("noti_condition_description_single"), cheeze.GetName());
			SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification(title, desc, (int)time);
		}
	}
	#region Event
	public AdventureManager.REWARD AdventureReward()
	{
		float seed = Const.DROP_SEED;
		float empty = Const.DROP_EMPTY;
		float item = Const.DROP_ITEM;
		item *= ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_ITEM_CHZ).effectAmount;
		float art = Const.DROP_ARTIFACT;
		art *= ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_ITEM_ARTIFACT).effectAmount;

		while (true)
		{
			// Each pass first tries a gem with a chance of DROP_GEM percent, then rolls over the
			// combined weights.
			if (Random.Range(0, 100) < Const.DROP_GEM) return AdventureManager.REWARD.GEM;

			// Weights after artifacts scale item and art. Rolls in the empty share match no
			// branch, and an item already owned returns nothing, so the loop rolls again.
			int roll = Random.Range(0, (int)(seed + empty + item + art));
			if (roll <= seed)
			{
				int seedRoll = Random.Range(0, 10);
				// Seed tier split out of ten: 0-5 gives SEED_1, 6-8 SEED_2, 9 SEED_3.
				if (seedRoll < 6)
				{
					return AdventureManager.REWARD.SEED_1;
				}
				else if (seedRoll < 9)
				{
					return AdventureManager.REWARD.SEED_2;
				}
				else
				{
					return AdventureManager.REWARD.SEED_3;
				}
			}
			else if (roll <= (seed + item))
			{
				int itemRoll = Random.Range(0, 10);
				// Item split out of ten: 0-3 floor, 4-5 house, 6-8 nametag, 9 deco, each only if
				// this cheeze lacks its own index-1 version.
				if (itemRoll < 4)
				{
					if (!ItemManager.instance.HasItem(chzIndex, "floor", 1)) return AdventureManager.REWARD.ITEM_FLOOR;
				}
				else if (itemRoll < 6)
				{
					if (!ItemManager.instance.HasItem(chzIndex, "house", 1)) return AdventureManager.REWARD.ITEM_HOUSE;
				}
				else if (itemRoll < 9)
				{
					if (!ItemManager.instance.HasItem(chzIndex, "nametag", 1)) return AdventureManager.REWARD.ITEM_NAMETAG;
				}
				else
				{
					if (!ItemManager.instance.HasItem(chzIndex, "deco", 1)) return AdventureManager.REWARD.ITEM_DECO;
				}
			}
			else if (roll <= (seed + item + art))
			{
				// Integer Random.Range excludes 16, so the enum value is 9 to 15; GetReward
				// subtracts 9 to get the artifact type.
				return (AdventureManager.REWARD)Random.Range(9, 16);
			}
		}
	}
	
	public void GetReward(AdventureManager.REWARD reward)
	{
		QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();

		switch (reward)
		{
			case AdventureManager.REWARD.GEM:
			break;
			case AdventureManager.REWARD.SEED_1:
			case AdventureManager.REWARD.SEED_2:
			case AdventureManager.REWARD.SEED_3:
			{
				quest = QuestManager.instance.GetActiveQuest();
				if (quest != null)
				{
					if (quest.type == QuestManager.TYPE.ADVENTURE_GET_SEED)
					{
						if (AreaManager.instance.GetArea(quest.areaIndex).GetInstanceID() == GetInstanceID())
						{
							quest.Doing(1);
						}
					}
				}
			}
			break;
			case AdventureManager.REWARD.EMPTY: break;
			case AdventureManager.REWARD.ITEM_NAMETAG:
			{
				ItemManager.instance.BuyItem(chzIndex, "nametag", 1);
				// Ownership is recorded even when a slot is already in use; the new item is
				// equipped only when the slot still holds a default.
				if (cheeze.nametag < 0)
				{
					cheeze.nametag = 1;
					SetItem("nametag", cheeze.nametag);
				}
			}
			break;
			case AdventureManager.REWARD.ITEM_HOUSE:
			{
				ItemManager.instance.BuyItem(chzIndex, "house", 1);
				if (cheeze.house < 0)
				{
					cheeze.house = 1;
					SetItem("house", cheeze.house);
				}
			}
			break;
			case AdventureManager.REWARD.ITEM_FLOOR:
			{
				ItemManager.instance.BuyItem(chzIndex, "floor", 1);
				if (cheeze.floor < 0)
				{
					cheeze.floor = 1;
					SetItem("floor", cheeze.floor);
				}
			}
			break;
			case AdventureManager.REWARD.ITEM_DECO:
			{
				ItemManager.instance.BuyItem(chzIndex, "deco", 1);
				// For deco, 0 counts as unequipped too, matching SetItem, which shows no deco for
				// 0.
				if (cheeze.deco <= 0)
				{
					cheeze.deco = 1;
					SetItem("deco", cheeze.deco);
				}
			}
			break;
			case AdventureManager.REWARD.ARTIFACT_0:
			case AdventureManager.REWARD.ARTIFACT_1:
			case AdventureManager.REWARD.ARTIFACT_2:
			case AdventureManager.REWARD.ARTIFACT_3:
			case AdventureManager.REWARD.ARTIFACT_4:
			case AdventureManager.REWARD.ARTIFACT_5:
			case AdventureManager.REWARD.ARTIFACT_6:
			{
				TapjoyUnity.Tapjoy.TrackEvent("adv", "adv_artifact", reward.ToString(), null, 0L);
				int artifactIndex = (int)reward - 9;
				ArtifactManager.instance.GetArtifact((ArtifactManager.TYPE)artifactIndex).GetArtifact();
			}
			break;
			default: break;
		}

		// All four item rewards share the tracking, quest progress and achievement steps after the
		// switch.
		if (reward == AdventureManager.REWARD.ITEM_NAMETAG || reward == AdventureManager.REWARD.ITEM_HOUSE || reward == AdventureManager.REWARD.ITEM_FLOOR || reward == AdventureManager.REWARD.ITEM_DECO)
		{
			TapjoyUnity.Tapjoy.TrackEvent("adv", "adv_chzitem", 1L);
			isValidData = false;
			quest = QuestManager.instance.GetActiveQuest();
			if (quest != null)
			{
				if (quest.type == QuestManager.TYPE.CHEEZE_ITEM_GET || quest.type == QuestManager.TYPE.CHEEZE_ITEM_COLLECT)
				{
					if (AreaManager.instance.GetArea(quest.areaIndex).GetInstanceID() == GetInstanceID())
					{
						quest.Doing(0);
					}
				}
			}
			
			AchievementManager.instance.GetAchievement(AchievementManager.TYPE.ADV_ITEM).Doing(Unit.one);
		}
	}

	public void ComebackAdventure(AdventureManager.REWARD getReward)
	{
		// The cheeze returns to the field before the reward is granted, so any slot change in
		// GetReward redraws an active cheeze.
		cheeze.SetStatus(Cheeze.STATUS_TYPE.FIELD);
		cheeze.SetAnimation();

		QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
		if (quest != null)
		{
			if (quest.type == QuestManager.TYPE.ADVENTURE_SEND_1 || quest.type == QuestManager.TYPE.ADVENTURE_SEND_3)
			{
				if (AreaManager.instance.GetArea(quest.areaIndex).GetInstanceID() == GetInstanceID())
				{
					quest.Doing(1);
				}
			}
		}

		GetReward(getReward);
	}
	#endregion
}

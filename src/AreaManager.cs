/*
 * Manages the grid of cheeze areas: it builds one Area per cheeze slot plus three, in rows of
 * three. Each frame it drains care timers and turns the summed output of FIELD areas into seeds.
 * Filled areas are expected to form a prefix of the list, because most loops stop at the first
 * empty one. Save data holds the number of open rows and each area's chzIndex. Opening an area or
 * a row changes these values, reloads the affected areas and moves the slot key and the line
 * locks. Skip replays many elapsed seconds in one step, using the same care and bonus rules as
 * Tick.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using I2.Loc;
using TapjoyUnity;
using System.Text;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class AreaManager : MonoBehaviour {
	
	private static AreaManager _instance;
	/// <summary>
	/// Finds the scene instance and runs Init on first access, so Init's read of
	/// CheezeManager.instance happens at that moment.
	/// </summary>
	public static AreaManager instance {
		get {
			if (!_instance) {
				_instance = GameObject.FindObjectOfType<AreaManager>();
				_instance.Init();
			}
			return _instance;
		}
	}


	/// <summary>
	/// Areas are stored in row-major order, three per row, so index i sits in row i/3.
	/// </summary>
	private Area[] areaList;
	public Transform areaBack, areaFront;
	public int openArea;
	public int openHeight = 1;

	public float talkDelay = 60f;
	public SkeletonAnimation slotKey;

	[HideInInspector]
	public int notiType;
	public Unit totalPdAmount;
	/// <summary>
	/// Holds each area's FIELD status from the last Tick; a change in it is what triggers a rebuild
	/// of totalPdAmount.
	/// </summary>
	private bool[] areaProduct;
	private bool areaCheck;
	public Animator[] lineLock;
	public Animator lineLast, pubEntrance;
	/// <summary>
	/// Selects which of the two lineLock animators marks the next locked row; OpenLine alternates
	/// it between 0 and 1.
	/// </summary>
	private int lockIndex;
	private float talkTimer;
	
	private void Init () {
		areaList = new Area[CheezeManager.instance.GetList().Length + 3] ;
		areaProduct = new bool[areaList.Length];
		for (int i = 0; i < areaList.Length; i++) {
			// Example: i = 4 gives column 1 and row 1, so the area is placed at (0, 9.15).
			int x = i%3;
			int y = i/3;
			GameObject areaGo = Instantiate(Resources.Load("Area"), new Vector3(-2.4f+(2.4f*x), 5.95f+(3.2f*y)), Quaternion.identity) as GameObject;
			areaGo.transform.parent = areaBack;
			areaGo.name = string.Format("area_{0}", i+1);
			areaList[i] = areaGo.GetComponent<Area>();
			areaList[i].areaIndex = i;
		}
		
		// Places the last line above the final full row: 9 cheezes give 640 + 320*3 = 1600.
		lineLast.transform.localPosition = new Vector2(0, 640 + 320*(CheezeManager.instance.GetList().Length/3));
	}

	public void CheckLoop () {
		for (int i = 0; i < areaList.Length; i++) {
			if (areaList[i].IsEmpty()) {
				break;
			} else if (areaList[i].cheeze.status == Cheeze.STATUS_TYPE.FIELD && areaList[i].cheeze.careTick <= 0) {
				// Once the care timer of a FIELD cheeze runs out, it gets a random condition from
				// the first four enum values.
				areaList[i].cheeze.SetCondition((Cheeze.CONDITION_TYPE)Random.Range(0, 4));
			}
		}

		// Each call takes 0.1 off the timer, so with talkDelay 60 a talk round fires after 600
		// calls made while not sharing.
		if (!ShareScript.instance.isSharing) {
			talkTimer -= 0.1f;
		}

		if (talkTimer < 0f) {
			talkTimer = talkDelay + 0f;
			// Converts camera height into the first area of the visible pair of rows: camera y
			// 12.8 gives (12.8 - 6.4)/3.2 = 2, so startIndex is 6 and slots 6 to 11 are searched.
			int startIndex = (int)((Camera.main.transform.position.y - 6.4f)/3.2f) * 3;
			if (startIndex < 0) {
				startIndex = 0;
			}
			int si = Random.Range(0, 6);
			// explain is true for 7 of the 10 possible draws, and the two passes below use
			// opposite values of it.
			bool explain = Random.Range(0, 10) < 7;
			// The first pass runs only when the sixth slot is filled. It walks the six slots
			// cyclically from a random start and talks at the first FIELD cheeze that has no quest
			// and no visible talk bubble.
			if (!areaList[startIndex + 5].IsEmpty()) {
				for (int i = 0; i < 6; i++) {
					if (!areaList[startIndex + si].IsEmpty() && areaList[startIndex + si].cheeze.isActiveAndEnabled && areaList[startIndex + si].cheeze.status == Cheeze.STATUS_TYPE.FIELD && !areaList[startIndex + si].cheeze.haveQuest && !areaList[startIndex + si].talkGroup.gameObject.activeSelf) {
						areaList[startIndex + si].ShowTalk(!explain);
						break;
					} else {
						si = (si+1)%6;
					}
				}
			}
			// The second pass drops the bubble check, so it can pick the same slot the first pass
			// just used.
			si = Random.Range(0, 6);
			for (int i = 0; i < 6; i++) {
				if (!areaList[startIndex + si].IsEmpty() && areaList[startIndex + si].cheeze.isActiveAndEnabled && areaList[startIndex + si].cheeze.status == Cheeze.STATUS_TYPE.FIELD && !areaList[startIndex + si].cheeze.haveQuest) {
					areaList[startIndex + si].ShowTalk(explain);
					break;
				} else {
					si = (si+1)%6;
				}
			}
		}
	}
	
	public void Tick () {
		openArea = 0;
		areaCheck = false;
		// openArea is recounted every frame as the length of the filled prefix.
		for (int i = 0; i < areaList.Length; i++) {
			if (areaList[i].IsEmpty()) {
				break;
			}
			openArea++;
			areaList[i].Tick();

			// Care time is frozen while the CHEEZE_STACK bonus runs. Otherwise it drains at the
			// artifact factor, which falls below 1 once CHZ_STACK artifacts are owned.
			if (areaList[i].cheeze.careTick > 0 && !BonusManager.instance.IsActive(BonusManager.TYPE.CHEEZE_STACK)) {
				areaList[i].cheeze.careTick -= Time.deltaTime * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_STACK).effectAmount;
			}

			// The sum is rebuilt only when an area is not yet validated or its FIELD status
			// changed since the last frame.
			if (!areaList[i].isValidData || areaProduct[i] != (areaList[i].cheeze.status == Cheeze.STATUS_TYPE.FIELD)) {
				areaList[i].isValidData = true;
				areaProduct[i] = areaList[i].cheeze.status == Cheeze.STATUS_TYPE.FIELD;
				areaCheck = true;
			}
		}

		if (areaCheck) {
			totalPdAmount = Unit.zero;
			for (int i = 0; i < openArea; i++) {
				if (!areaProduct[i]) {
					continue;
				}
				totalPdAmount += areaList[i].GetProductAmount(0);
			}
		}
		
		// totalPdAmount is a per-second rate: 50 per second at deltaTime 0.02 yields 1 seed, or 2
		// with a production bonus of effect 2.
		if (totalPdAmount.isOverZero()) {
			Unit realProduct;
			if (BonusManager.instance.IsActive(BonusManager.TYPE.CHEEZE_PRODUCT)) {
				realProduct = totalPdAmount * (Time.deltaTime * BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_PRODUCT).effectAmount);
			} else {
				realProduct = (totalPdAmount * Time.deltaTime);
			}
			AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_PRODUCT).Doing(realProduct);

			SeedManager.instance.ProductSeed(realProduct);
		}
	}
	
	/// <summary>
	/// Catches up `second` elapsed seconds at once. It pays seeds for the time each FIELD cheeze
	/// still had care left, splits that time across the production bonus window, and then drains
	/// the care timer.
	/// </summary>
	public void Skip (float second) {
		var stackB = BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_STACK);
		var productB = BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_PRODUCT);
		for (int i = 0; i < areaList.Length; i++) {
			if (areaList[i].IsEmpty()) {
				break;
			}
			
			float realSecond = second;
			if (areaList[i].cheeze.status == Cheeze.STATUS_TYPE.FIELD) {
				// Production only runs while the care timer lasts: any stack bonus time, during
				// which it is frozen, then careTick drained at the artifact factor per second.
				float careSecond = areaList[i].cheeze.careTick / ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_STACK).effectAmount;
				if (stackB.IsActive() && areaList[i].cheeze.careTick > 0) { careSecond += stackB.effectTick; }
				// Example: careTick 30 at factor 0.5 gives 60 s, and 20 s of stack bonus raise
				// that to 80; with second = 100, realSecond becomes 80.
				if (careSecond < realSecond) { realSecond = careSecond; }
				if (realSecond > 0) {
					Unit pdAmount = areaList[i].GetProductAmount(0);
					if (productB.IsActive()) {
						// With 30 s of production bonus left and 80 s to cover, 30 s are paid at
						// the bonus rate and the other 50 s at the base rate. The achievement
						// counts the base amount only.
						if (productB.effectTick > realSecond) {
							SeedManager.instance.ProductSeed(pdAmount * realSecond * productB.effectAmount);
						} else {
							SeedManager.instance.ProductSeed(pdAmount * productB.effectTick * productB.effectAmount);
							SeedManager.instance.ProductSeed(pdAmount * (realSecond-productB.effectTick));
						}
					} else {
						SeedManager.instance.ProductSeed(pdAmount * realSecond);
					}

					AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_PRODUCT).Doing(pdAmount * realSecond);
				}
			}

			// The drain skips the time the stack bonus still covers: in the example, 80 s at 0.5
			// removes 40, which leaves careTick at -10. A later Skip resets it to 0.
			if (areaList[i].cheeze.careTick > 0) {
				if (stackB.IsActive()) {
					if (stackB.effectTick < second) {
						areaList[i].cheeze.careTick -= (second - stackB.effectTick) * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_STACK).effectAmount;
					}
				} else {
					areaList[i].cheeze.careTick -= second * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_STACK).effectAmount;
				}
			} else {
				areaList[i].cheeze.careTick = 0;
			}
		}
	}

	public Area[] GetList () {
		return areaList;
	}

	public Area GetArea (int index) {
		return areaList[index];
	}

	/// <summary>
	/// Matches by Unity instance ID. Unlike the other loops, it skips empty areas instead of
	/// stopping at them.
	/// </summary>
	public Area FindCheeze (Cheeze _cheeze) {
		for (int i = 0; i < areaList.Length; i++) {
			if (areaList[i].IsEmpty()) {
				continue;
			} else if (areaList[i].cheeze.GetInstanceID() == _cheeze.GetInstanceID()) {
				return areaList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Picks a random cheeze slot that is not yet enabled; the loop only ends if at least one such
	/// slot exists.
	/// </summary>
	public Area OpenArea() {
		int slotIndex = 0;
		do {
			slotIndex = Random.Range(0, CheezeManager.instance.GetList().Length);
		} while (CheezeManager.instance.GetCheeze(slotIndex).enabled);
		int areaIndex = 0;
		// Fills the first empty area. The cheeze's house takes the area's previous chzIndex before
		// the area takes the new slot.
		while (!areaList[areaIndex].IsEmpty()) { areaIndex++; }
		
		CheezeManager.instance.GetCheeze(slotIndex).house = areaList[areaIndex].chzIndex;

		areaList[areaIndex].chzIndex = slotIndex;

		GameController.instance.ZoomIn(areaList[areaIndex]);
        // Returns at once; the area only loads its cheeze about five seconds later, inside
        // OpenAreaResult.
        this.StartCoroutine(OpenAreaResult(areaList[areaIndex]));

		return areaList[areaIndex];
	}
	
	private IEnumerator OpenAreaResult(Area area) {
		int totalLv = 0;
		for (int i = 0; i < areaList.Length; i++) {
			if (areaList[i].IsEmpty()) {
				break;
			}
			// Sums the levels of all filled areas, which is sent with the tracking event.
			totalLv += areaList[i].cheeze.level;
		}
		Tapjoy.TrackEvent("chz", string.Format("open_area_{0}_chz", area.areaIndex), totalLv);
		Tapjoy.TrackEvent("chz", string.Format("open_area_{0}_tap", area.areaIndex), SeedManager.instance.clickerLv);
        yield return new WaitForSeconds(1f);

		slotKey.state.SetAnimation(0, "slot_open_af", false);
		slotKey.state.AddAnimation(0, "slot_open", true, 0);
		var ptc = slotKey.GetComponentInChildren<ParticleSystem>();
		ptc.GetComponent<Renderer>().sortingLayerName = "Cheeze";
		ptc.GetComponent<Renderer>().sortingOrder = 4;
		ptc.Play();

        yield return new WaitForSeconds(4f);

		// LoadData runs before SetSlotKey, so the key moves past the newly filled area.
		area.LoadData();
		area.Care();
		
		area.cheeze.PlayCheers(2);

        yield return new WaitForSeconds(0.3f);

		SetSlotKey();
		GameController.instance.CheckScrollLimit();

        yield return new WaitForSeconds(1.5f);

		PopupManager.instance.popupGetCheeze.ShowGetCheeze(area);
	}
	
	public void OpenLine () {
		MasterAudio.PlaySoundAndForget("line_open");
		openHeight++;
		// Loads the three areas of the new row: going from 2 to 3 open rows loads indices 6, 7 and
		// 8.
		for (int i = (openHeight * 3) - 3; i < openHeight * 3; i++) {
			areaList[i].LoadData();
		}
		
		lineLock[lockIndex].Play("LineLock_Open");
		lineLock[lockIndex].GetComponentInChildren<ParticleSystem>().Play();
		// After the opened lock plays, the other animator is moved to 640 + 320*openHeight, but
		// only while some row stays locked.
		lockIndex = (lockIndex+1) % 2;
		if (openHeight < CheezeManager.instance.GetList().Length/3) {
			lineLock[lockIndex].Play("LineLock_Lock");
			lineLock[lockIndex].transform.localPosition = new Vector2(0, 640 + 320*openHeight);
		}
		
		SetSlotKey();
		GameController.instance.CheckScrollLimit();
		GameController.instance.SaveData();

		Tapjoy.TrackEvent("crystal", "use_crystal", string.Format("line_{0:D2}", openHeight));
		Tapjoy.TrackEvent("line", "open_line_"+openHeight, SeedManager.instance.GetGemAmount());
	}
	
	public void SetSlotKey() {
		slotKey.gameObject.SetActive(false);
		for (int i = 0; i < areaList.Length; i++) {
			// Shows the key at the first empty area inside the open rows (i/3 below openHeight);
			// if there is none, the key stays hidden.
			if (areaList[i].IsEmpty() && openHeight > i/3) {
				slotKey.gameObject.SetActive(true);
				slotKey.transform.position = areaList[i].transform.position + new Vector3(0, -0.26f);
				slotKey.state.SetAnimation(0, "slot_open", true);
				break;
			}
		}
	}
	
	public void LoadData () {
		// notiType is a bit set read by SetNotification; the default of 2 enables only the
		// longest-timer notice.
		notiType = PlayerPrefs.GetInt("cheeze_noti", 2);

		openArea = 0;
		if (SecurePlayerPrefs.HasKey("area_array")) {
			// The format is openHeight#idx@idx@..., as written by GetBackUpData.
			string[] areaData = SecurePlayerPrefs.GetString("area_array").Split(new char[] {'#'});
			if (!int.TryParse(areaData[0], out openHeight)) {
				openHeight = 1;
			}

			if (!string.IsNullOrEmpty(areaData[1])) {
				string[] subString = areaData[1].Split(new char[] {'@'});
				for (int i = 0; i < areaList.Length; i++) {
					// An entry that fails to parse becomes -1, -2 or -3. Areas past the stored
					// entries keep their current chzIndex.
					if (i < subString.Length && !int.TryParse(subString[i], out areaList[i].chzIndex)) {
						areaList[i].chzIndex = -Random.Range(1,4);
					}
					areaList[i].LoadData();
					if (!areaList[i].IsEmpty()) {
						openArea ++;
					}
				}
			}
		} else if (SecurePlayerPrefs.HasKey("area_data")) {
			openHeight = SecurePlayerPrefs.GetInt("openHeight", 1);
			string data = SecurePlayerPrefs.GetString("area_data");
			if (!string.IsNullOrEmpty(data)) {
				string[] subString = data.Split(new char[] {'@'});
				for (int i = 0; i < areaList.Length; i++) {
					if (i < subString.Length && !int.TryParse(subString[i], out areaList[i].chzIndex)) {
						areaList[i].chzIndex = -Random.Range(1,4);
						Debug.LogError(string.Format("Area Parse Error!!! Data[{0}] = '{1}'", i, subString[i]));
					}
					
					areaList[i].LoadData();
					if (!areaList[i].IsEmpty()) {
						openArea ++;
					}
				}
			}
		} else {
			openHeight = 1;
			for (int i = 0; i < areaList.Length; i++) {
				areaList[i].LoadData();
				if (!areaList[i].IsEmpty()) {
					openArea ++;
				}
			}
		}
		
		lockIndex = 0;
		// The first lock marks the next locked row, or is parked at (10, 19) once all rows are
		// open; the second lock always starts parked.
		if (openHeight < CheezeManager.instance.GetList().Length/3) {
			lineLock[0].transform.localPosition = new Vector2(0, 640 + 320*openHeight);
		} else {
			lineLock[0].transform.localPosition = new Vector2(10f, 19f);
		}
		lineLock[1].transform.localPosition = new Vector2(10f, 19f);

		SetSlotKey();
		
		if (openArea >= 9 && PlayerPrefs.GetInt(string.Format("tutorial_{0}_end", 13)) == 1) {
			pubEntrance.Play("PubToFieldOpen");
		}
		AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_COUNT).Doing(Unit.zero);
	}
	
	public void SaveData () {
		PlayerPrefs.SetInt("cheeze_noti", notiType);
		SecurePlayerPrefs.SetString("area_array", GetBackUpData());
	}
	
	public void SetBackupData (string data) {
		SecurePlayerPrefs.SetString("area_array", data);
	}
	
	/// <summary>
	/// Example: openHeight 2 with chzIndex values 0, 4 and -1 gives "2#0@4@-1"; no separator
	/// follows the last value.
	/// </summary>
	public string GetBackUpData () {
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("{0}#", openHeight);

		for (int i = 0; i < areaList.Length; i++) {
			if (i+1 < areaList.Length) {
				sb.AppendFormat("{0}@", areaList[i].chzIndex);
			} else {
				sb.AppendFormat("{0}", areaList[i].chzIndex);
			}
		}
		return sb.ToString ();
	}
	
	/// <summary>
	/// Bit 1 marks, through SetNoti, the area whose care timer ends first. Bit 2 schedules one
	/// local notice for when the longest timer ends, but only if that area is in FIELD.
	/// </summary>
	public void SetNotification () {
		float maxTick = 0f;
		float minTick = float.MaxValue;
		
		Area minArea = null;
		Area maxArea = null;
		
		for (int i = 0; i < areaList.Length; i++) {
			if (areaList[i].IsEmpty() || areaList[i].cheeze.careTick <= 0) {
				continue;
			}
			if ((notiType & 0x01) == 0x01 && minTick > areaList[i].cheeze.careTick) {
				minTick = areaList[i].cheeze.careTick;
				minArea = areaList[i];
			}
			if ((notiType & 0x02) == 0x02 && maxTick < areaList[i].cheeze.careTick) {
				maxTick = areaList[i].cheeze.careTick;
				maxArea = areaList[i];
			}
		}
		
		if ((notiType & 0x01) == 0x01 && minArea != null) {
			minArea.SetNoti();
		}
		
		if ((notiType & 0x02) == 0x02 && maxArea != null) {
			BonusManager.Bonus bonus = BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_STACK);
			float realTick = 0f;
			if (bonus.IsActive()) {
				realTick += bonus.effectTick;
			}
			// Converts the remaining care into seconds: 20 s of bonus plus careTick 90 at factor
			// 0.9 gives 120 s.
			realTick += maxArea.cheeze.careTick / ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_STACK).effectAmount;
			if (maxArea.cheeze.status == Cheeze.STATUS_TYPE.FIELD) {
				string title = ScriptLocalization.Get("noti_condition_title");
				string desc = ScriptLocalization.Get("noti_condition_description_all");
				SA.Common.Util.SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification(title, desc, (int)realTick);
			}
		}
	}
}

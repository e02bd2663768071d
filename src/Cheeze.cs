/*
 * Drives one pet character: its Spine body animation, the notify and interact overlay skeletons,
 * and the state that gets saved for it. Update moves it along local x toward goalX while a walk
 * clip plays, then switches to the clip its animType calls for. SpineAnimationComplete counts
 * finished loops against animCount to chain the next clip, so every caller that starts a looping
 * clip also sets animCount and animType. SetStatus only shows or hides the renderer, so status
 * changes are followed by SetAnimation to refresh clips and overlays. ParseData and StringData
 * turn the saved fields into one '@'-separated record and back.
 */
using DarkTonic.MasterAudio;
using I2.Loc;
using System;
using System.Text;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Cheeze : MonoBehaviour {
    /// <summary>
    /// Saved as its integer value in field 2 of the record.
    /// </summary>
    public enum CONDITION_TYPE {
        STRESS,
        DISEASE,
        DIRTY,
        HUNGER,
        COUNT
    }

    /// <summary>
    /// Saved as its integer value in field 1 of the record; ADVENTURE hides the renderer through
    /// SetStatus.
    /// </summary>
    public enum STATUS_TYPE {
        FIELD,
        CARE,
        ADVENTURE
    }

    /// <summary>
    /// WALK, PRODUCT and ADV_PICK let Update move the body toward goalX. CARE makes
    /// SpineAnimationComplete run the care sequence instead of the normal clip chain.
    /// </summary>
    enum ANIM_TYPE {
        IDLE,
        WALK,
        PRODUCT,
        CARE,
        ADV_PICK
    }

    public int level;
    public STATUS_TYPE status;
    public CONDITION_TYPE condition;
    public SkeletonAnimation notify;
    public SkeletonAnimation interact;
    /// <summary>
    /// Written with one decimal place by StringData, so 12.34 is saved as 12.3.
    /// </summary>
    public float careTick;
    public string chzName;
    public int costume;
    public int nametag;
    public int house;
    public int floor;
    public int deco;
    public bool haveQuest;

    /// <summary>
    /// How many loops the current looping clip must finish before SpineAnimationComplete moves on;
    /// it is compared with the loopCount Spine passes in.
    /// </summary>
    private int animCount;
    private ANIM_TYPE animType;
    /// <summary>
    /// Local x target for walking; the edges used are -0.47 and 0.47, and the centre is 0.
    /// </summary>
    private float goalX;

    public SkeletonAnimation spine;
    public bool badgeLvUp;
    public bool badgeBook;
    public bool isShared;
    [HideInInspector]
    public Transform localTransform;
    [HideInInspector]
    public string[] animClip = new string[]{
        "idle_01",
        "idle_02",
        "idle_03",
        "idle_04",
        "pd_001",
        "quest",
        "reaction",
        "cheers",
        "condition"
    };
    [HideInInspector]
    public int currentClip;


    /// <summary>
    /// True only when the UI is in PET mode and the focused area's cheeze is this very instance,
    /// compared by instance ID.
    /// </summary>
    private bool isPetMode
    {
        get
        {
            if (UIController.instance.uiMode != UIController.UI_MODE.PET)
            { 
                return false;
            }
            if(UIController.instance.focusArea.cheeze == null)
            {
                return false;
            }
            return UIController.instance.focusArea.cheeze.GetInstanceID() == GetInstanceID();
        }
    }

    /// <summary>
    /// Caches the skeleton and transform that every other method uses, then applies the default
    /// state.
    /// </summary>
    void Awake()
    {
        spine = GetComponent<SkeletonAnimation>();
        localTransform = transform;
        Reset();
    }
    public void Reset() {
        animType = ANIM_TYPE.IDLE;
        // Turning the component off stops Update from running until something sets enabled again.
        enabled = false;
        level = 1;
        status = STATUS_TYPE.FIELD;
        condition = CONDITION_TYPE.STRESS;
        careTick = 0f;
        costume = 1;
        // Random.Range with ints leaves out the upper bound, so each of these three fields gets
        // -1, -2 or -3.
        nametag = -UnityEngine.Random.Range(1, 4);
        house = -UnityEngine.Random.Range(1, 4);
        floor = -UnityEngine.Random.Range(1, 4);
        deco = 0;
        badgeLvUp = true;
        badgeBook = true;
    }
    /// <summary>
    /// Hooks the Spine callbacks here, after Awake has assigned spine.
    /// </summary>
    void Start() {
        spine.state.Event += SpineAnimationEvent;
        spine.state.Complete += SpineAnimationComplete;
    }

    void Update() {

        // While the product bonus is active, clips whose name contains "pd", such as pd_001, play
        // at double speed.
        if (BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_PRODUCT).IsActive() && spine.AnimationName != null && spine.AnimationName.Contains("pd"))
        {
            spine.state.TimeScale = 2;
        } else
        {
            spine.state.TimeScale = 1;

        }

        // Movement and arrival handling happen only on the field and only while no quest is shown.
        if(status == STATUS_TYPE.FIELD && !haveQuest)
		{
			if(animType == ANIM_TYPE.WALK || animType == ANIM_TYPE.PRODUCT || animType == ANIM_TYPE.ADV_PICK) {
				float diffX = goalX - localTransform.localPosition.x;
				
				// Steps 0.5 units per second toward goalX and stops within 0.01; at 60 fps each
				// step is about 0.0083, so walking from 0.47 to 0 takes close to a second.
				if(Mathf.Abs(diffX) > 0.01f && spine.AnimationName.Contains("walk")) {
					localTransform.localPosition += new Vector3(0.5f * Time.deltaTime * (diffX > 0 ? 1 : -1), 0);
				}
				else if(animType == ANIM_TYPE.WALK) {
					PlayIdleAnimation();
				} else if(animType == ANIM_TYPE.PRODUCT) {
					spine.state.SetAnimation(0, "pd_001", true);
					animCount = 2;
					animType = ANIM_TYPE.IDLE;
				} else if(animType == ANIM_TYPE.ADV_PICK) {
					Area area = AreaManager.instance.FindCheeze(this);
					// Once the adventure group is hidden, PlayRandomAnimation replaces ADV_PICK
					// with WALK or IDLE.
					if(!area.advGroup.gameObject.activeSelf) {
						PlayRandomAnimation();
					} else if(area.advPick.activeSelf && spine.AnimationName != null && !spine.AnimationName.Equals("cheers")) {
						spine.state.SetAnimation(0, "cheers", true);
					} else if (!area.advPick.activeSelf && spine.AnimationName != null && !spine.AnimationName.Equals("quest")) {
						spine.state.SetAnimation(0, "quest", true);
					}
				}
			}
		}
    }

    /// <summary>
    /// Changes only the status and the renderer's visibility; callers follow it with SetAnimation
    /// to update the clips.
    /// </summary>
    public void SetStatus(STATUS_TYPE _status) {
        status = _status;
        switch(status) {
            case STATUS_TYPE.FIELD:
                if (!GetComponent<Renderer>().enabled)
                {
                    GetComponent<Renderer>().enabled = true;
                }
                break;
            case STATUS_TYPE.CARE:
                if (!GetComponent<Renderer>().enabled)
                {
                    GetComponent<Renderer>().enabled = true;
                }
                break;
            case STATUS_TYPE.ADVENTURE:
                if (GetComponent<Renderer>().enabled)
                {
                    GetComponent<Renderer>().enabled = false; 
                }
                break;
        }
    }

    public void SetCondition(CONDITION_TYPE _condition) {
        // The status becomes CARE before the condition is stored, so SetAnimation shows the
        // condition overlay.
        SetStatus(STATUS_TYPE.CARE);
        condition = _condition;
        SetAnimation();
    }

	/// <summary>
	/// Skips everything when the requested skin is already on.
	/// </summary>
	public void SetCostume(string skinName) {
        try
        {
            if (spine.skeleton.skin.name.Equals(skinName))
                return;
            spine.skeleton.SetSkin(skinName);
        }
        catch (System.Exception e)
        {
            costume = 1;
            spine.skeleton.SetSkin("costume_001");
            Debug.LogError(e.ToString());
        }
		// Resets to the setup pose and restarts the current clip so the new skin's attachments
		// show at once.
		spine.skeleton.SetToSetupPose();
		if(spine.AnimationName != null && spine.AnimationName.Length > 0) {
			spine.state.SetAnimation(0, spine.AnimationName, true);
		}
    }

    /// <summary>
    /// Chooses the resting clip in priority order: quest, then idle_04 in pet or pub view, then
    /// cheers under a product bonus, and otherwise a walk to the centre for pd_001.
    /// </summary>
    public void PlayIdleAnimation() {
		animType = ANIM_TYPE.IDLE;
        if (haveQuest)
        {
            spine.state.SetAnimation(0, "quest", true);
        }
        else
        {
            if (isPetMode || UIController.instance.uiMode == UIController.UI_MODE.PUB)
            { 
                spine.state.SetAnimation(0, "idle_04", true);
                animCount = 2;
            }
            else if (BonusManager.instance.GetBonus(BonusManager.TYPE.PLAYER_PRODUCT).IsActive() || BonusManager.instance.GetBonus(BonusManager.TYPE.AUTO_PRODUCT).IsActive())
            {
                spine.state.SetAnimation(0, "cheers", true);
                animCount = 1;
            }
            else
            {
                // PRODUCT mode makes Update start pd_001 once the walk reaches x = 0.
                animType = ANIM_TYPE.PRODUCT;
                goalX = 0f;
                // Uses the same 0.01 tolerance as Update, so a cheeze already at the centre starts
                // pd_001 without walking.
                if (Mathf.Abs(localTransform.localPosition.x) < 0.01f)
                {
                    spine.state.SetAnimation(0, "pd_001", true);
                    animCount = 2;
                    animType = ANIM_TYPE.IDLE;
                }
                else if (localTransform.localPosition.x < goalX)
                {
                    spine.state.SetAnimation(0, "walk_r", true);
                }
                else
                {
                    spine.state.SetAnimation(0, "walk_l", true);
                }
                animCount = 1;
            }
        }
    }

    /// <summary>
    /// Draws rand from 0 to 99: below 20 gives idle_01 for 3 loops, 20 to 39 idle_02 for 5, 40 to
    /// 59 idle_03 for 10, and 60 to 99 a walk. With rand = 47 it plays idle_03 for 10 loops.
    /// </summary>
    public void PlayRandomAnimation() {
        string clip = null;
        try
        {
            int rand = UnityEngine.Random.Range(0, 100);
            if (UIController.instance.uiMode == UIController.UI_MODE.PUB)
            {
                // In pub view rand stays below 60, so no walk is chosen and each idle clip has the
                // same chance.
                rand = UnityEngine.Random.Range(0, 60);
            }
            if (rand < 20)
            {
                clip = "idle_01";
                animCount = 3;
            }
            else if (rand < 40)
            {
                clip = "idle_02";
                animCount = 5;
            }
            else if (rand < 60)
            {
                clip = "idle_03";
                animCount = 10;
            }
            else if (rand < 100)
            {
                clip = "walk";
            }

            if (clip.Equals("walk"))
            {
                animType = ANIM_TYPE.WALK;
                // Farther than 0.155 from the centre, it walks either to the centre or to the
                // opposite edge, so from x = 0.3 the goal is 0 or -0.47. Nearer the centre, it
                // goes to one edge or the other.
                if(Mathf.Abs(localTransform.localPosition.x) > 0.155f)
                {
                    goalX = UnityEngine.Random.Range(0, 2) == 0 ? (localTransform.localPosition.x > 0 ? -0.47f: 0.47f) : 0;
                }
                else
                {
                    goalX = UnityEngine.Random.Range(0, 2) == 0 ? -0.47f : 0.47f;
                }

                if (localTransform.localPosition.x < goalX)
                {
                    spine.state.SetAnimation(0, "walk_r", true);
                }
                else
                {
                    spine.state.SetAnimation(0, "walk_l", true);
                }

            }
            else
            {
                animType = ANIM_TYPE.IDLE;
                spine.state.SetAnimation(0, clip, true);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
            animType = ANIM_TYPE.IDLE;
            animCount = 3;
            spine.state.SetAnimation(0, "idle_01", true);
        }
       
    }

    /// <summary>
    /// A Spine event whose string form is "product" collects seeds, and only while the cheeze is on
    /// the field.
    /// </summary>
    public void SpineAnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if(status == STATUS_TYPE.FIELD && e.ToString().Equals("product")) { 
			SeedManager.instance.CollectSeedFromCheeze(this);
		}
	}

	/// <summary>
	/// While sharing, no clip changes here. In ADV_PICK mode, Update handles the clips instead.
	/// </summary>
	public void SpineAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
        if (ShareScript.instance.isSharing)
            return;
        if(animType == ANIM_TYPE.ADV_PICK) {
			return;
		}
        // Care sequence: once animCount loops finish, hunger goes from condition to idle_03 for
        // three loops and then to cheers. Every other condition goes straight to cheers. Both play
        // the clear sound, and the switch to IDLE hands the cheers clip back to the normal chain.
        if(animType == ANIM_TYPE.CARE) { 
			if(loopCount >= animCount) {
				if(condition == CONDITION_TYPE.HUNGER) {
					if(state.GetCurrent(trackIndex).animation.name.Equals("condition")) {
						state.SetAnimation(0, "idle_03", true);
						animCount = 3;
					} else if(state.GetCurrent(trackIndex).animation.name.Equals("idle_03")) {
						MasterAudio.PlaySoundAndForget("interaction_clear");
						state.SetAnimation(0, "cheers", true);
						animCount = 3;
						animType = ANIM_TYPE.IDLE;
                    }
				} else {
					MasterAudio.PlaySoundAndForget("interaction_clear");
					state.SetAnimation(0, "cheers", true);
                    animCount = 3;
					animType = ANIM_TYPE.IDLE;
                }
			}
			return;
		}
        // Normal chain: after animCount loops, idle_04 leads to a random clip and the others lead
        // back to PlayIdleAnimation. The quest clip is left only once haveQuest is false, whatever
        // the loop count. Walk clips aren't matched, so walking ends only through Update.
        if (state.GetCurrent(trackIndex).animation.name.Equals("idle_01") &&
           loopCount >= animCount )
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("idle_02") && loopCount >= animCount )
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("idle_03") && loopCount >= animCount )
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("idle_04") && loopCount >= animCount )
        {
            PlayRandomAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("pd_001") && loopCount >= animCount)
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("reaction") && loopCount >= animCount )
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("cheers") && loopCount >= animCount)
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("quest") && !haveQuest)
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("cheers") && loopCount >= animCount)
        {
            PlayIdleAnimation();
        }
        else if (state.GetCurrent(trackIndex).animation.name.Equals("reaction") && loopCount >= animCount)
        {
            PlayIdleAnimation();
        }
    }

    /// <summary>
    /// A shown quest takes precedence over status. The notify overlay shows "quest" for this area's
    /// NOTICE quests, then "reward" for its NOTICE bonuses, and the later call replaces the earlier
    /// one on track 0.
    /// </summary>
    public void SetAnimation() { 
		if(haveQuest)
		{
			animType = ANIM_TYPE.IDLE;
			spine.state.SetAnimation(0, "quest", true); 
            notify.gameObject.SetActive(true);

			QuestManager.Quest[] list = QuestManager.instance.GetList(); 
			foreach(var item in list) {
				if(item.status == QuestManager.STATUS.NOTICE && AreaManager.instance.GetArea(item.areaIndex).cheeze.GetInstanceID() == GetInstanceID()) {
					notify.state.SetAnimation(0, "quest", true);
				}
			}

			BonusManager.Bonus[] bonusList = BonusManager.instance.GetList();
			foreach(var item in bonusList) {
				if(item.status == BonusManager.STATUS.NOTICE && AreaManager.instance.GetArea(item.areaIndex).cheeze.GetInstanceID() == GetInstanceID()) {
					notify.state.SetAnimation(0, "reward", true);
				}
			}

			return;
		}
		switch(status) {
			case STATUS_TYPE.FIELD:
                // With the area's adventure group showing, the cheeze walks to the centre in
                // ADV_PICK mode, where Update picks cheers or quest.
                if (AreaManager.instance.FindCheeze(this).advGroup.gameObject.activeSelf)
                {
                    goalX = 0;
                    if (localTransform.localPosition.x < goalX)
                    {
                        spine.state.SetAnimation(0, "walk_r", true);
                    }
                    else
                    {
                        spine.state.SetAnimation(0, "walk_l", true);
                    }
                    animType = ANIM_TYPE.ADV_PICK;

                }
                
				// In pub view a random clip replaces whatever was chosen above, including the
				// ADV_PICK walk.
				if(UIController.instance.uiMode == UIController.UI_MODE.PUB) {
					PlayRandomAnimation();
				} 
				notify.gameObject.SetActive(false);
				break;
			// Care shows the condition on the notify overlay while the body plays the shared
			// condition clip.
			case STATUS_TYPE.CARE:
				interact.gameObject.SetActive(false);
				notify.gameObject.SetActive(true);
				switch(condition) {
					case CONDITION_TYPE.STRESS:
						notify.state.SetAnimation(0, "stress", true);
                        spine.state.SetAnimation(0, "condition", true);
						break;
					case CONDITION_TYPE.DISEASE:
						notify.state.SetAnimation(0, "disease", true);
                        spine.state.SetAnimation(0, "condition", true);
						break;
					case CONDITION_TYPE.DIRTY:
						notify.state.SetAnimation(0, "dirty", true);
                        spine.state.SetAnimation(0, "condition", true);
						break;
					case CONDITION_TYPE.HUNGER:
						notify.state.SetAnimation(0, "hunger", true);
                        spine.state.SetAnimation(0, "condition", true);
						break;
				}
				break;
			case STATUS_TYPE.ADVENTURE:
				interact.gameObject.SetActive(false);
				notify.gameObject.SetActive(true);
				// The notify overlay shows adventure_clear only when this area's adventure has
				// reached END. In pub view the cheeze is shrunk to 0.7; otherwise it is moved to x
				// = 0.
				AdventureManager.Adventure adv = AdventureManager.instance.FindArea(AreaManager.instance.FindCheeze(this));
				if(adv != null && adv.state == AdventureManager.Adventure.STATE.END) {
					notify.state.SetAnimation(0, "adventure_clear", true);
				} else {
					notify.state.SetAnimation(0, "adventuring", true);
				}
                if (UIController.instance.uiMode == UIController.UI_MODE.PUB)
                {
                    localTransform.localScale = new Vector3(0.7f, 0.7f);
                }
                else
                {
                    localTransform.localPosition = new Vector2(0, localTransform.localPosition.y);
                }
				break;
		}
	}

	/// <summary>
	/// IDLE mode lets SpineAnimationComplete return to the idle choice after count loops of cheers.
	/// </summary>
	public void PlayCheers(int count) {
		animType = ANIM_TYPE.IDLE;
		spine.state.SetAnimation(0, "cheers", true); 
        animCount = count;
	}

	/// <summary>
	/// On first use, loads the default name from the term "&lt;object name&gt;_defaultname", for
	/// example chz_001_defaultname, and stores it in chzName, so StringData saves it from then on.
	/// </summary>
	public String GetName() {
		if (string.IsNullOrEmpty(chzName)) {
			chzName = LocalizationManager.GetTermTranslation (string.Format ("{0}_defaultname", localTransform.name));
		}
		return chzName;
	}

    /// <summary>
    /// Adventure comes before care. A field status, or a care status whose condition has no case,
    /// gives the "good" text.
    /// </summary>
    public String GetConditionName() {
        if (status == STATUS_TYPE.ADVENTURE)
        {
            return LocalizationManager.GetTermTranslation("pet_condition_adventure"); 
        }
        else if(status == STATUS_TYPE.CARE)
        {
            switch (condition)
            {
                case CONDITION_TYPE.STRESS:
                    return LocalizationManager.GetTermTranslation("pet_condition_stress");

                case CONDITION_TYPE.DISEASE:
                    return LocalizationManager.GetTermTranslation("pet_condition_disease");

                case CONDITION_TYPE.DIRTY:
                    return LocalizationManager.GetTermTranslation("pet_condition_dirty");

                case CONDITION_TYPE.HUNGER:
                    return LocalizationManager.GetTermTranslation("pet_condition_hunger");
            }
        }
        return LocalizationManager.GetTermTranslation("pet_condition_good");
    }

	public void SetName(string _name) {
		chzName = _name;
	}

	/// <summary>
	/// The achievement is counted even during care, but then the clip is left alone.
	/// </summary>
	public void Fork(bool isFull) {
		AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_FORK).Doing(Unit.one);
		if(animType == ANIM_TYPE.CARE) {
			return;
		}
		TrackEntry t = spine.state.GetCurrent(0);
		if(isFull) {
			if(t != null) {
				if(t.animation.name.Equals("cheers")) {
					// Extends a cheers already playing: n is the number of loops done so far, and
					// animCount becomes n + 2. With Time 2.5 and EndTime 1, n is 2 and cheers runs
					// until loop 4 finishes.
					int n = (int)(t.Time / t.EndTime);
					animCount = n < 1 ? 2 : n + 2;
				} else {
					spine.state.SetAnimation(0, "cheers", true);
                    animCount = 2;
				}
			}
		} else {
            // A partial feed leaves cheers alone, extends a running reaction the same way, and
            // otherwise plays reaction for one loop. With no current track, nothing changes.
            if (t != null)
            {
                if (t.animation.name.Equals("cheers"))
                {
                    return;
                }
                else if (t.animation.name.Equals("reaction"))
                {
                    int n = (int)(t.Time / t.EndTime);
                    animCount = n < 1 ? 2 : n + 2;
                }
                else
                {
                    spine.state.SetAnimation(0, "reaction", true);
                    animCount = 1;
				}
			}
		}
	}

	/// <summary>
	/// The lv_up overlay and cheers play only on the field in PET view. Level-up quests advance
	/// only when their area holds this cheeze. The result is always true.
	/// </summary>
	public bool LevelUp() {
		if(status == STATUS_TYPE.FIELD) {
			if(UIController.instance.uiMode == UIController.UI_MODE.PET) {
				interact.gameObject.SetActive(true);
				interact.state.SetAnimation(0, "lv_up", false);
                spine.state.SetAnimation(0, "cheers", true);
                animCount = 2;
			}
		}
        QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
		if(quest != null) {
			if(quest.type == QuestManager.TYPE.CHEEZE_LEVELUP_1 || quest.type == QuestManager.TYPE.CHEEZE_LEVELUP_10) {
				if(AreaManager.instance.GetArea(quest.areaIndex).cheeze.GetInstanceID() == GetInstanceID()) {
					quest.Doing(1);
				}
			}
		}
		return true;
	}

	public void SendAdventure() {
		SetStatus(STATUS_TYPE.ADVENTURE);
		SetAnimation();
		QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
		// The quest counts when the quest's area and this cheeze's area give the same index / 3,
		// so areas 3, 4 and 5 all give 1.
		if(quest != null && quest.type == QuestManager.TYPE.ADVENTURE_SEND_LINE && quest.areaIndex / 3 == AreaManager.instance.FindCheeze(this).areaIndex / 3) {
			quest.Doing(1);
		}
		AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_ADVENTURE).Doing(Unit.one);
	}

	/// <summary>
	/// Does nothing outside care. Plays the care overlay once and a body clip whose loop count
	/// depends on the condition. It then sets CARE mode, moves the status to FIELD and refreshes
	/// the clips, which hides the notify overlay; SpineAnimationComplete finishes the sequence.
	/// </summary>
	public void Care() {
		if(status == STATUS_TYPE.CARE) {
			interact.gameObject.SetActive(true);
            spine.state.ClearTracks();
			switch(condition) {
				case CONDITION_TYPE.STRESS:
					interact.state.SetAnimation(0, "stress", false);
					spine.state.SetAnimation(0, "reaction", true);
                    animCount = 4;
                    break;
				case CONDITION_TYPE.DISEASE:
					interact.state.SetAnimation(0, "disease", false);
					spine.state.SetAnimation(0, "condition", true);
                    animCount = 3;
                    break;
				case CONDITION_TYPE.DIRTY:
					interact.state.SetAnimation(0, "dirty", false);
					spine.state.SetAnimation(0, "reaction", true);
                    animCount = 6;
                    break;
				case CONDITION_TYPE.HUNGER:
					interact.state.SetAnimation(0, "hunger", false);
					spine.state.SetAnimation(0, "condition", true);
                    animCount = 3;
                    break;
			}
			animType = ANIM_TYPE.CARE;
			SetStatus(STATUS_TYPE.FIELD);
			SetAnimation();
		}
	}

	public void NextClip() {
		// Wraps around, so after index 8 it goes back to idle_01.
		currentClip = (currentClip + 1) % animClip.Length;
		spine.state.SetAnimation(0, animClip[currentClip], true);
    }

	/// <summary>
	/// Loads "&lt;object name&gt;/icon_&lt;object name&gt;" from Resources, for example
	/// chz_001/icon_chz_001; Resources.Load returns null when nothing is found.
	/// </summary>
	public Sprite GetIconImage() {
		return Resources.Load<Sprite> (string.Format ("{0}/icon_{0}", localTransform.name));
	}

	/// <summary>
	/// Record order matches StringData: level, status, condition, careTick, costume, nametag,
	/// house, floor, deco, badgeLvUp, badgeBook, isShared, name. A field that is missing or won't
	/// parse falls back to a default; here the two badges default to false, not to Reset's true.
	/// </summary>
	public void ParseData(string data) {
        enabled = false;
        String[] strings = data.Split(new char[] { '@' }, 13);

		if(strings.Length < 1 || !int.TryParse(strings[0], out level)) {
			level = 1;
		}
		if(strings.Length > 1) {
			int stat = 0;
			// TryParse leaves 0 on failure, so unreadable text becomes FIELD, and the enum cast
			// does no range check. Without this field, status stays as it was.
			int.TryParse(strings[1], out stat);
			SetStatus((STATUS_TYPE)stat);
		}
		if(strings.Length > 2) {
			int cond;
			int.TryParse(strings[2], out cond);
			condition = (CONDITION_TYPE)cond;
		}
		if(strings.Length < 4 || !float.TryParse(strings[3], out careTick)) {
			careTick = 0;
		}
		if(strings.Length < 5 || !int.TryParse(strings[4], out costume)) {
			costume = 1;
		}
		if(strings.Length < 6 || !int.TryParse(strings[5], out nametag)) {
			nametag = -UnityEngine.Random.Range(1, 4);
		}
		if(strings.Length < 7 || !int.TryParse(strings[6], out house)) {
			house = -UnityEngine.Random.Range(1, 4);
		}
		if(strings.Length < 8 || !int.TryParse(strings[7], out floor)) {
			floor = -UnityEngine.Random.Range(1, 4);
		}
		if(strings.Length < 9 || !int.TryParse(strings[8], out deco)) {
			deco = 0;
		}
		if(strings.Length < 10 || !bool.TryParse(strings[9], out badgeLvUp)) {
			badgeLvUp = false;
		}
		if(strings.Length < 11 || !bool.TryParse(strings[10], out badgeBook)) {
			badgeBook = false;
		}
        if (strings.Length < 12 || !bool.TryParse(strings[11], out isShared))
        {
            isShared = false;
        }
        // The name is the last field, so the split stops at index 12 and a name keeps any '@'.
        if (strings.Length > 12 && !string.IsNullOrEmpty (strings [12])) {
			chzName = strings [12];
		} else if (SecurePlayerPrefs.HasKey (string.Format ("{0}_username", localTransform.name))) {
			chzName = SecurePlayerPrefs.GetString (string.Format ("{0}_username", localTransform.name), string.Empty);
			
		}
	}

	public string StringData() {
		StringBuilder builder = new StringBuilder ();
		builder.AppendFormat ("{0}@{1}@{2}@{3:F1}@", level, (int)status, (int)condition, careTick);
        builder.AppendFormat("{0}@{1}@{2}@{3}@{4}@{5}@{6}@{7}@{8}", costume, nametag, house, floor, deco, badgeLvUp, badgeBook, isShared, chzName);
		return builder.ToString ();
	}
}

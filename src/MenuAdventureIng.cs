/*
 * Drives the screen for an adventure that is under way. Each frame, Update reads the
 * AdventureManager.Adventure passed to ShowAdventure and copies its state into text, sliders,
 * scrolling backgrounds and Spine animations: stage, remaining time, buffs, enemy HP, move and
 * idle ticks, and battle timing. Taps arrive through ButtonCallback, which filters them, fills the
 * fever gauge, turns on a buff when the gauge is full and applies tap damage through
 * adventure.HitEnemy. A helper cheeze is offered at the time held in adventure.helperEvent: Update
 * picks it and slides the horn button across, ActiveHelper brings it in, and Update then runs its
 * attacks and its exit. Once the adventure reaches END, the party walks to the end marks and the
 * result menu opens after two seconds.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

public class MenuAdventureIng : MonoBehaviour
{
    /// <summary>
    /// Null until ShowAdventure runs, and Update does nothing while it is null. EnemyHit and
    /// EnemyClear compare its index with the index of the adventure that raised the event.
    /// </summary>
    private AdventureManager.Adventure adventure;

    public Sprite[] advIcons;
    public Image stageIcon;
    public Text stageText;
    public Text timeText;
    public Text enemyNameText;
    public Text enemyHpText;
    public Slider enemyHpSlider;
    public Slider feverSlider;
    public Text rewardSeedText;
    public Text chzAtkText;
    public Text tapAtkText;
    /// <summary>
    /// Indexed the same way as adventure.buff. The parent object of each entry is shown or hidden,
    /// not the Text itself.
    /// </summary>
    public Text[] buffText;
    public RawImage[] background;
    /// <summary>
    /// ingPosition and endPosition are parallel to chzSpine: one mark per party slot for the battle
    /// and one for the finish walk.
    /// </summary>
    public Transform[] ingPosition;
    public Transform[] endPosition;
    public SkeletonAnimation[] chzSpine;
    public SkeletonGraphic enemySpine;
    public SkeletonGraphic hitSpine;
    public Animator hitEffect;
    public Animator defeatEffect;
    public Animator feverIconEffect;
    /// <summary>
    /// Entries 0 to areaList.Count-1 belong to the party and entry 3 to the helper, so this array
    /// needs at least four entries.
    /// </summary>
    public Animator[] feverChzEffect;
    public Button helpIcon;
    public Animator helpAnimator;
    public List<FxSeed> fxSeed;

    /// <summary>
    /// helperCheeze is the area whose cheeze is offered as helper; it is null when no area
    /// qualified.
    /// </summary>
    private Area helperCheeze;
    /// <summary>
    /// Seconds the helper still stays on the field. It only counts down after the helper has walked
    /// in past x = -230.
    /// </summary>
    private float helperTime;
    /// <summary>
    /// Battle seconds the helper has accumulated; they run at double speed while buff 2 is active.
    /// </summary>
    private float helperBattle;
    /// <summary>
    /// Number of helper attacks already applied, subtracted from helperBattle to get the position
    /// in the current cycle.
    /// </summary>
    private int helperAttack;
    /// <summary>
    /// True only when the helper object is active, it still has time left and it has reached its
    /// fighting spot.
    /// </summary>
    private bool isHelperReady { get { return helperSpine.isActiveAndEnabled && helperTime > 0f && helperSpine.transform.localPosition.x > -230f; } }
    public SkeletonGraphic helperSpine;

    /// <summary>
    /// Scene index from 0 to 8, derived from the stage. It picks the background textures and the
    /// advIcons entry, and modulo 3 it picks the enemy set. It starts at 0, so ChangeAdventure only
    /// reloads assets when the computed scene differs from the last one applied.
    /// </summary>
    private int adventureIdx;
    /// <summary>
    /// One seed image per party slot, plus index 3 for the helper.
    /// </summary>
    public Image[] chzSeed;

    public Transform tapDmgTransform;
    /// <summary>
    /// Pool of floating damage numbers built from the children of tapDmgTransform and reused in
    /// ring order through tapDmgIdx.
    /// </summary>
    private CanvasGroup[] tapDmgGroup;
    private Text[] tapDmgText;
    private Color tapDmgTextColor;
    private int tapDmgIdx;

    public CanvasGroup fadeGroup;
    public CanvasGroup finishGroup;
    /// <summary>
    /// Seconds spent in the END state. The value is also written straight into finishGroup.alpha.
    /// </summary>
    private float finishTimer;
    /// <summary>
    /// Seconds since the last tap that was accepted; compared with Const.Touch_Delay.
    /// </summary>
    private float touchDelay;
    /// <summary>
    /// Cached only for the tap-attack label. ButtonCallback computes its own local value with the
    /// same formula.
    /// </summary>
    private Unit tapDamage;

    private void Awake()
    {
        // Every child of tapDmgTransform needs both a CanvasGroup and a Text, since the two arrays
        // are filled index by index.
        tapDmgGroup = new CanvasGroup[tapDmgTransform.childCount];
        tapDmgText = new Text[tapDmgTransform.childCount];
        for (int i = 0; i < tapDmgTransform.childCount; ++i) {
            tapDmgGroup[i] = tapDmgTransform.GetChild(i).GetComponent<CanvasGroup>();
            tapDmgText[i] = tapDmgTransform.GetChild(i).GetComponent<Text>();
        }

        tapDmgIdx = 0;
        // Base yellow for the damage text. Update subtracts green from it in proportion to the
        // fade alpha.
        tapDmgTextColor = new Color(1.0f, 0.9411765f, 0);
    }

    private void OnDisable()
    {
        // Switches the music back to the main playlist when the screen closes. ShowAdventure
        // switches it to the adventure track.
        MasterAudio.TriggerPlaylistClip("main");
    }

    public void ShowAdventure(AdventureManager.Adventure _adventure)
    {
        MasterAudio.TriggerPlaylistClip("adven_bgm");
        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.MENU_ADV_ING);
        adventure = _adventure;
        // Runs before the party setup so that adventureIdx is current when the enemy asset is
        // loaded below.
        ChangeAdventure();

        for (int i = 0; i < chzSeed.Length; ++i) {
            chzSeed[i].gameObject.SetActive(false);
        }
        // A slot is filled only when the adventure has a party member for it. The skeleton data
        // and skin are copied from that area's cheeze, and the other slots are hidden together
        // with their position marks.
        for (int i = 0; i < chzSpine.Length; ++i) {
            if (i < adventure.areaList.Count) {
                chzSpine[i].gameObject.SetActive(true);
                chzSpine[i].skeletonDataAsset = adventure.areaList[i].cheeze.spine.skeletonDataAsset;
                chzSpine[i].Initialize(true);
                chzSpine[i].skeleton.SetSkin(adventure.areaList[i].cheeze.spine.skeleton.skin.name);
                chzSpine[i].skeleton.SetToSetupPose();
                chzSeed[i].sprite = SeedManager.instance.GetSeedImage(adventure.areaList[i].cheeze);
                ingPosition[i].gameObject.SetActive(true);
                endPosition[i].gameObject.SetActive(true);
            }
            else {
                chzSpine[i].gameObject.SetActive(false);
                ingPosition[i].gameObject.SetActive(false);
                endPosition[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < fxSeed.Count; ++i) {
            fxSeed[i].Reset();
        }

        // Fever counts as on when any buff still has effectTick above zero.
        bool isFever = false;
        for (int i = 0; i < adventure.buff.Length; ++i) {
            if (adventure.buff[i].effectTick > 0f) {
                isFever = true;
                break;
            }
        }

        // Entry 3 is the helper's effect. "_out" played at normalized time 1 jumps straight to the
        // end of the out animation instead of playing it.
        if (isFever) {
            for (int i = 0; i < adventure.areaList.Count; ++i) {
                feverChzEffect[i].Play("AdvenChzFeverEffect_ing", -1, 0f);
            }
            feverChzEffect[3].Play("AdvenChzFeverEffect_ing", -1, 0f);
        }
        else {
            for (int i = 0; i < adventure.areaList.Count; ++i) {
                feverChzEffect[i].Play("AdvenChzFeverEffect_out", -1, 1f);
            }
            feverChzEffect[3].Play("AdvenChzFeverEffect_out", -1, 1f);
        }

        helpIcon.interactable = false;
        // Even helperEvent puts the horn at x = 450 with z = 1, and odd puts it at x = -450 with z
        // = -1. The z value is reused later as the horn's direction of travel and its horizontal
        // scale.
        helpIcon.image.rectTransform.anchoredPosition3D = new Vector3(450 * (adventure.helperEvent % 2 == 0 ? 1 : -1), 110f, (adventure.helperEvent % 2 == 0 ? 1 : -1));

        // On the first stage of each block of ten (1, 11, 21 and so on), the fade stays covering
        // while the move is still in its first part (moveTick above 1.75).
        if ((adventure.stage - 1) % 10 == 0) {
            if (adventure.moveTick > 1.75f) {
                fadeGroup.alpha = 1f;
            }
            else {
                fadeGroup.alpha = 0f;
            }
        }

        finishTimer = 0f;
        finishGroup.alpha = 0f;
        // Places the enemy off to the right at x = 500 until Update positions it during the move.
        enemySpine.transform.localPosition = new Vector3(500f, enemySpine.transform.localPosition.y, enemySpine.transform.localPosition.z);

        // The enemy set cycles through three assets: adventureIdx 4 gives "adventure_02_…". The
        // name key combines the set number with the current skin name.
        enemySpine.skeletonDataAsset = Resources.Load<SkeletonDataAsset>(string.Format("adventure/adventure_{0:D2}_obstacles_SkeletonData", (adventureIdx % 3) + 1));
        enemySpine.material = Resources.Load<Material>(string.Format("adventure/adventure_{0:D2}_obstacles_Material", (adventureIdx % 3) + 1));
        enemySpine.Initialize(true);
        enemyNameText.text = ScriptLocalization.Get(string.Format("adventure_{0:D2}_{1}", (adventureIdx % 3) + 1, enemySpine.Skeleton.Skin.Name));

        feverSlider.value = 0f;

        helperSpine.gameObject.SetActive(false);

        // Tap damage is the product amount of index 0 times the ADV_TAP_ATK artifact multiplier.
        tapDamage = SeedManager.instance.GetProductAmount(0) * ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_TAP_ATK).effectAmount;
    }

    public void ChangeAdventure()
    {
        // Stages 1–10 give 0 and 11–20 give 1, repeating every 90 stages. For stage 95, 94 / 10 =
        // 9, and 9 % 9 = 0.
        int sceneIdx = ((adventure.stage - 1) / 10) % 9;
        if (adventureIdx == sceneIdx) return;
        adventureIdx = sceneIdx;

        // Index 0 gets the "bottom" texture and index 1 the "top" texture. For adventureIdx 2 the
        // path is "adven_bg_top_03".
        for (int i = 0; i < background.Length; ++i) {
            string type = null;
            switch(i) {
                case 0: type = "bottom"; break;
                case 1: type = "top"; break;
            }

            Rect uvRect = background[i].uvRect;
            // Resets the scroll offset to its starting value; Update advances it while the party
            // is moving.
            uvRect.x = -0.3f;
            background[i].uvRect = uvRect;

            background[i].texture = Resources.Load<Texture>(string.Format("adventure/adven_bg_{0}_{1:D2}", type, adventureIdx + 1));
        }

        enemySpine.skeletonDataAsset = Resources.Load<SkeletonDataAsset>(string.Format("adventure/adventure_{0:D2}_obstacles_SkeletonData", (adventureIdx % 3) + 1));
        enemySpine.material = Resources.Load<Material>(string.Format("adventure/adventure_{0:D2}_obstacles_Material", (adventureIdx % 3) + 1));
        enemySpine.Initialize(true);
        enemyNameText.text = ScriptLocalization.Get(string.Format("adventure_{0:D2}_{1}", (adventureIdx % 3) + 1, enemySpine.Skeleton.Skin.Name));

        // advIcons needs one sprite for each of the nine scene indices.
        stageIcon.sprite = advIcons[adventureIdx];
    }

    public void EnemyHit(AdventureManager.Adventure _adventure, int chzIndex)
    {
        if (!isActiveAndEnabled || adventure == null || adventure.index != _adventure.index) return;

        MasterAudio.PlaySoundAndForget("adven_chz_atk");

        // Aligns the hit effect horizontally with the seed of the slot that attacked.
        hitSpine.rectTransform.anchoredPosition = new Vector2(chzSeed[chzIndex].transform.localPosition.x, 0f);
        hitSpine.AnimationState.SetAnimation(0, "hit_weak", false);
        // Clearing the tracks lets the hit animation restart on every hit, and the queued "idle"
        // resumes once it ends.
        enemySpine.AnimationState.ClearTracks();
        enemySpine.AnimationState.SetAnimation(0, "hit_weak", false);
        enemySpine.AnimationState.AddAnimation(0, "idle", true, 0f);
    }

    public void EnemyClear(AdventureManager.Adventure _adventure)
    {
        if (!isActiveAndEnabled || adventure == null || adventure.index != _adventure.index) return;

        // Throws seeds worth the enemy's full HP, split over five seed effects.
        GetSeed(_adventure.enemyData.Hp);

        enemySpine.AnimationState.SetAnimation(0, "clear", false);
        defeatEffect.Play("AdvenMonsterOutExplosion" ,-1 , 0);
        MasterAudio.PlaySoundAndForget("mg_01_bomb");
    }

    private void Update()
    {
        // Counted even outside the ING state, so the first tap after a pause is not held back.
        touchDelay += Time.deltaTime;

        if (adventure != null && adventure.state == AdventureManager.Adventure.STATE.ING) {
            rewardSeedText.text = adventure.rewardSeed.ToUnitString();
            stageText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("adventure_area_stageinfor"), adventure.stage);
            // Shows GetCheezeHp as minutes and seconds; 125.7 becomes "02:05".
            timeText.text = string.Format("{0:D2}:{1:D2}", ((int)adventure.GetCheezeHp()) / 60, ((int)adventure.GetCheezeHp()) % 60);

            for (int i = 0; i < adventure.buff.Length; ++i) {
                if (adventure.buff[i].effectTick > 0f) {
                    if (!buffText[i].isActiveAndEnabled) {
                        buffText[i].transform.parent.gameObject.SetActive(true);
                    }
                    // The remaining time is truncated and one is added, so 0.4 seconds displays as
                    // 1.
                    buffText[i].text = string.Format(LocalizationManager.GetTermTranslation(string.Format("buff_{0}_description", i)), (int)adventure.buff[i].effectTick + 1);
                }
                else {
                    // Only when a buff's label is first hidden: if no buff label is still showing,
                    // every fever effect plays its out animation.
                    if (buffText[i].isActiveAndEnabled) {
                        buffText[i].transform.parent.gameObject.SetActive(false);

                        bool isFever = false;
                        for (int j = 0; j < buffText.Length; ++j) {
                            if (buffText[j].isActiveAndEnabled)
                                isFever = true;
                        }
                        if (!isFever) {
                            for (int j = 0; j < feverChzEffect.Length; ++j) {
                                feverChzEffect[j].Play("AdvenChzFeverEffect_out", -1, 0f);
                            }
                        }
                    }
                }
            }

            // The fever gauge drains continuously; taps in ButtonCallback refill it.
            if (feverSlider.value > 0) {
                feverSlider.value -= Time.deltaTime * Const.Fever_Decrease;
            }

            for (int i = 0; i < tapDmgTransform.childCount; ++i) {
                if (tapDmgGroup[i].alpha > 0f) {
                    // Damage numbers rise 134 units per second and start fading at 5 per second
                    // only after passing y = 20.1. At full alpha the green value is 0.941 − 0.424
                    // = 0.518, an orange that moves back toward yellow as the number fades.
                    if (tapDmgText[i].rectTransform.anchoredPosition.y > 20.1f) {
                        tapDmgGroup[i].alpha -= Time.deltaTime * 5f;
                    }
                    tapDmgText[i].color = tapDmgTextColor - new Color(0f, 0.42352942f, 0f, 0f) * tapDmgGroup[i].alpha;
                    tapDmgText[i].rectTransform.anchoredPosition += new Vector2(0f, 67f * Time.deltaTime * 2f);
                }
            }

            // Shown cheeze attack = chzProduct + bonus. The helper adds its product, doubled under
            // buff 0, and buff 0 also adds chzProduct again. With chzProduct 100, a helper of 40
            // and buff 0 on: 100 + 40 + 40 + 100 = 280.
            Unit helper = Unit.zero;
            if (isHelperReady) {
                helper += helperCheeze.GetProductAmount(0);
                if (adventure.buff[0].effectTick > 0f) {
                    helper += helperCheeze.GetProductAmount(0);
                }
            }
            if (adventure.buff[0].effectTick > 0f) {
                helper += adventure.chzProduct;
            }
            chzAtkText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("adventure_area_chzatk"), (adventure.chzProduct + helper).ToUnitString());

            // The helper variable is reused here to hold the tap damage boosted by buff 1.
            if (adventure.buff[1].effectTick > 0f) {
                helper = tapDamage * 1.5;
                tapAtkText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("adventure_area_tapatk"), helper.ToUnitString());
            }
            else {
                tapAtkText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("adventure_area_tapatk"), tapDamage.ToUnitString());
            }

            // In the last 1.75 ticks of a move the next enemy is set up and slides into place.
            // ChangeAdventure returns early after its first run because the scene index is then
            // unchanged.
            if (adventure.moveTick < 1.75f)
            {
                if ((adventure.stage - 1) % 10 == 0) {
                    ChangeAdventure();
                }

                if (fadeGroup.alpha > 0f) {
                    fadeGroup.alpha -= Time.deltaTime * 4f;
                }

                // A new enemy is rolled only when nothing is playing or the last animation was
                // "clear". Random.Range(1, 10) gives skins 01 to 09.
                if(enemySpine.AnimationState.GetCurrent(0) == null ||
                    enemySpine.AnimationState.GetCurrent(0).Animation.Name.Equals("clear")) {
                    var skinName = string.Format("obstacles_{0:D2}", Random.Range(1, 10));
                    enemyNameText.text = ScriptLocalization.Get(string.Format("adventure_{0:D2}_{1}", (adventureIdx % 3) + 1, skinName));
                    enemySpine.Skeleton.SetSkin(skinName);
                    enemySpine.Skeleton.SetToSetupPose();
                    enemySpine.AnimationState.SetAnimation(0, "idle", true);
                }

                // The enemy's x is 180 + moveTick × 137.2, so it goes from about 420 at moveTick
                // 1.75 down to 180 when the move ends.
                enemySpine.transform.localPosition = new Vector3(180f + adventure.moveTick * 137.2f, enemySpine.transform.localPosition.y, enemySpine.transform.localPosition.z);
            }
            else
            {
                if ((adventure.stage - 1) % 10 == 0) {
                    fadeGroup.alpha += Time.deltaTime * 4f;
                }

                // During the first part of the move the defeated enemy drifts left at 137.2 units
                // per second, the same rate applied to fxSeed below.
                enemySpine.transform.localPosition -= new Vector3(Time.deltaTime * 137.2f, 0f);
            }

            if (adventure.moveTick > 0)
            {
                for (int i = 0; i < chzSpine.Length; ++i) {
                    if (chzSpine[i].gameObject.activeSelf && !chzSpine[i].AnimationName.Equals("walk_r")) {
                        chzSpine[i].state.SetAnimation(0, "walk_r", true);
                    }
                }
                if (isHelperReady && !helperSpine.AnimationState.GetCurrent(0).Animation.Name.Equals("walk_r")) {
                    helperSpine.AnimationState.SetAnimation(0, "walk_r", true);
                }

                // Scrolls the backgrounds by 0.2 UV units per second while moving.
                for (int i = 0; i < background.Length; ++i) {
                    Rect uvRect = background[i].uvRect;
                    uvRect.x += Time.deltaTime * 0.2f;
                    background[i].uvRect = uvRect;
                }

                for (int i = 0; i < fxSeed.Count; ++i) {
                    if (fxSeed[i].state != FxSeed.STATE.STAY) {
                        fxSeed[i].moveX -= 137.2f * Time.deltaTime;
                    }
                }

                // During a move the HP bar shows empty with the next enemy's full HP as the total.
                enemyHpText.text = string.Format("0/{0}", adventure.enemyData.Hp.ToUnitString());
                enemyHpSlider.value = 0;
            }
            else
            {
                enemyHpText.text = string.Format("{0}/{1}", adventure.enemyHp.ToUnitString(), adventure.enemyData.Hp.ToUnitString());
                enemyHpSlider.value = (float)(adventure.enemyHp / adventure.enemyData.Hp).ToRawValue();
            }

            // Idle phase: the party and a helper that has arrived stand with "idle_01".
            if (adventure.moveTick <= 0 && adventure.idleTick > 0)
            {
                for (int i = 0; i < chzSpine.Length; ++i)
                {
                    if (chzSpine[i].gameObject.activeSelf && !chzSpine[i].AnimationName.Equals("idle_01"))
                    {
                        chzSpine[i].state.SetAnimation(0, "idle_01", true);
                    }
                }
                if (isHelperReady && !helperSpine.AnimationState.GetCurrent(0).Animation.Name.Equals("idle_01")) {
                    helperSpine.AnimationState.SetAnimation(0, "idle_01", true);
                }
            }

            // Seeds are hidden whenever the party is moving or idling; they only fly during
            // battle.
            if (adventure.moveTick > 0 || adventure.idleTick > 0)
            {
                for (int i = 0; i < chzSeed.Length; ++i)
                {
                    if (chzSeed[i].gameObject.activeSelf)
                    {
                        chzSeed[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < chzSpine.Length; ++i) {
                    if (chzSpine[i].gameObject.activeSelf) {
                        // Each slot is staggered by 0.3 seconds and offset by
                        // adventure.chzAttack[i]. For battleTime 2.5, slot 1 and chzAttack 2, time
                        // is 0.2: the seed shows at y = -300 − 0.033 × 500 ≈ −316.5.
                        float time = adventure.battleTime - 0.3f * i - adventure.chzAttack[i];
                        if (time > 0.167f && time < 0.467f) {
                            chzSeed[i].gameObject.SetActive(true);
                            chzSeed[i].rectTransform.anchoredPosition = new Vector2(chzSeed[i].transform.localPosition.x, -300f - (time - 0.167f) * 500f);
                        }
                        else if (chzSeed[i].isActiveAndEnabled)
                        {
                            chzSeed[i].gameObject.SetActive(false);
                        }

                        if (time >= 0 && time <= 0.467f) {
                            if (!chzSpine[i].AnimationName.Equals("attack")) {
                                // Advancing the fresh attack track by time keeps the animation in
                                // step with the seed when the window starts partway through a
                                // frame.
                                chzSpine[i].state.SetAnimation(0, "attack", true);
                                chzSpine[i].state.Update(time);
                            }
                        }
                        else {
                            if (!chzSpine[i].AnimationName.Equals("idle_01")) {
                                chzSpine[i].state.SetAnimation(0, "idle_01", true);
                            }
                        }
                    }
                }

                if (isHelperReady) {
                    // Under buff 2 the helper's clock gets a second deltaTime, so it attacks twice
                    // as often.
                    if (adventure.buff[2].effectTick > 0f) {
                        helperBattle += Time.deltaTime;
                    }
                    helperBattle += Time.deltaTime;

                    // Each whole second of helperBattle is one attack cycle.
                    float attackTime = helperBattle - helperAttack;
                    if (attackTime > 0.167f && attackTime < 0.467f) {
                        chzSeed[3].gameObject.SetActive(true);
                        chzSeed[3].rectTransform.anchoredPosition = new Vector2(chzSeed[3].transform.localPosition.x, -300f - (attackTime - 0.167f) * 500f);
                    }
                    else if (chzSeed[3].isActiveAndEnabled) {
                        chzSeed[3].gameObject.SetActive(false);
                    }
                
                    if (attackTime >= 0 && attackTime <= 0.467f) {
                        if (!helperSpine.AnimationState.GetCurrent(0).Animation.Name.Equals("attack")) {
                            helperSpine.AnimationState.SetAnimation(0, "attack", true);
                            helperSpine.AnimationState.Update(attackTime);
                        }
                    }
                    else {
                        // Damage is applied once per cycle, on the switch back to idle.
                        // Incrementing helperAttack makes attackTime negative again until the next
                        // whole second of helperBattle. Damage is doubled under buff 0.
                        if (!helperSpine.AnimationState.GetCurrent(0).Animation.Name.Equals("idle_01")) {
                            Unit heleperDamage = helperCheeze.GetProductAmount(0);
                            if (adventure.buff[0].effectTick > 0f) heleperDamage *= 2.0;
                            adventure.HitEnemy(heleperDamage);

                            helperAttack++;
                            helperSpine.AnimationState.SetAnimation(0, "idle_01", true);
                        }
                    }
                }
            }

            // Elapsed seconds since the start, from the fixed total minus the remaining time.
            float elapsed = Const.Adventure_Time - (float)adventure.GetCheezeHp();
            if (elapsed - adventure.helperEvent > 0)
            {
                // A helper is chosen only within the first second after the event time. If elapsed
                // jumps further, for example through a skip, no helper is offered and the event is
                // only rescheduled.
                if (elapsed - adventure.helperEvent < 1)
                {
                    Area[] areaList = AreaManager.instance.GetList();
                    int rand = Random.Range(0, AreaManager.instance.openArea);
                    helperCheeze = null;
                    // The search starts at a random index among the open areas and wraps over the
                    // whole list. It takes the first area that is not empty and whose cheeze is
                    // not itself on an adventure.
                    for (int i = 0; i < areaList.Length; ++i)
                    {
                        if (!areaList[rand].IsEmpty() && areaList[rand].cheeze.status != Cheeze.STATUS_TYPE.ADVENTURE)
                        {
                            helperCheeze = areaList[rand];
                            break;
                        }
                        rand = (rand + 1) % areaList.Length;
                    }

                    if (helperCheeze != null)
                    {
                        helpIcon.interactable = true;
                        // Uses the same side rule as ShowAdventure, and the z sign becomes the x
                        // scale so the horn faces the way it travels.
                        helpIcon.image.rectTransform.anchoredPosition3D = new Vector3(450 * (adventure.helperEvent % 2 == 0 ? 1 : -1), 110f, (adventure.helperEvent % 2 == 0 ? 1 : -1));
                        helpIcon.image.rectTransform.localScale = new Vector3(helpIcon.image.rectTransform.anchoredPosition3D.z, 1f, 1f);
                        helpAnimator.Play("AdvenHorn_Idle", -1, 0f);

                        helperSpine.skeletonDataAsset = helperCheeze.cheeze.spine.skeletonDataAsset;
                        helperSpine.Initialize(true);

                        chzSeed[3].sprite = SeedManager.instance.GetSeedImage(helperCheeze.cheeze);
                    }
                }

                // An event before 25 seconds reschedules to 26–50, since Random.Range(25, 50)
                // returns 25–49 and one is added; later events move to 60.
                if (elapsed < 25)
                {
                    adventure.helperEvent = Random.Range(25, 50) + 1;
                }
                else
                {
                    adventure.helperEvent = 60;
                }
            }

            if (helpIcon.interactable)
            {
                Vector3 hornPos = helpIcon.image.rectTransform.anchoredPosition3D;
                // The horn travels against its z sign at 600 units per second and stops accepting
                // taps once it has crossed ±400 on the far side.
                helpIcon.image.rectTransform.anchoredPosition -= new Vector2(hornPos.z * 600f * Time.deltaTime, 0f);

                if (hornPos.z > 0 && hornPos.x < -400
                || hornPos.z < 0 && hornPos.x > 400)
                {
                    helpIcon.interactable = false;
                }
            }

            if (helperSpine.isActiveAndEnabled)
            {
                Vector3 helperPos = helperSpine.transform.localPosition;
                // The helper walks in from x = -550 at 320 units per second, and its ten-second
                // stay only counts down after it reaches -230.
                if (helperTime > 0f)
                {
                    if (helperPos.x < -230f) {
                        helperSpine.transform.localPosition += new Vector3(320f * Time.deltaTime, 0);
                    }
                    else {
                        helperTime -= Time.deltaTime;
                    }
                }
                else
                {
                    // The first frame after time runs out only switches to "walk_l" and hides the
                    // helper's seed. Following frames walk it back to -550, where it is
                    // deactivated.
                    if (!helperSpine.AnimationState.GetCurrent(0).Animation.Name.Equals("walk_l")) {
                        chzSeed[3].gameObject.SetActive(false);
                        helperSpine.AnimationState.SetAnimation(0, "walk_l", true);
                    }
                    else if (helperPos.x > -550f) {
                        helperSpine.transform.localPosition -= new Vector3(320f * Time.deltaTime, 0);
                    }
                    else {
                        helperSpine.gameObject.SetActive(false);
                    }
                }
            }

            for (int i = 0; i < adventure.areaList.Count; ++i) {
                // Keeps the party pinned to its battle marks every frame.
                chzSpine[i].transform.position = ingPosition[i].position;
            }
        }
        else if(adventure != null && adventure.state == AdventureManager.Adventure.STATE.END) {
            rewardSeedText.text = adventure.rewardSeed.ToUnitString();

            // Clearing helperTime makes isHelperReady false.
            helperTime = 0;
            for (int i = 0; i < chzSpine.Length; ++i) {
                if (chzSpine[i].gameObject.activeSelf) {
                    Vector3 moveDist = endPosition[i].position - chzSpine[i].transform.position;
                    // Each cheeze steps 0.05 world units per frame until it is within 0.1 of its
                    // end mark, then snaps onto it and idles.
                    if (moveDist.sqrMagnitude > 0.01f) {
                        chzSpine[i].transform.position += moveDist.normalized * 0.05f;

                        if (!chzSpine[i].AnimationName.Equals("walk_r")) {
                            chzSpine[i].state.SetAnimation(0, "walk_r", true);
                        }
                    }
                    else {
                        chzSpine[i].transform.position = endPosition[i].position;

                        if (!chzSpine[i].AnimationName.Equals("idle_01")) {
                            chzSpine[i].state.SetAnimation(0, "idle_01", true);
                        }
                    }
                }
            }

            finishTimer += Time.deltaTime;
            finishGroup.alpha = finishTimer;
            // After two seconds the result menu is shown. The timer is reset first, so the menu
            // call does not repeat on the next frame.
            if (finishTimer > 2) {
                finishTimer = 0;
                AdventureManager.instance.menuAdventure.Show(adventure);
            }
        }
    }

    public void UseSkipAdventure()
    {
        // With too few gems the purchase popup is opened; otherwise the gems are consumed and
        // SkipAdventure runs as the callback.
        if (SeedManager.instance.GetGemAmount() < Const.Adventure_Skip) {
            PopupManager.instance.popupGem.MoreGem(Const.Adventure_Skip, null);
        }
        else {
            PopupManager.instance.popupGem.ConsumeGem(Const.Adventure_Skip, SkipAdventure);
        }
    }

    private void SkipAdventure()
    {
        // Skips by the full adventure length.
        AdventureManager.instance.Skip(Const.Adventure_Time);
    }

    public void ButtonCallback(UnityEngine.EventSystems.BaseEventData data)
    {
        UnityEngine.EventSystems.PointerEventData pointerData = data as UnityEngine.EventSystems.PointerEventData;

        // Taps count only in the ING state, never during a move, and at most once per
        // Const.Touch_Delay seconds.
        if (adventure.state != AdventureManager.Adventure.STATE.ING) return;
        if (adventure.moveTick > 0) return;
        if (touchDelay < Const.Touch_Delay) return;
        touchDelay = 0f;

        feverSlider.value += Const.Fever_Increase;
        if (feverSlider.value >= 1f) {
            feverIconEffect.Play("AdvenFeverGauge_Ing", -1, 0f);
            for (int i = 0; i < adventure.areaList.Count; ++i) {
                feverChzEffect[i].Play("AdvenChzFeverEffect_in", -1, 0f);
            }
            feverChzEffect[3].Play("AdvenChzFeverEffect_in", -1, 0f);

            feverSlider.value = 0;
            // Up to buff.Length random picks from buffs 0–2, stopping at the first inactive one.
            // If every pick lands on an active buff, the last pick is activated again.
            int rand = 0;
            for (int i = 0; i < adventure.buff.Length; ++i) {
                rand = Random.Range(0, 3);
                if (adventure.buff[rand].effectTick <= 0f) {
                    break;
                }
            }

            adventure.buff[rand].Active();
        }

        // Moves the attack effect to the tap point in world space through the UI camera.
        Vector2 position = UIController.instance.uiCamera.ScreenToWorldPoint(pointerData.position);
        hitEffect.transform.position = position;

        MasterAudio.PlaySoundAndForget("adven_atk");
        hitEffect.Play("AdvenAttack", -1, 0f);
        enemySpine.AnimationState.ClearTracks();
        enemySpine.AnimationState.SetAnimation(0, "hit_storng", false);
        enemySpine.AnimationState.AddAnimation(0, "idle", true, 0f);

        // Recomputes tap damage from current values, with ×1.5 under buff 1. For example, a
        // product of 200 and an artifact multiplier of 2 under buff 1 gives 600.
        Unit tapDamage = SeedManager.instance.GetProductAmount(0);
        tapDamage *= ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_TAP_ATK).effectAmount;
        if (adventure.buff[1].effectTick > 0f) {
            tapDamage *= 1.5;
        }

        adventure.HitEnemy(tapDamage);

        HitEnemyText(tapDamage);
    }

    public void ActiveHelper()
    {
        // Runs when the horn is tapped. The helper starts off-screen at (-550, 250) walking right,
        // and Update moves it in from there.
        MasterAudio.PlaySoundAndForget("helper_start");
        MasterAudio.PlaySoundAndForget("cheer_loud", 1.0f, 1.0f, 1.0f);
        helpIcon.interactable = false;
        helpAnimator.Play("AdvenHorn_Touch", -1, 0f);
        helperSpine.gameObject.SetActive(true);
        helperSpine.transform.localPosition = new Vector3(-550f, 250f, 0f);
        helperSpine.AnimationState.SetAnimation(0, "walk_r", true);

        // Matches the helper's fever effect to whether any buff is currently active.
        bool isFever = false;
        for (int i = 0; i < adventure.buff.Length; ++i) {
            if (adventure.buff[i].effectTick > 0f) {
                isFever = true;
                break;
            }
        }

        if (isFever) {
            feverChzEffect[3].Play("AdvenChzFeverEffect_ing", -1, 0f);
        }
        else {
            feverChzEffect[3].Play("AdvenChzFeverEffect_out", -1, 1f);
        }

        // Ten seconds of stay counted after arrival. The battle clock and attack count restart so
        // the first attack begins right away.
        helperTime = 10f;
        helperBattle = 0f;
        helperAttack = 0;
    }

    public void GetSeed(Unit amount)
    {
        // Odd stages use fxSeed 5–9 and even stages use 0–4, so fxSeed needs ten entries. Each
        // throws a fifth of the amount.
        for (int i = 5 * (adventure.stage % 2); i < 5 + 5 * (adventure.stage % 2); ++i) {
            fxSeed[i].Throw(amount / 5);
        }
    }

    private void HitEnemyText(Unit dmg)
    {
        // Takes the next pooled text. Once every pooled number is in use, the oldest one is
        // restarted.
        tapDmgText[tapDmgIdx].rectTransform.SetParent(tapDmgTransform, true);
        tapDmgGroup[tapDmgIdx].alpha = 1f;
        tapDmgText[tapDmgIdx].text = string.Format("-{0}", dmg.ToUnitString());
        // Starts at the origin with full alpha; Update then raises and fades it.
        tapDmgText[tapDmgIdx].rectTransform.anchoredPosition = Vector2.zero;
        tapDmgIdx = (tapDmgIdx + 1) % tapDmgTransform.childCount;
    }
}

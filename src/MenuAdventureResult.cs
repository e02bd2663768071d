/*
 * Drives the end-of-adventure result screen, where the player opens one of three reward boxes per
 * returning area, watches the seed and gem totals count up, and can pay gems to also claim the two
 * unopened boxes. ShowAdventure resets the screen from an AdventureManager.Adventure. It either
 * starts on the welcome panel (ShowReward then cross-fades to the boxes) or goes straight to the
 * boxes when some area was already picked. OpenBox and its coroutine roll the three rewards for an
 * area, reveal the picked one and, once every area is opened, call Finish to grant the base and
 * picked rewards. After that, UseExtraBonus leads to GetExtraBonus, which grants the other two
 * rewards of each area. Update animates the shared counters and item positions every frame, so the
 * coroutines only move goals and targets. Reward slots are stored three per area in rewardItem,
 * item, itemIcon and itemDesc: index area*3 is the chosen reward and area*3+1 and area*3+2 are the
 * others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using I2.Loc;
using DarkTonic.MasterAudio;
using TapjoyUnity;

public class MenuAdventureResult : MonoBehaviour
{
    /// <summary>
    /// Sprite cache keyed by sprite name, filled once in Awake and read by SetItem; any key SetItem
    /// asks for must pass Awake's name filter or the indexer throws.
    /// </summary>
    Dictionary<string, Sprite> icons;

    public RawImage[] background;

    public CanvasGroup welcomeGroup;
    public SkeletonGraphic finishSpine;

    public Transform[] chzPosition;
    public SkeletonAnimation[] chzSpine;

    /// <summary>
    /// Reward item views in groups of three per area, using the same indexing as rewardItem, so at
    /// least nine entries are needed for three areas.
    /// </summary>
    public RectTransform[] item;
    Image[] itemIcon;
    Text[] itemDesc;

    public Text titleText;
    public Text lastStageText;
    public Text[] bonusText;
    public Text seedBonusText;
    public Text seedText;
    public Text gemText;

    public Text endText;
    public Button adBonusButton;

    public CanvasGroup[] boxGroup;
    public RectTransform[] boxLine;
    /// <summary>
    /// Per-area buttons in display order; after a box is opened, the opened button is moved to the
    /// end, so index 0 and 1 are always the two unopened boxes that map to item area*3+1 and
    /// area*3+2. Awake replaces whatever was assigned here.
    /// </summary>
    public List<Button>[] boxList;
    public Material greyScale;

    AdventureManager.Adventure adventure;

    /// <summary>
    /// Displayed gem count and its target; Update raises gemAmount by one per frame until it
    /// reaches gemGoal.
    /// </summary>
    int gemAmount;
    int gemGoal;

    /// <summary>
    /// Displayed seed count and its target; Update closes one fifteenth of the remaining gap each
    /// frame.
    /// </summary>
    Unit seedAmount;
    Unit seedGoal;

    /// <summary>
    /// Sum of seed multipliers collected so far, shown as "xN"; zero hides the label.
    /// </summary>
    int seedBonusCount;

    /// <summary>
    /// Resets every widget for the given adventure, so it can be called again on a reused screen.
    /// Display counters start at the base reward and goals grow with each already-picked bonus.
    /// </summary>
    public void ShowAdventure(AdventureManager.Adventure _adventure)
    {
        MasterAudio.PlaySoundAndForget("adven_result");
        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.MENU_ADV_RESULT);

        adventure = _adventure;

        // Both amount and goal start at the base reward, so only bonuses added afterwards are
        // animated.
        seedAmount = seedGoal = adventure.rewardSeed;
        gemAmount = gemGoal = adventure.rewardGem;
        seedBonusCount = 0;
        adBonusButton.gameObject.SetActive(false);
        adBonusButton.interactable = true;
        endText.gameObject.SetActive(false);

        // allPicked is true only when every area's first slot is filled, and rewardRemain is true
        // if any one is. An empty areaList leaves allPicked true and rewardRemain false, so Finish
        // runs and the welcome panel shows.
        bool allPicked = true;
        bool rewardRemain = false;
        for (int i = 0; i < adventure.areaList.Count; i++)
        {
            if (adventure.rewardItem[i * 3] != AdventureManager.REWARD.EMPTY)
                rewardRemain = true;
            else
                allPicked = false;
        }

        // A fully picked adventure is settled at once, before any of the screen is built.
        if (allPicked)
            Finish();
        // With at least one pick already made, the welcome panel is skipped and the boxes are
        // shown fully visible and clickable.
        if (rewardRemain)
        {
            titleText.text = ScriptLocalization.Get("adventure_result_title_selectreward");
            welcomeGroup.gameObject.SetActive(false);
            welcomeGroup.alpha = 0;
            welcomeGroup.interactable = false;
            for (int i = 0; i < boxGroup.Length; i++)
            {
                boxGroup[i].alpha = 1;
                boxGroup[i].interactable = true;
            }
        }
        else
        {
            titleText.text = ScriptLocalization.Get("adventure_result_title_welcome");
            welcomeGroup.gameObject.SetActive(true);
            welcomeGroup.alpha = 1;
            welcomeGroup.interactable = true;
            for (int i = 0; i < boxGroup.Length; i++)
            {
                boxGroup[i].alpha = 0;
                boxGroup[i].interactable = false;
            }
            // The start animation plays once and the loop is queued behind it; ShowReward later
            // replaces both with the out animation.
            finishSpine.AnimationState.SetAnimation(0, "advenclear_start", false);
            finishSpine.AnimationState.AddAnimation(0, "advenclear_loop", true, 0);
        }
        lastStageText.text = string.Format(LocalizationManager.GetTermTranslation("adventure_result_laststage"), adventure.stage);

        // Every ten stages advance the background set, wrapping after nine. For example, stage 25
        // gives (24/10)%9 = 2 and loads set "03", while stage 91 gives 9%9 = 0 and loads "01".
        int type = ((adventure.stage - 1) / 10) % 9;
        for (int i = 0; i < background.Length; i++)
        {
            string side = null;
            switch (i)
            {
                case 0: side = "bottom"; break;
                case 1: side = "top"; break;
            }
            // Only indices 0 and 1 get a side name, so background holds the bottom and top layers
            // in that order.
            background[i].texture = Resources.Load<Texture>(string.Format("adventure/adven_bg_{0}_{1:D2}", side, type + 1));
            // Copies the scroll offset of the matching in-progress background so the result screen
            // continues from the same view.
            background[i].uvRect = AdventureManager.instance.menuAdventure.ingPanel.background[i].uvRect;
        }

        // Three area columns are always laid out; columns past areaList.Count are hidden together
        // with their three items.
        for (int i = 0; i < 3; i++)
        {
            if (i < adventure.areaList.Count)
            {
                chzPosition[i].gameObject.SetActive(true);
                chzSpine[i].gameObject.SetActive(true);
                // Reuses the area cheese's skeleton data and current skin, and Initialize(true)
                // rebuilds the skeleton before the skin is set.
                chzSpine[i].skeletonDataAsset = adventure.areaList[i].cheeze.spine.skeletonDataAsset;
                chzSpine[i].Initialize(true);
                chzSpine[i].skeleton.SetSkin(adventure.areaList[i].cheeze.spine.skeleton.skin.name);
                chzSpine[i].skeleton.SetToSetupPose();
                chzSpine[i].state.SetAnimation(0, "idle_01", true);

                boxGroup[i].gameObject.SetActive(true);
                boxList[i].Clear();
                // Resets the connector line to the bottom button height before it is resized for
                // either layout.
                boxLine[i].anchoredPosition = new Vector2(0, 44);
                // For an already opened area, the screen is rebuilt in its finished state: the
                // picked item sits at the column centre, the opened button (index 2) is invisible
                // and the other two are grey. The picked bonus is added to the goals here, because
                // OpenBoxTransition will not run for it.
                if (adventure.rewardItem[i * 3] != AdventureManager.REWARD.EMPTY)
                {
                    chzSpine[i].state.SetAnimation(0, "cheers", true);
                    if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.SEED_1)
                    {
                        seedGoal += adventure.rewardSeed * Const.SeedReward1;
                        seedBonusCount += Const.SeedReward1;
                    }
                    else if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.SEED_2)
                    {
                        seedGoal += adventure.rewardSeed * Const.SeedReward2;
                        seedBonusCount += Const.SeedReward2;
                    }
                    else if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.SEED_3)
                    {
                        seedGoal += adventure.rewardSeed * Const.SeedReward3;
                        seedBonusCount += Const.SeedReward3;
                    }
                    else if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.GEM)
                    {
                        gemGoal += Const.Adventure_Gem_Amount;
                    }

                    // 109 is one button step, so the line joins the two remaining buttons at 44
                    // and 153.
                    boxLine[i].sizeDelta = new Vector2(boxLine[i].sizeDelta.x, 109);
                    for (int j = 0; j < 3; j++)
                    {
                        SetItem(i * 3 + j, adventure.rewardItem[i * 3 + j]);
                        Button btn = boxGroup[i].transform.GetChild(j + 1).GetComponent<Button>();
                        // The third button stands in for the opened box, so it carries the chosen
                        // item at slot area*3; buttons 0 and 1 carry the hidden extra items
                        // area*3+1 and area*3+2.
                        if (j == 2)
                        {
                            item[i * 3].gameObject.SetActive(true);
                            item[i * 3].anchoredPosition = new Vector2(0, 0);

                            btn.image.material = null;
                            btn.image.color = new Color(1, 1, 1, 0);
                        }
                        else
                        {
                            // Extra items start hidden at their box's world position, so they can
                            // later slide out from the box in Update.
                            item[i * 3 + j + 1].gameObject.SetActive(false);
                            item[i * 3 + j + 1].position = btn.transform.position;

                            btn.image.material = greyScale;
                            btn.image.color = Color.white;
                        }
                        btn.interactable = false;
                        RectTransform btnRect = btn.GetComponent<RectTransform>();
                        // Buttons stack upward in 109-unit steps: 44, 153 and 262.
                        btnRect.anchoredPosition = new Vector2(0, 44 + 109 * j);
                        boxList[i].Add(btn);
                    }
                }
                else
                {
                    // 218 spans two steps, joining all three stacked buttons from 44 to 262.
                    boxLine[i].sizeDelta = new Vector2(boxLine[i].sizeDelta.x, 218);
                    for (int j = 0; j < 3; j++)
                    {
                        Button btn = boxGroup[i].transform.GetChild(j + 1).GetComponent<Button>();

                        btn.image.material = null;
                        btn.image.color = Color.white;
                        btn.interactable = true;
                        RectTransform btnRect = btn.GetComponent<RectTransform>();
                        btnRect.anchoredPosition = new Vector2(0, 44 + 109 * j);
                        boxList[i].Add(btn);

                        item[i * 3 + j].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                chzPosition[i].gameObject.SetActive(false);
                chzSpine[i].gameObject.SetActive(false);
                boxGroup[i].gameObject.SetActive(false);
                for (int j = 0; j < 3; j++)
                {
                    item[i * 3 + j].gameObject.SetActive(false);
                }
            }
        }

        // Each bonus line appears only when its artifacts are owned, and the shared panel is
        // hidden when neither line applies.
        bool bonusPanelActive = false;
        for (int i = 0; i < bonusText.Length; i++)
        {
            switch (i)
            {
                case 0:
                    {
                        ArtifactManager.Artifact artifact0 = ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_ITEM_CHZ);
                        ArtifactManager.Artifact artifact1 = ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_ITEM_ARTIFACT);

                        // The first line shows the combined count of the two item-bonus artifacts.
                        if (artifact0.count > 0 || artifact1.count > 0)
                        {
                            bonusText[i].gameObject.SetActive(true);
                            bonusText[i].text = string.Format(LocalizationManager.GetTermTranslation(string.Format("adventure_result_bonus{0}", i)), artifact0.count + artifact1.count);
                            bonusPanelActive = true;
                        }
                        else
                        {
                            bonusText[i].gameObject.SetActive(false);
                        }
                        break;
                    }
                case 1:
                    {
                        ArtifactManager.Artifact artifact = ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_REWARD_SEED);
                        if (artifact.count > 0)
                        {
                            bonusText[i].gameObject.SetActive(true);
                            bonusText[i].text = string.Format(LocalizationManager.GetTermTranslation(string.Format("adventure_result_bonus{0}", i)), artifact.count);
                            bonusPanelActive = true;
                        }
                        else
                        {
                            bonusText[i].gameObject.SetActive(false);
                        }
                        break;
                    }
            }

        }
        // Two parents up from the first bonus text is the panel that holds both lines.
        bonusText[0].transform.parent.parent.gameObject.SetActive(bonusPanelActive);
    }
    /// <summary>
    /// The null check keeps the caches from being rebuilt if Awake runs on an already initialised
    /// instance.
    /// </summary>
    void Awake()
    {
        if (icons == null)
        {
            icons = new Dictionary<string, Sprite>();

            // Keeps only the seed and gem icons, artifact icons whose name ends in "s" and item
            // icons whose name ends in "n". Repeated names keep the first sprite.
            Sprite[] sprites = Resources.LoadAll<Sprite>("ui/uietc_0");
            foreach (Sprite sprite in sprites)
            {
                if (sprite.name.Equals("icon_seed_adven") || sprite.name.Equals("icon_gem_adven") ||
                    (sprite.name.Contains("icon_artifact") && sprite.name.Substring(sprite.name.Length - 1).Equals("s")) ||
                    (sprite.name.Contains("icon_item") && sprite.name.Substring(sprite.name.Length - 1).Equals("n")))
                {
                    if (!icons.ContainsKey(sprite.name))
                    {
                        icons.Add(sprite.name, sprite);
                    }
                }
            }

            // Each item view is expected to have its icon as child 0 and its text as child 1.
            itemIcon = new Image[item.Length];
            itemDesc = new Text[item.Length];
            for (int i = 0; i < item.Length; i++)
            {
                itemIcon[i] = item[i].GetChild(0).GetComponent<Image>();
                itemDesc[i] = item[i].GetChild(1).GetComponent<Text>();
            }

            // Three lists, one per area column, filled with buttons in ShowAdventure.
            boxList = new List<Button>[3];
            for (int i = 0; i < 3; i++)
            {
                boxList[i] = new List<Button>();
            }
        }
    }
    /// <summary>
    /// Per-frame animation shared by all flows: it refreshes the labels, moves both counters toward
    /// their goals and slides items toward their row slots.
    /// </summary>
    void Update()
    {
        gemText.text = string.Format("{0}", gemAmount);
        seedText.text = string.Format("{0}", seedAmount.ToUnitString());

        if (seedBonusCount > 0)
            seedBonusText.text = string.Format("x{0}", seedBonusCount);
        else
            seedBonusText.text = string.Empty;

        // Gems count up by exactly one per frame, so a bonus of N gems takes N frames to show.
        if (gemGoal > gemAmount)
            gemAmount++;
        // Eases toward the goal; for example, a gap of 150 closes by 10 in the first frame, then
        // by one fifteenth of the remaining 140, and so on.
        seedAmount += (seedGoal - seedAmount) / 15;

        // Extra items (index not a multiple of three) stay where they were placed while the bonus
        // button is still interactable; GetExtraBonus turns it off, which releases them.
        for (int i = 0; i < item.Length; i++)
        {
            if (i % 3 != 0)
                if (adBonusButton.interactable == true)
                    continue;

            // Target x per slot: area*3 → 0 (centre), area*3+1 → 44 (right), area*3+2 → -44
            // (left).
            Vector2 gap = new Vector2(-44 + 44 * ((i + 1) % 3), 0) - item[i].anchoredPosition;
            // Snaps once within about 0.3 units; otherwise it covers three times the gap per
            // second, scaled by frame time.
            if (gap.sqrMagnitude < 0.1f)
                item[i].anchoredPosition = new Vector2(-44 + 44 * ((i + 1) % 3), 0);
            else
                item[i].anchoredPosition += gap * Time.deltaTime * 3;
        }
    }
    /// <summary>
    /// idx is area*3 + position in that area's boxList. Ignores taps on boxes that are not
    /// clickable, then locks all three boxes of the area so a second tap cannot start another
    /// reveal.
    /// </summary>
    public void OpenBox(int idx)
    {
        // For example, idx 4 means area 1, box 1.
        int groupIdx = idx / 3;
        int boxIdx = idx % 3;

        if (boxList[groupIdx][boxIdx].interactable == false)
            return;

        for (int i = 0; i < 3; i++)
            boxList[groupIdx][i].interactable = false;
        
        MasterAudio.PlaySoundAndForget("btn_touch");
        StartCoroutine(OpenBoxTransition(idx));
    }
    /// <summary>
    /// Rolls the area's three rewards, reveals the chosen one and, when this was the last unopened
    /// area, settles the adventure and reveals the other boxes.
    /// </summary>
    IEnumerator OpenBoxTransition(int idx)
    {        
        int groupIdx = idx / 3;
        int boxIdx = idx % 3;
        
        // All three rewards are rolled at tap time, so which box was tapped only decides where the
        // reveal animation starts.
        for (int i = groupIdx * 3; i < groupIdx * 3 + 3; i++)
        {
            adventure.rewardItem[i] = adventure.areaList[groupIdx].AdventureReward();
            // For the first area, while the cheese has no house, every slot is first forced to the
            // house item. The duplicate loop below then rerolls the second and third slots, so
            // only the chosen slot keeps the house.
            if (adventure.areaList[groupIdx].areaIndex == 0 && adventure.areaList[groupIdx].cheeze.house < 0)
            {
                adventure.rewardItem[i] = AdventureManager.REWARD.ITEM_HOUSE;
            }
            // Rerolls until the slot differs from every earlier slot in the array, including slots
            // of areas before this one.
            if (i > groupIdx * 3)
            {
                while (true)
                {
                    bool duplicate = false;
                    for (int j = 0; j < i; j++)
                    {
                        if (adventure.rewardItem[i] == adventure.rewardItem[j])
                        {
                            duplicate = true;
                        }
                    }
                    if (duplicate == false) break;
                    else adventure.rewardItem[i] = adventure.areaList[groupIdx].AdventureReward();
                }
            }
            SetItem(i, adventure.rewardItem[i]);
        }
        // Moves the opened button to the end so that boxList[area][0] and [1] are the unopened
        // boxes from here on.
        Button popBtn = boxList[groupIdx][boxIdx];
        boxList[groupIdx].Remove(popBtn);
        boxList[groupIdx].Add(popBtn);

        // Greys out the two boxes that were not picked.
        for (int i = 0; i < 3; i++)
            if (boxList[groupIdx][i].GetInstanceID() != popBtn.GetInstanceID())
                boxList[groupIdx][i].image.material = greyScale;

        // The area is done when its first box is no longer clickable, and OpenBox has just locked
        // this area's boxes.
        bool allOpened = true;
        for (int i = 0; i < adventure.areaList.Count; i++)
            if (boxList[i][0].interactable)
                allOpened = false;

        // Rewards are granted before the animations run, so the adventure is settled even if the
        // coroutine is cut short.
        if (allOpened)
            Finish();

        // The delays stagger the reveal sounds against the open animation.
        popBtn.animator.Play("OpenBox");
        MasterAudio.PlaySoundAndForget("box_open", 1, 1, 0.1f);
        yield return new WaitForSeconds(0.5f);

        MasterAudio.PlaySoundAndForget("fall_item", 1, 1, .3f);
        MasterAudio.PlaySoundAndForget("cheer_loud", 1, 1, .4f + .33f);
        MasterAudio.PlaySoundAndForget("achievement", 1, 1, .4f + .73f);

        // After the half-second open animation, the picked item appears at the opened box and
        // Update slides it to the column centre.
        chzSpine[groupIdx].state.SetAnimation(0, "cheers", true);
        item[groupIdx * 3].gameObject.SetActive(true);
        item[groupIdx * 3].position = popBtn.transform.position;

        // Adds the same bonus that Finish grants, but only to the displayed goals.
        if (adventure.rewardItem[groupIdx * 3] == AdventureManager.REWARD.SEED_1)
        {
            seedBonusCount += Const.SeedReward1;
            seedGoal += adventure.rewardSeed * Const.SeedReward1;
        }
        else if (adventure.rewardItem[groupIdx * 3] == AdventureManager.REWARD.SEED_2)
        {
            seedBonusCount += Const.SeedReward2;
            seedGoal += adventure.rewardSeed * Const.SeedReward2;
        }
        else if (adventure.rewardItem[groupIdx * 3] == AdventureManager.REWARD.SEED_3)
        {
            seedBonusCount += Const.SeedReward3;
            seedGoal += adventure.rewardSeed * Const.SeedReward3;
        }
        else if (adventure.rewardItem[groupIdx * 3] == AdventureManager.REWARD.GEM)
        {
            gemGoal += Const.Adventure_Gem_Amount;
        }

        // The connector line is redrawn between the two remaining boxes, which are then slid back
        // to the 44 and 153 positions.
        RectTransform bot = boxList[groupIdx][0].GetComponent<RectTransform>();
        RectTransform top = boxList[groupIdx][1].GetComponent<RectTransform>();
        boxLine[groupIdx].anchoredPosition = new Vector2(0, bot.anchoredPosition.y);
        boxLine[groupIdx].sizeDelta = new Vector2(boxLine[groupIdx].sizeDelta.x, top.anchoredPosition.y - bot.anchoredPosition.y);

        {
            // Fades the opened button out at two alpha units per second, about half a second from
            // fully opaque.
            while (popBtn.image.color.a > 0)
            {
                popBtn.image.color = new Color(1, 1, 1, popBtn.image.color.a - Time.deltaTime * 2);

                yield return new WaitForEndOfFrame();
            }
        }
        // Moves each box five times its remaining gap per second and stops within 3 units, keeping
        // the line stretched between them each frame.
        while (Mathf.Abs(bot.anchoredPosition.y - 44) > 3 || Mathf.Abs(top.anchoredPosition.y - 109 - 44) > 3)
        {
            bot.anchoredPosition += (new Vector2(0, 44) - bot.anchoredPosition) * Time.deltaTime * 5;
            top.anchoredPosition += (new Vector2(0, 109 + 44) - top.anchoredPosition) * Time.deltaTime * 5;
            boxLine[groupIdx].anchoredPosition = new Vector2(0, bot.anchoredPosition.y);
            boxLine[groupIdx].sizeDelta = new Vector2(boxLine[groupIdx].sizeDelta.x, top.anchoredPosition.y - bot.anchoredPosition.y);
            yield return new WaitForEndOfFrame();
        }

        // The rest of the sequence runs only for the last area opened; it reveals every area's
        // unopened boxes at once.
        if (allOpened)
        {
            yield return new WaitForSeconds(0.3f);

            MasterAudio.PlaySoundAndForget("box_open", 1, 1, 0.1f);

            // Replays the open animation from its start on both remaining boxes of each area.
            for (int i = 0; i < adventure.areaList.Count; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    boxList[i][j].animator.Play("OpenBox", -1, 0);
                }
            }

            yield return new WaitForSeconds(0.5f);

            // Extra items appear at their boxes but stay put in Update until the extra bonus is
            // bought.
            for (int i = 0; i < adventure.areaList.Count; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    item[i * 3 + j + 1].gameObject.SetActive(true);
                    item[i * 3 + j + 1].position = boxList[i][j].transform.position;
                }
            }

            titleText.text = ScriptLocalization.Get("adventure_result_title_getreward");
            // The paid bonus button is offered only after all areas are opened and settled.
            adBonusButton.gameObject.SetActive(true);

            GameController.instance.SaveData();
        }
    }

    /// <summary>
    /// Fills the icon and label of item slot i for a reward. Rewards not listed here, such as
    /// EMPTY, leave the slot's previous icon and text.
    /// </summary>
    void SetItem(int i, AdventureManager.REWARD reward)
    {
        switch (reward)
        {
            case AdventureManager.REWARD.GEM:
                itemIcon[i].sprite = icons["icon_gem_adven"];
                itemDesc[i].text = string.Format("{0} {1}", ScriptLocalization.Get("shop_crystal"), Const.Adventure_Gem_Amount);
                break;
            case AdventureManager.REWARD.SEED_1:
            case AdventureManager.REWARD.SEED_2:
            case AdventureManager.REWARD.SEED_3:
                itemIcon[i].sprite = icons["icon_seed_adven"];
                switch (reward)
                {
                    case AdventureManager.REWARD.SEED_1:
                        itemDesc[i].text = string.Format("{0} x{1}", ScriptLocalization.Get("shop_seed"), Const.SeedReward1);
                        break;
                    case AdventureManager.REWARD.SEED_2:
                        itemDesc[i].text = string.Format("{0} x{1}", ScriptLocalization.Get("shop_seed"), Const.SeedReward2);
                        break;
                    case AdventureManager.REWARD.SEED_3:
                        itemDesc[i].text = string.Format("{0} x{1}", ScriptLocalization.Get("shop_seed"), Const.SeedReward3);
                        break;
                }
                break;
            case AdventureManager.REWARD.ARTIFACT_0:
            case AdventureManager.REWARD.ARTIFACT_1:
            case AdventureManager.REWARD.ARTIFACT_2:
            case AdventureManager.REWARD.ARTIFACT_3:
            case AdventureManager.REWARD.ARTIFACT_4:
            case AdventureManager.REWARD.ARTIFACT_5:
            case AdventureManager.REWARD.ARTIFACT_6:
                // The artifact number is the reward's enum value minus 9, and it is used both for
                // the icon name and cast straight to ArtifactManager.TYPE. For example, number 3
                // loads "icon_artifact_03_s".
                int artifactNum = (int)adventure.rewardItem[i] - 9;
                itemIcon[i].sprite = icons[string.Format("icon_artifact_{0:D2}_s", artifactNum)];
                itemDesc[i].text = ArtifactManager.instance.GetArtifact((ArtifactManager.TYPE)artifactNum).GetTitle();
                break;
            case AdventureManager.REWARD.ITEM_NAMETAG:
                itemIcon[i].sprite = icons["icon_item_nametag_n"];
                itemDesc[i].text = ScriptLocalization.Get("popup_adventureresult_nametag");
                break;
            case AdventureManager.REWARD.ITEM_HOUSE:
                itemIcon[i].sprite = icons["icon_item_house_n"];
                itemDesc[i].text = ScriptLocalization.Get("popup_adventureresult_house");
                break;
            case AdventureManager.REWARD.ITEM_FLOOR:
                itemIcon[i].sprite = icons["icon_item_floor_n"];
                itemDesc[i].text = ScriptLocalization.Get("popup_adventureresult_floor");
                break;
            case AdventureManager.REWARD.ITEM_DECO:
                itemIcon[i].sprite = icons["icon_item_deco_n"];
                itemDesc[i].text = ScriptLocalization.Get("popup_adventureresult_deco");
                break;
        }
    }
    /// <summary>
    /// Paying for the extra bonus either opens the get-more-gems popup or passes GetExtraBonus to
    /// the gem popup as the action for the spend.
    /// </summary>
    public void UseExtraBonus()
    {
        if (SeedManager.instance.GetGemAmount() < Const.Adventure_Open_Box)
        {
            PopupManager.instance.popupGem.MoreGem(Const.Adventure_Open_Box, null);
        }
        else
        {
            PopupManager.instance.popupGem.ConsumeGem(Const.Adventure_Open_Box, GetExtraBonus);
        }
    }
    /// <summary>
    /// Leaves the welcome panel: it disables the panel first so it cannot be tapped twice, then
    /// starts the cross-fade and the closing animation.
    /// </summary>
    public void ShowReward()
    {
        MasterAudio.PlaySoundAndForget("petmode_inout");
        welcomeGroup.interactable = false;
        StartCoroutine(ShowRewardTransition());
        finishSpine.AnimationState.SetAnimation(0, "advenclear_out", false);            
    }

    /// <summary>
    /// Waits for the closing animation, then fades the welcome panel out and the boxes in at two
    /// alpha units per second.
    /// </summary>
    IEnumerator ShowRewardTransition()
    {
        yield return new WaitForSeconds(0.5f);

        while (welcomeGroup.alpha > 0)
        {
            welcomeGroup.alpha -= Time.deltaTime * 2;
            for (int i = 0; i < boxGroup.Length; i++)
            {
                boxGroup[i].alpha += Time.deltaTime * 2;
            }

            yield return new WaitForEndOfFrame();
        }
        welcomeGroup.gameObject.SetActive(false);

        // Sets the final values exactly, since the fade loop can stop with the box alpha short of
        // 1.
        titleText.text = ScriptLocalization.Get("adventure_result_title_selectreward");
        for (int i = 0; i < boxGroup.Length; i++)
        {
            boxGroup[i].alpha = 1;
            boxGroup[i].interactable = true;
        }
    }
    /// <summary>
    /// Grants the base reward plus each area's picked bonus, reports each pick back to its area and
    /// marks the adventure empty.
    /// </summary>
    void Finish()
    {
        // Reports the reached stage to the "AdventureRank" leaderboard.
        SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore("AdventureRank", adventure.stage);


        Unit r_seed = adventure.rewardSeed;
        int r_gem = adventure.rewardGem;

        // For example, with rewardSeed 100 and one area on SEED_1, r_seed is 100 + 100 ×
        // SeedReward1 before the artifact multiplier.
        for (int i = 0; i < adventure.areaList.Count; i++)
        {
            adventure.areaList[i].ComebackAdventure(adventure.rewardItem[i * 3]);
            if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.SEED_1)
            {
                r_seed += adventure.rewardSeed * Const.SeedReward1;
            }
            else if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.SEED_2)
            {
                r_seed += adventure.rewardSeed * Const.SeedReward2;
            }
            else if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.SEED_3)
            {
                r_seed += adventure.rewardSeed * Const.SeedReward3;
            }
            else if (adventure.rewardItem[i * 3] == AdventureManager.REWARD.GEM)
            {
                r_gem += Const.Adventure_Gem_Amount;
            }
        }
        // The seed artifact's effect scales only the granted seeds; seedGoal on screen is not
        // scaled.
        r_seed *= ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_REWARD_SEED).effectAmount;
        SeedManager.instance.RewardGem(r_gem);
        SeedManager.instance.ProductSeed(r_seed);
        AchievementManager.instance.GetAchievement(AchievementManager.TYPE.ADV_SEED).Doing(r_seed);
        // Clears the adventure, so ShowAdventure must have copied whatever it needs before this
        // point.
        adventure.SetState(AdventureManager.Adventure.STATE.EMPTY);
    }
    /// <summary>
    /// Grants the two unopened rewards of every area after payment, counting seeds and gems into
    /// the display and giving any other reward to its area directly.
    /// </summary>
    void GetExtraBonus()
    {
        Tapjoy.TrackEvent("crystal", "use_crystal", "adv_reward", null, 0);

        titleText.text = ScriptLocalization.Get("adventure_result_title_endadven");

        MasterAudio.PlaySoundAndForget("store_bonus");
        MasterAudio.PlaySoundAndForget("fall_item");
        MasterAudio.PlaySoundAndForget("cheer_crowd", 1, 1, 0.70f - 0.07f);
        MasterAudio.PlaySoundAndForget("achievement", 1, 1, 0.70f + 0.33f);

        // Turning the bonus button off releases the extra items in Update so they slide into their
        // side slots.
        adBonusButton.interactable = false;
        adBonusButton.gameObject.SetActive(false);
        endText.gameObject.SetActive(true);
        // Clears the grey material from every box, since all of them are now claimed.
        for (int i = 0; i < boxList.Length; i++)
        {
            for (int j = 0; j < boxList[i].Count; j++)
            {
                boxList[i][j].image.material = null;
            }
        }

        // Totals start at zero because the base reward was already granted by Finish.
        Unit r_seed = Unit.zero;
        int r_gem = 0;
        for (int i = 0; i < adventure.areaList.Count; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                if (adventure.rewardItem[i * 3 + j + 1] == AdventureManager.REWARD.SEED_1)
                {
                    seedBonusCount += Const.SeedReward1;
                    r_seed += adventure.rewardSeed * Const.SeedReward1;
                }
                else if (adventure.rewardItem[i * 3 + j + 1] == AdventureManager.REWARD.SEED_2)
                {
                    seedBonusCount += Const.SeedReward2;
                    r_seed += adventure.rewardSeed * Const.SeedReward2;
                }
                else if (adventure.rewardItem[i * 3 + j + 1] == AdventureManager.REWARD.SEED_3)
                {
                    seedBonusCount += Const.SeedReward3;
                    r_seed += adventure.rewardSeed * Const.SeedReward3;
                }
                else if (adventure.rewardItem[i * 3 + j + 1] == AdventureManager.REWARD.GEM)
                {
                    r_gem += Const.Adventure_Gem_Amount;
                }
                else
                {
                    // Artifacts and room items are handed to the area to apply, while seeds and
                    // gems are pooled and granted below.
                    adventure.areaList[i].GetReward(adventure.rewardItem[i * 3 + j + 1]);
                }
            }
        }
        // Goals grow by the unscaled amounts, matching how the picked bonuses are displayed.
        gemGoal += r_gem;
        seedGoal += r_seed;
        // As in Finish, the seed artifact's effect scales only the granted seeds and the
        // achievement progress.
        r_seed *= ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_REWARD_SEED).effectAmount;
        SeedManager.instance.RewardGem(r_gem);
        SeedManager.instance.ProductSeed(r_seed);
        AchievementManager.instance.GetAchievement(AchievementManager.TYPE.ADV_SEED).Doing(r_seed);
    }
}

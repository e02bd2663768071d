/*
 * Keeps the game's top UI in step with the game state through a singleton that is found in the
 * scene on first access and then set to field mode. Validate rewrites the counters and the
 * production line from SeedManager, AreaManager and BonusManager. Tick either forwards the
 * per-frame tick to the basket, menus and navigation, or keeps the pub view bound to the selected
 * area. SetUIMode switches among field, pet and pub panels and starts animation, tutorials, sounds
 * and toggle choices. Pet mode reads focusArea without a null check, so focusArea must be set
 * before switching to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DarkTonic.MasterAudio;
using UnionAssets.FLE;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Cached by the instance getter; it stays null until the first access.
    /// </summary>
    private static UIController _instance;
    public Text gemText;
    public Text seedText;
	public Text ticketText;
	public Text ticketTimerText;
    public Text totalProduct;
    public Text coinText;
    public GameObject basketPanel;
    public GameObject mainPanel;
    public GameObject pubPanel;
    public GameObject fieldModePanel;
    public GameObject petModePanel;
    public Text petModeTitle;
    public ToggleGroup petModeToggles;
    /// <summary>
    /// Only element 0 is used, and it shows while the cheese stack bonus is active.
    /// </summary>
    public GameObject[] bonusStack;
    /// <summary>
    /// Elements 0, 1 and 2 show the cheese product, player product and auto product bonuses, so the
    /// array needs at least three entries.
    /// </summary>
    public Text[] bonusLabel;

    public enum UI_MODE
    {
        FIELD,
        PET,
        PUB
    }
    [HideInInspector]
    public UI_MODE uiMode;
    
    [HideInInspector]
    public Area focusArea;
    /// <summary>
    /// Objects checked by IsMenu; any one of them being active counts as an open menu.
    /// </summary>
    public GameObject[] menus;
    public GameController gameController;
    public MenuController menuController;
    public Navigation navigation;
    public GameObject googleAchieve;
    public GameObject prevAreaBtn;
    public GameObject nextAreaBtn;

    public Camera uiCamera;
    
    public Text pubAreaName;
    public PubArea pubArea;
    
    public static UIController instance
    {
        get
        {
            // Init runs only on the access that finds the object; later accesses return the cached
            // reference.
            if(!_instance)
            {
                _instance = FindObjectOfType<UIController>();

                _instance.Init();
            }
            
            return _instance;
        }
    }

    private void Init()
    {
        // Sets field mode first, so the panels start in their field layout before the menu and
        // navigation controllers initialise.
        SetUIMode(UI_MODE.FIELD);
        menuController.Init();
        navigation.Init();

        // The achievements button is shown only on Android.
        googleAchieve.SetActive(Application.platform == RuntimePlatform.Android);
    }

    public void Validate()
    {
        seedText.text = SeedManager.instance.seedAmount.ToUnitString();
        gemText.text = SeedManager.instance.GetGemAmount().ToString();
		ticketText.text = SeedManager.instance.GetTicketAmount().ToString();
		ticketTimerText.text = SeedManager.instance.GetTicketTimer();

        // The coin counter is written only while its label is active and enabled in the hierarchy.
        if(coinText.isActiveAndEnabled)
        {
            coinText.text = string.Format("X {0}", SeedManager.instance.GetCoinAmount());
        }

        // Pub mode keeps the production line and the bonus labels as they are.
        if(uiMode != UI_MODE.PUB)
        {
            string totalProductStr = null;
            if(BonusManager.instance.IsActive(BonusManager.TYPE.CHEEZE_PRODUCT))
            {
                // When the seed total is above zero, it is shown as a green "(+n)" after the
                // combined figure.
                if(SeedManager.instance.totalPdAmount.isOverZero())
                {
                    // The area total is multiplied by the bonus effect before the seed total is
                    // added. For example, area 100, effect 2 and seed 30 give "230(+30)" before
                    // unit formatting.
                    totalProductStr = string.Format("{0}<color=#00ff00ff>(+{1})</color>", 
                                                     ((AreaManager.instance.totalPdAmount *
                                                       BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_PRODUCT).effectAmount) +
                                                       SeedManager.instance.totalPdAmount).ToUnitString(),
                                                     SeedManager.instance.totalPdAmount.ToUnitString());
                }
                else
                {
                    totalProductStr = string.Format("{0}",
                                                    ((AreaManager.instance.totalPdAmount *
                                                      BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_PRODUCT).effectAmount)).ToUnitString());
                }
            }
            else
            {
                if(SeedManager.instance.totalPdAmount.isOverZero())
                {
                    totalProductStr = string.Format("{0}<color=#00ff00ff>(+{1})</color>", 
                                                     (AreaManager.instance.totalPdAmount +
                                                      SeedManager.instance.totalPdAmount).ToUnitString(),
                                                     SeedManager.instance.totalPdAmount.ToUnitString());
                }
                else
                {
                    totalProductStr = string.Format("{0}",
                                                     AreaManager.instance.totalPdAmount.ToUnitString());
                }
            }
            // The localized term is a format string, and its {0} receives the production text
            // built above.
            totalProduct.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("upperbar_allchzpd"), totalProductStr);

            // The pet title shows name, level and condition only when the focused area holds a
            // cheese. SetUIMode clears it on entering pet mode.
            if(uiMode == UI_MODE.PET &&
               focusArea.cheeze != null)
            {
                petModeTitle.text = string.Format("{0} / LV{1}({2})", focusArea.cheeze.GetName(), focusArea.cheeze.level,
                                                  focusArea.cheeze.GetConditionName());
            }

            else if(uiMode == UI_MODE.FIELD)
            {
                bonusStack[0].SetActive(BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_STACK).IsActive());

                bonusLabel[0].gameObject.SetActive(BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_PRODUCT).IsActive());
                // The label's own SetActive is not enough here, because isActiveAndEnabled also
                // needs its parents to be active, so the text is set only when the label is really
                // visible.
                if(bonusLabel[0].isActiveAndEnabled)
                {
                    bonusLabel[0].text = BonusManager.instance.GetBonus(BonusManager.TYPE.CHEEZE_PRODUCT).GetEffect();
                }

                bonusLabel[1].gameObject.SetActive(BonusManager.instance.GetBonus(BonusManager.TYPE.PLAYER_PRODUCT).IsActive());
                if(bonusLabel[1].isActiveAndEnabled)
                {
                    bonusLabel[1].text = BonusManager.instance.GetBonus(BonusManager.TYPE.PLAYER_PRODUCT).GetEffect();
                }

                bonusLabel[2].gameObject.SetActive(BonusManager.instance.GetBonus(BonusManager.TYPE.AUTO_PRODUCT).IsActive());
                if(bonusLabel[2].isActiveAndEnabled)
                {
                    bonusLabel[2].text = BonusManager.instance.GetBonus(BonusManager.TYPE.AUTO_PRODUCT).GetEffect();
                }
            }
        }
    }

    public void Tick()
    {
        if(uiMode != UI_MODE.PUB)
        {
            Basket.instance.Tick();
            menuController.Tick();
            navigation.Tick();
        }
        
        else
        {
            // The pub area is rebound when it has no area or when its area is a different object
            // from the one at gameController.pubAreaIndex, which is compared by instance ID.
            // Otherwise the name label stays as it is.
            if(pubArea.area == null ||
               (pubArea.area != null && pubArea.area.GetInstanceID() != AreaManager.instance.GetArea(gameController.pubAreaIndex).GetInstanceID()))
            {
                pubArea.SetArea(AreaManager.instance.GetArea(gameController.pubAreaIndex));
                pubAreaName.text = AreaManager.instance.GetArea(gameController.pubAreaIndex).cheeze.GetName();
            }
        }
    }

    public void SetUIMode(UI_MODE mode)
    {
        mainPanel.SetActive(mode != UI_MODE.PUB);
        // The basket follows the main panel, so it shows in field and pet modes and hides in pub
        // mode.
        basketPanel.SetActive(mainPanel.activeSelf);
        pubPanel.SetActive(mode == UI_MODE.PUB);

        // uiMode is stored before the switch, so the code below and the next Validate see the new
        // mode.
        uiMode = mode;
        switch(uiMode)
        {
            case UI_MODE.FIELD:
            {
                fieldModePanel.SetActive(true);
                petModePanel.SetActive(false);

                if(focusArea != null &&
                   focusArea.cheeze != null)
                {
                    // Any care sounds from pet mode stop when returning to a focused area.
                    MasterAudio.StopBus("Care");
                    
                    // While sharing, the animation and the tutorials are skipped.
                    if(ShareScript.instance.isSharing)
                        break;
                    
                    focusArea.cheeze.SetAnimation();

                    // Areas from index 2 trigger the navigation tutorial, and areas from index 8
                    // also trigger the pub opening tutorial.
                    if(focusArea.areaIndex >= 2)
                    {
                        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.NAVIGATION);
                    }

                    if(focusArea.areaIndex >= 8)
                    {
                        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.PUB_OPEN);
                    }
                }
            }
            break;
            
            case UI_MODE.PET:
            {
                fieldModePanel.SetActive(false);
                petModePanel.SetActive(true);
                petModeTitle.text = string.Empty;
                petModeToggles.SetAllTogglesOff();

                // The next button shows only when the area at the following index is not empty.
                prevAreaBtn.SetActive(focusArea.areaIndex > 0);
                nextAreaBtn.SetActive(AreaManager.instance.GetArea(focusArea.areaIndex + 1).IsEmpty() == false);

                if(focusArea.cheeze != null)
                {
                    focusArea.cheeze.SetAnimation();
                    // A cheese that needs care plays the sound for its condition. Conditions not
                    // listed play no sound.
                    if(focusArea.cheeze.status == Cheeze.STATUS_TYPE.CARE)
                    {
                        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.NEED_CARE);

                        switch(focusArea.cheeze.condition)
                        {
                            case Cheeze.CONDITION_TYPE.STRESS:
                            {
                                MasterAudio.PlaySound("condition_stress");
                            }
                            break;
                            
                            case Cheeze.CONDITION_TYPE.DISEASE:
                            {
                                MasterAudio.PlaySound("condition_disease");
                            }
                            break;
                            
                            case Cheeze.CONDITION_TYPE.DIRTY:
                            {
                                MasterAudio.PlaySound("condition_dirty");
                            }
                            break;
                            
                            case Cheeze.CONDITION_TYPE.HUNGER:
                            {
                                MasterAudio.PlaySound("condition_hungry");
                            }
                            break;
                        }
                        
                        // Picks the panel's fourth child toggle, so the order of petModePanel's
                        // children must stay fixed.
                        petModePanel.transform.GetChild(3).GetComponent<Toggle>().isOn =  true;
                        
                    }
                    //\uc77c\ubc18
                    else
                    {
                        // The second child toggle is the default choice when no care is needed.
                        petModePanel.transform.GetChild(1).GetComponent<Toggle>().isOn =  true;
                    }
                    
                }
                //\ube48\uacf5\uac04
                else
                {
                    // An empty area also falls back to the second child toggle.
                    petModePanel.transform.GetChild(1).GetComponent<Toggle>().isOn =  true;
                }
            }
            break;
            
            case UI_MODE.PUB:
            {
            }
            break;
        }
    }

    public void ShowRank()
    {
        // Connect is called before each request, and the leaderboard is asked for by the ID
        // "AdventureRank".
        UM_GameServiceManager.Instance.Connect();
        UM_GameServiceManager.Instance.ShowLeaderBoardUI("AdventureRank");
    }

    public void ShowAchievement()
    {
        UM_GameServiceManager.Instance.Connect();
        UM_GameServiceManager.Instance.ShowAchievementsUI();
    }

    public bool IsMenu()
    {
        // Checks activeSelf, so a menu counts as open even when a parent is hidden. An empty array
        // returns false.
        for(int i = 0; i < menus.Length; i++)
        {
            if(menus[i].activeSelf)
            {
                return true;
            }
        }

        return false;
    }
	
	public void ZoomOut()
	{
        // Plays the transition sound and then goes back to field mode, which also runs the
        // field-mode focus logic.
        MasterAudio.PlaySoundAndForget("petmode_inout");
		SetUIMode(UI_MODE.FIELD);
	}
}

/*
 * A single popup state machine handles unlocking an area and naming the pet it yields.
 * ShowOpenArea prices the first empty area, ShowGetCheeze presents a newly obtained cheeze, and
 * ShowChangeName goes straight to renaming. SetState switches between a big panel (OPEN, GET) and
 * a small panel (NAMED, CHECK, CANCEL) and fills in its texts. ButtonCallback chooses the next
 * state from the current state and the button pressed. openedArea must be set before entering any
 * state that reads its cheeze.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TapjoyUnity;
using I2.Loc;
using DarkTonic.MasterAudio;

public class PopupGetCheeze : MonoBehaviour
{
    private enum POPUP_GETCHEEZE { OPEN, GET, NAMED, CHECK, CANCEL }
    public GameObject bigPanel;
    public Text titleText;

    public GameObject beforePanel;
    public Text bigCostText;
    public Text bigBeforeDescText;

    public GameObject afterPanel;
    public Text bigAfterDescText;

    public Button bigPButton;

    public GameObject smallPanel;
    public GameObject inputPanel;
    public InputField inputField;
    public Text smallInputDescText;

    public GameObject informPanel;
    public Text smallInformDescText;

    public Text smallPText;
    public Text smallNText;
    public SkeletonAnimation cheezeView;

    public GameObject shareUI;
    public GameObject shareShot;
    public GameObject shareBonus;

    /// <summary>
    /// Seed price of the next area. ShowOpenArea sets it, and Update compares it against the seed
    /// balance each frame.
    /// </summary>
    private Unit cost;

    [HideInInspector]
    public Area openedArea;
    private POPUP_GETCHEEZE state;

    void Update()
    {
        // Outside OPEN the button is always enabled. In OPEN it is disabled and the price turns
        // red while seeds fall short of cost.
        if(state == POPUP_GETCHEEZE.OPEN && SeedManager.instance.seedAmount < cost)
        {
            bigPButton.interactable = false;
            bigCostText.color = Const.redText;
        }
        else
        {
            bigPButton.interactable = true;
            bigCostText.color = Color.white;
        }

		if(state == POPUP_GETCHEEZE.GET)
        {
			// The share bonus marker stays visible until this cheeze has been shared.
			shareBonus.SetActive(!openedArea.cheeze.isShared);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (state)
            {
            case POPUP_GETCHEEZE.OPEN: ButtonCallback(false); break;
            // In GET, Escape closes the popup like OK instead of starting a rename; every other
            // state gets the negative answer.
            case POPUP_GETCHEEZE.GET: ButtonCallback(true); break;
            case POPUP_GETCHEEZE.NAMED: ButtonCallback(false); break;
            case POPUP_GETCHEEZE.CHECK: ButtonCallback(false); break;
            case POPUP_GETCHEEZE.CANCEL: ButtonCallback(false); break;
            }
        }
    }

    private void SetState(POPUP_GETCHEEZE _state)
    {
        this.state = _state;
        switch (state)
        {
        case POPUP_GETCHEEZE.OPEN:
            bigPanel.SetActive(true);

            beforePanel.SetActive(true);
            afterPanel.SetActive(false);

            smallPanel.SetActive(false);
            
            
            this.titleText.text = LocalizationManager.GetTermTranslation("popup_callchz_title");
            this.bigCostText.gameObject.SetActive(true);
            this.bigCostText.text = cost.ToUnitString();
            this.bigBeforeDescText.text = LocalizationManager.GetTermTranslation("popup_callchz_description");

            // Loads a fixed skeleton from Resources and tints it black, so OPEN shows a dark
            // figure. GET resets the colour to white before swapping in the real skeleton.
            cheezeView.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("chz_000/chz_000_SkeletonData");
            cheezeView.Initialize(true);
            cheezeView.skeleton.SetColor(Color.black);
            break;

        case POPUP_GETCHEEZE.GET:
            bigPanel.SetActive(true);

            beforePanel.SetActive(false);
            afterPanel.SetActive(true);

            smallPanel.SetActive(false);

            this.bigCostText.gameObject.SetActive(true);
            this.titleText.text = string.Format(LocalizationManager.GetTermTranslation("popup_getchz_title"), this.openedArea.cheeze.GetName());
            // The term key is the cheeze name plus _afterdescription, so each cheeze needs its own
            // localization term.
            this.bigAfterDescText.text = LocalizationManager.GetTermTranslation(openedArea.cheeze.name + "_afterdescription");

            cheezeView.skeleton.SetColor(Color.white);
            cheezeView.skeletonDataAsset = openedArea.cheeze.spine.skeletonDataAsset;
            cheezeView.Initialize(true);
            break;

        case POPUP_GETCHEEZE.NAMED:
            bigPanel.SetActive(false);
            smallPanel.SetActive(true);

            this.inputPanel.gameObject.SetActive(true);
            this.informPanel.gameObject.SetActive(false);

            this.inputField.gameObject.SetActive(true);
            // The field is cleared each time NAMED is entered, including on returns from CHECK or
            // CANCEL, so an earlier entry is discarded.
            this.inputField.text = string.Empty;

            this.smallInputDescText.text = LocalizationManager.GetTermTranslation("popup_rename_title");

            this.smallPText.text = LocalizationManager.GetTermTranslation("popup_btn_ok");
            this.smallNText.text = LocalizationManager.GetTermTranslation("popup_btn_cancel");
            break;

        case POPUP_GETCHEEZE.CHECK:
            bigPanel.SetActive(false);
            smallPanel.SetActive(true);

            this.inputPanel.gameObject.SetActive(false);
            this.informPanel.gameObject.SetActive(true);

            this.inputField.gameObject.SetActive(false);
            this.smallInformDescText.color = Color.black;

            // Formats the current name as {0} and the typed name as {1}. inputField keeps its text
            // while hidden, and CHECK's yes reads it from there.
            this.smallInformDescText.text = string.Format(LocalizationManager.GetTermTranslation("popup_renamefix_title"),
                this.openedArea.cheeze.GetName(),
                 inputField.text);

            this.smallPText.text = LocalizationManager.GetTermTranslation("popup_btn_yes");
            this.smallNText.text = LocalizationManager.GetTermTranslation("popup_btn_no");
            break;

        case POPUP_GETCHEEZE.CANCEL:
            bigPanel.SetActive(false);
            smallPanel.SetActive(true);

            this.inputPanel.gameObject.SetActive(false);
            this.informPanel.gameObject.SetActive(true);

            this.inputField.gameObject.SetActive(false);
            this.smallInformDescText.color = Color.black;

            this.smallInformDescText.text = LocalizationManager.GetTermTranslation("popup_renamegiveup_title");

            this.smallPText.text = LocalizationManager.GetTermTranslation("popup_btn_yes");
            this.smallNText.text = LocalizationManager.GetTermTranslation("popup_btn_no");
            break;
        }
    }


    public void ButtonCallback(bool isOK)
    {
        switch (state)
        {
        case POPUP_GETCHEEZE.OPEN:
            // ConsumeSeed runs only on OK, and the area opens only if it succeeds. The popup
            // closes either way.
            if (isOK && SeedManager.instance.ConsumeSeed(cost))
            {
                MasterAudio.PlaySoundAndForget("celebrate");

                // OpenArea returns the newly opened area, whose chzIndex selects the cheeze named
                // in the tutorial step; progress is then saved.
                Cheeze cheeze = CheezeManager.instance.GetCheeze(AreaManager.instance.OpenArea().chzIndex);

                TutorialManager.instance.ShowOpenArea(cheeze.GetName());
                GameController.instance.SaveData();
            }
            this.gameObject.SetActive(false);
            break;

        case POPUP_GETCHEEZE.GET:
            if(isOK)
            {
                CloseGetCheeze();
            }
            else
            {
                // In GET the negative button starts a rename instead of closing.
                SetState(POPUP_GETCHEEZE.NAMED);
            }
			break;

        case POPUP_GETCHEEZE.NAMED:
            if (isOK)
            {
                // Rejects an empty name or one containing a space, showing a red error while the
                // input stays open. For example, "Mr Cheese" fails and "Mr_Cheese" passes.
                if (inputField.text.Length == 0 || inputField.text.Contains(" "))
                {
                    informPanel.gameObject.SetActive(true);
                    this.smallInformDescText.color = Const.redText;
                    this.smallInformDescText.text = LocalizationManager.GetTermTranslation("popup_rename_error");
                }
                else
                {
                    SetState(POPUP_GETCHEEZE.CHECK);
                }
            }
            else
            {
                SetState(POPUP_GETCHEEZE.CANCEL);
            }
            break;

        case POPUP_GETCHEEZE.CHECK:
            if(isOK)
            {
                // The area's label is read back through GetName after the new name is set.
                this.openedArea.cheeze.SetName(inputField.text);
                this.openedArea.nameText.text = this.openedArea.cheeze.GetName();
                
                CloseGetCheeze();
            }
            else
            {
                SetState(POPUP_GETCHEEZE.NAMED);
            }
            break;

        case POPUP_GETCHEEZE.CANCEL:
            if (isOK)
            {
                // In CANCEL, yes gives up the rename and keeps the old name; no returns to an
                // emptied input.
                CloseGetCheeze();
            }
            else
            {
                SetState(POPUP_GETCHEEZE.NAMED);
            }
            break;
        }
    }

    private void CloseGetCheeze()
    {
        this.gameObject.SetActive(false);
        // Every close from GET, CHECK or CANCEL then asks the tutorial for its PET_MODE step.
        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.PET_MODE);
    }


    public void ShowOpenArea()
    {
        int idx = 0;
        // Scans up from index 0 to the first area whose IsEmpty is true and uses that area's
        // level-0 open cost. An empty area has to exist for the scan to stop.
        while (!AreaManager.instance.GetArea(idx).IsEmpty())
        {
            idx++;
        }
        cost = Data.Instance.GetAreaData(AreaManager.instance.GetArea(idx), 0).OpenCost;
        gameObject.SetActive(true);
        SetState(POPUP_GETCHEEZE.OPEN);
    }

    public void ShowGetCheeze(Area area)
    {
        gameObject.SetActive(true);
        // Counts one toward the CHZ_COUNT achievement each time this is shown.
        AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_COUNT).Doing(Unit.one);
        this.openedArea = area;
        SetState(POPUP_GETCHEEZE.GET);
    }

    public void ShowChangeName(Area area)
    {
        gameObject.SetActive(true);
        this.openedArea = area;
        // Skips GET and goes straight to input. Cancelling still passes through CANCEL before the
        // popup closes.
        SetState(POPUP_GETCHEEZE.NAMED);
    }
}

/*
 * Shows the pet-mode status panel for the area that UIController currently focuses on. OnEnable
 * and OnDisable set the toggle animator's isSelected flag. Each frame, Update reads that area's
 * cheeze again to refresh the item buttons and the localized texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetModeStatus : MonoBehaviour {
	public Text productText;
	public Text bonusText;
    public Button[] items;

    public Animator toggleAnimator;
	
	void OnEnable ()
	{
        toggleAnimator.SetBool("isSelected", true);
    }

    void OnDisable()
    {
        if (toggleAnimator.isActiveAndEnabled)
        {
            toggleAnimator.SetBool("isSelected", false);
        }
    }

    void Update () {
		if (UIController.instance.focusArea != null && UIController.instance.focusArea.cheeze != null)
		{
			// Buttons map by fixed index to nametag, house, deco and floor, so items needs at
			// least four entries. A button is usable only while its count is above zero.
			items[ 0 ].interactable = UIController.instance.focusArea.cheeze.nametag > 0;
			items[ 1 ].interactable = UIController.instance.focusArea.cheeze.house > 0;
			items[ 2 ].interactable = UIController.instance.focusArea.cheeze.deco > 0;
			items[ 3 ].interactable = UIController.instance.focusArea.cheeze.floor > 0;
			productText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("lvup_chz_cdescription"), UIController.instance.focusArea.GetProductAmount(0).ToUnitString());
			// GetItemBonus is read as a multiplier: 1.25 gives (1.25 - 1) * 100 = 25 for the text.
			bonusText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("pet_itempdbonus_description"), Mathf.RoundToInt((UIController.instance.focusArea.GetItemBonus() - 1) * 100));
		}
	}
	
	public void ChangeName()
	{
		// With too few gems, the shortage popup opens with no callback, so no rename happens.
		// Otherwise ActiveChangeName runs only if the player confirms the spend.
		if (SeedManager.instance.GetGemAmount() < Const.Change_Name)
		{
			PopupManager.instance.popupGem.MoreGem(Const.Change_Name, null);
		}
		else
		{
			PopupManager.instance.popupGem.ConsumeGem(Const.Change_Name, ActiveChangeName);
		}
	}

	private void ActiveChangeName()
	{
		TapjoyUnity.Tapjoy.TrackEvent("crystal", "use_crystal", "change_name", null);
		PopupManager.instance.popupGetCheeze.ShowChangeName(UIController.instance.focusArea);
	}
}

/*
 * Shows level-up figures for the focused area and spends seeds to raise its level. Update enables
 * the button only while SeedManager holds at least the area's LevelUpCost. LevelUpButton spends
 * that cost through ConsumeSeed, levels the area up by one only if ConsumeSeed returns true, then
 * SetText refreshes the figures.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PetModeLvUp : MonoBehaviour
{
    public Text currentPdText;
    public Text bonusText;
    public Text nextPdText;
    public Text costText;

    public Button lvUp;
    public Animator toggleAnimator;

    private void OnEnable()
    {
        SetText();
        toggleAnimator.SetBool("isSelected", true);
    }

    private void OnDisable()
    {
        if (toggleAnimator.isActiveAndEnabled)
        {
            toggleAnimator.SetBool("isSelected", false);
        }
    }

    private void Update()
    {
        if (UIController.instance.focusArea != null && UIController.instance.focusArea.cheeze != null)
        {
            if (SeedManager.instance.seedAmount < UIController.instance.focusArea.LevelUpCost())
            {
                lvUp.interactable = false;
            }
            else
            {
                lvUp.interactable = true;
            }   
        }
    }

    public void LevelUpButton()
    {
        // A false result from ConsumeSeed returns here, leaving the level unchanged and playing no
        // sound.
        var cost = UIController.instance.focusArea.LevelUpCost();
        
        if (!SeedManager.instance.ConsumeSeed(cost))
            return;

        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("cheers");
        UIController.instance.focusArea.LevelUp(1);
        SetText();
    }

    private void SetText()
    {
        if (UIController.instance.focusArea != null && UIController.instance.focusArea.cheeze != null)
        {
            // The item bonus multiplier is shown as a percent above 1, so 1.25 gives 25.
            // GetProductAmount with 0 and with 1 fills the current and next production lines.
            bonusText.text = string.Format(LocalizationManager.GetTermTranslation("pet_itempdbonus_description"),
                Mathf.RoundToInt((UIController.instance.focusArea.GetItemBonus() - 1.0f) * 100.0f)); 
            currentPdText.text = string.Format(LocalizationManager.GetTermTranslation("lvup_chz_cdescription"),
                UIController.instance.focusArea.GetProductAmount(0).ToUnitString());
            nextPdText.text = string.Format(LocalizationManager.GetTermTranslation("lvup_chz_ndescription"), 
                UIController.instance.focusArea.GetProductAmount(1).ToUnitString());
            costText.text = UIController.instance.focusArea.LevelUpCost().ToUnitString();
        }
    }
}

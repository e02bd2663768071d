/*
 * Drives a care view for the character in UIController's focus area: care buttons, first-time
 * pointers and a description line. Update enables the buttons only while the character is in CARE
 * status, then refreshes the text through ValidateText. CareButton maps the tapped condition name
 * to Cheeze.CONDITION_TYPE, then either has the area perform the care or shows a wrong-guess
 * message and counts the miss.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PetModeCare : MonoBehaviour
{
    public Text descText;
    public Button[] careButtons;
    public GameObject[] carePointer;
    public Animator toggleAnimator;
    private int missCount;
    
    /// <summary>
    /// missCount tracks wrong guesses made since the panel opened. It stops the generic hint from
    /// overwriting the wrong-guess message.
    /// </summary>
    private void OnEnable()
    {
        toggleAnimator.SetBool("isSelected", true);
        missCount = 0;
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
            // Button i is matched to condition value i, so careButtons and carePointer have to
            // follow the CONDITION_TYPE order.
            for (int i = 0; i < careButtons.Length; i++)
            {
                if (UIController.instance.focusArea.cheeze.status != Cheeze.STATUS_TYPE.CARE)
                {
                    careButtons[i].interactable = false;
                    carePointer[i].SetActive(false);
                }
                else
                {
                    careButtons[i].interactable = true;
                    if ((int) UIController.instance.focusArea.cheeze.condition == i)
                    {
                        // The PlayerPrefs flag makes each condition's pointer appear only the
                        // first time that condition is seen, across sessions. The pointer stays up
                        // until the condition changes or care ends.
                        if (PlayerPrefs.GetInt(string.Format("PetCarePointer_{0}", i), 0) == 0)
                        {
                            PlayerPrefs.SetInt(string.Format("PetCarePointer_{0}", i), 1);
                            carePointer[i].SetActive(true);
                        }
                    }
                    else
                    {
                        carePointer[i].SetActive(false);
                    }
                }
            }
            
            ValidateText();
        }
    }

    /// <summary>
    /// FIELD and ADVENTURE always overwrite the text. Any other status writes the need-care hint
    /// only before the first miss.
    /// </summary>
    private void ValidateText()
    {
        //치즈돌보기
        if (UIController.instance.focusArea.cheeze.status == Cheeze.STATUS_TYPE.FIELD)
        {
            descText.text = string.Format(LocalizationManager.GetTermTranslation("pet_care_condition"), UIController.instance.focusArea.cheeze.GetName());
        }
        else if (UIController.instance.focusArea.cheeze.status == Cheeze.STATUS_TYPE.ADVENTURE)
        {
            descText.text = string.Format(LocalizationManager.GetTermTranslation("pet_care_adventure"), UIController.instance.focusArea.cheeze.GetName());
        }
        else if (missCount == 0)
        {
            descText.text = string.Format(LocalizationManager.GetTermTranslation("pet_care_needCondition"), UIController.instance.focusArea.cheeze.GetName());
        }
    }

    public void CareButton(string condition)
    {
        if (UIController.instance.focusArea.cheeze.status != Cheeze.STATUS_TYPE.CARE)
            return;

        // COUNT is the value for a name not in the switch, and it matches only if the character's
        // condition is COUNT.
        Cheeze.CONDITION_TYPE conditionIndex = Cheeze.CONDITION_TYPE.COUNT;
        switch (condition)
        {
            case "stress":
                conditionIndex = Cheeze.CONDITION_TYPE.STRESS;
                break;
            
            case "disease":
                conditionIndex = Cheeze.CONDITION_TYPE.DISEASE;
                break;
            
            case "dirty":
                conditionIndex = Cheeze.CONDITION_TYPE.DIRTY;
                break;
            
            case "hunger":
                conditionIndex = Cheeze.CONDITION_TYPE.HUNGER;
                break;
        }

        // A correct match stops the Care audio bus, adds one to the CHZ_CARE achievement and calls
        // the area's Care.
        if (UIController.instance.focusArea.cheeze.condition == conditionIndex)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(string.Format("interaction_{0}", condition));
            DarkTonic.MasterAudio.MasterAudio.StopBus("Care");
            AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_CARE).Doing(Unit.one);
            UIController.instance.focusArea.Care();
        }
        else
        {
            // A miss names the chosen condition through its pet_care_<name> term. Counting it
            // stops ValidateText from replacing this message.
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("interaction_miss");
            string conditionString = ScriptLocalization.Get(string.Format("pet_care_{0}", condition));
            descText.text = string.Format(LocalizationManager.GetTermTranslation("pet_care_wrongcondition"), 
                UIController.instance.focusArea.cheeze.GetName(), conditionString);
            missCount++;
        }
    }
}

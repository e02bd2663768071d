/*
 * Shows the focus area's StackValue on a slider every frame. While its character is in FIELD
 * status, careTick is shown as a countdown; any other status clears the text.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PetModeStack : MonoBehaviour
{
    public Slider heartSlider;
    public Text stackText;
    
    private void Update()
    {
        if (UIController.instance.focusArea != null && UIController.instance.focusArea.cheeze != null)
        {
            var area = UIController.instance.focusArea;
            heartSlider.value = area.StackValue();
            if (area.cheeze.status == Cheeze.STATUS_TYPE.FIELD)
            {
                // careTick, in seconds, picks the format: 3725 gives 1 h 2 min, and 125 gives 2
                // min 5 s. Under a minute, such as 45, the seconds-only form prints careTick as
                // given.
                var hour = (int)area.cheeze.careTick / 3600;
                var min = ((int)area.cheeze.careTick % 3600) / 60;
                if (hour > 0)
                {
                    stackText.text = string.Format(LocalizationManager.GetTermTranslation("lefttime_hm"),
                        hour, min);
                }
                else
                {
                    if (min > 0)
                    {
                        var sec = ((int)area.cheeze.careTick % 60);
                        stackText.text = string.Format(LocalizationManager.GetTermTranslation("lefttime_ms"),
                            min, sec);
                    }
                    else
                    {
                        stackText.text = string.Format(LocalizationManager.GetTermTranslation("lefttime_s"),
                            area.cheeze.careTick);
                    }
                }
            }
            else
            {
                stackText.text = string.Empty;
            }
        }
    }
}

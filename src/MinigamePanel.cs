/*
 * Shows the minigame menu with text that follows the ticket count each frame, and opens the
 * tutorial each time it is enabled. Picking a game needs at least one ticket; without one the
 * ticket popup opens instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigamePanel : MonoBehaviour
{
    public Transform contentPanel;
    public Text mainText;
    public Text subText;

    void OnEnable()
    {
        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.PUB_MINIGAME);
    }

    void Update()
    {
        if (SeedManager.instance.GetTicketAmount() > 0)
        {
            mainText.text = I2.Loc.ScriptLocalization.Get("pub_minigame_mainline_play");
        }
        else
        {
            mainText.text = I2.Loc.ScriptLocalization.Get("pub_minigame_mainline_empty");
        }

        // The refill timer line appears only while tickets are below the maximum.
        if (SeedManager.instance.GetTicketAmount() < Const.Ticket_Max)
        {
            subText.text = string.Format(I2.Loc.ScriptLocalization.Get("pub_minigame_sub_empty"), SeedManager.instance.GetTicketTimer());
        }
        else
        {
            subText.text = string.Empty;
        }
    }

    public void SelectMinigame(int index)
    {
        if (SeedManager.instance.GetTicketAmount() > 0)
        {
            PopupManager.instance.popupMinigame.Show(index);
        }
        else
        {
            PopupManager.instance.popupTicket.gameObject.SetActive(true);
        }
    }
}

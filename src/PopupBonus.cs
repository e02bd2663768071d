/*
 * Queues bonus results and shows them one at a time; the head of the list is the bonus on screen.
 * ShowResult adds to the queue, ButtonCallback pays the head through GetReward and moves to the
 * next, and the popup hides once the queue is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using DarkTonic.MasterAudio;

public class PopupBonus : MonoBehaviour
{
    public Text bonusTitle;
    public Text bonusDesc;
    public Text rewardText;

	private BonusManager.TYPE bonusType;
	private List<BonusManager.Bonus> _popupList;
	private List<BonusManager.Bonus> popupList
	{
		get 
		{ 
			if(_popupList == null)
			{
				_popupList = new List<BonusManager.Bonus>();
			}
			return _popupList; 
		}
	}

	public void ShowResult(BonusManager.Bonus bonus)
	{
		if (popupList.Count > 0)
		{
			// Sending the bonus already on screen again only refreshes the texts. Any other bonus
			// waits behind it until the current one is collected.
			if(popupList[0] == bonus)
            {
                SetResult();
            }
            else
            {
                popupList.Add(bonus);
            }
		}
		else
		{
			popupList.Add(bonus);
			SetResult();
		}
	}

    private void SetResult()
    {
        gameObject.SetActive(true);
        rewardText.text = popupList[0].GetEffect();
        bonusTitle.text = LocalizationManager.GetTermTranslation("popup_ontimebonus_title");
        bonusDesc.text = LocalizationManager.GetTermTranslation("popup_ontimebonus_description");
    }

	public void ButtonCallback(bool isYes)
    {
		MasterAudio.PlaySoundAndForget("store_bonus");
        
		popupList[0].GetReward();
		if (popupList.Count > 0)
		{
			popupList.RemoveAt(0);
		}
		if(popupList.Count > 0)
		{
			SetResult();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
    
    void Update()
    {

		if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape collects the current bonus, the same as pressing the button.
            ButtonCallback(true);
        }
    }
}

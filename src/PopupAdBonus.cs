/*
 * Runs a rewarded-ad box game. ShowChoice resets the boxes, Choose rolls a gem prize and plays the
 * opening animation, and the Move coroutine slides the chosen box to the centre before calling
 * ShowInform. A yes there plays a reward video whose callback, ShowReward, counts the ad and
 * prepares the payout. state decides what ButtonCallback and Escape do at each stage, and gemGoal
 * carries the prize from Choose through to RewardGem.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;
using DarkTonic.MasterAudio;

public class PopupAdBonus : MonoBehaviour {

	private enum STATE { CHOICE, INFORM, RESULT }
	public GameObject choicePanel;
	public GameObject rewardPanel;
	public Button[] boxButton;
	public Text[] boxText;
	public Text gemText;
	public Text bonusDesc;

	public Text adbonusTitle;
	public Text adbonusDesc;
	public Image[] rewardCount;
	public GameObject oneBtnPanel;
	public GameObject twoBtnPanel;

	private STATE state;

	private int chooseIdx;
	private float gemAmount;
	private int gemGoal;

	public void ShowChoice()
	{
		gameObject.SetActive(true);

		state = STATE.CHOICE;
		choicePanel.SetActive(true);
		rewardPanel.SetActive(false);
		for (int i = 0; i < boxButton.Length;i++)
		{
			boxButton[i].interactable = true;
			boxButton[i].animator.Play("Normal", -1, 0);
			// Boxes sit at x = -237, 0 and 237 for indices 0 to 2. Move later pulls the chosen box
			// toward x = 0.
			boxButton[i].image.rectTransform.anchoredPosition = new Vector2(-237 + 237 * i, 0);
		}
	}

	public void ShowInform()
	{
		state = STATE.INFORM;
		if (SeedManager.instance.adCount > 0)
		{
			for (int i = 0; i < rewardCount.Length; i++)
			{
				// Lights the first adCount % 5 markers: at adCount 7 two are lit, and at any
				// multiple of five none are.
				rewardCount[i].enabled = i < SeedManager.instance.adCount % 5;
			}
		}

		adbonusTitle.text = LocalizationManager.GetTermTranslation("popup_rewardquest_title");
		adbonusDesc.text = LocalizationManager.GetTermTranslation("popup_rewardquest_description");
		// Shows how many ads remain until the next bonus: adCount 7 gives 5 - 2 = 3.
		bonusDesc.text = string.Format(ScriptLocalization.Get("rewardAD_ADbonusguide"), 5 - (SeedManager.instance.adCount % 5));
		choicePanel.SetActive(false);
		rewardPanel.SetActive(true);
		gemText.text = gemGoal.ToString();
		oneBtnPanel.SetActive(false);
		twoBtnPanel.SetActive(true);
	}

	public void ShowReward()
	{
		gameObject.SetActive(true);
		// The state guard turns a repeated call into a no-op, so adCount and the bonus are applied
		// once per reward.
		if (state != STATE.RESULT)
		{
			state = STATE.RESULT;
			SeedManager.instance.adCount++;
			if (SeedManager.instance.adCount > 0)
			{
				for (int i = 0; i < rewardCount.Length; i++)
				{
					// Includes the ad just counted: once adCount reaches 5, (5 - 1) % 5 = 4 lights
					// all five markers, unlike the strict < in ShowInform.
					rewardCount[i].enabled = i <= (SeedManager.instance.adCount - 1) % 5;
				}

				if (SeedManager.instance.adCount % 5 == 0)
				{
					// Every fifth ad adds 5 gems, so a rolled 5 becomes 10. gemAmount keeps the
					// rolled value, so Update counts the display up to the new total.
					gemGoal += 5;
				}
			}

			if (SeedManager.instance.adCount > 0 && SeedManager.instance.adCount % 5 == 0)
			{
				bonusDesc.text = string.Empty;
			}
			else
			{
				bonusDesc.text = string.Format(ScriptLocalization.Get("rewardAD_ADbonusguide"), 5 - (SeedManager.instance.adCount % 5)); 
			}
			adbonusTitle.text = LocalizationManager.GetTermTranslation("popup_rewardquestresult_title");
			adbonusDesc.text = LocalizationManager.GetTermTranslation("popup_rewardquestresult_description");
			oneBtnPanel.SetActive(true);
			twoBtnPanel.SetActive(false);
		}
	}

	public void Choose(int index)
	{
		MasterAudio.PlaySoundAndForget("btn_touch");
		chooseIdx = index;

        // Random.Range(0, 10) yields 0 to 9. Rolls 0 to 2 give 3 gems (30%), 3 to 7 give 5 (50%),
        // and 8 to 9 give 7 (20%).
        int rand = Random.Range(0, 10);
        if (rand < 3)
        {
            gemGoal = 3;
        }
        else if (rand < 8)
        {
            gemGoal = 5;
        }
        else
        {
            gemGoal = 7;
        }

        
		gemAmount = gemGoal;
        boxText[chooseIdx].text = gemGoal.ToString();
		boxButton[index].animator.Play("RewardADBoxOpen", -1, 0);
		for (int i=0;i<boxButton.Length;i++)
		{
			boxButton[i].interactable = false;
			if (i != chooseIdx)
			{
				boxButton[i].animator.Play("RewardADBoxClose", -1, 0);
			}
		}

		StartCoroutine(Move());
	}

	IEnumerator Move()
    {
        yield return new WaitForSeconds(0.23f);
        MasterAudio.PlaySoundAndForget("box_open");

        yield return new WaitForSeconds(0.8f);
        MasterAudio.PlaySoundAndForget("achievement");

        yield return new WaitForSeconds(0.82f);
        // Multiplies x by (1 - 5 * deltaTime) each frame, easing toward 0, and stops once the box
        // is within 1 unit of the centre.
        while (Mathf.Abs(boxButton[chooseIdx].image.rectTransform.anchoredPosition.x) > 1)
        {
            boxButton[chooseIdx].image.rectTransform.anchoredPosition *= (1 - Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }

        ShowInform();
    }

    void Update()
    {
		if (SeedManager.instance.adCount > 0 && SeedManager.instance.adCount % 5 == 0)
		{
			// Counts up at 10 gems per second, so going from 5 to 10 takes about half a second.
			if (gemGoal > gemAmount)
			{
				gemAmount += Time.deltaTime * 10;
				gemText.text = gemAmount.ToString("n0");
			}
			else
			{
				gemText.text = gemGoal.ToString();
			}
		}

        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (state)
            {
            case STATE.INFORM: ButtonCallback(false); break;
            case STATE.RESULT: ButtonCallback(true); break;
            }
        }
    }

	public void ButtonCallback(bool isYes)
	{
		switch(state)
		{
		case STATE.INFORM:
			if (isYes)
			{
				AdController.instance.ShowVideo(AdController.ZONE_TYPE.REWARD, ShowReward);
			}
			else
			{
				gameObject.SetActive(false);
			}
			break;
		case STATE.RESULT:
			MasterAudio.PlaySoundAndForget("achievement");
			// Pays gemGoal, which includes any fifth-ad bonus added in ShowReward.
			SeedManager.instance.RewardGem(gemGoal);
			gameObject.SetActive(false);
			break;
		}
    }
}

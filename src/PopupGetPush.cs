/*
 * Shows a reward popup once the game has finished loading, and pays the reward out when the popup
 * is dismissed. ShowPopup is a coroutine that waits for the load, picks the icon for the reward
 * type and stores the type and amount in fields. GetReward is reached from the button or from
 * Escape; it reads those fields, hides the popup and credits the matching currency through
 * SeedManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopupGetPush : MonoBehaviour {
	public Text titleText, descText, rewardText;
	public Image gemIcon, seedIcon, ticketIcon, coinIcon;
	private QuestManager.REWARD rewardType;
	private Unit rewardAmount;

	public IEnumerator ShowPopup(QuestManager.REWARD _rewardType, Unit amount, string title, string desc) {
		Debug.Log(string.Format("Get {0} Amount : {1}", _rewardType.ToString(), amount));
		// Polls once per frame until GameController exists and reports that it has loaded. The log
		// line above runs before this wait.
		while (!GameController.instance || !GameController.instance.isLoad) {
			yield return new WaitForEndOfFrame();
		}
		gameObject.SetActive(true);
		rewardType = _rewardType;
		gemIcon.gameObject.SetActive(rewardType == QuestManager.REWARD.GEM);
		seedIcon.gameObject.SetActive(rewardType == QuestManager.REWARD.SEED);
		ticketIcon.gameObject.SetActive(rewardType == QuestManager.REWARD.TICKET);
		coinIcon.gameObject.SetActive(rewardType == QuestManager.REWARD.COIN);

		titleText.text = title;
		descText.text = desc;
		// A seed reward is a multiplier on the per-area production, summed up to the first empty
		// area. With areas producing 10 and 20, then an empty area, an amount of 3 gives 90.
		if (rewardType == QuestManager.REWARD.SEED) {
			Area[] areaList = AreaManager.instance.GetList();
			Unit totalAmount = Unit.zero;
			for (int i = 0; i < areaList.Length; i++) {
				if (areaList[i].IsEmpty()) { break; }
				totalAmount += areaList[i].GetProductAmount(0);
			}
			rewardAmount = totalAmount * amount;
			rewardText.text = rewardAmount.ToUnitString();
		} else {
			rewardAmount = amount;
			rewardText.text = amount.ToUnitString();
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			GetReward();
		}
	}

	public void GetReward() {
		gameObject.SetActive(false);
		if (rewardType == QuestManager.REWARD.GEM) {
			// Gem, ticket and coin amounts are cast to int from the raw value, while seed rewards
			// are passed on as a Unit.
			SeedManager.instance.RewardGem((int)rewardAmount.ToRawValue());
		} else if (rewardType == QuestManager.REWARD.SEED) {
			SeedManager.instance.ProductSeed(rewardAmount);
		} else if (rewardType == QuestManager.REWARD.TICKET) {
			SeedManager.instance.RewardTicket((int)rewardAmount.ToRawValue());
		} else if (rewardType == QuestManager.REWARD.COIN) {
			SeedManager.instance.RewardCoin((int)rewardAmount.ToRawValue());
		}
	}
}

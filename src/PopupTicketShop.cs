/*
 * Sells pub tickets for gems. Awake labels the five shop panels with ticket counts and bonus
 * percentages. ButtonCallback stores the pack's tickets and price in fields. It then either sends
 * the player to get more gems, or asks popupGem to spend them with BuyTicket as the callback,
 * which reads the stored ticket count.
 */
using UnityEngine;
using UnityEngine.UI;
using TapjoyUnity;

public class PopupTicketShop : MonoBehaviour {
	private int rewardAmount = 0, payAmount = 0;
	public MenuShopPanel[] items;

	void Awake() {
		for (int i = 0; i < items.Length; i++) {
			// This local hides the field of the same name; it is used only for the labels, and
			// nothing is stored.
			int rewardAmount = 0;
			int bonusPercent = 0;
			switch (i) {
				case 0: rewardAmount = 5; break;
				case 1: rewardAmount = 11; bonusPercent = 10; break;
				case 2: rewardAmount = 22; bonusPercent = 10; break;
				case 3: rewardAmount = 59; bonusPercent = 18; break;
				case 4: rewardAmount = 124; bonusPercent = 24; break;
			}
			items[i].titleText.text = string.Format(I2.Loc.ScriptLocalization.Get("pub_ticketshop_listtitle"), rewardAmount);
			items[i].descText.text = string.Format(I2.Loc.ScriptLocalization.Get("pub_ticketshop_listdesc"), bonusPercent);
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Packs are numbered 1 to 5 here, against 0 to 4 in Awake; index 3 means 22 tickets for 60
    /// gems. Any other index keeps the previous amounts.
    /// </summary>
    public void ButtonCallback(int index) {
		switch (index) {
            case 1: rewardAmount = 5; payAmount = 15; break;
            case 2: rewardAmount = 11; payAmount = 30; break;
            case 3: rewardAmount = 22; payAmount = 60; break;
            case 4: rewardAmount = 59; payAmount = 150; break;
            case 5: rewardAmount = 124; payAmount = 300; break;
        }
        if (SeedManager.instance.GetGemAmount() < payAmount) {
            PopupManager.instance.popupGem.MoreGem(payAmount);
        } else {
            PopupManager.instance.popupGem.ConsumeGem(payAmount, BuyTicket);
        }
    }

    void BuyTicket() {
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("cashier");
        Tapjoy.TrackEvent("pub", "buy_ticket", rewardAmount.ToString());
        SeedManager.instance.RewardTicket(rewardAmount);
    }
}

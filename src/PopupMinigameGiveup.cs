/*
 * Asks the player to confirm leaving a minigame, with either give-up or collect-reward wording.
 * Both Show methods store a callback, which GiveUp runs after hiding the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMinigameGiveup : MonoBehaviour {
	protected CallbackFunc func;
	public Text descText;

	public void ShowGiveUp(CallbackFunc _func) {
		gameObject.SetActive(true);
		descText.text = I2.Loc.ScriptLocalization.Get("pub_giveup_desc");
		func = _func;
	}

	public void ShowGetReward(CallbackFunc _func) {
		gameObject.SetActive(true);
		descText.text = I2.Loc.ScriptLocalization.Get("pub_giveup_descClear");
		func = _func;
	}

	public void GiveUp() {
		gameObject.SetActive(false);
		func();
	}

	public delegate void CallbackFunc();
}

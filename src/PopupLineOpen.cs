/*
 * A popup with two panels: ShowOpen stores a callback and shows the confirm panel, ShowMore shows
 * a localized message with the amount, and yes, no or Escape hides the popup, running the callback
 * only on yes.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PopupLineOpen : MonoBehaviour {
	public GameObject enoughPanel, morePanel;
	public Text moreChzLabel;

	protected CallbackFunc func;

	public void ShowOpen(CallbackFunc _func) {
		func = _func;
		gameObject.SetActive(true);
		enoughPanel.SetActive(true);
		morePanel.SetActive(false);
	}

	public void ShowMore(int amount) {
		gameObject.SetActive(true);
		enoughPanel.SetActive(false);
		morePanel.SetActive(true);
		moreChzLabel.text = string.Format(ScriptLocalization.Get("popup_gotopub_desc1"), amount);
	}

	/// <summary>
	/// Runs the stored action only on yes; No and Escape just close.
	/// </summary>
	public void ButtonCallback(bool isYes) {
		if(func != null) {
			if(isYes) func();
			// Cleared after one use, so a later close cannot run it again.
			func = null;
		}

		gameObject.SetActive(false);
	}

	public delegate void CallbackFunc();
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			ButtonCallback(false);
		}
	}
}

/*
 * Shows a localized message filled with 9 minus AreaManager's openArea, so 6 open areas give 3.
 * Escape closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPubLock : MonoBehaviour {
	public Text descText;

	public void Show() {
		gameObject.SetActive(true);
		descText.text = string.Format(I2.Loc.ScriptLocalization.Get("popup_gotopub_desc1"), 9 - AreaManager.instance.openArea);
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			gameObject.SetActive(false);
		}
	}
}

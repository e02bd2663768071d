/*
 * Quit confirmation that shows a native ad while open, closes when Escape is released, and saves
 * before quitting.
 */
using UnityEngine;

public class PopupQuitGame : MonoBehaviour {
	void OnEnable() {
		AdController.instance.ShowNativeAd();
	}

	void OnDisable() {
		AdController.instance.HideNativeAd();
	}

	void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			gameObject.SetActive(false);
		}
	}

	public void QuitGame() {
		GameController.instance.SaveData();
		Application.Quit();
	}
}

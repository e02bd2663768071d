/*
 * Holds references to every popup in the scene and answers whether any of them is open. The
 * instance property finds the component in the scene on first use, caches it and calls Init.
 * isPopup checks the own active flags of the nineteen popup objects.
 */
using UnityEngine;

public class PopupManager : MonoBehaviour {
	private static PopupManager _instance;
	public static PopupManager instance {
        get {
            if (!_instance) {
                _instance = FindObjectOfType<PopupManager>();
				_instance.Init();
            }
            return _instance;
        }
    }

	public PopupGetCheeze popupGetCheeze;
	public PopupQuest popupQuest;
	public PopupBonus popupBonus;
	public PopupAdBonus popupAdBonus;
	public PopupGem popupGem;
	public GameObject popupOption;
	public GameObject popupShare;
	public GameObject popupBookDetail;
	public PopupCoin popupCoin;
	public PopupMinigame popupMinigame;
	public MenuAchievement popupAchievement;
	public GameObject popupConstruction;
	public GameObject popupGemShop;
	public PopupTicketShop popupTicketShop;
	public PopupMinigameGiveup popupMinigameGiveup;
	public GameObject popupTicket;
	public PopupPubLock popupPubLock;
	public PopupLineOpen popupLineOpen;
	public PopupQuitGame popupQuitGame;

	void Init() {

	}

	/// <summary>
	/// Returns true when at least one popup object is active by its own flag. activeSelf ignores
	/// whether a parent is inactive, so a popup under a hidden parent still counts as open.
	/// </summary>
	public bool isPopup() {
		return popupGetCheeze.gameObject.activeSelf ||
			popupQuest.gameObject.activeSelf ||
			popupBonus.gameObject.activeSelf ||
			popupAdBonus.gameObject.activeSelf ||
			popupGem.gameObject.activeSelf ||
			popupOption.activeSelf ||
			popupShare.activeSelf ||
			popupBookDetail.activeSelf ||
			popupCoin.gameObject.activeSelf ||
			popupMinigame.gameObject.activeSelf ||
			popupAchievement.gameObject.activeSelf ||
			popupConstruction.activeSelf ||
			popupGemShop.activeSelf ||
			popupTicketShop.gameObject.activeSelf ||
			popupMinigameGiveup.gameObject.activeSelf ||
			popupTicket.activeSelf ||
			popupPubLock.gameObject.activeSelf ||
			popupLineOpen.gameObject.activeSelf ||
			popupQuitGame.gameObject.activeSelf;
	}
}

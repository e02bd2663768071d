/*
 * Introduces a pub minigame and, on confirmation, spends a ticket to start it. Show fills the
 * localized texts and the preview animation for an index. ButtonCallback always closes the popup,
 * and starts the game only when a ticket could be consumed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMinigame : MonoBehaviour {
	public Image titleImage;
	public Animator previewAnimator;
	public Text titleText, descText, descText2;
	public int index = 0;
	
	public void Show(int _index) {
		index = _index;
		gameObject.SetActive(true);
		// Index 3 yields keys such as pub_minigame_03_title and the animation state
		// minigame_03_guide.
		titleText.text = I2.Loc.ScriptLocalization.Get(string.Format("pub_minigame_{0:D2}_title", index));
		descText.text = I2.Loc.ScriptLocalization.Get(string.Format("pub_minigame_{0:D2}_desc", index));
		descText2.text = I2.Loc.ScriptLocalization.Get(string.Format("pub_minigame_desc"));
		previewAnimator.Play(string.Format("minigame_{0:D2}_guide", index));
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			ButtonCallback(false);
		}
	}

	public void ButtonCallback(bool isOk) {
		if (isOk) {
			if (SeedManager.instance.ConsumeTicket()) {
				QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
				if (quest != null && quest.type == QuestManager.TYPE.PUB_MINIGAME) { quest.Doing(1); }
				MinigameController.instance.Show(index);
			} else {
			}
		} else {

		}
		gameObject.SetActive(false);
	}
}

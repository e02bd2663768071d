/*
 * Drives the quest dialog in three modes: offering a quest, showing the active one, and announcing
 * completed ones. Completed quests are queued in popupList so that results appear one at a time.
 * ButtonCallback acts according to the current mode, drops the head of the queue, and then either
 * shows the next result or closes. Escape is routed to a button choice for each mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupQuest : MonoBehaviour {
	public Text questTitle, questDesc, missionText, rewardText, pBtnText, nBtnText;
	public GameObject oneBtnPanel, twoBtnPanel;
	public Image iconSeed, iconGem;

	enum STATE {
		INFORM, ING, RESULT
	}

	/// <summary>
	/// Queue of completed quests waiting to be acknowledged; in RESULT mode the head is the one on
	/// screen. The property below creates the list on first use.
	/// </summary>
	private List<QuestManager.Quest> _popupList;
	private List<QuestManager.Quest> popupList {
		get {
			if (_popupList == null) {
				_popupList = new List<QuestManager.Quest>();
			}
			return _popupList;
		}
	}

	private int questIndex = 0;
	private STATE state = STATE.INFORM;
	
	public void ShowInform(int _questIndex) {
		state = STATE.INFORM;
		questIndex = _questIndex;
		gameObject.SetActive(true);
		oneBtnPanel.SetActive(false);
		twoBtnPanel.SetActive(true);
		questTitle.text = QuestManager.instance.GetQuest(questIndex).GetTitle();
		questDesc.text = QuestManager.instance.GetQuest(questIndex).GetDescription();
		missionText.text = QuestManager.instance.GetQuest(questIndex).GetMission();
		iconGem.gameObject.SetActive(true);
		iconSeed.gameObject.SetActive(false);
		rewardText.text = QuestManager.instance.GetQuest(questIndex).rewardAmount.ToString("n0");
		pBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("popup_btn_accept");
		nBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("popup_btn_reject");
	}

	/// <summary>
	/// If no quest is active, nothing is shown, but the mode still changes to ING.
	/// </summary>
	public void ShowIng() {
		state = STATE.ING;
		QuestManager.Quest quest = QuestManager.instance.GetActiveQuest();
		if (quest != null) {
			gameObject.SetActive(true);
			oneBtnPanel.SetActive(false);
			twoBtnPanel.SetActive(true);
			questTitle.text = quest.GetTitle();
			questDesc.text = quest.GetDescription();
			missionText.text = quest.GetMission();
			iconGem.gameObject.SetActive(true);
			iconSeed.gameObject.SetActive(false);
			rewardText.text = quest.rewardAmount.ToString("n0");
			pBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("popup_btn_ok");
			nBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("popup_btn_giveup");
		}
	}

	/// <summary>
	/// An empty queue takes the quest and shows it at once, and a quest already at the head is
	/// redrawn. Any other quest is appended unless it is already queued, so duplicates never stack.
	/// </summary>
	public void ShowResult(QuestManager.Quest quest) {
		if (popupList.Count > 0) {
			if (popupList[0] == quest) {
				SetResult();
			} else if (!popupList.Contains(quest)) {
				popupList.Add(quest);
			}
		} else {
			popupList.Add(quest);
			SetResult();
		}
	}

	void SetResult() {
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("achievement");
		state = STATE.RESULT;
		gameObject.SetActive(true);
		oneBtnPanel.SetActive(true);
		twoBtnPanel.SetActive(false);
		questTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("popup_questresult_title");
		questDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("popup_questresult_description");
		missionText.text = popupList[0].GetMission();
		iconGem.gameObject.SetActive(true);
		iconSeed.gameObject.SetActive(false);
		// The n0 format adds group separators and no decimals, so 1500 becomes 1,500 in an English
		// culture.
		rewardText.text = popupList[0].rewardAmount.ToString("n0");
	}

	public void ButtonCallback(bool isYes) {
		switch (state) {
		case STATE.INFORM:
			if (isYes) {
				TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.GET_QUEST);
				if (QuestManager.instance.GetQuest(questIndex).type == QuestManager.TYPE.SHARE_CHEEZE || QuestManager.instance.GetQuest(questIndex).type == QuestManager.TYPE.SHARE_FIELD) {
					TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.SHARE_SNS);
				}
				QuestManager.instance.GetQuest(questIndex).Accept();
			} else {
				QuestManager.instance.GetQuest(questIndex).GiveUp();
			}
			break;
		case STATE.ING:
			if (isYes) {
				
			} else {
				QuestManager.instance.GetActiveQuest().GiveUp();
			}
			break;
		case STATE.RESULT:
			popupList[0].GetReward();
			break;
		}
		// The head is removed whichever mode was handled; then the next queued result is shown, or
		// the dialog hides.
		if (popupList.Count > 0) {
			popupList.RemoveAt(0);
		}
		if (popupList.Count > 0) {
			SetResult();
		} else {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Escape rejects an offer, closes the active-quest view without giving up, and collects a
	/// shown result.
	/// </summary>
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			switch (state) {
			case STATE.INFORM:
				ButtonCallback(false);
				break;
			case STATE.ING:
				ButtonCallback(true);
				break;
			case STATE.RESULT:
				ButtonCallback(true);
				break;
			}
		}
	}
}

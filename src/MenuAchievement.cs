using UnityEngine;

public class MenuAchievement : MonoBehaviour {
    public RectTransform contentPanel;
    MenuAchievementPanel[] achievementPanels;

    void Awake() {
        achievementPanels = new MenuAchievementPanel[AchievementManager.instance.GetList().Length];
        contentPanel.sizeDelta = new Vector2(600, 30);

        for(int i = 0; i < achievementPanels.Length; i++) {
            GameObject panelObject = (GameObject)Instantiate(Resources.Load("MenuAchievementPanel"));
            RectTransform panel = panelObject.GetComponent<RectTransform>();
            panel.SetParent(contentPanel, false);

            panel.localPosition = new Vector3(0, -15 - (i * (panel.sizeDelta.y + 15)));
            achievementPanels[i] = panelObject.GetComponent<MenuAchievementPanel>();
            achievementPanels[i].SetAchievement(AchievementManager.instance.GetList()[i]);

            contentPanel.sizeDelta = contentPanel.sizeDelta + new Vector2(0, panel.sizeDelta.y + 15);
        }
    }

    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) {
            gameObject.SetActive(false);
        }
    }

    void OnEnable() {
        TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.MENU_ACHIEVEMENT);

        for(int i = 0; i < achievementPanels.Length; i++) {
            if(achievementPanels[i].achievement.badge) {
                achievementPanels[i].newBadge.SetActive(true);
            } else {
                achievementPanels[i].newBadge.SetActive(false);
            }
        }
    }
}

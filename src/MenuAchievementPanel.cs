using UnityEngine;
using UnityEngine.UI;

public class MenuAchievementPanel : MonoBehaviour {
    public Text nameText;
    public Text descText;
    public Button rewardButton;
    public Text rewardText;
    public AchievementManager.Achievement achievement;

    public GameObject newBadge;

    public void SetAchievement(AchievementManager.Achievement _achievement) {
        achievement = _achievement;

        Validate();
    }

    void Update() {
        if(achievement != null)
            Validate();
    }

    void Validate() {
        nameText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("achievement_" + ((int)achievement.type).ToString("D3") + "_title"), achievement.level);
        descText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("achievement_" + ((int)achievement.type).ToString("D3") + "_mission"), achievement.value.ToUnitString(), achievement.goal.ToUnitString());

        if(rewardText != null) {
            rewardText.text = string.Format("{0}", achievement.reward);
        }
        if(rewardButton != null && achievement != null) {
            rewardButton.interactable = achievement.isComplete();
        }
    }

    public void GetReward() {
        if(achievement != null && achievement.isComplete()) {
            TapjoyUnity.Tapjoy.TrackEvent("achieve", "achieve_success", achievement.type.ToString(), achievement.level.ToString());
            achievement.GetReward();
            newBadge.SetActive(false);
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("achievement");
        }
    }
}

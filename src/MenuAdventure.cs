using UnityEngine;
using UnityEngine.UI;

public class MenuAdventure : MonoBehaviour {
    public Text titleText;
    public MenuAdventurePick pickPanel;
    public GameObject pickBackground;

    public MenuAdventureIng ingPanel;
    public MenuAdventureResult resultPanel;

    void OnEnable() {
    }

    public void Off() {
        pickBackground.SetActive(false);
        pickPanel.gameObject.SetActive(false);
        ingPanel.gameObject.SetActive(false);
        resultPanel.gameObject.SetActive(false);
    }

    public void Reset() {
        titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("menu_adventure_list");
        pickBackground.SetActive(true);
        pickPanel.gameObject.SetActive(true);
        ingPanel.gameObject.SetActive(false);
        resultPanel.gameObject.SetActive(false);
    }
    
    public void Show(AdventureManager.Adventure _adventure) {
        transform.parent.gameObject.SetActive(true);
        gameObject.SetActive(true);

        pickBackground.SetActive(false);
        pickPanel.gameObject.SetActive(false);
        ingPanel.gameObject.SetActive(_adventure.state == AdventureManager.Adventure.STATE.ING);
        resultPanel.gameObject.SetActive(_adventure.state == AdventureManager.Adventure.STATE.END);
       
        if(ingPanel.gameObject.activeSelf) {
            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("menu_adventure");
            ingPanel.ShowAdventure(_adventure);
        } else if(resultPanel.gameObject.activeSelf) {
            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("menu_adventure_result");
            resultPanel.ShowAdventure(_adventure);
        }
    }
}

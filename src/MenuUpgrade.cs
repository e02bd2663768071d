/*
 * Runs the level-up screen. It has a basket panel, a level-up-all panel and one panel per cheese
 * area. Awake creates the cheese panels once, and OnEnable shows only those with a filled area.
 * Validate refreshes all three kinds of panel and is also called back by MenuUpgradeAllCheeze
 * after a level-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUpgrade : MonoBehaviour
{
  public Text titleText;

  public MenuUpgradeBasket basketPanel;

  public MenuUpgradeAllCheeze allCheezePanel;

  public RectTransform contentPanel;

  private MenuUpgradePanel[] cheezePanels;

  private int adCount;

  private void Awake()
  {
    cheezePanels = new MenuUpgradePanel[CheezeManager.instance.GetList().Length];
    for (int i = 0; i < cheezePanels.Length; i++)
    {
      GameObject panelObject = Instantiate(Resources.Load("MenuUpgradePanel")) as GameObject;
      RectTransform rt = panelObject.GetComponent<RectTransform>();
      rt.SetParent(contentPanel, false);
      // Panels stack 175 apart below a 365 header, so panel 2 sits at y = -715.
      rt.localPosition = new Vector3(0f, -365 - i * 175);
      cheezePanels[i] = panelObject.GetComponent<MenuUpgradePanel>();
    }

    adCount = 0;
  }

  private void OnEnable()
  {
    TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.MENU_LVUP);
    Area[] area = AreaManager.instance.GetList();

    // The content height starts at the 365 header and grows by 175 for each shown panel, so three
    // filled areas give 890.
    contentPanel.sizeDelta = new Vector2(600f, 365f);
    // Area i is read for each panel, so the area list must be at least as long as the cheese list.
    for (int i = 0; i < cheezePanels.Length; i++)
    {
      if (!area[i].IsEmpty())
      {
        cheezePanels[i].gameObject.SetActive(true);
        cheezePanels[i].SetArea(area[i]);
        contentPanel.sizeDelta += new Vector2(0f, 175f);
      }
      else
      {
        cheezePanels[i].gameObject.SetActive(false);
      }
    }

    // Every fourth opening of this menu shows an interstitial ad, that is the 4th, 8th and so on.
    // The count starts again when Awake runs.
    adCount++;
    if ((adCount % 4) == 0)
    {
      AdController.instance.ShowInterstitial();
    }

    Validate();
  }

  public void Validate()
  {
    titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("menu_lvup");

    basketPanel.Validate();
    allCheezePanel.Validate();

    Area[] area = AreaManager.instance.GetList();
    for (int i = 0; i < area.Length; i++)
    {
      // The refresh stops at the first empty area, which matches the panels OnEnable left hidden
      // after it.
      if (area[i].IsEmpty()) break;

      cheezePanels[i].Validate();
    }
  }
}

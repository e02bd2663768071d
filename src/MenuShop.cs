/*
 * Fills the shop screen. Awake binds each bonus panel to a bonus by position and writes the store
 * price, title and bonus text for each gem pack. Update then has every bonus panel redraw itself
 * each frame, and button presses hand an item index to the purchase manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class MenuShop : MonoBehaviour
{
  public Text titleText;

  public Text[] iapTitle;

  public Text[] iapBonus;

  public Text[] iapText;

  public List<MenuShopPanel> shopPanels;

  private void Awake()
  {
    BonusManager.Bonus[] bonus = BonusManager.instance.GetList();
    // Panel i gets bonus i, so the bonus list must be at least as long as the panel list.
    for (int i = 0; i < shopPanels.Count; i++)
    {
      shopPanels[i].SetPanel(bonus[i]);
    }

    for (int i = 0; i < iapText.Length; i++)
    {
      // Prices come from the store by product ID "gem_1", "gem_2" and so on, one per price label.
      iapText[i].text = UM_InAppPurchaseManager.instance.GetProductById(string.Format("gem_{0}", i + 1)).LocalizedPrice;
    }

    // The title and bonus text loop runs a fixed six times, so iapTitle, iapBonus and the Const
    // IAP arrays need at least six entries.
    for (int i = 0; i < 6; i++)
    {
      iapTitle[i].text = string.Format(I2.Loc.ScriptLocalization.Get("shop_iap_title"), Const.IAP_NAME[i]);
      iapBonus[i].text = string.Format(I2.Loc.ScriptLocalization.Get("shop_iap_desc"), Const.IAP_BONUS[i], Const.IAP_GET[i]);
    }
  }

  private void OnEnable()
  {
    // Only the instance with a title text shows the shop tutorial and sets the title.
    if (titleText != null)
    {
      TutorialManager.instance.ViewTutorial(TutorialManager.TYPE.MENU_SHOP);
      titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("menu_shop");
    }
  }

  private void Update()
  {
    for (int i = 0; i < shopPanels.Count; i++)
      shopPanels[i].Validate();
  }

  public void ButtonCallback(int index)
  {
    // The button index is cast straight to an item, so buttons must be wired in the same order as
    // IAPManager.ITEM.
    IAPManager.instance.BuyItem((IAPManager.ITEM)index);
  }
}

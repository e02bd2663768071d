/*
 * Shows one bonus that can be bought with gems: its title, effect, cost, time left and, for the
 * seed bonus, the current payout. MenuShop assigns the bonus once and calls Validate every frame,
 * and BuyBonus goes through the gem popup to buy it.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class MenuShopPanel : MonoBehaviour
{
  public Image icon;

  public Text titleText;

  public Text descText;

  public Text costText;

  public Text timerText;

  public Text seedText;

  public Button button;

  private BonusManager.Bonus bonus;

  public void SetPanel(BonusManager.Bonus _bonus)
  {
    bonus = _bonus;
    costText.text = string.Format("{0}", bonus.requireGem);
  }

  public void Validate()
  {
    if (bonus == null) return;

    titleText.text = bonus.GetTitle();
    descText.text = bonus.GetEffect();
    // The button works only while the bonus is in its NONE status.
    button.interactable = (bonus.status == BonusManager.STATUS.NONE);
    if (bonus.IsActive())
    {
      // Time left is shown in the two largest units. For example, 3725 seconds gives 1 h 2 m and
      // 125 gives 2 m 5 s, and under a minute the raw tick value is used.
      int hour = (int)bonus.effectTick / 3600;
      int min = (int)bonus.effectTick % 3600 / 60;
      if (hour > 0)
        timerText.text = string.Format(LocalizationManager.GetTermTranslation("lefttime_hm"), hour, min);
      else if (min > 0)
      {
        int sec = (int)bonus.effectTick % 60;
        timerText.text = string.Format(LocalizationManager.GetTermTranslation("lefttime_ms"), min, sec);
      }
      else
        timerText.text = string.Format(LocalizationManager.GetTermTranslation("lefttime_s"), bonus.effectTick);
    }
    else
      timerText.text = string.Empty;

    if (bonus.type == BonusManager.TYPE.SEED)
    {
      if (!seedText.isActiveAndEnabled)
        seedText.transform.parent.gameObject.SetActive(true);

      // The seed payout is the level-up cost of all filled areas up to the first empty one,
      // multiplied by the bonus's effect amount.
      Area[] area = AreaManager.instance.GetList();
      Unit seed = Unit.zero;
      for (int i = 0; i < area.Length; i++)
      {
        if (area[i].IsEmpty()) break;
        seed += area[i].LevelUpCost();
      }
      seed *= bonus.effectAmount;
      seedText.text = seed.ToUnitString();
      // A zero payout also disables the button, on top of the status check.
      button.interactable = button.interactable && seed.value > 0;
    }
  }

  public void BuyBonus()
  {
		// Without enough gems the popup offers more gems. Otherwise it takes the gems and then
		// calls the bonus's own BuyBonus.
		if (SeedManager.instance.GetGemAmount() < bonus.requireGem)
			PopupManager.instance.popupGem.MoreGem(bonus.requireGem, null);
		else
			PopupManager.instance.popupGem.ConsumeGem(bonus.requireGem, new PopupGem.CallbackFunc(bonus.BuyBonus));
  }
}

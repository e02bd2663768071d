/*
 * Runs the button that levels up every filled area at once. It shows the total seed cost and the
 * total production when passing 0 and when passing 1. The cost is the sum over filled areas up to
 * the first empty one. LevelUp spends that sum and raises each of those areas by one level, then
 * refreshes the whole upgrade menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class MenuUpgradeAllCheeze : MonoBehaviour
{
  public Text lvText;

  public Text dcText;

  public Text pdText;

  public Button lvUpButton;

  public Text costText;

  private MenuUpgrade menu;

  private Unit lvUpCost;

  private void Awake()
  {
    menu = FindObjectOfType<MenuUpgrade>();
    lvText.text = "Lv Up";
  }

  private void Update()
  {
    // While the button is disabled, this check re-enables it as soon as the seed amount reaches
    // the last computed cost.
    if (!lvUpButton.interactable && SeedManager.instance.seedAmount >= lvUpCost)
    {
      Validate();
    }
  }

  private Unit AllCheezeLevelUpCost()
  {
    Unit cost = Unit.zero;
    Area[] area = AreaManager.instance.GetList();
    for (int i = 0; i < area.Length; i++)
    {
      if (area[i].IsEmpty()) break;
      cost += area[i].LevelUpCost();
    }
    return cost;
  }

  /// <summary>
  /// Sums GetProductAmount over filled areas, stopping at the first empty one. Validate passes 0
  /// and 1 for its two description lines.
  /// </summary>
  private Unit AllCheezeProduction(int value = 0)
  {
    Unit amount = Unit.zero;
    Area[] area = AreaManager.instance.GetList();
    for (int i = 0; i < area.Length; i++)
    {
      if (area[i].IsEmpty()) break;
      amount += area[i].GetProductAmount(value);
    }
    return amount;
  }

  public void LevelUp()
  {
    // The cost is recomputed here rather than reused from the last Validate. If ConsumeSeed
    // returns false, nothing is leveled up.
    lvUpCost = AllCheezeLevelUpCost();

    if (!SeedManager.instance.ConsumeSeed(lvUpCost))
      return;

    MasterAudio.PlaySoundAndForget("cheers");

    Area[] area = AreaManager.instance.GetList();
    for (int i = 0; i < area.Length; i++)
    {
      if (area[i].IsEmpty()) break;
      area[i].LevelUp(1);
    }
    // This refresh also runs this panel's own Validate, so the new cost and production show right
    // away.
    menu.Validate();
  }

  public void Validate()
  {
    lvUpCost = AllCheezeLevelUpCost();
    // The button works only when the seeds cover the cost and the cost is above zero, so it stays
    // disabled when no area is filled.
    lvUpButton.interactable = !((SeedManager.instance.seedAmount < lvUpCost) || !lvUpCost.isOverZero());
    if (lvUpButton.interactable)
    {
      costText.color = Color.white;
    }
    else
    {
      costText.color = Const.redText;
    }

    dcText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("lvup_allchz_cdescription"), AllCheezeProduction(0).ToUnitString());
    pdText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("lvup_allchz_ndescription"), AllCheezeProduction(1).ToUnitString());
    costText.text = lvUpCost.ToUnitString();
  }
}

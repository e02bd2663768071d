/*
 * Drives the basket upgrade row by reading the clicker level and seed balance from SeedManager,
 * spending seeds for one or ten levels, and refreshing labels and button states. Validate is the
 * single refresh path. After a purchase the parent MenuUpgrade's Validate runs, and Update polls
 * so that Validate runs again once a disabled button becomes affordable. The ten-level button is
 * hidden each time the row is enabled and shows again only after a single level-up succeeds.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class MenuUpgradeBasket : MonoBehaviour
{
    public Text lvText;
    public Text dcText;
    public Text pdText;

    public Button lvUpButton;
    public Button lv10UpButton;
    public Text costText;

    /// <summary>
    /// Found once in Awake; both purchase methods call its Validate, so a MenuUpgrade must exist in
    /// the scene.
    /// </summary>
    MenuUpgrade menu;
    Unit lvUpCost;
    Unit lv10UpCost;

    void Awake()
    {
        menu = FindObjectOfType<MenuUpgrade>();
    }

    void OnEnable()
    {
        lv10UpButton.gameObject.SetActive(false);
    }

    void Update()
    {
        // Only turns buttons back on. When a disabled button's cached cost is now covered,
        // Validate recomputes all costs and interactability. The ten-level check is skipped while
        // that button is hidden.
        if (!lvUpButton.interactable && SeedManager.instance.seedAmount >= lvUpCost)
        {
            Validate();
        }
        else if (lv10UpButton.gameObject.activeSelf && !lv10UpButton.interactable && SeedManager.instance.seedAmount >= lv10UpCost)
        {
            Validate();
        }
    }

    public void LevelUp()
    {
        if (SeedManager.instance.ConsumeSeed(lvUpCost))
        {
            MasterAudio.PlaySoundAndForget("cheers");

            SeedManager.instance.LevelUp();
            menu.Validate();

            lv10UpButton.gameObject.SetActive(true);
        }
    }

    public void Level10Up()
    {
        if (SeedManager.instance.ConsumeSeed(lv10UpCost))
        {
            MasterAudio.PlaySoundAndForget("cheers");

            SeedManager.instance.LevelUp(10);
            menu.Validate();
        }
    }

    /// <summary>
    /// Sums basket costs from the current level upward; at clickerLv 5 it adds the costs of levels
    /// 5 through 14.
    /// </summary>
    Unit Level10UpCost()
    {
        Unit cost = Unit.zero;
        for(int i = 0; i < 10; i++)
        {
            cost += Data.Instance.GetBasketData(SeedManager.instance.clickerLv + i).Cost;
        }
        return cost;
    }

    public void Validate()
    {
        lvUpCost = SeedManager.instance.LevelUpCost();

        lvUpButton.interactable = SeedManager.instance.seedAmount >= lvUpCost;
        if (lvUpButton.interactable)
        {
            costText.color = Color.white;
        }
        else
        {
            costText.color = Const.redText;
        }

        lv10UpCost = Level10UpCost();
        if (SeedManager.instance.seedAmount >= lv10UpCost)
        {
            lv10UpButton.interactable = true;
        }
        else
        {
            lv10UpButton.interactable = false;
        }

        lvText.text = string.Format("Lv {0}", SeedManager.instance.clickerLv);

        dcText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("lvup_basket_cdescription"), SeedManager.instance.GetProductAmount(0).ToUnitString());
        pdText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("lvup_basket_ndescription"), SeedManager.instance.GetProductAmount(1).ToUnitString());
        costText.text = lvUpCost.ToUnitString();
    }
}

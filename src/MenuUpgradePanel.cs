/*
 * Drives one cheese area's upgrade row. SetArea binds the area and fills in its icon, name and new
 * badge, and Validate then compares the area's level-up costs with the SeedManager seed balance.
 * Purchases spend seeds, level the area and ask the parent MenuUpgrade to revalidate. Update polls
 * so that Validate runs again once a disabled button becomes affordable. The ten-level button is
 * hidden on each enable and appears only after a single level-up succeeds.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class MenuUpgradePanel : MonoBehaviour
{
    public Image chzIcon;
    public Text nameText;
    public Text lvText;
    public Text dcText;
    public Text pdText;

    public Button lvUpButton;
    public Button lv10UpButton;
    public Text costText;
    public GameObject newBadge;

    /// <summary>
    /// Null until SetArea runs. Validate does nothing while it is null, and the purchase methods
    /// dereference it, so SetArea must come first.
    /// </summary>
    Area area;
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
        if (!lvUpButton.interactable && SeedManager.instance.seedAmount >= lvUpCost)
        {
            Validate();
        }
        else if (lv10UpButton.gameObject.activeSelf && !lv10UpButton.interactable && SeedManager.instance.seedAmount >= lv10UpCost)
        {
            Validate();
        }
    }

    public void SetArea(Area _area)
    {
        area = _area;

        chzIcon.sprite = area.cheeze.GetIconImage();
        // The flag is cleared as soon as the badge is shown, so the badge appears only on the
        // first SetArea after the flag is set.
        if(area.cheeze.badgeLvUp)
        {
            newBadge.SetActive(true);
            area.cheeze.badgeLvUp = false;
        }
        else
        {
            newBadge.SetActive(false);
        }

        nameText.text = string.Format("{0}", area.cheeze.GetName());
    }

    public void LevelUp()
    {
        if (SeedManager.instance.ConsumeSeed(lvUpCost))
        {
            MasterAudio.PlaySoundAndForget("cheers");

            area.LevelUp();
            menu.Validate();

            lv10UpButton.gameObject.SetActive(true);
        }
    }

    public void Level10Up()
    {
        if (SeedManager.instance.ConsumeSeed(lv10UpCost))
        {
            MasterAudio.PlaySoundAndForget("cheers");

            area.LevelUp(10);
            menu.Validate();
        }
    }

    Unit Level10UpCost()
    {
        Unit cost = Unit.zero;
        for (int i = 0; i < 10; i++)
        {
            // Adds LvUpCost for ten levels from the area's current level; at level 7 it sums
            // levels 7 through 16.
            cost += Data.Instance.GetAreaData(area, area.cheeze.level + i).LvUpCost;
        }
        return cost;
    }

    public void Validate()
    {
        if (area != null)
        {
            lvUpCost = area.LevelUpCost();

            lvUpButton.interactable = SeedManager.instance.seedAmount >= lvUpCost;
            if (lvUpButton.interactable)
            {
                costText.color = Color.white;
                // The ten-level cost is recomputed only when a single level is affordable.
                // Otherwise the earlier value stays, and the check below still requires both costs
                // to be covered.
                lv10UpCost = Level10UpCost();
            }
            else
            {
                costText.color = Const.redText;
            }

            lv10UpButton.interactable = SeedManager.instance.seedAmount >= lvUpCost && SeedManager.instance.seedAmount >= lv10UpCost;

            lvText.text = string.Format("Lv {0}", area.cheeze.level);

            dcText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("lvup_chz_cdescription"), area.GetProductAmount(0).ToUnitString());
            pdText.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("lvup_chz_ndescription"), area.GetProductAmount(1).ToUnitString());
            costText.text = lvUpCost.ToUnitString();
        }
    }
}

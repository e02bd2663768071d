/*
 * Checks pet mode: moving between pets, petting up to the care meter's top, curing the right
 * condition, level-ups for single pets, all pets and the basket, and the level-up menu's
 * interstitial. The constructor starts a new game for each test.
 */
using Xunit;

// The pets: pet mode, petting, care, level-ups and the level-up menu's interstitial.
public class PetTests : PlayerTest
{
    public PetTests() { Start(); }

    /// <summary>
    /// Takes a 0-based plot index, unlike the 1-based "area_N" names.
    /// </summary>
    static Cheeze Pet(int plot) { return AreaManager.instance.GetArea(plot).cheeze; }

    [Fact]
    public void PetModeZoomsInStepsBetweenPetsAndGoesBack()
    {
        Pets(2, "30000");
        player.Run("tap area_1");
        string screen = player.Run("show");
        Assert.Contains("mode: PET area_1", screen);
        Assert.Contains("petModeTitle: " + Pet(0).GetName() + " / LV1(Happy)", screen);
        Assert.Contains("PetModeStatus/productText: Production: 10/sec", screen);
        player.Run("press GameController NextArea");
        player.Run("press GameController NextArea");       // no third pet
        // Two NextArea presses stop at the second pet, at 79/sec, and two PrevArea presses stop at
        // the first.
        Assert.Contains("PetModeStatus/productText: Production: 79/sec", player.Run("show"));
        player.Run("press GameController PrevArea");
        player.Run("press GameController PrevArea");       // none before the first
        Assert.Contains("mode: PET area_1", player.Run("show"));
        player.Run("key Escape");
        player.Run("wait 1");
        // Escape returns to the field at camera height 3.2.
        Assert.Contains("mode: FIELD, camera at y 3.2", player.Run("show"));
        player.Run("tap area_2");
        player.Run("press UIController ZoomOut");
        Assert.Contains("mode: FIELD", player.Run("show"));
    }

    [Fact]
    public void PettingFillsTheCareMeterUpToItsTopAndPlaysTheHeart()
    {
        CallPet(1);
        // After 20 s the care meter has dropped, which leaves room to fill it.
        player.Run("wait 20");
        // The first tap enters pet mode, and each later tap pets the pet.
        player.Run("tap area_1");
        float before = Pet(0).careTick;
        player.Run("tap area_1");
        player.Run("tap area_1");
        Assert.InRange(Pet(0).careTick - before, 11f, 12f);  // a tenth of its 60 s each
        Assert.Equal("heart_fill", GameController.instance.heartSpine.AnimationName);
        // CHZ_FORK counts the 2 pettings.
        Assert.Equal("2", AchievementManager.instance.GetAchievement(AchievementManager.TYPE.CHZ_FORK).value.ToUnitString());
        for (int i = 0; i < 6; i++) player.Run("tap area_1");
        // Six more pettings would go past 60, but the meter stops at its 60 s top.
        Assert.InRange(Pet(0).careTick, 59f, 60f);
    }

    [Fact]
    public void CareCuresTheRightConditionOnlyAndThePetProducesAgain()
    {
        CallPet(1);
        player.Run("wait 60");
        Assert.Equal(Cheeze.STATUS_TYPE.CARE, Pet(0).status);
        // After 60 s the pet needs care and produces nothing.
        Assert.Contains("totalProduct: 0/sec", player.Run("show"));
        string[] cures = { "stress", "disease", "dirty", "hunger" };
        // The cures follow the order of the condition values, and the wrong one is the next cure,
        // wrapping from the last back to the first.
        string right = cures[(int)Pet(0).condition], wrong = cures[((int)Pet(0).condition + 1) % 4];
        player.Run("tap area_1");
        player.Run("press Tutorial EndTutorial");
        Assert.Contains("PetModeCare/descText: " + Pet(0).GetName() + " needs care.", player.Run("show"));

        player.Run("press PetModeCare CareButton " + wrong);
        Assert.Contains(" doesn't need ", player.Run("show"));
        Assert.Equal(Cheeze.STATUS_TYPE.CARE, Pet(0).status);
        player.Run("press PetModeCare CareButton " + right);
        player.Run("wait 0.2");
        Assert.Contains("totalProduct: 10/sec", player.Run("show"));
        Assert.Equal(Cheeze.STATUS_TYPE.FIELD, Pet(0).status);
    }

    [Fact]
    public void OnePetLevelsUpForSeedsInPetModeAndFromTheMenu()
    {
        CallPet(1);
        player.Run("tap area_1");
        player.Run("press tab_lvup isOn true");
        Assert.Contains("PetModeLvUp/costText: 116", player.Run("show"));
        player.Run("press PetModeLvUp LevelUpButton");       // too few seeds
        Assert.Equal(1, Pet(0).level);

        Gift("seed", "30000");
        double before = Seeds;
        player.Run("press PetModeLvUp LevelUpButton");
        Assert.Equal(2, Pet(0).level);
        // The level-up cost about 116 seeds, matching the cost shown.
        Assert.InRange(before - Seeds, 115, 117);

        player.Run("press MenuController ChangeMenu 0");
        player.Run("press Tutorial EndTutorial");
        player.Run("press MenuUpgradePanel(Clone) LevelUp");
        player.Run("press MenuUpgradePanel(Clone) Level10Up");
        // LevelUp and Level10Up raise the level from 2 to 3 and then to 13.
        Assert.Contains("MenuUpgradePanel(Clone)/lvText: Lv 13", player.Run("show"));
    }

    [Fact]
    public void AllPetsLevelUpAtOnce()
    {
        Pets(2, "30000");
        player.Run("press MenuController ChangeMenu 0");
        player.Run("press MenuUpgradeAllCheeze LevelUp");
        Assert.Equal(2, Pet(0).level);
        // One press raises both pets from level 1 to 2.
        Assert.Equal(2, Pet(1).level);
    }

    [Fact]
    public void BasketUpgradesRaiseTheHarvestYield()
    {
        CallPet(1);
        Gift("seed", "30000");
        player.Run("press MenuController ChangeMenu 0");
        player.Run("press Tutorial EndTutorial");
        player.Run("press MenuUpgradeBasket LevelUp");
        player.Run("press MenuUpgradeBasket Level10Up");
        // One LevelUp and one Level10Up raise the yield per tap to 42, and the next harvest shows
        // +42.
        Assert.Contains("MenuUpgradeBasket/dcText: Per tap: 42", player.Run("show"));
        player.Run("press MenuController ChangeMenu 0");
        player.Run("press SeedManager CollectSeed");
        Assert.Contains("SeedPrefab(Clone)/text: +42", player.Run("show"));
    }

    [Fact]
    public void EveryFourthOpeningOfTheLevelUpMenuShowsAnInterstitial()
    {
        for (int i = 1; i <= 4; i++)
        {
            Assert.Equal(0, MoPub.InterstitialsShown);
            // Each loop presses ChangeMenu 0 twice, so the page opens once per loop. The
            // interstitial count stays 0 through three openings and is 1 after the fourth.
            player.Run("press MenuController ChangeMenu 0");
            player.Run("press Tutorial EndTutorial");
            player.Run("press MenuController ChangeMenu 0");
        }
        Assert.Equal(1, MoPub.InterstitialsShown);
    }
}

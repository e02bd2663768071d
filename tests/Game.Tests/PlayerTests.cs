/*
 * Two tests drive the shared player through a fresh data folder. One reads the first screen. The
 * other levels a pet, pauses, stops and relaunches on the same folder, then checks that gems,
 * level and opened plots come back and the intro is gone.
 */
using Xunit;

// The start: the player builds the scenes, the title loads the game, and the game saves and resumes.
public class StartTests : PlayerTest
{
    [Fact]
    public void FirstLaunchReachesTheFieldWithTheStartingWallet()
    {
        // Without Start the intro tutorial is still open, which the last screen check below
        // expects.
        player.Launch(data);

        string screen = player.Run("show");
        Assert.True(player.FieldShows());
        Assert.Contains("upperBar/seedText: 100", screen);
        Assert.Contains("upperBar/gemText: 10", screen);
        Assert.Contains("wallet: seeds 100, gems 10, coins 0, tickets 5", screen);
        Assert.Contains("mode: FIELD", screen);
        Assert.Contains("open: tutorial INTRO", screen);
        Assert.Empty(player.Errors);
    }

    [Fact]
    public void PausedGameResumesWithItsWalletAndLevel()
    {
        Start();
        CallPet(1);                                                // 100 seeds call the first pet
        Gift("crystal", "5");
        player.Run("wait 12");                                     // the pet makes the level-up cost
        player.Run("tap area_1");
        player.Run("press tab_lvup isOn true");
        player.Run("press PetModeLvUp LevelUpButton");
        Assert.Equal(2, AreaManager.instance.GetArea(0).cheeze.level);
        Assert.Contains("gems 15", player.Run("show"));
        player.Run("pause");
        player.Stop();

        // Relaunching on the same data folder means whatever the pause stored is all the game has
        // to resume from.
        player.Launch(data);

        string screen = player.Run("show");
        Assert.Contains("upperBar/gemText: 15", screen);
        Assert.DoesNotContain("wallet: seeds 100,", screen);
        Assert.DoesNotContain("tutorial INTRO", screen);
        Assert.Equal(2, AreaManager.instance.GetArea(0).cheeze.level);
        Assert.Equal(1, AreaManager.instance.openArea);
    }
}

/*
 * Drives the game through text commands sent to player.Run, such as press, tap, wait and show, and
 * checks both the screen text and the managers' fields. The first test sends two of three pets on
 * an adventure and taps through the fight until the helper has given a buff. It then skips the
 * rest for gems, opens reward boxes, buys the extra bonus and relaunches. The second test checks
 * that pets in care are not sent, that a short wallet neither skips nor buys the bonus, and that a
 * run carries on after a relaunch. Run, Ing and Pet read the singletons on every use, so each
 * assertion sees the current state.
 */
using System;
using Xunit;
using REWARD = AdventureManager.REWARD;

// The adventure: send pets, fight, skip, results and chests.
public class AdventureTests : PlayerTest
{
    /// <summary>
    /// Reads the adventure on every access, so assertions made after the run ends see its later
    /// state, such as END or EMPTY.
    /// </summary>
    AdventureManager.Adventure Run { get { return AdventureManager.instance.GetAdventure(); } }
    MenuAdventureIng Ing { get { return AdventureManager.instance.menuAdventure.ingPanel; } }
    /// <summary>
    /// Takes a 1-based plot number, matching the "area_N" names, and subtracts one for GetArea's
    /// index.
    /// </summary>
    Cheeze.STATUS_TYPE Pet(int area) { return AreaManager.instance.GetArea(area - 1).cheeze.status; }

    [Fact]
    public void PetsGoFightComeBackAndPayTheirChests()
    {
        Start();
        Pets(3, "20000");
        Gift("crystal", "60");
        player.Run("press MenuController ChangeMenu 1");
        player.Run("press Tutorial EndTutorial");
        // area_2 is tapped twice, so its second tap deselects it and only pets 1 and 3 go, as the
        // status check below confirms.
        foreach (string pet in new[] { "area_1", "area_2", "area_2", "area_3" }) player.Run("tap " + pet);
        // The pick panel shows the combined attack of the pets chosen so far.
        Assert.Contains("pdText: Pet attack: 1.30a / Tap attack: 10", player.Run("show"));
        player.Run("press MenuAdventurePick ButtonCallback");
        player.Run("press Tutorial EndTutorial");
        Assert.Equal(AdventureManager.Adventure.STATE.ING, Run.state);
        Run.helperEvent = 5;   // the early draw of the helper (5-9 s, else 25-49 s): back before care is due
        Assert.Equal(new[] { Cheeze.STATUS_TYPE.ADVENTURE, Cheeze.STATUS_TYPE.FIELD, Cheeze.STATUS_TYPE.ADVENTURE }, new[] { Pet(1), Pet(2), Pet(3) });
        player.Run("wait 1");
        // 79/sec is what the second pet alone produces (PetTests shows the same figure), so the
        // two pets away add nothing.
        Assert.Contains("totalProduct: 79/sec", player.Run("show"));   // only the pet at home produces

        bool helped = false;
        // Runs at most 1500 rounds of a tap and a 0.04 s wait, which is 60 s. It stops early once
        // GetCheezeHp falls to 3 or below, or once the helper has been used and any of the three
        // buffs has a count.
        for (int i = 0; i < 1500 && Run.GetCheezeHp() > 3 && !(helped && Run.buff[0].count + Run.buff[1].count + Run.buff[2].count > 0); i++)
        {
            if (Ing.helpIcon.interactable)
            {
                // The helper is pressed on any round where its icon is interactable, so helped
                // records that it was used at least once.
                player.Run("press MenuAdventureIng ActiveHelper");
                helped = true;
            }
            player.Run("press MenuAdventureIng ButtonCallback");
            player.Run("wait 0.04");
        }
        Assert.True(helped && Ing.helperSpine.gameObject.activeSelf);
        string screen = player.Run("show");
        // The tap damage of -10 matches the "Tap attack: 10" shown on the pick panel.
        Assert.Contains("MenuAdventureIng/tapDmg/tapDmg_0: -10", screen);
        Assert.Contains("MenuAdventureIng/buffText_", screen);
        Assert.Contains("MenuAdventureIng/stageText: Stage ", screen);

        double left = Run.GetCheezeHp();
        // The game pauses, one real second passes and it resumes, so an HP drop of at least 1
        // shows the paused time was credited to the fight.
        player.Run("pause");
        player.Run("sleep 1");
        player.Run("resume");
        Assert.True(left - Run.GetCheezeHp() >= 1);                    // time away counts

        var pouch = ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.ADV_REWARD_SEED);
        for (int i = 0; i < 10; i++) pouch.GetArtifact();   // ten Seed Pouches, as reward boxes pay them
        player.Run("press MenuAdventureIng UseSkipAdventure");
        Assert.Contains("positiveText_AOS: 10", player.Run("show"));
        // Playing a marker state first lets the check after the skip tell that no defeat effect
        // replaced it.
        Ing.defeatEffect.Play("-");
        player.Run("press PopupGem ButtonCallback true");
        Assert.Equal(AdventureManager.Adventure.STATE.END, Run.state);
        Assert.Equal("-", Ing.defeatEffect.playedState);                // the skipped fights play no effects
        // 10 starting gems plus the 60 gifted, minus the 10 the skip asked for, leaves 60.
        Assert.Equal(60, Gems);
        player.Run("wait 3");
        screen = player.Run("show");
        Assert.Contains("MenuAdventureResult/titleText: Welcome back!", screen);
        Assert.Contains("lastStageText: Reached stage " + Run.stage, screen);
        // The ten Seed Pouches give the +10% seed bonus, and the seed checks below multiply by 1.1
        // for it.
        Assert.Contains("Seed reward +10%", screen);

        player.Run("press Tutorial EndTutorial");
        player.Run("press MenuAdventureResult ShowReward");
        player.Run("wait 2");
        Assert.Contains("titleText: Pick a reward box", player.Run("show"));
        double seeds = Seeds;
        player.Run("press MenuAdventureResult OpenBox 1");
        player.Run("wait 2");
        REWARD first = Run.rewardItem[0];
        player.Run("press MenuAdventureResult OpenBox 2");             // this pet has chosen: nothing
        // Because the first reward is unchanged and the state is still END, the second box press
        // did nothing.
        Assert.Equal(first, Run.rewardItem[0]);
        Assert.Equal(AdventureManager.Adventure.STATE.END, Run.state);
        player.Run("press MenuAdventureResult OpenBox 3");
        player.Run("wait 3");
        Assert.Equal(AdventureManager.Adventure.STATE.EMPTY, Run.state);
        Assert.Equal(new[] { Cheeze.STATUS_TYPE.FIELD, Cheeze.STATUS_TYPE.FIELD, Cheeze.STATUS_TYPE.FIELD }, new[] { Pet(1), Pet(2), Pet(3) });
        // The reached stage is submitted as the AdventureRank score.
        Assert.Contains("SubmitScore AdventureRank " + Run.stage, UM_GameServiceManager.Instance.Requests);
        Assert.Contains("titleText: Here are your rewards!", player.Run("show"));
        // The rewards paid without the bonus sit at indexes 0 and 3. Indexes 1, 2, 4 and 5 are
        // checked only after UseExtraBonus.
        REWARD[] picked = { Run.rewardItem[0], Run.rewardItem[3] };
        // Each GEM reward adds 3 gems. For example, one GEM among the picked rewards gives 63.
        Assert.Equal(60 + 3 * Array.FindAll(picked, r => r == REWARD.GEM).Length, Gems);
        // Seeds rise by at least rewardSeed times (1 + Multiplier) times 1.1. For example, SEED_2
        // with GEM gives 1 + 3 = 4, so at least 4.4 times rewardSeed.
        Assert.True(Seeds - seeds >= Run.rewardSeed.ToRawValue() * (1 + Multiplier(picked)) * 1.1);
        // The ADV_ITEM achievement counts the rewards in the range ITEM_NAMETAG to ITEM_FLOOR,
        // compared to 3 decimal places.
        Assert.Equal(Array.FindAll(picked, r => r >= REWARD.ITEM_NAMETAG && r <= REWARD.ITEM_FLOOR).Length,
            AchievementManager.instance.GetAchievement(AchievementManager.TYPE.ADV_ITEM).value.ToRawValue(), 3);
        int artifacts = 0;
        foreach (var artifact in ArtifactManager.instance.GetList()) artifacts += artifact.count;
        // The total is the ten pouches plus one for each picked reward from ARTIFACT_0 upward.
        Assert.Equal(10 + Array.FindAll(picked, r => r >= REWARD.ARTIFACT_0).Length, artifacts);

        seeds = Seeds;
        REWARD[] others = { Run.rewardItem[1], Run.rewardItem[2], Run.rewardItem[4], Run.rewardItem[5] };
        long gems = Gems;
        player.Run("press MenuAdventureResult UseExtraBonus");
        player.Run("press PopupGem ButtonCallback true");
        player.Run("wait 1");
        // The bonus costs 50 gems, and each GEM among the four other rewards gives 3 back.
        Assert.Equal(gems - 50 + 3 * Array.FindAll(others, r => r == REWARD.GEM).Length, Gems);
        // Unlike the picked rewards, the bonus has no base share of 1, so only the seed rewards
        // count.
        Assert.True(Seeds - seeds >= Run.rewardSeed.ToRawValue() * Multiplier(others) * 1.1);
        screen = player.Run("show");
        Assert.Contains("titleText: Adventure complete!", screen);
        Assert.Contains("totalProduct: 1.51a/sec", screen);            // a box's name tag, put on the third pet, earns at once
        Assert.Empty(player.Errors);

        player.Run("press MenuController ChangeMenu -1");
        player.Run("press MenuController ChangeMenu 1");
        player.Run("press MenuAdventurePick ButtonCallback");           // Go with no pet picked: nothing is sent
        player.Run("quit");
        player.Launch(data);                                            // and the farm still loads
        player.Run("press MenuController ChangeMenu 1");
        Assert.Contains("MenuAdventurePick/pdText: Pet attack: ", player.Run("show"));
    }

    /// <summary>
    /// Adds each reward's seed share: SEED_1 adds 2, SEED_2 adds 3, SEED_3 adds 7 and anything else
    /// adds 0. For example, {SEED_1, SEED_3, GEM} gives 9.
    /// </summary>
    static int Multiplier(REWARD[] rewards)
    {
        int sum = 0;
        foreach (REWARD r in rewards) sum += r == REWARD.SEED_1 ? 2 : r == REWARD.SEED_2 ? 3 : r == REWARD.SEED_3 ? 7 : 0;
        return sum;
    }

    [Fact]
    public void BusyPetsStayHomeAndShortGemsOpenNothing()
    {
        Start();
        Pets(3, "20000");
        player.Run("press MenuController ChangeMenu 1");
        player.Run("press Tutorial EndTutorial");
        player.Run("tap area_1");
        // Tapping the healthy first pet adds its attack, so the total is no longer 0.
        Assert.DoesNotContain("pdText: Pet attack: 0 /", player.Run("show"));
        player.Run("wait 60");                                          // every pet needs care: the pick drops
        Assert.Contains("pdText: Pet attack: 0 /", player.Run("show"));
        // Once it needs care, tapping it again adds nothing.
        player.Run("tap area_1");
        Assert.Contains("pdText: Pet attack: 0 /", player.Run("show"));
        // Go with only a pet in care sends nobody, so the state stays EMPTY and the pet stays in
        // CARE.
        player.Run("press MenuAdventurePick ButtonCallback");
        Assert.Equal(AdventureManager.Adventure.STATE.EMPTY, Run.state);
        Assert.Equal(Cheeze.STATUS_TYPE.CARE, Pet(1));

        Shop(2);                                      // care for all: the last 10 gems
        player.Run("press MenuController ChangeMenu 1");
        // FindIndex gives the 0-based plot of the first pet with no quest offer, and adding one
        // turns it into its "area_N" name.
        player.Run("tap area_" + (Array.FindIndex(AreaManager.instance.GetList(), a => !a.cheeze.haveQuest) + 1));   // one with no offer
        player.Run("press MenuAdventurePick ButtonCallback");
        player.Run("press Tutorial EndTutorial");
        player.Run("press MenuAdventureIng UseSkipAdventure");
        // With no gems left, the skip asks for 10 more, so it costs 10.
        Assert.Contains("costText_AOS: You need 10 more.", player.Run("show"));
        player.Run("press PopupGem ButtonCallback false");
        Assert.Equal(AdventureManager.Adventure.STATE.ING, Run.state);
        player.Run("quit");
        player.Launch(data);                          // relaunched mid-run: the pet still hits the enemy
        player.Run("press MenuController ChangeMenu 1");
        int stage = Run.stage;
        player.Run("wait 5");
        // Within 5 s of the relaunch the stage has moved on, so the run kept fighting.
        Assert.True(Run.stage > stage);

        player.Run("wait 63");
        player.Run("press Tutorial EndTutorial");
        player.Run("press MenuAdventureResult ShowReward");
        player.Run("wait 2");
        player.Run("press MenuAdventureResult OpenBox 0");
        player.Run("wait 3");
        long gems = Gems;
        player.Run("press MenuAdventureResult UseExtraBonus");
        // The bonus costs 50, so the shortfall shown is 50 minus the gems held.
        Assert.Contains("costText_AOS: You need " + (50 - gems) + " more.", player.Run("show"));
        player.Run("press PopupGem ButtonCallback false");
        // Declining leaves the wallet as it was.
        Assert.Equal(gems, Gems);
        Assert.Contains("titleText: Here are your rewards!", player.Run("show"));
    }
}

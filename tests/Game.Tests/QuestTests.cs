/*
 * Scenario tests for the offers a running farm makes: quests accepted, completed, paid or given
 * up, the review quest, on-time bonuses, gem-priced shop boosts and achievements, plus the
 * requests sent to the game services object. Most build a small farm, then advance game time with
 * the player's wait command and read state from the manager singletons and the show text.
 * CareFreeFarm spends every gem on the care freeze so long waits don't stall production. Offer
 * then loops on such waits until the wanted quest type is offered.
 */
using System;
using System.IO;
using Xunit;

// Quests, on-time bonuses, achievements, shop boosts and the game services screens.
public class QuestTests : PlayerTest
{
    /// <summary>
    /// The services object keeps a request list, which the last test reads for the connects and UI
    /// calls it received.
    /// </summary>
    static UM_GameServiceManager Services { get { return UM_GameServiceManager.Instance; } }

    /// <summary>Three pets, and no care needed for 6 hours: the care freeze bought with all the gems.</summary>
    void CareFreeFarm()
    {
        Start();
        Pets(3, "20000");
        // The 20 crystals plus the starting 10 gems make exactly the 30 the freeze on panel 1
        // costs, leaving 0 gems.
        Gift("crystal", "20");
        Shop(1);
    }

    // Waits for offers, turning down the others, until a pet offers a quest of that type; its popup is open.
    QuestManager.Quest Offer(QuestManager.TYPE type)
    {
        // At most 40 rounds of 61 seconds, about 41 minutes of game time, before the exception
        // below.
        for (int i = 0; i < 40; i++)
        {
            player.Run("wait 61");
            // Only a quest in NOTICE status is waiting for the player; its pet's area is tapped
            // with the 1-based number.
            var quest = Array.Find(QuestManager.instance.GetList(), q => q.status == QuestManager.STATUS.NOTICE);
            if (quest == null) continue;
            Assert.Contains("buttons: questButton", player.Run("show"));
            player.Run("tap area_" + (quest.areaIndex + 1));
            if (quest.type == type) return quest;
            // Declining returns the quest to NONE so another can be offered.
            player.Run("press PopupQuest ButtonCallback false");
            Assert.Equal(QuestManager.STATUS.NONE, quest.status);
        }
        throw new Exception("no " + type + " quest was offered");
    }

    [Fact]
    public void QuestIsAcceptedWorkedPaidOrGivenUp()
    {
        CareFreeFarm();
        Offer(QuestManager.TYPE.PLAYER_PRODUCT);
        Assert.Contains("PopupQuest/missionText: Harvest seeds (0/100)", player.Run("show"));
        player.Run("press PopupQuest ButtonCallback true");
        // One hundred basket taps, 0.04 s apart, meet the harvest target of 100 shown in the
        // mission text.
        for (int i = 0; i < 100; i++)
        {
            player.Run("press SeedManager CollectSeed");
            player.Run("wait 0.04");
        }
        player.Run("wait 1");
        string screen = player.Run("show");
        Assert.Contains("PopupQuest/questTitle: Quest complete!", screen);
        Assert.Contains("missionText: Harvest seeds (100/100)", screen);
        player.Run("press PopupQuest ButtonCallback true");
        // The freeze left 0 gems, so the 3 here are the quest's whole reward.
        Assert.Equal(3, Gems);
        Assert.Equal(1, AchievementManager.instance.GetAchievement(AchievementManager.TYPE.QUEST_COUNT).value.ToRawValue(), 3);

        var quest = Offer(QuestManager.TYPE.CHEEZE_LEVELUP_1);
        player.Run("press PopupQuest ButtonCallback true");
        // Navigating to the active quest offers the give-up button; declining drops the quest
        // without costing gems.
        player.Run("press Navigation QuestNavigate");
        Assert.Contains("twoBtnPanel/nBtnText: Give up", player.Run("show"));
        player.Run("press PopupQuest ButtonCallback false");
        Assert.Null(QuestManager.instance.GetActiveQuest());
        Assert.False(AreaManager.instance.GetArea(quest.areaIndex).cheeze.haveQuest);
        Assert.Equal(3, Gems);

        Pets(4, "20000");                               // a fourth pet, alone in the second row
        // The quest list is indexed by the type's integer value.
        var line = QuestManager.instance.GetQuest((int)QuestManager.TYPE.ADVENTURE_SEND_LINE);
        Assert.True(line.isPossible(AreaManager.instance.GetArea(0)));
        Assert.False(line.isPossible(AreaManager.instance.GetArea(3)));   // its row has no two pets to send
    }

    [Fact]
    public void ReviewQuestOpensTheStorePage()
    {
        CareFreeFarm();
        // The review quest is first offered a week after the game asked.
        SecurePlayerPrefs.SetLong("quest_002_reviewed", DateTime.UtcNow.Ticks - 8 * TimeSpan.TicksPerDay);
        Offer(QuestManager.TYPE.PLAYER_REVIEW);
        // Console output is captured only around the press and restored in finally, so a failing
        // press still leaves the runner's console in place.
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { player.Run("press PopupQuest ButtonCallback true"); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL market://details?id=", printed.ToString());
        player.Run("wait 1");
        Assert.Contains("PopupQuest/questTitle: Quest complete!", player.Run("show"));
        player.Run("press PopupQuest ButtonCallback true");
        // The freeze left 0 gems, so all 10 come from the review quest.
        Assert.Equal(10, Gems);
    }

    [Fact]
    public void OnTimeBonusRunsForItsTimeThenEnds()
    {
        CareFreeFarm();
        // 121 seconds of game time bring an on-time bonus to NOTICE.
        player.Run("wait 121");
        var bonus = Array.Find(BonusManager.instance.GetList(), b => b.status == BonusManager.STATUS.NOTICE);
        Assert.NotNull(bonus);
        Assert.Contains("rewardButton", player.Run("show"));
        player.Run("press Navigation RewardNavigate");
        player.Run("tap area_" + (bonus.areaIndex + 1));
        string effect = bonus.GetEffect();
        Assert.Contains("PopupBonus/rewardText: " + effect, player.Run("show"));
        player.Run("press PopupBonus ButtonCallback true");
        player.Run("wait 1");
        Assert.Contains("upperBar/bonusLabel_", player.Run("show"));
        // Harvest is measured while the bonus runs and again after the 20 s wait ends it; the
        // first must be larger, with the effect text as the failure message.
        double during = Harvest();
        player.Run("wait 20");
        Assert.Equal(BonusManager.STATUS.NONE, bonus.status);
        Assert.DoesNotContain("bonusLabel_", player.Run("show"));
        Assert.True(during > Harvest(), effect);
        Assert.Equal(1, AchievementManager.instance.GetAchievement(AchievementManager.TYPE.REWARD_COUNT).value.ToRawValue(), 3);
    }

    // Seeds gained in 5 s with one basket tap.
    double Harvest()
    {
        // One basket tap plus five seconds of production, measured as the change in the seed
        // wallet.
        double before = Seeds;
        player.Run("press SeedManager CollectSeed");
        player.Run("wait 5");
        return Seeds - before;
    }

    [Fact]
    public void ShopBoostsSpendGemsOrOfferTheGemShop()
    {
        Start();
        Pets(3, "20000");
        player.Run("wait 60");
        Assert.Contains("totalProduct: 0/sec", player.Run("show"));   // every pet needs care
        Shop(2);                                    // care for all, 10 gems
        Assert.Equal(0, Gems);
        Assert.DoesNotContain("totalProduct: 0/sec", player.Run("show"));

        player.Run("press MenuController ChangeMenu 3");
        player.Run("press shopPanel_1 BuyBonus");
        // With 0 gems the whole 30 is short, and confirming opens the gem shop instead of buying.
        Assert.Contains("costText_AOS: You need 30 more.", player.Run("show"));
        player.Run("press PopupGem ButtonCallback true");
        Assert.Contains("open: PopupGemShop", player.Run("show"));
        // The purchase never went through, so the freeze is not active.
        Assert.False(BonusManager.instance.IsActive(BonusManager.TYPE.CHEEZE_STACK));

        player.Run("key Escape");
        player.Run("press MenuController ChangeMenu -1");
        // The 80 gifted gems cover the 50-gem seed pack and the 30-gem freeze, leaving 0.
        Gift("crystal", "80");
        double seeds = Seeds;
        Shop(0);                                    // seed pack, 50 gems
        Assert.True(Seeds - seeds > 1e6);
        Shop(1);                                    // care freeze, 30 gems
        Assert.Equal(0, Gems);
        player.Run("press MenuController ChangeMenu 3");
        // The freeze lasts six hours, so a few seconds in it reads 5h 59m.
        Assert.Contains("shopPanel_1/timerText: 5h 59m left", player.Run("show"));
        player.Run("press MenuController ChangeMenu -1");
        // Seventy seconds is past the 60 after which every pet needed care earlier, yet no care
        // button appears.
        player.Run("wait 70");
        Assert.DoesNotContain("careButton", player.Run("show"));
    }

    [Fact]
    public void AchievementPaysAReachedLevelAndServicesRecordTheScreens()
    {
        Start();
        Pets(3, "20000");
        // Reaching three pets sends the first line achievement to the services.
        Assert.Contains("UnlockAchievement line1", Services.Requests);
        player.Run("press PopupAchievement SetActive true");
        player.Run("press Tutorial EndTutorial");
        Assert.Contains("descText: Pets on the farm: 3/3", player.Run("show"));
        player.Run("press MenuAchievementPanel(Clone)#1 GetReward");   // 0 of 100 taps: nothing
        Assert.Equal(10, Gems);
        // Panel 4's level is reached: it pays 50 gems, 10 to 60, and moves on to a goal of 6.
        player.Run("press MenuAchievementPanel(Clone)#4 GetReward");
        Assert.Equal(60, Gems);
        string screen = player.Run("show");
        Assert.Contains("nameText: Pet Collector Lv.2", screen);
        Assert.Contains("descText: Pets on the farm: 3/6", screen);

        Assert.Contains("no shown button", player.Run("press UIController ShowRank"));   // the open popup covers it
        player.Run("press Popups/PopupAchievement SetActive false");
        player.Run("press UIController ShowRank");
        player.Run("press UIController ShowAchievement");
        // Each UI call is preceded by a Connect, so the last four requests alternate.
        Assert.Equal(new[] { "Connect", "ShowLeaderBoardUI AdventureRank", "Connect", "ShowAchievementsUI" },
            Services.Requests.GetRange(Services.Requests.Count - 4, 4));
    }
}

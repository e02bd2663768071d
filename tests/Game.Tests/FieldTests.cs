/*
 * Checks the farm field: basket taps with their delay, pet production, buying and naming a pet,
 * rename costs, opening a second line of plots and camera limits. Several tests stop and relaunch
 * from data to check that names, opened plots and line height are restored. A new game starts in
 * the constructor.
 */
using Xunit;

// The field: harvest, production, new pets and names, new lines, scrolling.
public class FieldTests : PlayerTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each Fact starts its own game.
    /// </summary>
    public FieldTests() { Start(); }

    [Fact]
    public void TheBasketPaysItsYieldAndIgnoresTapsFasterThanTheTouchDelay()
    {
        player.Run("press SeedManager CollectSeed");
        // Two presses in the same frame count once. The press after the 0.1 s wait counts again,
        // which gives two taps.
        player.Run("press SeedManager CollectSeed");   // one frame later: too soon
        player.Run("wait 0.1");
        player.Run("press SeedManager CollectSeed");
        string screen = player.Run("show");
        Assert.Contains("seedGroup/SeedPrefab(Clone)/text: +10", screen);
        Assert.Contains("wallet: seeds 100,", screen);              // the seeds are still in the air
        player.Run("wait 1");
        // 100 starting seeds plus two taps of 10 make 120 once the thrown seeds land.
        Assert.Contains("upperBar/seedText: 120", player.Run("show"));
        Assert.Equal("2", AchievementManager.instance.GetAchievement(AchievementManager.TYPE.TAP_COUNT).value.ToUnitString());
        // TAP_COUNT is 2 and TAP_PRODUCT is 2 × 10 = 20.
        Assert.Equal("20", AchievementManager.instance.GetAchievement(AchievementManager.TYPE.TAP_PRODUCT).value.ToUnitString());

        CallPet(1);
        QuestManager.Quest quest = QuestManager.instance.GetQuest((int)QuestManager.TYPE.PLAYER_PRODUCT);
        quest.NoticeQuest(AreaManager.instance.GetArea(0));
        // Once the PLAYER_PRODUCT quest is noticed and accepted, one basket tap raises its value
        // to 1.
        quest.Accept();
        player.Run("press SeedManager CollectSeed");
        Assert.Equal(1, quest.value);
    }

    [Fact]
    public void PetsProduceEverySecondAndThrowSeedsWhenTheyProduce()
    {
        CallPet(1);
        double before = Seeds;
        player.Run("wait 10");

        Assert.Contains("upperBar/totalProduct: 10/sec", player.Run("show"));
        // One pet making 10/sec over 10 s gives 100 seeds, with 0.5 of slack for frame timing.
        Assert.InRange(Seeds - before, 99.5, 100.5);
        Assert.Equal("pd_001", AreaManager.instance.GetArea(0).cheeze.spine.AnimationName);
        UnityEngine.Transform thrown = Basket.instance.seedGroup;
        bool byPet = false;
        // Scans the thrown seeds for at least one of type CHEEZE, which marks it as thrown by a
        // pet.
        for (int i = 0; i < thrown.childCount; i++) byPet |= thrown.GetChild(i).GetComponent<Seed>().type == Seed.TYPE.CHEEZE;
        Assert.True(byPet);
    }

    [Fact]
    public void ANewPetCostsItsOpeningSeedsAndKeepsTheNameGiven()
    {
        player.Run("tap area_2");                          // not the plot with the key
        Assert.Contains("open: -", player.Run("show"));
        player.Run("tap area_1");
        // The first pet costs 100, which is the whole starting wallet, so seeds drop to 0.
        Assert.Contains("beforePanel/bigCostText: 100", player.Run("show"));
        player.Run("press PopupGetCheeze ButtonCallback true");
        Assert.Contains("wallet: seeds 0,", player.Run("show"));
        player.Run("wait 8");
        player.Run("press PopupGetCheeze ButtonCallback false");   // give it a name
        player.Run("press PopupGetCheeze ButtonCallback true");
        // An empty name is rejected with this message.
        Assert.Contains("smallInformDescText: Names can't be empty or have spaces.", player.Run("show"));
        player.Run("type inputField Mochi");
        player.Run("press PopupGetCheeze ButtonCallback true");
        Assert.Contains(" to Mochi?", player.Run("show"));
        player.Run("press PopupGetCheeze ButtonCallback true");
        player.Run("press Tutorial EndTutorial");
        player.Run("key Escape");
        player.Run("wait 1");

        player.Run("tap area_2");
        // The second plot costs 822, more than the wallet holds.
        Assert.Contains("beforePanel/bigCostText: 822", player.Run("show"));
        double before = Seeds;
        Assert.Contains("no shown button", player.Run("press PopupGetCheeze ButtonCallback true"));   // too few seeds
        player.Run("press PopupGetCheeze ButtonCallback false");
        // Declining takes no seeds and leaves the plot empty and no popup open.
        Assert.True(Seeds >= before);
        Assert.True(AreaManager.instance.GetArea(1).IsEmpty());
        Assert.Contains("open: -", player.Run("show"));

        player.Run("pause");
        player.Stop();
        player.Launch(data);
        // After the relaunch, the chosen name and openArea of 1 are restored.
        Assert.Contains("area_1/canvas/nameText: Mochi", player.Run("show"));
        Assert.Equal(1, AreaManager.instance.openArea);
    }

    [Fact]
    public void ARenameCostsFiveGemsAndAShortWalletOffersMoreGems()
    {
        CallPet(1);
        player.Run("tap area_1");
        player.Run("press PetModeStatus ChangeName");
        Assert.Contains("descText_AOS: Spend gems?", player.Run("show"));
        // The first rename takes 5 of the 10 starting gems, leaving 5.
        player.Run("press PopupGem ButtonCallback true");
        player.Run("type inputField Mochi");
        player.Run("press PopupGetCheeze ButtonCallback true");
        player.Run("press PopupGetCheeze ButtonCallback true");
        string screen = player.Run("show");
        Assert.Contains("area_1/canvas/nameText: Mochi", screen);
        Assert.Contains("gems 5,", screen);

        player.Run("press PetModeStatus ChangeName");
        player.Run("press PopupGem ButtonCallback true");
        // Keeping the current name still spends the 5 gems, so the wallet reaches 0.
        player.Run("press PopupGetCheeze ButtonCallback false");   // keep the current name
        player.Run("press PopupGetCheeze ButtonCallback true");
        player.Run("press PetModeStatus ChangeName");
        screen = player.Run("show");
        Assert.Contains("gems 0,", screen);
        Assert.Contains("costText_AOS: You need 5 more.", screen);
        player.Run("press PopupGem ButtonCallback true");
        // With 5 gems short, confirming opens the gem shop instead of the rename, and the name
        // stays Mochi.
        Assert.Contains("open: PopupGemShop", player.Run("show"));
        Assert.Equal("Mochi", AreaManager.instance.GetArea(0).cheeze.GetName());
    }

    [Fact]
    public void ALineOpensOnceItsThreePlotsAreFilled()
    {
        CallPet(1);
        player.Run("press GameController LineOpen");
        // One pet out of the line's three leaves 2 more to raise, and confirming opens nothing.
        Assert.Contains("moreChzLabel: Raise 2 more pets to open this.", player.Run("show"));
        player.Run("press PopupLineOpen ButtonCallback true");
        Assert.Equal(1, AreaManager.instance.openHeight);

        Gift("seed", "30000");
        CallPet(2);
        CallPet(3);
        player.Run("press GameController LineOpen");
        player.Run("press PopupLineOpen ButtonCallback false");   // No keeps it shut
        Assert.Equal(1, AreaManager.instance.openHeight);
        player.Run("press GameController LineOpen");
        player.Run("press PopupLineOpen ButtonCallback true");
        AreaManager areas = AreaManager.instance;
        // With three pets, Yes raises openHeight to 2. The first lock plays its open state and the
        // second stays locked.
        Assert.Equal(2, areas.openHeight);
        Assert.Equal("LineLock_Open", areas.lineLock[0].playedState);
        Assert.Equal("LineLock_Lock", areas.lineLock[1].playedState);
        player.Run("drag -2000");
        // The upward drag now stops at 9.6, the new scroll limit.
        Assert.Contains("camera at y 9.6", player.Run("show"));
        player.Run("tap area_4");
        Assert.Contains("beforePanel/bigCostText: 464.00a", player.Run("show"));

        player.Stop();
        player.Launch(data);
        Assert.Equal(2, AreaManager.instance.openHeight);
        // scrollLimit is compared to 3 decimal places after the relaunch.
        Assert.Equal(9.6f, GameController.instance.scrollLimit, 3);
    }

    [Fact]
    public void DragsStayWithinTheFieldAndSideButtonsMoveTheCamera()
    {
        CallPet(1);
        player.Run("drag -2000");
        // A drag of -2000 stops at 6.4 and one of 2000 at 3.2, so the camera is held within the
        // open field.
        Assert.Contains("camera at y 6.4", player.Run("show"));
        player.Run("drag 2000");
        Assert.Contains("camera at y 3.2", player.Run("show"));

        QuestManager.instance.GetQuest((int)QuestManager.TYPE.PLAYER_PRODUCT).NoticeQuest(AreaManager.instance.GetArea(0));
        player.Run("wait 0.1");
        // Noticing a quest shows the side quest button after a short wait.
        Assert.Contains("buttons: questButton", player.Run("show"));
        player.Run("press Navigation QuestNavigate");
        player.Run("wait 2");
        // QuestNavigate moves the camera to the quest pet's height within 2 s.
        Assert.Contains("camera at y 5.9", player.Run("show"));

        player.Run("drag 2000");
        player.Run("wait 60");                               // its care runs out
        Assert.Contains("careButton", player.Run("show"));
        // CareNavigate likewise moves the camera to the pet that needs care, at 5.9.
        player.Run("press Navigation CareNavigate");
        player.Run("wait 2");
        Assert.Contains("camera at y 5.9", player.Run("show"));
    }
}

/*
 * Checks gem purchases, the rewarded-video gem box, the ads started at launch and the exit prompt,
 * and push gifts. Number reads an integer that follows a path on the screen. The billing and ad
 * doubles are driven through UM_InAppPurchaseManager.AnswerPaid and the MoPub counters.
 */
using System.Text.RegularExpressions;
using Xunit;

// Gem packs, the rewarded-video gem box, the ads at start and push gifts.
public class MoneyTests : PlayerTest
{
    static int Number(string screen, string path)
    {
        // Regex.Escape makes the path match literally, and the first run of digits after ": " is
        // parsed. With no match the group is empty and int.Parse throws a FormatException, which
        // fails the test.
        return int.Parse(Regex.Match(screen, Regex.Escape(path) + @": (\d+)").Groups[1].Value);
    }

    [Fact]
    public void GemPackPaysOnlyWhenBillingAnswersPaidAndThenRemovesTheAds()
    {
        Start();
        player.Run("press MenuController ChangeMenu 3");
        player.Run("press Tutorial EndTutorial");
        Assert.Contains("MenuShop/iapText_1: $2.99", player.Run("show"));

        player.Run("press MenuShop ButtonCallback 1");
        player.Run("press SeedManager RewardGem 5");                 // no control of the scene calls it
        player.Run("wait 1");
        // Without a paid answer, neither the pack press nor the direct RewardGem call adds gems,
        // and the banner stays.
        Assert.Equal(10, Gems);
        Assert.True(MoPub.BannerVisible);

        UM_InAppPurchaseManager.AnswerPaid = true;
        player.Run("press MenuShop ButtonCallback 1");
        player.Run("press MenuShop ButtonCallback 5");
        player.Run("wait 1");
        // Once billing answers paid, pack 1 adds 168 and pack 5 adds 3000 on top of the 10
        // starting gems, and the banner goes away.
        Assert.Equal(10 + 168 + 3000, Gems);
        Assert.False(MoPub.BannerVisible);
        Assert.False(AdController.instance.bannerBackPanel.activeSelf);
        player.Stop();

        player.Launch(data);
        Assert.Contains("gems 3178", player.Run("show"));
        Assert.False(MoPub.BannerVisible);
        for (int i = 0; i < 8; i++) player.Run("press MenuController ChangeMenu 0");   // the level-up page opens 4 times
        player.Run("wait 1");
        // With the ads removed, the four openings of the level-up page show no interstitial.
        Assert.Equal(0, MoPub.InterstitialsShown);
    }

    [Fact]
    public void AdBoxPaysItsGemsAndEveryFifthAdItsExtra()
    {
        Start();
        player.Run("wait 61");
        // After 61 s the ad button appears.
        Assert.Contains("buttons: adButton", player.Run("show"));

        player.Run("press AdController ShowRewardAd");
        player.Run("press PopupAdBonus Choose 0");
        player.Run("wait 3");
        player.Run("press PopupAdBonus ButtonCallback false");   // no video: the box is not paid
        Assert.Equal(10, Gems);
        Assert.Equal(0, MoPub.RewardedVideosShown);

        for (int ad = 1; ad <= 5; ad++)
        {
            player.Run("wait 61");
            int before = Gems;
            player.Run("press AdController ShowRewardAd");
            // ad % 3 chooses boxes 1, 2, 0, 1 and 2 in turn.
            player.Run("press PopupAdBonus Choose " + ad % 3);
            player.Run("wait 3");
            int box = Number(player.Run("show"), "rewardPanel/gemText");
            player.Run("press PopupAdBonus ButtonCallback true");
            player.Run("wait 1");
            string screen = player.Run("show");
            Assert.Contains("Thanks for watching!", screen);
            int shown = Number(screen, "rewardPanel/gemText");
            // Only the fifth ad adds 5 gems to the box's amount.
            Assert.Equal(ad == 5 ? box + 5 : box, shown);
            player.Run("press PopupAdBonus ButtonCallback true");
            // The wallet rises by exactly the amount shown.
            Assert.Equal(before + shown, Gems);
        }
        Assert.Equal(5, MoPub.RewardedVideosShown);
        Assert.Equal(5, SeedManager.instance.adCount);
    }

    [Fact]
    public void AdsStartWithTheGameAndTheExitPromptShowsTheNativeAd()
    {
        // Launching from data without Start already shows the banner and the APP_LAUNCH placement.
        player.Launch(data);
        Assert.Contains("ads: banner shown, interstitials shown 0, rewarded videos shown 0, native ad hidden, placements APP_LAUNCH",
            player.Run("show"));
        Assert.True(AndroidBridge.NativeAd.Initialized);

        player.Run("press Tutorial EndTutorial");
        player.Run("key Escape");
        Assert.Contains("open: PopupQuitGame", player.Run("show"));
        // The quit prompt shows the native ad, and a second Escape closes the prompt and hides the
        // ad.
        Assert.True(AndroidBridge.NativeAd.Showing);
        player.Run("key Escape");
        Assert.False(AndroidBridge.NativeAd.Showing);
    }

    [Fact]
    public void PushGiftsPayOnceAndTheNativeMessageIsPolled()
    {
        Start();
        const string gift = "push {\"message\":\"gift-1\",\"crystal\":5,\"name\":\"Gift\",\"desc\":\"Five gems\"}";
        player.Run(gift);
        string screen = player.Run("show");
        Assert.Contains("PopupGetPush/titleText: Gift", screen);
        Assert.Contains("PopupGetPush/rewardText: 5", screen);
        player.Run("press PopupGetPush GetReward");
        player.Run(gift);
        // Sending the same message again opens no popup, so a gift pays once.
        Assert.DoesNotContain("PopupGetPush", player.Run("show"));

        player.Run("push {\"message\":\"gift-2\",\"coin\":0,\"name\":\"None\",\"desc\":\"No coins\"}");
        // A gift of 0 coins opens no popup.
        Assert.DoesNotContain("PopupGetPush", player.Run("show"));
        player.Run("push {\"message\":\"gift-3\",\"ticket\":3,\"name\":\"Tickets\",\"desc\":\"Three tickets\"}");
        player.Run("key Escape");   // back collects the gift

        const string coins = "push tapjoy {\"name\":\"tj-1\",\"coin\":40,\"desc\":\"Forty coins\"}";
        player.Run(coins);
        // The tapjoy gift appears only after the 1.2 s wait.
        player.Run("wait 1.2");
        Assert.Contains("PopupGetPush/rewardText: 40", player.Run("show"));
        player.Run("press PopupGetPush GetReward");
        player.Run(coins);
        player.Run("wait 1.2");
        // 10 starting gems plus 5 gives 15. The 40 coins are paid once, even though the tapjoy
        // gift was sent twice.
        Assert.Contains("wallet: seeds 100, gems 15, coins 40, tickets 8", player.Run("show"));
    }
}

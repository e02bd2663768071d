/*
 * Drives the game through player commands to check sharing and the page like, then reads saved
 * pictures, gems, tracked events and the screen dump. Two tests stop the player and relaunch from
 * the same data folder to check that a reward is not paid twice. Pictures counts files on disk, so
 * its results add up within a test: a second capture to the same app raises the count.
 */
using System.IO;
using Facebook.Unity;
using TapjoyUnity;
using Xunit;

// Sharing pictures of the field, a pet, the pub or a pet card, and liking the Facebook page.
public class ShareTests : PlayerTest
{
    /// <summary>
    /// Returns 0 instead of throwing when no capture has made the folder yet; names match the app
    /// followed by an underscore, e.g. twitter_*.png.
    /// </summary>
    int Pictures(string app)
    {
        string folder = Path.Combine(data, "pictures");
        return Directory.Exists(folder) ? Directory.GetFiles(folder, app + "_*.png").Length : 0;
    }

    [Fact]
    public void FieldSharePaysTheShareQuestAndPubShareRestacksThePets()
    {
        Start();
        CallPet(1);
        // The offer QuestManager.CheckLoop makes when it draws the field share quest.
        QuestManager.instance.GetQuest((int)QuestManager.TYPE.SHARE_FIELD).NoticeQuest(AreaManager.instance.GetArea(0));
        player.Run("tap area_1");
        player.Run("press PopupQuest ButtonCallback true");
        player.Run("press Tutorial EndTutorial");

        // Entering share mode while the quest is open brings up the SHARE_FIELD tutorial, which is
        // ended before capturing.
        player.Run("press Share SetShareMode true");
        Assert.Contains("open: share frame, tutorial SHARE_FIELD", player.Run("show"));
        player.Run("press Tutorial EndTutorial");
        // Capture 2 saves a twitter picture and Capture 3 an instagram one, as the Pictures
        // assertions show; the wait lets the capture finish before counting.
        player.Run("press Share Capture 2");
        player.Run("wait 3");
        Assert.Equal(1, Pictures("twitter"));
        // Leaving share mode closes the frame and brings back the quest popup, whose reward is
        // collected next.
        player.Run("press Share SetShareMode false");
        player.Run("wait 1");
        string screen = player.Run("show");
        Assert.Contains("open: PopupQuest", screen);
        Assert.DoesNotContain("share frame", screen);
        player.Run("press PopupQuest ButtonCallback true");
        // Gems are only checked to exceed 10 here, not an exact amount.
        Assert.True(Gems > 10);

        Gift("seed", "2e18");
        Pets(9, "2e18");
        player.Run("press GameController TransPub");
        player.Run("press Tutorial EndTutorial");
        // The pet in the first area is taken before share mode so its position can be read on both
        // sides of the capture.
        Cheeze pet = AreaManager.instance.GetArea(0).cheeze;
        player.Run("press Share SetShareMode true");
        // In share mode the pet sits at local y -0.02, and leaving share mode returns it to 0.25,
        // each compared to three decimal places.
        Assert.Equal(-0.02f, pet.transform.localPosition.y, 3);
        player.Run("press Share Capture 3");
        player.Run("wait 3");
        player.Run("press Share SetShareMode false");
        Assert.Equal(0.25f, pet.transform.localPosition.y, 3);
        Assert.Equal(1, Pictures("instagram"));
        // The Tapjoy event records an instagram share from the pub.
        Assert.Contains("share,insta,pub,,0", Tapjoy.TrackedEvents);
    }

    [Fact]
    public void PetCardSharePaysTenGemsOncePerPet()
    {
        Start();
        MeetPet(1);
        player.Run("press Share Capture 2");
        player.Run("wait 3");
        Assert.Equal(20, Gems);
        // Both pictures are saved, yet Gems stays at 20 after the second share of the same pet.
        player.Run("press Share Capture 3");   // the same pet again
        player.Run("wait 3");
        Assert.Equal(1, Pictures("twitter"));
        Assert.Equal(1, Pictures("instagram"));
        Assert.Equal(20, Gems);
        player.Run("press PopupGetCheeze ButtonCallback true");
        player.Run("press Tutorial EndTutorial");
        player.Run("key Escape");
        player.Stop();

        // After relaunch the same pet's card is opened from the collection; its cell is the pet's
        // index plus one, and a new twitter picture still pays nothing.
        player.Launch(data);
        int cell = CheezeManager.instance.GetIndexOfCheeze(AreaManager.instance.GetArea(0).cheeze) + 1;
        player.Run("press MenuController ChangeMenu 2");
        player.Run("press Tutorial EndTutorial");
        player.Run("press MenuCollectionChz(Clone)#" + cell + " ViewDetail");
        player.Run("press Share Capture 2");
        player.Run("wait 3");
        Assert.Equal(2, Pictures("twitter"));
        Assert.Equal(20, Gems);
    }

    [Fact]
    public void LikingThePagePaysTenGemsAndHidesTheOffer()
    {
        Start();
        player.Run("press MenuController ChangeMenu 3");
        player.Run("press Tutorial EndTutorial");
        // PageLiked is set before pressing Like; Gems is only asserted after the pause and resume.
        FB.PageLiked = true;
        player.Run("press FBManager Like");
        Assert.True(FB.IsLoggedIn);
        player.Run("pause");   // the page opens outside the app
        player.Run("resume");
        Assert.Equal(20, Gems);
        Assert.False(FBManager.instance.shopFBPanel.activeSelf);
        player.Stop();

        // The reward and the hidden panel survive a relaunch, and Gems stays at 20.
        player.Launch(data);
        Assert.Equal(20, Gems);
        Assert.False(FBManager.instance.shopFBPanel.activeSelf);
    }
}

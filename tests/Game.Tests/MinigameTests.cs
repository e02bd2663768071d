/*
 * Tests the pub's fruit minigame. OpenPub sets up the pets and the pub, and Play selects minigame
 * 2 and confirms it, returning the screen text around that step. Juggle taps fruit frame by frame
 * until a condition holds. The tests cover scoring and the gem-paid doubling, the penalty for a
 * fallen fruit, pausing and giving up, ticket use and regrowth, and the interstitial after every
 * third reward.
 */
using System;
using UnityEngine;
using Xunit;

// The pub minigame (Minigame_02): play, its double reward, tickets and the interstitial.
public class MinigameTests : PlayerTest
{
    /// <summary>Nine pets, the pub and its minigame page, past their tutorials.</summary>
    void OpenPub()
    {
        Start();
        Pets(9, "2e18");
        player.Run("press GameController TransPub");
        player.Run("press Tutorial EndTutorial");
        player.Run("press MinigamePanel SetActive true");
        player.Run("press Tutorial EndTutorial");
    }

    string Play()
    {
        player.Run("press MinigamePanel SelectMinigame 2");
        // Joins the screen before the confirm, the press result and the screen after, so the
        // callers can search all three at once.
        return player.Run("show") + player.Run("press PopupMinigame ButtonCallback true") + player.Run("show");
    }

    /// <summary>
    /// Casts the controller's current minigame, so it only works while Minigame_02 is the one
    /// running.
    /// </summary>
    static Minigame_02 Game { get { return (Minigame_02)MinigameController.instance.minigame; } }

    /// <summary>Taps each fruit that falls through the lower part of the screen, as a player watching it would.</summary>
    void Juggle(Func<bool> done)
    {
        // Runs up to 600 frames of 0.1 s, which is 60 s, and ends early once done returns true.
        for (int frame = 0; frame < 600 && !done(); frame++)
        {
            for (int i = 0; i < Game.itemArray.Length; i++)
            {
                RectTransform fruit = Game.itemArray[i];
                // Only active fruit below y -100 that is moving downward gets tapped, once per
                // frame.
                if (fruit.gameObject.activeSelf && fruit.localPosition.y < -100 && fruit.GetComponent<Rigidbody2D>().velocity.y < 0)
                    player.Run("tap itemGroup/item_" + i);
            }
            player.Run("wait 0.1");
        }
    }

    [Fact]
    public void TappedFruitScoresAndAClearedGamePaysCoinsDoubledForFiveGems()
    {
        OpenPub();
        string screen = Play();
        Assert.Contains("PopupMinigame/titleText: Fruit Juggle", screen);
        // A ready count of 3 is shown before play, and the wait of 4 s covers it.
        Assert.Contains("readyCountText: 3", screen);
        Assert.Contains("gems 10, coins 0, tickets 4", screen);
        player.Run("wait 4");
        Juggle(() => Game.level >= 2);
        // Play continues until level 2, by which point the score is at least 20.
        Assert.True(Game.score >= 20);

        screen = player.Run("wait 60") + player.Run("show");
        Assert.Contains("clearRewardText: Reward: 3 coins", screen);
        Assert.Contains("clearDescText: Well done!", screen);
        player.Run("press Minigame UseTwiceReward");
        player.Run("press PopupGem ButtonCallback true");
        // Doubling costs 5 gems and turns 3 coins into 6, leaving 5 of the 10 gems.
        Assert.Contains("clearRewardText: Reward: 6 coins", player.Run("show"));
        player.Run("press Minigame Exit true");
        screen = player.Run("press PopupMinigameGiveup GiveUp") + player.Run("show");
        // Leaving after a cleared game keeps the doubled 6 coins.
        Assert.Contains("gems 5, coins 6, tickets 4", screen);
        Assert.Contains("open: -", screen);
        Assert.Empty(player.Errors);
    }

    [Fact]
    public void FallenFruitCostsAPenaltyAndPlayPausesResumesAndGivesUp()
    {
        OpenPub();
        Play();
        // 4.5 s covers the countdown and the first throw.
        player.Run("wait 4.5");
        RectTransform fruit = Game.itemArray[0];
        Assert.True(fruit.gameObject.activeSelf);                                             // thrown
        // Waits up to 10 s for the thrown fruit to land and turn inactive.
        for (int i = 0; i < 100 && fruit.gameObject.activeSelf; i++) player.Run("wait 0.1");   // it lands
        Assert.False(fruit.gameObject.activeSelf);
        // The landed fruit makes chz play the "condition" animation as the penalty.
        Assert.Equal("condition", Game.chz.AnimationName);
        player.Run("wait 2.5");
        Assert.False(fruit.gameObject.activeSelf);                                            // no throw while penalised
        player.Run("wait 1");
        // The fruit is held back for the 2.5 s, and one more second later it is thrown again.
        Assert.True(fruit.gameObject.activeSelf);

        // Escape pauses the game, so over the next 2 s the timer and the fruit's position stay the
        // same.
        player.Run("key Escape");
        float timer = Game.timer;
        Vector3 held = fruit.localPosition;
        player.Run("wait 2");
        Assert.Equal(timer, Game.timer);
        Assert.Equal(held, fruit.localPosition);                                              // the fruit hangs still
        Assert.True(MinigameController.instance.pausePanel.activeSelf);
        player.Run("press Minigame Resume");
        // Resuming restarts the ready countdown from 3 before play goes on.
        Assert.Contains("readyCountText: 3", player.Run("show"));
        player.Run("wait 5");
        Assert.True(Game.timer < timer);
        player.Run("pause");                                                                  // the app leaves: play pauses
        player.Run("resume");
        Assert.True(MinigameController.instance.pausePanel.activeSelf);

        player.Run("press Minigame Exit false");
        Assert.Contains("PopupMinigameGiveup/descText: Quit now? You will get no reward.", player.Run("show"));
        string screen = player.Run("press PopupMinigameGiveup GiveUp") + player.Run("show");
        Assert.Contains("coins 0, tickets 4", screen);
        // Only the text after "open:" is searched, so no minigame popup stays open after giving
        // up.
        Assert.DoesNotContain("minigame", screen.Substring(screen.IndexOf("open:")));
    }

    [Fact]
    public void TicketsRunOutComeBackEveryFiveMinutesAndBuyWithGems()
    {
        OpenPub();
        for (int i = 0; i < 5; i++)
        {
            Play();
            player.Run("press Minigame Pause");
            player.Run("press Minigame Exit false");
            player.Run("press PopupMinigameGiveup GiveUp");
        }
        // Five plays, each given up, use up the tickets, so selecting the game shows the message
        // and opens the ticket shop.
        string screen = player.Run("press MinigamePanel SelectMinigame 2") + player.Run("show");
        Assert.Contains("MinigamePanel/mainText: No tickets left.", screen);
        Assert.Contains("open: PopupTicketShop", screen);
        player.Run("wait 300");
        // 300 s of play adds one ticket.
        Assert.Contains("tickets 1", player.Run("show"));

        SeedManager.instance.Skip(650f);      // the catch-up after time away: 300 s for the first, then one each 300 s
        Assert.Equal(3, SeedManager.instance.GetTicketAmount());
        SeedManager.instance.Skip(3000f);
        // 1 + 2 tickets from the 650 s skip gives 3. The 3000 s skip then fills to the cap of 5,
        // and the timer reads MAX.
        Assert.Equal(5, SeedManager.instance.GetTicketAmount());
        Assert.Equal("MAX", SeedManager.instance.GetTicketTimer());

        player.Run("press PopupTicketShop ButtonCallback 1");       // 15 gems, 10 held
        Assert.Contains("costText_AOS: You need 5 more.", player.Run("show"));
        player.Run("press PopupGem ButtonCallback false");
        Gift("crystal", "40");
        player.Run("press PopupTicketShop ButtonCallback 2");
        player.Run("press PopupGem ButtonCallback true");
        // 10 + 40 gems minus pack 2 leaves 20, so it cost 30. Tickets go from 5 to 16.
        Assert.Contains("gems 20, coins 0, tickets 16", player.Run("show"));
    }

    [Fact]
    public void EveryThirdCollectedRewardShowsAnInterstitial()
    {
        OpenPub();
        for (int game = 1; game <= 3; game++)
        {
            Play();
            string screen = player.Run("wait 67") + player.Run("show");   // the result's buttons work 2 s after the end
            // Without any taps the reward is 0 coins.
            Assert.Contains("clearRewardText: Reward: 0 coins", screen);
            player.Run("press Minigame UseTwiceReward");              // nothing to double: no gems asked
            Assert.DoesNotContain("PopupGem", player.Run("show"));
            player.Run("press Minigame Exit true");
            player.Run("press PopupMinigameGiveup GiveUp");
            // The interstitial count stays 0 after games 1 and 2 and becomes 1 after game 3.
            Assert.Equal(game == 3 ? 1 : 0, MoPub.InterstitialsShown);
        }
    }
}

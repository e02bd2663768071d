using System;
using System.IO;
using System.Threading;
using GamePlayer;

// What the tests through the player share: a fresh data folder, the player, and the taps that set up a farm.
public abstract class PlayerTest : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("game").FullName;
    protected readonly Player player = new Player(TextWriter.Null);

    public void Dispose()
    {
        player.Stop();
    }

    protected static int Gems => SeedManager.instance.GetGemAmount();
    protected static double Seeds => SeedManager.instance.seedAmount.ToRawValue();

    /// <summary>A fresh launch past the intro.</summary>
    protected void Start()
    {
        player.Launch(data);
        player.Run("press Tutorial EndTutorial");
    }

    /// <summary>Pays for the plot's pet, which arrives; its new-pet popup shows.</summary>
    protected void MeetPet(int plot)
    {
        player.Run("tap area_" + plot);
        player.Run("press PopupGetCheeze ButtonCallback true");
        player.Run("wait 8");
    }

    /// <summary>Calls a pet to the plot, keeps its name and goes back to the field.</summary>
    protected void CallPet(int plot)
    {
        MeetPet(plot);
        player.Run("press PopupGetCheeze ButtonCallback true");
        player.Run("press Tutorial EndTutorial");
        player.Run("key Escape");
        player.Run("wait 1");
        player.Run("press Tutorial EndTutorial");
    }

    /// <summary>A pushed gift collected: seed (seconds of the pets' production), crystal, coin or ticket.</summary>
    protected void Gift(string kind, string amount)
    {
        player.Run("push {\"message\":\"" + kind + amount + "\",\"" + kind + "\":\"" + amount + "\",\"name\":\"Gift\",\"desc\":\"Gift\"}");
        player.Run("press PopupGetPush GetReward");
    }

    /// <summary>Calls pets into the next plots up to count, opening lines as they fill: the first pet for the
    /// starting seeds, then a gift of that many seconds of its production pays for the others.</summary>
    protected void Pets(int count, string seeds)
    {
        AreaManager areas = AreaManager.instance;
        if (areas.openArea == 0)
        {
            CallPet(1);
            Gift("seed", seeds);
        }
        for (int i = 0; i < count && areas.openArea < count; i++)
        {
            if (areas.openArea == areas.openHeight * 3)
            {
                player.Run("press GameController LineOpen");
                player.Run("press PopupLineOpen ButtonCallback true");
            }
            if (areas.openArea >= 3) player.Run("drag -300");
            CallPet(areas.openArea + 1);
        }
    }

    /// <summary>Buys the shop's boost on that panel for gems and goes back to the field.</summary>
    protected void Shop(int panel)
    {
        player.Run("press MenuController ChangeMenu 3");
        player.Run("press Tutorial EndTutorial");
        player.Run("press shopPanel_" + panel + " BuyBonus");
        player.Run("press PopupGem ButtonCallback true");
        player.Run("press MenuController ChangeMenu -1");
        player.Run("wait 1");
    }

    /// <summary>Runs frames (and real time, for network replies) until done or the seconds have passed.</summary>
    protected bool Until(Func<bool> done, int seconds = 10)
    {
        for (DateTime end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; Thread.Sleep(20))
        {
            if (done()) return true;
            player.Run("wait 0.1");
        }
        return done();
    }
}

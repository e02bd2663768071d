using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Keeping progress: offline catch-up, the clock guard and the recovery of a save that fails to load.
public class ProgressTests : PlayerTest
{
    static void SetSaved(string key, long secondsFromNow)
    {
        SecurePlayerPrefs.SetLong(key, DateTime.UtcNow.Ticks + secondsFromNow * TimeSpan.TicksPerSecond);
        PlayerPrefs.Save();
    }

    [Fact]
    public void TimeInThePocketGrowsTheWalletByThePetsProduction()
    {
        Start();
        CallPet(1);
        player.Run("pause");
        double before = Seeds;
        player.Run("sleep 2");
        player.Run("resume");

        Assert.InRange(Seeds - before, 20, 29);   // 10 a second for 2 s and the little the reply takes
    }

    [Fact]
    public void LongAbsencePaysOnlyUntilCareIsDueAndRechargesTickets()
    {
        Start();
        CallPet(1);
        var stack = ArtifactManager.instance.GetArtifact(ArtifactManager.TYPE.CHZ_STACK);
        for (int i = 0; i < 20; i++) stack.GetArtifact();   // care lasts 1 / 0.8 times as long
        player.Run("pause");
        double before = Seeds;
        float careLeft = AreaManager.instance.GetArea(0).cheeze.careTick;
        player.Stop();
        // Three tickets spent, the next one due in 100 s; the app was last saved 500 s ago.
        string[] seed = SecurePlayerPrefs.GetString("seed_array").Split('@');
        seed[5] = "2";
        seed[6] = "100";
        SecurePlayerPrefs.SetString("seed_array", string.Join("@", seed));
        SetSaved("initTicks", -500);

        player.Launch(data);

        string screen = player.Run("show");
        Assert.Contains("tickets 4", screen);             // one after 100 s, one more after 300 s
        Assert.Contains("buttons: careButton", screen);   // the pet needs care now
        Assert.InRange(Seeds - before, careLeft / 0.8 * 10 - 10, careLeft / 0.8 * 10 + 20);
    }

    [Fact]
    public void ClockSetBackQuitsOnResumeAndTheTitleCountsDown()
    {
        Start();
        CallPet(1);
        player.Run("pause");
        SetSaved("initTicks", 3600);   // the clock went back an hour while in the pocket

        player.Run("resume");

        Assert.True(player.Stopped);   // the game quit
        player.Launch(data);

        string screen = player.Run("show");
        Assert.Contains("TitleLoading/loadingLabel: Error", screen);
        Assert.Contains("abusePopup/timeText: 00:59:5", screen);
        Assert.Contains("title: the game is not on the field", screen);
    }

    [Fact]
    public void SaveThatFailsToLoadIsReportedAndRestoredOnceSolved()
    {
        Start();
        CallPet(1);
        string id = GameController.GetUniqueID();
        player.Run("pause");
        player.Stop();
        string[] pets = SecurePlayerPrefs.GetStringArray("cheeze_array");
        SecurePlayerPrefs.SetStringArray("cheeze_array", [.. pets, pets[0]]);   // one pet too many
        PlayerPrefs.Save();

        player.Launch(data);
        string record = Path.Combine(data, "parse", "LoadError", "0000000001.json");
        Assert.True(Until(() => player.Run("show").Contains("loadErrorText: Load Error / 0000000001")));
        Assert.Contains("loadingLabel: Loading Error", player.Run("show"));
        Assert.True(File.Exists(record));
        player.Stop();

        player.Launch(data);   // unsolved: the title keeps the error
        Assert.False(Until(() => player.FieldShows() || !File.Exists(record), 2));
        player.Stop();
        JsonNode fixedData = JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(record))["recentData"]);
        fixedData["cheeze"].AsArray().RemoveAt(pets.Length);
        Assert.True(Parse.ParseServer.Solve("0000000001", fixedData.ToJsonString()));

        player.Launch(data);

        Assert.True(Until(player.FieldShows));
        Assert.False(File.Exists(record));
        Assert.Contains("area_1/canvas/nameText: Bean", player.Run("show"));
        player.Run("press PopupOption SetActive true");
        Assert.Contains("idText: " + id, player.Run("show"));   // the same player, whose saves stay readable
        Assert.Empty(player.Errors);
    }
}

/*
 * Checks the systems around play by driving the game through player commands and reading the
 * screen dump, often stopping and relaunching from the same data folder to see what is kept. The
 * tests restore a cloud backup after the local prefs file is deleted, save option toggles and
 * check the care reminders shown on pause, walk the quit prompt on back, keep tutorial steps
 * ended, and clear the log console. Every test but the log console one begins with Start and
 * CallPet(1).
 */
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

// The system around the farm: cloud backup, settings and care reminders, quitting, tutorials, the log console.
public class SystemTests : PlayerTest
{
    [Fact]
    public void CloudBackupComesBackOnANewPhone()
    {
        Start();
        CallPet(1);
        player.Run("press PopupOption SetActive true");
        // The pattern accepts any count of seconds, since the backup time depends on how fast the
        // run gets here.
        Assert.Matches(@"cloudText: \d+ seconds ago", player.Run("show"));   // backed up at the start
        player.Run("press PopupOption SetActive false");
        player.Run("press DevPanel SetActive true");
        // The dev panel description shows the same id that GameController.GetUniqueID returns.
        Assert.Contains("DevPanel/panelDesc: " + GameController.GetUniqueID(), player.Run("show"));
        player.Run("press DevPanel Backup");
        player.Run("wait 1");
        player.Run("pause");
        player.Stop();
        // Deleting playerprefs.json removes the local save, so only the cloud copy can bring the
        // pet back.
        File.Delete(Path.Combine(data, "playerprefs.json"));

        player.Launch(data);   // a fresh game, until the cloud copy, one pet ahead, restores and reloads

        // Until polls because the restore and reload happen some time after launch; openArea 1 and
        // the name Bean then show the pet came back.
        Assert.True(Until(() => player.FieldShows() && AreaManager.instance.openArea == 1));
        string screen = player.Run("show");
        Assert.Contains("area_1/canvas/nameText: Bean", screen);
        Assert.DoesNotContain("tutorial INTRO", screen);   // ended tutorials come back with it
        // The restore and reload must leave player.Errors empty.
        Assert.Empty(player.Errors);
    }

    [Fact]
    public void SettingsAreKeptAndCareRemindersFollowThem()
    {
        Start();
        CallPet(1);
        player.Run("pause");
        Assert.Contains("s: Time for pet care: Your pets need your care!", player.Run("show"));   // the last care by default
        player.Run("resume");
        // Resuming clears the notification from the dump.
        Assert.DoesNotContain("notification", player.Run("show"));

        player.Run("press PopupOption SetActive true");
        player.Run("press bgmToggle isOn false");
        player.Run("press firstCareToggle isOn true");
        player.Run("press lastCareToggle isOn false");
        // Selecting the id field copies the unique id to the clipboard, as the
        // TextEditor.clipboard assertion checks.
        player.Run("press PopupOption OnIdFieldSelect");
        player.Run("press PopupOption SaveOption");
        player.Run("press PopupOption SetActive false");
        // Turning the bgm toggle off mutes the MasterAudio playlists.
        Assert.True(MasterAudio.PlaylistsMuted);
        Assert.Equal(GameController.GetUniqueID(), TextEditor.clipboard);
        player.Run("pause");
        string shown = player.Run("show");
        // With first care on and last care off, the reminder names Bean instead of all pets.
        Assert.Contains("s: Time for pet care: Bean needs your care!", shown);
        Assert.DoesNotContain("Your pets", shown);
        player.Stop();

        // After relaunch the muted playlists and the three toggle states are read back from the
        // saved options.
        player.Launch(data);

        Assert.True(MasterAudio.PlaylistsMuted);
        player.Run("press PopupOption SetActive true");
        string screen = player.Run("show");
        Assert.Contains("bgmToggle: [ ]", screen);
        Assert.Contains("firstCareToggle: [x]", screen);
        Assert.Contains("lastCareToggle: [ ]", screen);

        player.Run("press lastCareToggle isOn true");
        player.Run("press PopupOption SaveOption");
        player.Run("press PopupOption SetActive false");
        // A second pet is added so that both reminders can show together.
        Gift("seed", "100");
        CallPet(2);
        for (int i = 0; i < 10; i++) player.Run("tap area_1");   // Bean's care full: more care left than the second pet
        player.Run("pause");
        shown = player.Run("show");
        // With both toggles on, pausing shows the named reminder for the second pet and the
        // general one.
        Assert.Contains("s: Time for pet care: " + AreaManager.instance.GetArea(1).cheeze.GetName() + " needs your care!", shown);
        Assert.Contains("s: Time for pet care: Your pets need your care!", shown);
    }

    [Fact]
    public void BackOnTheFieldAsksBeforeQuittingAndQuitKeepsTheLevel()
    {
        Start();
        CallPet(1);
        player.Run("wait 12");
        player.Run("tap area_1");
        player.Run("press tab_lvup isOn true");
        // One level up here is what the relaunch checks as level 2.
        player.Run("press PetModeLvUp LevelUpButton");
        player.Run("key Escape");   // out of pet mode
        player.Run("key Escape");
        // The second Escape, now on the field, opens the quit prompt.
        Assert.Contains("open: PopupQuitGame", player.Run("show"));
        player.Run("key Escape");   // back closes the prompt instead
        Assert.Contains("open: -", player.Run("show"));
        // Escape on the field again reopens the prompt so QuitGame can be pressed.
        player.Run("key Escape");

        player.Run("press PopupQuitGame QuitGame");

        // QuitGame stops the player, and the level reached is still there after relaunch.
        Assert.True(player.Stopped);
        player.Launch(data);
        Assert.Equal(2, AreaManager.instance.GetArea(0).cheeze.level);
    }

    [Fact]
    public void TutorialStepsShowOnceAndStayEnded()
    {
        Start();
        CallPet(1);
        player.Run("press MenuController ChangeMenu 0");
        Assert.Contains("tutorial MENU_LVUP at tutorial_01_00", player.Run("show"));
        player.Run("press Tutorial NextAnimation");
        // NextAnimation moves the same tutorial from step _00 to _01.
        Assert.Contains("tutorial MENU_LVUP at tutorial_01_01", player.Run("show"));
        player.Run("press Tutorial EndTutorial");
        player.Stop();

        player.Launch(data);
        player.Run("press MenuController ChangeMenu 0");

        string screen = player.Run("show");
        Assert.Contains("open: MenuUpgrade", screen);
        // Once ended, the tutorial does not come back when the menu is opened again after a
        // relaunch.
        Assert.DoesNotContain("tutorial", screen);
    }

    [Fact]
    public void LogConsoleShowsTheLogAndClears()
    {
        // This test launches without Start, so the console is checked on a game with no pet
        // called.
        player.Launch(data);
        player.Run("press window SetActive true");
        player.Run("press LogConsole Show");
        // Log lines are shown as colored rich text.
        Assert.Contains("displayLog: <color=\"#ffffff\">", player.Run("show"));

        player.Run("press LogConsole SetCollapse true");
        player.Run("press LogConsole Clear");
        // Clear removes every line, so displayLog leaves the dump.
        Assert.DoesNotContain("displayLog", player.Run("show"));
        player.Run("press PopupOption SetActive true");   // it logs the time
        // The new line starts with four digits right after the clear.
        Assert.Matches("displayLog: <color=\"#ffffff\">[0-9]{4}-", player.Run("show"));
    }
}

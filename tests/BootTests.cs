/*
 * Tests that drive the game through GameHost text commands: TestGame.Fresh starts from an empty
 * save folder, BootToMenu brings the game up to the Menu scene, and each step then runs "click",
 * "wait", "screen" or "quit" and checks the active scene, objects found by hierarchy path, and
 * player data. Later tests launch the game again over the same folder, through Relaunch or
 * Restart, to check what the save keeps between launches, and one of them rewrites the saved
 * PlayerPrefs.json between launches.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Guide is the guide panel's instance name; TopPlay is the path to the Play button under the
    /// home panel's stage list, clicked to start a song and checked again to see that the menu came
    /// back.
    /// </summary>
    const string Guide = "pfb_GuidePanel(Clone)";
    const string TopPlay = "pfb_NewHomePanel(Clone)/Root/StageList/Viewport/AllChanggedUI/Play";

    /// <summary>
    /// Execute returns the host's text reply, which is how the "screen" command's listing of shown
    /// objects is read.
    /// </summary>
    static string Do(string line) => GameHost.Execute(line);
    static bool Shown(string path) => GameObject.Find(path) != null;

    [Fact]
    public void FirstLaunchBootsThroughTheHostToTheMenuWithTheStageTableAndTheGuide()
    {
        TestGame.Fresh();
        TestGame.BootToMenu();

        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Facade.Instance.inited);
        // The expected order is not sorted (5 comes before 4), so this checks the stage table's
        // order as well as its contents.
        Assert.Equal(new[] { 1, 2, 3, 5, 4, 6, 999 }, Facade.Instance.GetStageSceneNameList());
        string screen = GameHost.Execute("screen");
        Assert.Contains("\"Line Dance\"", screen);
        Assert.Contains("pfb_GuidePanel(Clone)", screen);
        Assert.DoesNotContain("Logo", screen);
    }

    [Fact]
    public void TheGuideLeadsToTheMenuWhoseTopPlayStartsTheLastSongWithTheHomePanelHiddenUntilBack()
    {
        TestGame.Fresh();
        // Logged runs the steps and returns what they logged, so the check after the block can
        // look for "Exception:" lines.
        string log = TestGame.Logged(() =>
        {
            TestGame.BootToMenu();
            Assert.False(Shown("pfb_StageMenuPanelRoot(Clone)"));
            Do("click " + Guide);
            Do("wait 1");
            Assert.False(Shown(Guide));
            Assert.True(Shown("pfb_StageMenuPanelRoot(Clone)/TabCanvas/Tabs/HomeTab"));
            Assert.True(Shown("pfb_NewPlayerItemPanel(Clone)"));
            Assert.True(Shown("pfb_DailyRewardCanvas(Clone)"));   // the first day's sign-in waited for the guide

            Do("click " + TopPlay);
            // 0.6 s in, the loading panel is up; after 2.4 s more (3 s in all) the stage scene is
            // active and the panel is gone.
            Do("wait 0.6");
            Assert.True(Shown("pfb_LoadStagePanel(Clone)"));
            Do("wait 2.4");
            Assert.Equal("Stage_999", SceneManager.GetActiveScene().name);
            Assert.False(Shown("pfb_LoadStagePanel(Clone)"));
            Assert.False(Shown("pfb_NewHomePanel(Clone)"));
            Assert.IsType<BreakLineStageController>(StageManager.Instance.controllers[0]);
            // The stage manager stays disabled until the wait-for-input panel is clicked, and it
            // is then enabled.
            Assert.False(StageManager.Instance.enabled);
            Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
            Do("wait 1");
            Assert.True(StageManager.Instance.enabled);
            // After one waited second, a clip time above 0.9 shows that the song's clock is
            // running.
            Assert.True(StageManager.Instance.clipTimeCount > 0.9f);
            Do("click pfb_StageControllerInputListener(Clone)/Root/PauseButton");
            Do("click pfb_StagePanelPausePanel(Clone)/QuitButton");
            Do("wait 1");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(Shown(TopPlay));
        });
        Assert.DoesNotContain("Exception:", log);
    }

    [Fact]
    public void ASecondLaunchKeepsTheOpenCountAndInstallTimeAndSkipsTheGuide()
    {
        TestGame.Fresh();
        TestGame.BootToMenu();
        // The install time from the first launch is kept here to compare after the relaunch.
        string installTime = Facade.Instance.playerData.InstallTime;
        TestGame.Relaunch();

        // One relaunch after the first launch gives an open count of 2.
        Assert.Equal(2, Facade.Instance.playerData.OpenGameCount);
        Assert.Equal(installTime, Facade.Instance.playerData.InstallTime);
        Assert.False(Shown(Guide));
        Assert.True(Shown("pfb_StageMenuPanelRoot(Clone)/TabCanvas/Tabs/HomeTab"));
        Assert.True(Shown(TopPlay));
    }

    [Fact]
    public void ASavedNewerVersionShowsTheUpdateHintOnceADayAndTheMenuAfterItIsClosed()
    {
        string folder = TestGame.Fresh();
        TestGame.BootToMenu();
        // The game is quit before PlayerPrefs.json is read and rewritten, and each Restart below
        // launches over the edited file.
        Do("quit");
        string file = Path.Combine(folder, "PlayerPrefs.json");
        var prefs = JsonNode.Parse(File.ReadAllText(file));
        // The saved version entry names 9.0.0 as both version and minimum; the English text holds
        // the title "New version" before the bar, and the first launch's screen is checked for
        // that label.
        prefs["strings"]["VID2"] = "{\"version\":\"9.0.0\",\"minversion\":\"9.0.0\",\"English\":\"New version|Please update\"}";
        File.WriteAllText(file, prefs.ToJsonString());

        // Two launches: the first shows the hint and its buttons are clicked, the second does not
        // show it.
        for (int launch = 0; launch < 2; launch++)
        {
            TestGame.Restart();
            TestGame.BootToMenu();
            if (launch == 0)
            {
                Assert.Contains("labelText  \"New version\"", Do("screen"));
                Assert.Contains("OpenURL", TestGame.Logged(() => Do("click pfb_UpdateHintPanel(Clone)/UpdateButton")));
                Do("click pfb_UpdateHintPanel(Clone)/CloseButton");
                Do("wait 10");
            }
            Assert.False(Shown("pfb_UpdateHintPanel(Clone)"));
            // settingDot must be shown on the first launch and must not be shown on the second.
            Assert.True(Shown("pfb_StageMenuPanelRoot(Clone)/settingDot") == (launch == 0));
            Assert.True(Shown(TopPlay));
            Do("quit");
        }
    }
}

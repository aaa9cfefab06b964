/*
 * Plays the two stages, Line Dance and Snake Walk, through GameHost as a player would, and checks
 * scoring and grades, deaths, revives, the endless round, pausing and leaving the app, the
 * game-over rewards and its pop buttons. PlayStage starts from a fresh install up to the tap that
 * leaves the wait panel. TapAt runs single frames until the song clock is within one frame of a
 * time, then taps at 540,960, so every tap lands at a known point of the song. Press waits for a
 * button and requires its click to report nothing.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A stage is started from the menu and played through the host, as a player taps.</summary>
public class StageTests
{
    const string LineStageButton = "pfb_StageButtonUnlockedHot(Clone)/playButton";    // Line Dance, id 1
    const string SnakeStageButton = "pfb_StageButtonUnlocked(Clone)/playButton";      // Snake Walk, id 2
    const string RevivePanel = "pfb_StagePanelRevivePanel(Clone)";
    const string GameOverPanel = "pfb_GameOverPanel(Clone)";

    static string Do(string line) => GameHost.Execute(line);
    static StageManager Stage => StageManager.Instance;
    static PlayerData Data => Facade.Instance.playerData;

    /// <summary>A first launch, then the stage's play button, the loading, and the tap that starts it.</summary>
    static void PlayStage(string button)
    {
        TestGame.Fresh();
        TestGame.BootToMenu();
        Do("click " + button);
        Do("wait 3");
        Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
    }

    /// <summary>Frames run until the song is at clipTime, then a finger taps the screen.</summary>
    static void TapAt(float clipTime)
    {
        // The loop stops when one more frame would reach clipTime: for 1.5 s it stops once the
        // clock is at 1.4833 or more. The 1200 frames are 20 s at 60 frames per second.
        for (int i = 0; i < 1200 && Stage.clipTimeCount + 1f / 60f < clipTime; i++) EngineLoop.Frame();
        Assert.True(Stage.clipTimeCount + 1f / 60f >= clipTime, "the song stopped before " + clipTime);
        Do("tap 540 960");
    }

    /// <summary>
    /// The stage manager disables itself when the player dies, so that is read as death.
    /// </summary>
    static bool Dead => !Stage.enabled;

    static bool Shown(string path) => GameObject.Find(path) != null;

    /// <summary>Waits until the button is up, and a moment more (a panel wires its buttons in Start), then presses it.</summary>
    static void Press(string path)
    {
        TestGame.WaitUntil(() => Shown(path));
        Do("wait 0.2");
        Assert.Equal("", Do("click " + path));
    }

    /// <summary>
    /// Waits up to 5 s for the panel that resumes play after a revive.
    /// </summary>
    static void Revived() => TestGame.WaitUntil(() => Shown("pfb_ContinueWherePlayerInputPanel(Clone)"), 5f);

    [Fact]
    public void QuittingALoadedStageBeforeTheFirstTapGoesBackToTheMenuWithTheHeartRefunded()
    {
        TestGame.Fresh();
        TestGame.BootToMenu();
        Do("click pfb_NewHomePanel(Clone)/Root/StageList/Viewport/AllChanggedUI/Play");
        Do("wait 3");
        // Loading the stage has spent one of the 15 hearts of a fresh install.
        Assert.Equal(14, Data.Energy);

        Do("click pfb_StartByWaitPlayerInputPanel(Clone)/QuitButton");
        Do("wait 1");

        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Quitting before the first tap refunds the heart.
        Assert.Equal(15, Data.Energy);
    }

    [Fact]
    public void LineStageRightTapsScorePerfectWithTheComboBonus()
    {
        PlayStage(LineStageButton);

        TapAt(1.5f);
        Do("wait 0.3");
        Assert.Equal((10, 1), (Stage.score, Stage.combo));
        TapAt(2.5f);
        Do("wait 0.3");
        // The second perfect scores 12, the base 10 plus a combo bonus of 2: 10 + 12 = 22.
        Assert.Equal((22, 2), (Stage.score, Stage.combo));
        Assert.Contains("scoreText  \"22\"", Do("screen"));
        Assert.False(Dead);
    }

    [Fact]
    public void LineStageGradeFallsWithTheHitsDistanceFromTheLinesMiddleOnBothSides()
    {
        PlayStage(LineStageButton);
        var scores = new System.Collections.Generic.List<int>();
        float[] offsets = { 0.07f, 0.1f, 0.14f, 0.18f, -0.06f, -0.1f, -0.14f, -0.18f };  // late hits land high, early ones low
        for (int i = 0; i < offsets.Length; i++)
        {
            int before = Stage.score;
            // Beats come each second from 1.5 s, so tap i lands at its beat shifted by its offset.
            TapAt(1.5f + i + offsets[i]);
            Do("wait 0.3");
            scores.Add(Stage.score - before);
        }
        // Each side grades 8, 6, 4, 2 as the hit moves away, and no grade is perfect, so the combo
        // stays 0.
        Assert.Equal(new[] { 8, 6, 4, 2, 8, 6, 4, 2 }, scores);
        Assert.Equal(0, Stage.combo);
    }

    [Fact]
    public void LineStageWrongTapKillsBeforeTheRevivePointSoTheGameIsOver()
    {
        PlayStage(LineStageButton);

        TapAt(1.0f);                        // half a beat early: the dash crosses where no line is
        TestGame.WaitUntil(() => Shown(GameOverPanel));
        Assert.True(Dead);
        // The death comes before the revive point, so no revive is offered.
        Assert.False(Shown(RevivePanel));
    }

    [Fact]
    public void LineStageMissedBeatKills()
    {
        PlayStage(LineStageButton);

        TapAt(1.5f);
        Do("wait 1.5");                     // the 2.5 s beat goes by untouched
        Assert.False(Dead);                 // "Miss", then a blink
        TestGame.WaitUntil(() => Dead, 2f);
        Assert.Equal(10, Stage.score);
    }

    [Fact]
    public void SnakeStageTapsTurnTheLineAndScoreByDistanceAndAWallKills()
    {
        PlayStage(SnakeStageButton);
        var snake = Assert.IsType<SnakeStageController>(Stage.controllers[0]);
        // The sign of the heading's x before the first tap; a turn must flip it.
        float heading = snake.moveDir.x;

        TapAt(1.0f);
        Do("wait 0.2");
        Assert.Equal((10, 1), (Stage.score, Stage.combo));
        Assert.True(snake.moveDir.x * heading < 0);
        TapAt(2.05f);                       // 0.25 units from the point: Not Bad
        Do("wait 0.2");
        // Not Bad adds 6 and breaks the combo: 10 + 6 = 16, combo 0.
        Assert.Equal((16, 0), (Stage.score, Stage.combo));
        Do("wait 1.5");                     // no turn at 3 s: the line runs into the wall
        Assert.True(Dead);
    }

    [Fact]
    public void HudShowsScoreComboCrownsDiamondsAndProgress()
    {
        PlayStage(LineStageButton);
        var hud = Facade.Instance.uiManager.stagePlayerPanel;

        foreach (float t in new[] { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f })
            TapAt(t);
        Do("wait 0.3");

        string screen = Do("screen");
        Assert.Contains("scoreText  \"70\"", screen);
        // Progress is the song clock over 10 s as a whole percent: 5.6 s shows "56%".
        Assert.Contains("progressText  \"" + (int)(Stage.clipTimeCount / 10f * 100) + "%\"", screen);
        Assert.Equal(5, Stage.combo);
        // By this point one crown and two diamonds have been picked up, so only the first crown
        // sprite is active.
        Assert.Equal((1, 2), (Stage.crown, Stage.diamond));
        Assert.Equal("spr_crownActive", hud.itemArray[0].sprite.name);
        Assert.Equal("spr_crownNormal", hud.itemArray[1].sprite.name);
    }

    [Fact]
    public void BothStageKindsBuildFromTheirDotDecimalDataOnAPhoneWhoseNumbersTakeADecimalComma()
    {
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // A comma decimal separator and a dot group separator; a stage that parsed its dot-decimal
        // data with the current culture would build wrongly and score differently.
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        var old = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = comma;
        try
        {
            PlayStage(LineStageButton);
            foreach (float t in new[] { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f })
                TapAt(t);
            Do("wait 0.3");
            Assert.Equal((70, 1, 2), (Stage.score, Stage.crown, Stage.diamond));

            PlayStage(SnakeStageButton);
            TapAt(1.0f);
            Do("wait 0.2");
            Assert.Equal((10, 1), (Stage.score, Stage.combo));
        }
        finally
        {
            // The culture is restored even when an assertion fails, so other tests keep the
            // original.
            CultureInfo.CurrentCulture = old;
        }
    }

    [Fact]
    public void EndOfTheLastSectionStartsAFasterEndlessRoundWithCupsInsteadOfCrowns()
    {
        PlayStage(LineStageButton);
        var hud = Facade.Instance.uiManager.stagePlayerPanel;

        // Tapping every input point of the controller plays the last section through; isFinish
        // becomes 1.
        foreach (float t in Stage.controllers[0].inputTimePoints)
            TapAt(t);
        TestGame.WaitUntil(() => Stage.isFinish == 1);

        Assert.Contains("\"Round 1\"", Do("screen"));
        // The endless round speeds up to 1.1, compared to three decimals.
        Assert.Equal(1.1f, StageManager.stageTargetSpeed, 3);
        Assert.All(Stage.controllers[0].crowns, c => Assert.False(c.gameObject.activeSelf));
        // Cups 1 and 3 are active and cup 2 is not.
        Assert.Equal(new[] { true, false, true }, System.Array.ConvertAll(Stage.controllers[0].cupList, c => c.activeSelf));
        Assert.Equal("spr_cupNormal", hud.itemArray[0].sprite.name);
        // Three taps after the endless animation must earn one cup without dying.
        TestGame.WaitUntil(() => !Stage.waitEndlessAnim);
        foreach (float t in new[] { 1.5f, 2.5f, 3.5f })
            TapAt(t);
        Do("wait 0.5");
        Assert.Equal(1, Stage.gotCupCount);
        Assert.False(Dead);
    }

    [Fact]
    public void PauseFreezesTheStageContinueResumesLeavingTheAppPausesAndQuitGoesToTheMenu()
    {
        PlayStage(LineStageButton);
        TapAt(1.5f);

        Do("click pfb_StageControllerInputListener(Clone)/Root/PauseButton");
        float clip = Stage.clipTimeCount;
        Do("wait 1");
        // While paused, the song clock must not move, and the progress text matches the frozen
        // time.
        Assert.Equal(clip, Stage.clipTimeCount);
        Assert.Contains("progressText  \"" + (int)(clip / 10f * 100) + "%\"", Do("screen"));
        Do("click pfb_StagePanelPausePanel(Clone)/ContinueButton");
        Do("wait 0.5");
        Assert.True(Stage.clipTimeCount > clip);

        // Putting the app in the background for a second must pause the stage, since the pause
        // panel's Quit is clicked next.
        Do("background 1");
        Do("click pfb_StagePanelPausePanel(Clone)/QuitButton");
        Do("wait 1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // After the quit, the stage singleton reads as null and the stage canvas is gone.
        Assert.True(Stage == null);
        Assert.False(Shown("pfb_StagePanelUpdateCanvas(Clone)"));
    }

    [Fact]
    public void DeathThenReviveByItemByAdAndByDiamondsEachPlaysOnFromTheRevivePoint()
    {
        PlayStage(LineStageButton);
        void DieAfterTheRevivePoint()
        {
            // Three taps reach 3.5 s; waiting 4 s lets the 4.5 s beat pass untouched, a death
            // after the revive point.
            Do("wait 4");                   // no tap at 4.5 s
            TestGame.WaitUntil(() => Shown(RevivePanel));
        }
        void PlaysOn()
        {
            // Play resumes at 4.2 s, 0.3 s before the 4.5 s beat; the next tap adds 10, the base
            // score without a combo bonus.
            Assert.Equal(4.2f, Stage.clipTimeCount, 3);
            Press("pfb_ContinueWherePlayerInputPanel(Clone)/ContinueButton");
            int score = Stage.score;
            TapAt(4.5f);
            Do("wait 0.3");
            Assert.Equal(score + 10, Stage.score);
        }
        foreach (float t in new[] { 1.5f, 2.5f, 3.5f })
            TapAt(t);

        DieAfterTheRevivePoint();
        // A fresh install holds 2 revive items; reviving by item uses one.
        Assert.Equal(2, Data.Resurrection);
        Press(RevivePanel + "/continueButton");
        Revived();
        Assert.Equal(1, Data.Resurrection);
        PlaysOn();

        Data.Resurrection = 0;
        DieAfterTheRevivePoint();
        // With no items left, the ad revive button is offered.
        Assert.True(Shown(RevivePanel + "/continueByRewardButton"));
        Press(RevivePanel + "/continueByRewardButton");
        Revived();
        Assert.Equal(0, Data.Resurrection);
        PlaysOn();

        DieAfterTheRevivePoint();
        Press(RevivePanel + "/continueByRewardButton");
        Do("key Escape");                               // the ad closed before its reward
        Data.Diamond = 10;
        Press(RevivePanel + "/continueByDiamondButton");
        // Ten diamonds are too few, so the buy panel opens on its diamond packs instead of
        // reviving.
        Assert.True(Shown("pfb_BuyPlayerItemPanel(Clone)/TabCanvas/DiamondCanvas/200diamonds"));
        Do("click pfb_BuyPlayerItemPanel(Clone)/TabCanvas/CloseButton");
        Data.Diamond = 25;
        Press(RevivePanel + "/continueByDiamondButton");
        Revived();
        // With 25 diamonds the revive goes through and costs 20, leaving 5.
        Assert.Equal(5, Data.Diamond);
        PlaysOn();
    }

    [Fact]
    public void GameOverSavesScoreAndBestPaysDiamondsOffersTripleRewardThenNextStage()
    {
        PlayStage(LineStageButton);
        foreach (float t in Stage.controllers[0].inputTimePoints)
            TapAt(t);
        TestGame.WaitUntil(() => Stage.isFinish == 1 && !Stage.waitEndlessAnim);
        int score = Stage.score;
        // Skipping the revive with no taps after it ends the run during the second round.
        Press(RevivePanel + "/skipButton");                // no more taps: dies in round 2
        TestGame.WaitUntil(() => Shown(GameOverPanel));

        Assert.Equal(score, Data.GetTopScore("1"));
        string screen = Do("screen");
        Assert.Contains("textScore  \"" + score + "\"", screen);
        Assert.Contains("textGotDiamond  \"3/20\"", screen);
        TestGame.WaitUntil(() => Data.Diamond == 3 + 6);            // 3 picked up, 6 for reaching the first tier
        Assert.True(Shown(GameOverPanel + "/doubleRewardButtonGO"));
        // The next-stage button only appears after the reward button has been used.
        Assert.False(Shown(GameOverPanel + "/nextStageButtonGO"));

        Press(GameOverPanel + "/doubleRewardButtonGO");
        TestGame.WaitUntil(() => Data.Diamond == 9 + 2 * 9);        // the ad triples the reward
        int energy = Data.Energy;
        Press(GameOverPanel + "/nextStageButtonGO");
        TestGame.WaitUntil(() => SceneManager.GetActiveScene().name == "Stage_2", 5f);
        // Starting the next stage costs one heart.
        Assert.Equal(energy - 1, Data.Energy);
    }

    [Fact]
    public void GameOverRestartPlaysTheStageAgainAndQuitGoesToTheMenu()
    {
        PlayStage(LineStageButton);
        TapAt(1.0f);
        // The tap at 1.0 s comes between beats and kills, which brings up the game-over panel
        // whose restart is pressed.
        Press(GameOverPanel + "/restartButtonGO");
        Do("wait 1");
        Assert.False(Shown(GameOverPanel));
        Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
        TapAt(1.5f);
        Do("wait 0.3");
        Assert.Equal(10, Stage.score);

        // A tap at 2.0 s falls between beats and kills again.
        TapAt(2.0f);
        Press(GameOverPanel + "/quitButton");
        Do("wait 1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.False(Shown(GameOverPanel));
    }

    [Fact]
    public void EachGameOverPopButtonAsTheRotationShowsItGivesItsAdRewardOpensItsPanelOrTriesItsPurchase()
    {
        TestGame.Fresh();
        // the saved pop-button rule; its first block offers both revive buttons once ads are removed (the default never offers infinite_revive)
        PlayerPrefs.SetString("EndPopButtonConfig", "removead=revive&infinite_revive|spend=diamond&removead");
        TestGame.BootToMenu();
        Do("click " + LineStageButton);
        void GameOver(int rotation)
        {
            Data.GameOverPopButtonWhileCount = rotation - 1;     // today's game overs before this one
            Do("wait 3");
            Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
            TestGame.WaitUntil(() => Shown(GameOverPanel + "/quitButton"));
        }
        // Presses the button and returns what was logged during the press and the next tenth of a
        // second.
        string Click(string button) => TestGame.Logged(() => { Press(GameOverPanel + "/" + button); Do("wait 0.1"); });

        // Rotation 0 offers free diamonds and the subscription, 3 remove-popup-ad, 6 the
        // three-hour package, and 9 the lottery; a purchase is declined in the log.
        GameOver(0);
        int diamond = Data.Diamond;
        Click("freeDiamondButton");
        // The free-diamond ad pays 20 diamonds.
        TestGame.WaitUntil(() => Data.Diamond == diamond + 20);
        Click("subscriptionButton");
        Assert.True(Shown("pfb_VIPPanelRoot(Clone)"));
        Do("click pfb_VIPPanelRoot(Clone)/CloseButton");         // the wheel stays hidden while the VIP offer is up
        foreach (var (rotation, button, product) in new[] { (3, "removePopupAdButton", "remove_popup_ad"), (6, "infinite3hPackageButton", "3h_package") })
        {
            Press(GameOverPanel + "/restartButtonGO");
            GameOver(rotation);
            Assert.Contains("[IAP] purchase of " + product + " failed: PaymentDeclined", Click(button));
        }
        Press(GameOverPanel + "/restartButtonGO");
        GameOver(9);
        Click("lotteryPopButton");
        Assert.True(Shown("pfb_Lottery_Panel(Clone)"));

        // With ads removed, the saved rule's first block applies, so rotation 0 offers both revive
        // buttons.
        Data.RemovePopAds = 1;
        Press(GameOverPanel + "/restartButtonGO");
        GameOver(0);
        int revive = Data.Resurrection;
        Click("reviveAdButton");
        // The revive ad adds 2 revives.
        TestGame.WaitUntil(() => Data.Resurrection == revive + 2);
        Assert.Contains("[IAP] purchase of 1h_infinite_revive failed: PaymentDeclined", Click("revivePopButton"));
    }
}

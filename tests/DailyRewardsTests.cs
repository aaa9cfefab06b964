/*
 * Tests the game's daily popups and once-a-day resets by driving the running game with GameHost
 * text commands, then reading the player data and the scene. Each test starts from a fresh save
 * through FirstLaunch, either directly or through SecondLaunch or SignedLateLastYearBackFromASong.
 * That call stores the save folder in the static field that Relaunch later edits, so it must come
 * before any Relaunch. A later day is reached by rewriting the saved tick values in
 * PlayerPrefs.json while the game is restarted, not by changing the clock.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>The daily popups (sign-in, lottery, welcome back, comeback, missions, rating) and the daily
/// resets, tried through the host; a later day is reached by moving the saved times back.</summary>
public class DailyRewardsTests
{
    /// <summary>
    /// Scene paths of the sign-in panel, the lottery wheel, the prize panel and the login mission's
    /// row. The first two are prefixed to child names in the tests to reach buttons and marks.
    /// </summary>
    const string SignIn = "pfb_DailyRewardCanvas(Clone)";
    const string Wheel = "pfb_Lottery_Panel(Clone)";
    const string Gift = "pfb_GetGift Panel(Clone)";
    const string LoginMission = "MissionsPanel/DailyMissionsList/Viewport/MissionNode/LoginReward";

    /// <summary>
    /// Returns the host's text reply, which some tests search, for example the dump that "screen"
    /// returns.
    /// </summary>
    static string Do(string line) => GameHost.Execute(line);
    static PlayerData Data => Facade.Instance.playerData;
    /// <summary>
    /// GameObject.Find only returns active objects, so a child that exists but is hidden counts as
    /// not shown.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Set by FirstLaunch and read inside Relaunch's callback. Being static, it holds the folder of
    /// the most recent fresh save.
    /// </summary>
    static string folder;

    static void FirstLaunch()
    {
        folder = TestGame.Fresh();
        TestGame.BootToMenu();
    }

    /// <summary>The player closes the game and opens it again, days later: every saved time moves back that many days.</summary>
    static void Relaunch(int daysLater = 0)
    {
        TestGame.Relaunch(() =>
        {
            // Edits the saved prefs file directly, handed to TestGame.Relaunch as its callback.
            string file = Path.Combine(folder, "PlayerPrefs.json");
            var prefs = JsonNode.Parse(File.ReadAllText(file));
            var strings = prefs["strings"].AsObject();
            // ToList copies the entries so strings[key] can be reassigned during the loop. Only
            // values that parse as a long above the code's year-2000 tick cutoff are treated as
            // times, so small numeric strings such as counters stay as they are. With daysLater 2
            // each time drops by 2 × 864,000,000,000 ticks; with 0 nothing changes, which gives a
            // same-day restart.
            foreach (var (key, value) in strings.ToList())
                if (long.TryParse((string)value, out long ticks) && ticks > new DateTime(2000, 1, 1).Ticks)
                    strings[key] = (ticks - daysLater * TimeSpan.TicksPerDay).ToString();
            File.WriteAllText(file, prefs.ToJsonString());
        });
    }

    /// <summary>Line Dance is started and left from the pause panel, back to the menu.</summary>
    static void PlayAndQuitToMenu()
    {
        Do("click pfb_StageButtonUnlockedHot(Clone)/playButton");
        // Gives the stage scene time to load before its start panel is clicked.
        Do("wait 3");
        Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
        Do("click pfb_StageControllerInputListener(Clone)/Root/PauseButton");
        // Quitting brings the player back to the menu, where the sign-in popup is expected after a
        // song.
        Do("click pfb_StagePanelPausePanel(Clone)/QuitButton");
        Do("wait 1");
    }

    /// <summary>A saved time (ticks), a day earlier.</summary>
    static string DayBefore(string ticks) => (long.Parse(ticks) - TimeSpan.TicksPerDay).ToString();

    /// <summary>The second launch, that day or later: the VIP offer comes first (the sign-in is still due), and is closed.</summary>
    static void SecondLaunch(int daysLater)
    {
        FirstLaunch();
        Relaunch(daysLater);
        // On a second launch the VIP offer is expected on top, so it is closed before the test
        // goes on.
        Do("click pfb_VIPPanelRoot(Clone)/CloseButton");
    }

    /// <summary>The sign-in count days were signed, the last late on New Year's Eve; in the new year the player comes back from a song.</summary>
    static void SignedLateLastYearBackFromASong(int count)
    {
        FirstLaunch();
        // Writes straight into the live player data and Facade, not the prefs file. The last
        // sign-in is set to 20:00 on the last day of the previous year, so the next sign-in falls
        // across a year change.
        Data.SignInCount = count;
        Facade.Instance.finalSignInTime = new DateTime(DateTime.Now.Year - 1, 12, 31, 20, 0, 0);
        PlayAndQuitToMenu();
    }

    [Fact]
    public void SignInComesUpBackFromTheFirstSongGivesDayOneTheAdDoublesItAndItIsRefusedUntilTheNextDay()
    {
        FirstLaunch();
        PlayAndQuitToMenu();
        // The first sign-in shows Day1 as today's entry.
        Assert.True(Shown(SignIn + "/Days/Day1/todayMark"));
        int diamonds = Data.Diamond;

        Do("click " + SignIn + "/Claim");
        // Day one's claim gives 20 diamonds. The Double button then adds another 20 through its
        // ad, giving 40 in all, and closes the panel.
        Assert.Equal(diamonds + 20, Data.Diamond);
        Assert.True(Shown(SignIn + "/Days/Day1/claimedMark"));
        Do("click " + SignIn + "/Double");
        Do("wait 1");
        Assert.Equal(diamonds + 40, Data.Diamond);
        Assert.False(Shown(SignIn));

        // Reopening the panel on the same day offers only Close, and the count stays at 1.
        Facade.Instance.AddPopoutDailyRewardPanel();
        Assert.True(Shown(SignIn + "/Close"));
        Assert.False(Shown(SignIn + "/Claim"));
        Assert.Equal(1, Data.SignInCount);

        // A day later the VIP offer comes first. After a song, Day2 is today's entry, and claiming
        // it gives 5 energy and raises the count to 2.
        Relaunch(1);
        Do("click pfb_VIPPanelRoot(Clone)/CloseButton");
        PlayAndQuitToMenu();
        Assert.True(Shown(SignIn + "/Days/Day2/todayMark"));
        int energy = Data.Energy;
        Do("click " + SignIn + "/Claim");
        Assert.Equal((2, energy + 5), (Data.SignInCount, Data.Energy));
    }

    [Fact]
    public void SignedLateLastYearTheNextDayIsOfferedForClaimInTheNewYear()
    {
        SignedLateLastYearBackFromASong(1);
        // With one day signed, Day2 is offered for claim even though the year changed, and only
        // Day2 is marked.
        Assert.True(Shown(SignIn + "/Days/Day2/todayMark"));
        Assert.False(Shown(SignIn + "/Days/Day3/todayMark"));
        Assert.True(Shown(SignIn + "/Claim"));
        Assert.False(Shown(SignIn + "/Close"));
    }

    [Fact]
    public void SevenDaysSignedTheLastLateLastYearTheNewYearOpensTheLotteryWheel()
    {
        SignedLateLastYearBackFromASong(7);
        // After seven signed days the return from a song opens the wheel, and the count of 8 shows
        // the eighth sign-in was recorded.
        Assert.True(Shown(Wheel));
        Assert.Equal(8, Data.SignInCount);
    }

    [Fact]
    public void LotterySpinGrantsThePrizeOfTheRollTripledByTheAdWhereOfferedThenOffersTheNextSpin()
    {
        SecondLaunch(0);
        Do("click LotteryButton");
        Assert.True(Shown(Wheel + "/First"));

        Do("click " + Wheel + "/First");        // an ad, then the wheel turns for 5 s
        // Seven seconds cover the ad and the wheel's 5 s turn.
        Do("wait 7");
        var lottery = Facade.Instance.uiManager.lotteryPanel;
        // The roll is read from the panel's text and must lie in 0..9999.
        int roll = int.Parse(lottery.percent.text);
        Assert.InRange(roll, 0, 9999);
        // The prize is the one config entry whose inclusive minpercent..maxpercent range holds the
        // roll. Single throws if no entry or more than one entry holds it.
        Lottery prize = Resources.Load<LotteryConfig>("LotteryConfig").lotterieslist.Single(l => l.minpercent <= roll && roll <= l.maxpercent);
        Assert.True(Shown(Gift + "/Images/Image" + prize.nameid));
        // Types 3 and 4 are timed, so their amount is shown with an "H" suffix.
        bool hours = prize.type == "3" || prize.type == "4";     // unlimited revives (and hearts) for some hours
        Assert.Equal("  x   " + prize.number + (hours ? "H" : ""), Facade.Instance.uiManager.getGiftPanel.Type.text);
        // Gives the value the prize type adds to: energy for "0", diamonds for "1", revives for
        // "2", and otherwise the hours left on the revive expiry, rounded to 2 decimals.
        Func<double> kept = () => prize.type == "0" ? Data.Energy : prize.type == "1" ? Data.Diamond : prize.type == "2" ? Data.Resurrection
            : Math.Round((new DateTime(Facade.Instance.ExpirationTime4Revive) - DateTime.Now).TotalHours, 2);
        // Timed prizes start from 0 because their hours are measured from now.
        double before = hours ? 0 : kept();
        // The triple button is only sometimes offered. For example, a diamond prize of 2 taken
        // with it adds 6.
        int times = Shown(Gift + "/triple") ? 3 : 1;

        Do("click " + Gift + (times == 3 ? "/triple" : "/receive"));
        Do("wait 1");
        Assert.Equal(before + times * prize.number, kept());
        Assert.False(Shown(Gift));
        // After the prize, the wheel offers its second spin and the day's spin count is 1.
        Assert.True(Shown(Wheel + "/Second"));
        Assert.Equal(1, Data.LotteryCounr1Day);
    }

    [Fact]
    public void WelcomeBackComesUpOnceADayAfterTheSignInAndItsAdGivesThirtyDiamonds()
    {
        FirstLaunch();
        PlayAndQuitToMenu();
        Do("click " + SignIn + "/Claim");
        // A same-day restart after the sign-in was claimed shows the welcome panel, found by its
        // top text, instead of the sign-in.
        Relaunch();
        Do("wait 1");
        Assert.Contains("Top  \"Check Your Daily Reward\"", Do("screen"));
        Assert.False(Shown(SignIn));
        int diamonds = Data.Diamond;

        Do("click pfb_Welcome Back Panel(Clone)/Receive");
        // The ad's 30 diamonds arrive later, so the test waits for them instead of checking at
        // once.
        TestGame.WaitUntil(() => Data.Diamond == diamonds + 30);
        Do("click pfb_Welcome Back Panel(Clone)/OK");
        Assert.False(Shown("pfb_Welcome Back Panel(Clone)"));

        // A second same-day restart does not show the panel again.
        Relaunch();
        Do("wait 1");
        Assert.False(Shown("pfb_Welcome Back Panel(Clone)"));
    }

    [Fact]
    public void AfterNineDaysAwayTheComebackPanelUnlocksABuySongAndGives750DiamondsAnd15Hearts()
    {
        FirstLaunch();
        // Nine days away brings up the comeback panel. Stage 4, "Diamond Sky", is already unlocked
        // when it shows, and it is the only stage offered, since there is no Stage1 child.
        Relaunch(9);
        const string Panel = "pfb_OldUserComeBackPanel(Clone)";
        Assert.Contains("stageNameText  \"Diamond Sky\"", Do("screen"));
        Assert.Equal(1, Data.GetStageUnlocked("4"));
        Assert.False(Shown(Panel + "/Stages/Stage1"));
        int diamonds = Data.Diamond, energy = Data.Energy;

        Do("click " + Panel + "/Claim");
        // Claiming gives 750 diamonds and 15 energy and closes the panel.
        TestGame.WaitUntil(() => Data.Diamond == diamonds + 750);
        Assert.Equal(energy + 15, Data.Energy);
        Assert.False(Shown(Panel));
    }

    [Fact]
    public void TheLoginMissionIsDoneOnTheNextDayItsBonusClaimedStaysClaimedAfterARestart()
    {
        SecondLaunch(1);
        Do("click MissionsTab");
        // Coming back a day later completes the login mission, shown as 1/1.
        Assert.Contains("ProssageText  \"1/1\"", Do("screen"));
        int diamonds = Data.Diamond;

        Do("click " + LoginMission + "/GetBonusButton");
        Assert.Equal(diamonds + 20, Data.Diamond);
        int days = Data.DayCount;
        Relaunch();
        // Same-day restart: the day count stays the same.
        Assert.Equal(days, Data.DayCount);                   // the same day is not counted twice
        Do("click MissionsTab");
        Assert.Contains("ProssageText  \"1/1\"", Do("screen"));
        // Pressing the bonus again after the restart adds nothing, so diamonds stay at +20.
        Do("click " + LoginMission + "/GetBonusButton");
        Assert.Equal(diamonds + 20, Data.Diamond);
    }

    [Fact]
    public void AfterASongWithTwoCrownsOnALaterDayTheRatingPanelComesUpAndRateOpensTheStorePage()
    {
        SecondLaunch(1);
        Do("click pfb_StageButtonUnlockedHot(Clone)/playButton");
        Do("wait 3");
        Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
        var stage = StageManager.Instance;
        // TakeWhile checks the crown count before each input point, so tapping stops as soon as
        // two crowns are won. The missed beats that follow end the song at the revive panel.
        foreach (float t in stage.controllers[0].inputTimePoints.TakeWhile(_ => stage.crown < 2))
        {
            while (stage.clipTimeCount + 1f / 60f < t) EngineLoop.Frame();
            Do("tap 540 960");
        }
        TestGame.WaitUntil(() => Shown("pfb_StagePanelRevivePanel(Clone)/skipButton"));
        Do("wait 0.2");
        Do("click pfb_StagePanelRevivePanel(Clone)/skipButton");
        TestGame.WaitUntil(() => Shown("pfb_GameOverPanel(Clone)/quitButton"));
        Do("wait 3");
        Do("click pfb_GameOverPanel(Clone)/quitButton");      // the first press only reminds of the ×3
        Do("click pfb_GameOverPanel(Clone)/quitButton");
        Do("wait 1");
        Assert.True(Shown("pfb_PraisePanel(Clone)"));

        // Logged captures log output during the click, which is how the store-page request is
        // seen.
        string log = TestGame.Logged(() => Do("click pfb_PraisePanel(Clone)/rateButton"));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", log);
        // Rating is remembered as Praised = 1 and the panel closes.
        Assert.Equal(1, Data.Praised);
        Assert.False(Shown("pfb_PraisePanel(Clone)"));
    }

    [Fact]
    public void BackInTheGameOnANewDayTheDailyCountersStartAgain()
    {
        FirstLaunch();
        int days = Data.DayCount;
        // Fills the daily counters so the reset on a new day can be seen.
        Data.RewardCount4Day = 3;
        Data.PopVIPPanel1Day = 3;
        Data.ShouldShowVIPPanel = 0;
        Data.pushheartcount1day = 1;

        Device.Leave();
        // The device leaves, both saved times are moved back a day, and it resumes. Resuming then
        // counts one more day, clears the three counters and sets ShouldShowVIPPanel to 1.
        Data.FinalLogTime = DayBefore(Data.FinalLogTime);   // the night passes in the background
        Data.PauseTimes = DayBefore(Data.PauseTimes);
        Device.Resume();

        Assert.Equal((days + 1, 0, 0, 1, 0), (Data.DayCount, Data.RewardCount4Day, Data.PopVIPPanel1Day, Data.ShouldShowVIPPanel, Data.pushheartcount1day));
    }

    [Fact]
    public void LotteryPrizeIsTheEntryWhoseRangeHoldsTheRollAndTheDailySpinsComeBackOnANewDay()
    {
        SecondLaunch(0);
        // GetGift maps rolls to entries: 0 gives "0", both 3000 and 4999 give "1", 9300 gives "6"
        // and 9999 gives "7".
        Assert.Equal(new[] { "0", "1", "1", "6", "7" }, new[] { 0, 2999 + 1, 4999, 9300, 9999 }.Select(t => Facade.Instance.GetGift(t, 1).nameid));

        Data.LotteryCounr1Day = 3;                            // today's three spins are used
        Do("click LotteryButton");
        // With the three spins used, no spin button is offered.
        Assert.False(Shown(Wheel + "/First") || Shown(Wheel + "/Second") || Shown(Wheel + "/Third"));
        Data.LotteryTime = DayBefore(Data.LotteryTime);       // the last spin was yesterday
        // One short wait is enough for the wheel to see the earlier spin date. It then resets the
        // count to 0, sets LottertRed to 1, and offers First again once reopened.
        Do("wait 0.1");
        Assert.Equal((0, 1), (Data.LotteryCounr1Day, Data.LottertRed));
        Do("click " + Wheel + "/CloseButton");
        Do("click LotteryButton");
        Assert.True(Shown(Wheel + "/First"));
    }

    [Fact]
    public void AClaimedMissionIsNotOfferedAgainWhenItsProgressRisesAgain()
    {
        SecondLaunch(1);
        Do("click MissionsTab");
        Do("click " + LoginMission + "/GetBonusButton");
        int diamonds = Data.Diamond;

        // Raises the claimed mission's progress again. Its bonus button then adds nothing.
        Facade.Instance.MissionProssageUP("LoginReward", 1);  // another login day counted
        Do("click " + LoginMission + "/GetBonusButton");
        Assert.Equal(diamonds, Data.Diamond);
    }
}

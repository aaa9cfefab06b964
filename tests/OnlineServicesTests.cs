/*
 * Exercises the game's links to outside services: cloud save and restore, leaderboards, local
 * notifications, analytics, rewarded and interstitial ads, sharing, GM commands, debug displays,
 * and the net-time and IP-country lookups. Each test drives the game through GameHost and reads
 * back the log, PlayerData or files. PlayAndFail and TypeGM are shared steps. For the HTTP tests,
 * a module initializer picks a free loopback port and points the proxy variables at it before any
 * test runs. Serve then answers each proxied request through a reply function, and RunUntil pumps
 * engine frames until a callback has fired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

public class OnlineServicesTests
{
    /// <summary>
    /// Play button of the hot stage card, Line Dance.
    /// </summary>
    const string PlayLineDance = "click pfb_StageButtonUnlockedHot(Clone)/playButton";

    static string Do(string line) => GameHost.Execute(line);
    static PlayerData Data => Facade.Instance.playerData;

    static bool Shown(string path) => GameObject.Find(path) != null;

    /// <summary>A stage is started from the menu and left to fail (no taps), until its game-over panel is up.</summary>
    static void PlayAndFail()
    {
        Do(PlayLineDance);
        Do("wait 3");
        // The click on the wait panel starts play; with no taps after it, the stage fails on its
        // own.
        Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
        // The wait is on the quit button rather than on the panel, so the panel's buttons exist;
        // the extra half second gives the panel time to wire them, as Press in StageTests also
        // allows.
        TestGame.WaitUntil(() => Shown("pfb_GameOverPanel(Clone)/quitButton"));
        Do("wait 0.5");
    }

    /// <summary>Ten quick taps on the settings panel's version label open the GM input, and the command is typed into it.</summary>
    static void TypeGM(string command)
    {
        for (int i = 0; i < 10; i++) Do("click Bg/Chooses/Version");
        // An empty reply from the host is taken to mean the typed command was accepted.
        Assert.Equal("", Do("type " + command));
    }

    /// <summary>
    /// Path where the saved game written through Play Games is found.
    /// </summary>
    static string SavedGame => Path.Combine(Application.persistentDataPath, "SavedGames", "default");

    // ---- cloud save ----

    [Fact]
    public void BackupWaitsForAStageThenWritesTheSavedGameThroughPlayGames()
    {
        TestGame.SecondLaunch();
        Do("click SettingsTab");
        // Progress is captured before the backup, because the written file must equal this upload
        // text exactly.
        string progress = Data.GenerateUpload();
        Do("click Bg/Chooses/Backup");
        Do("wait 1");
        // One second after Backup there is still no file, because the backup waits for a stage to
        // be started.
        Assert.False(File.Exists(SavedGame));

        Do("click HomeTab");
        // Starting Line Dance lets the pending backup run; three seconds later the file is read.
        Do(PlayLineDance);
        Do("wait 3");

        string saved = File.ReadAllText(SavedGame);
        Assert.Contains("StageUnlocked1\t1\n", saved);
        Assert.Equal(progress, saved);
        // The screen dump must show the success message.
        Assert.Contains("\"Backup data :success\"", Do("screen"));
    }

    [Fact]
    public void RestoreMergesTheSavedGameKeepingTheLargerOfEachValueAndTheMenuShowsTheMergedCrowns()
    {
        TestGame.SecondLaunch();
        // Local best for stage 2 is set to 900, above the 40 in the save, so the merge has to keep
        // the larger local value.
        Data.SetTopScore("2", 900);
        Assert.False(Facade.Instance.GetStageByID(3).unlocked);
        Directory.CreateDirectory(Path.GetDirectoryName(SavedGame));
        // The save holds one "key<tab>value" entry per line. Merging gives 2 + 3 = 5 crowns, stage
        // 1's best of 500, stage 2's local 900, and the Bird skin; the Golden Star entry must be
        // ignored.
        File.WriteAllText(SavedGame, "Crown1\t2\nCrown2\t3\nTopScore1\t500\nTopScore2\t40\nSkinBird\t1\nSkinGolden Star\t1\n");
        Do("click SettingsTab");
        Do("click Bg/Chooses/Restore");
        Do("click HomeTab");

        // The crown count is read from the menu reached by playing and quitting a stage, so it
        // reflects the merged data.
        PlayAndFail();
        Do("click pfb_GameOverPanel(Clone)/quitButton");
        Do("wait 2");

        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("5", GameObject.Find("pfb_NewPlayerItemPanel(Clone)/Root/List/Crown/Text").GetComponent<Text>().text);
        Assert.Equal(new[] { 500, 900 }, new[] { Data.GetTopScore("1"), Data.GetTopScore("2") });
        Assert.Equal(1, Data.GetStageUnlocked("3"));    // Crown Road needs 3 crowns
        Assert.Equal(1, Data.GetSkin("Bird"));
        Assert.Equal(0, Data.GetSkin("Golden Star"));   // bought with money: never restored from a save
    }

    // ---- leaderboards ----

    [Fact]
    public void AStagesBestScoreIsPostedAtGameOverAndReadBack()
    {
        TestGame.SecondLaunch();
        Data.SetTopScore("1", 1234);

        PlayAndFail();

        IScore[] scores = null;
        // The scores are read straight after the call, so the callback has to run before
        // LoadScores returns; otherwise scores stays null and Single throws.
        Social.LoadScores("LB_1", s => scores = s);
        Assert.Equal("1234", scores.Single().formattedValue);
        Do("click pfb_GameOverPanel(Clone)/quitButton");
        Do("click SettingsTab");
        string log = TestGame.Logged(() => TypeGM("hqhgphb"));
        Assert.Contains("PlayGamesPlatform Got 1 scores", log);
        // The GM output must include the local user's id followed by " 0".
        Assert.Contains(Social.localUser.id + " 0", log);
    }

    // ---- local notifications ----

    [Fact]
    public void QuittingSchedulesTheEnergyAndDailyNotificationsTheNextLaunchCancelsThemAndATapOnOneIsCounted()
    {
        // installed three days ago, the last energy notification two days ago, 5 hearts left
        TestGame.Fresh();
        TestGame.BootToMenu();
        DateTime now = DateTime.Now;
        // The action seeds PlayerPrefs before the game boots: installed three days ago (so not the
        // install day), last energy notification two days ago, and 5 hearts.
        TestGame.Relaunch(() =>
        {
            PlayerPrefs.SetString("InstallTime", now.AddDays(-3).Ticks.ToString());
            PlayerPrefs.SetString("EnergyPushFinishTime", now.AddDays(-2).Ticks.ToString());
            PlayerPrefs.SetInt("Energy", 5);
        });
        Assert.False(Facade.Instance.IsInstallDay);

        // Two Escape presses from the menu lead to a quit request, which is when the notifications
        // are scheduled.
        Do("key Escape");
        Do("key Escape");

        Assert.True(EngineLoop.QuitRequested);
        var energy = LocalNotification.Scheduled.Single(n => n.id == NotificationTest.EnergyPushID);
        Assert.Equal("Energy fully recovered!", energy.title);
        // With 5 hearts and 15 as the full count (as seen in StageTests), 10 hearts are missing;
        // at 300 s each, the energy notification is 3000 s (50 minutes) away, within 5 s either
        // side.
        Assert.InRange((energy.time - now).TotalSeconds, 300 * 10 - 5, 300 * 10 + 5);
        var daily = LocalNotification.Scheduled.Single(n => n.id == NotificationTest.UniversalPushID);
        DateTime six = now.Date.AddHours(18);
        // The daily notification falls at 18:00 today if it is not yet 18:00, otherwise tomorrow:
        // at 19:30 it is set for 18:00 the next day, repeating every day.
        Assert.InRange(daily.time, (now.Hour < 18 ? six : six.AddDays(1)).AddSeconds(-5), (now.Hour < 18 ? six : six.AddDays(1)).AddSeconds(5));
        Assert.Equal(TimeSpan.FromDays(1), daily.repeat);

        // the phone keeps its notifications while the game is closed
        var scheduled = LocalNotification.Scheduled.ToList();
        // Restart clears the scheduled list, so a copy is put back before booting; the boot must
        // then cancel every one of them.
        TestGame.Restart();
        LocalNotification.Scheduled.AddRange(scheduled);
        TestGame.BootToMenu();
        Assert.Empty(LocalNotification.Scheduled);

        // left again, the soonest notification arrives and is tapped: the energy one, unless the 18:00 one comes first
        string log = TestGame.Logged(() => Do("notification"));
        // The "notification" command delivers the soonest one, so the expected event name depends
        // on which of the two times comes first.
        string shown = energy.time < daily.time ? "heart HeartReply=English" : "loginreward Type=Reward";
        Assert.Contains("LogEvent new_pushpop_" + shown, log);
        Assert.Contains("LogEvent new_pushclick_" + shown, log);
    }

    // ---- analytics ----

    [Fact]
    public void EventsReachFirebaseUmengAndAppsFlyerIncludingThoseSentBeforeTheyStarted()
    {
        TestGame.Fresh();
        string log = TestGame.Logged(() =>
        {
            // This event is sent before the game has booted and any SDK has started; every SDK
            // must still log it, and the later order check shows it is delivered after Umeng
            // starts.
            PushEventButton.PushEvent("EarlyEvent", new Dictionary<string, string> { { "k", "v" } });
            TestGame.BootToMenu();
            var go = new GameObject("Pushed");
            go.AddComponent<Button>();
            var button = go.AddComponent<PushEventButton>();
            button.eventType = PushEventButton.PushEventType.Share;
            // A Share button for panel 203; its click must log "Share p=203 a=1 u=" in each SDK.
            button.panel = "203";
            // The short wait lets the new components run before the click.
            Do("wait 0.1");
            Do("click Pushed");
        });

        foreach (string sdk in new[] { "[Firebase] LogEvent", "[Umeng] Event", "[AppsFlyer] trackRichEvent" })
        {
            Assert.Contains(sdk + " EarlyEvent k=v", log);
            Assert.Contains(sdk + " Share p=203 a=1 u=", log);
        }
        // The early event reaches Umeng only after the start call, so events sent before start are
        // held and delivered later.
        Assert.True(log.IndexOf("[Umeng] Event EarlyEvent") > log.IndexOf("[Umeng] StartWithAppKeyAndChannelId"));
    }

    // ---- ads ----

    [Fact]
    public void EachRewardedAdPlacementGivesItsReward()
    {
        TestGame.SecondLaunch();
        const string Shop = "pfb_BuyPlayerItemPanel(Clone)/TabCanvas/";
        // Each entry holds the placement id expected in the log, the clicks that show the ad, and
        // the expected change in diamonds, energy and revives. The later entries click tabs of the
        // buy panel that the second entry opens, so the order of the table matters.
        var placements = new (string id, Action show, (int diamond, int energy, int revive) reward)[]
        {
            ("r_free_diamonds", () => Do("click pfb_RewardFreeDiamonds(Clone)"), (30, 0, 0)),
            ("r_free_diamonds", () => { Do("click pfb_NewPlayerItemPanel(Clone)/Root/List/Diamond"); Do("click " + Shop + "DiamondCanvas/FreeDiamonds"); }, (30, 0, 0)),
            ("r_free_heart", () => { Do("click " + Shop + "EnergyTab"); Do("click " + Shop + "EnergyCanvas/FreeHearts"); }, (0, 10, 0)),
            ("r1", () => { Do("click " + Shop + "ReviveTab"); Do("click " + Shop + "ReviveCanvas/FreeRevive"); }, (0, 0, 4)),
        };

        foreach (var placement in placements)
        {
            // Deltas are taken from the values just before each placement, so rewards from earlier
            // placements do not count.
            var before = (Data.Diamond, Data.Energy, Data.Resurrection);
            string log = TestGame.Logged(() => { placement.show(); Do("wait 3"); });
            Assert.Contains("[UPSDK] " + placement.id + " did given", log);
            Assert.Equal(placement.reward, (Data.Diamond - before.Item1, Data.Energy - before.Item2, Data.Resurrection - before.Item3));
        }
    }

    [Fact]
    public void TheAdUnlockButtonOnAHomeCardUnlocksTheStageAndPlaysIt()
    {
        TestGame.SecondLaunch();
        // the player scrolls the home list down until the ad card shows
        StageButtonUnlockByAD card = null;
        // Up to twenty drags down the list, stopping once the card for stage 6 exists; if it never
        // appears, card stays null and the next line throws.
        for (int i = 0; card == null && i < 20; i++)
        {
            Do("drag StageList 500");
            card = UnityEngine.Object.FindObjectsOfType<StageButtonUnlockByAD>().FirstOrDefault(c => c.myStageElement != null && c.myStageElement.id == 6);
        }
        Assert.Equal("Ad Break", card.nameText.text);

        string log = TestGame.Logged(() =>
        {
            // The button is clicked through its object, because the card was found by component
            // rather than by path.
            Device.Click(card.unlockWithADButton.gameObject);
            Do("wait 4");
        });

        Assert.Contains("[UPSDK] showRewardAd unlock_stage", log);
        Assert.Equal(1, Data.GetStageUnlocked("6"));
        Assert.Equal(6, Facade.Instance.loadingStageID);
    }

    [Fact]
    public void InterstitialsFollowTheCountsTheIntervalAndRemoveAds()
    {
        TestGame.SecondLaunch();
        // Sets the plays counted since the last interstitial, then returns whether an interstitial
        // was shown.
        bool Try(int plays) { Data.Count4Ins = plays; return Facade.Instance.TryShowIns(); }

        // first session: the first after more than 5 plays, then after more than 3
        Data.OpenGameCount = 1;
        // First session: 5 plays do not show one, 6 do, and showing resets the count to 0; after
        // that, 3 plays do not, 4 do.
        Assert.False(Try(5));
        string log = TestGame.Logged(() => Assert.True(Try(6)));
        Assert.Contains("[UPSDK] showIntersitialAd Interstitial", log);
        Assert.Equal(0, Data.Count4Ins);
        Assert.False(Try(3));
        Assert.True(Try(4));

        // later sessions: after more than 3 plays, or once the interval time has passed
        Data.OpenGameCount = 2;
        Assert.False(Try(3));
        Assert.True(Try(4));
        // With no interval left, even 0 plays show an interstitial.
        Data.OldUserInsIntervalTime = 0;
        Assert.True(Try(0));

        // never while ads are removed or the ad-free time runs
        Data.RemovePopAds = 1;
        Assert.False(Try(10));
        Data.RemovePopAds = 0;
        // An ad-free time of one hour, in ticks, blocks interstitials even with 10 plays.
        Facade.Instance.UpdateExpirationTime4Ad(TimeSpan.FromHours(1).Ticks);
        Assert.False(Try(10));
    }

    // ---- share ----

    [Fact]
    public void TheGameOverSharePopButtonSendsTheNewBestToNativeShare()
    {
        TestGame.SecondLaunch();
        Do(PlayLineDance);
        Do("wait 3");
        Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
        Do("wait 1.4");
        // One tap after 1.4 s scores before the stage fails, so the game over has a new best to
        // share.
        Do("tap 540 960");
        TestGame.WaitUntil(() => Shown("pfb_GameOverPanel(Clone)/sharePopButton"));

        string log = TestGame.Logged(() => Do("click pfb_GameOverPanel(Clone)/sharePopButton"));

        // The shared text must carry the stage's final score followed by the fixed message and the
        // app link.
        Assert.Contains(" text=New High Score:" + StageManager.Instance.score + "!! Can you Beat me like a Master of Rhythm?https://share.example/app", log);
    }

    // ---- GM commands and debug displays ----

    [Fact]
    public void GMCommandsTypedAfterTenTapsOnTheVersionChangeTheGame()
    {
        TestGame.SecondLaunch();
        Do("click SettingsTab");
        int diamond = Data.Diamond, revive = Data.Resurrection;

        // Each command gets its own ten taps, since the input closes after a command.
        foreach (string command in new[] { "zs@100", "fhb@3", "qrjl", "endless@0", "dv@4", "jsqbcj", "hg2@5", "wd" })
            TypeGM(command);

        Assert.False(Shown("Bg/Chooses/Version/GMInput"));
        // Together the eight commands must add 100 diamonds and 3 revives, set the sign-in count
        // to 7, endless to 0 and the vibration delay to 4, and turn on auto mode.
        Assert.Equal((diamond + 100, revive + 3, 7, 0, 4), (Data.Diamond, Data.Resurrection, Data.SignInCount, Data.Endless, BeatPoint.delay4Vibration));
        Assert.True(GMController.stageAutoMode);

        // auto mode plays a stage through without a tap (the endless rounds go on)
        Do("click HomeTab");
        Do(PlayLineDance);
        Do("wait 3");
        Do("click pfb_StartByWaitPlayerInputPanel(Clone)");
        // isFinish above 0 marks the end of the stage's sections; the manager is still enabled and
        // has scored with no tap.
        TestGame.WaitUntil(() => StageManager.Instance.isFinish > 0);
        Assert.True(StageManager.Instance.enabled);
        Assert.True(StageManager.Instance.score > 0);

        TestGame.Relaunch();
        // the crown, diamond and ad stages stay open (a VIP stage locks again while there is no subscription)
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "3", "4", "6" }.Select(Data.GetStageUnlocked));
        Assert.Equal(5, Facade.Instance.GetAllCrown());
    }

    [Fact]
    public void TheFpsDisplayShowsTheFrameRateAndRecordsItDuringAStageAndTenQuickTapsOpenTheAdDebugView()
    {
        TestGame.SecondLaunch();
        Do("click SettingsTab");
        // Ten taps on the title must open the ad debug view.
        string log = TestGame.Logged(() => { for (int i = 0; i < 10; i++) Do("click Bg/Title"); });
        Assert.Contains("[UPSDK] showRewardDebugView", log);
        TypeGM("fps");
        Do("wait 2");
        // Once fps is on, the screen dump must end with the GUI label showing 60.00.
        Assert.EndsWith("GUI \"60.00\"\n", Do("screen"));
        // a stage records the rate from its start to the player's death
        Do("click HomeTab");
        PlayAndFail();
        // Max picks the file name that sorts last in the Fps folder; every line recorded in it
        // must read 60.00.
        string[] recorded = File.ReadAllLines(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Fps")).Max());
        Assert.NotEmpty(recorded);
        Assert.All(recorded, fps => Assert.Equal("60.00", fps));
    }

    // ---- net time and IP lookup: every request of the test run goes to a proxy on 127.0.0.1 ----

    static int proxyPort;

    /// <summary>
    /// Runs once when the test assembly loads, before any test. Binding port 0 lets the system pick
    /// a free port, which is released and kept for Serve. Both spellings of http_proxy point at it,
    /// and no_proxy is cleared so no host bypasses the proxy.
    /// </summary>
    [ModuleInitializer]
    internal static void SendAllHttpToTheLocalProxy()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        proxyPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        foreach (string name in new[] { "http_proxy", "HTTP_PROXY" })
            Environment.SetEnvironmentVariable(name, "http://127.0.0.1:" + proxyPort);
        foreach (string name in new[] { "no_proxy", "NO_PROXY" })
            Environment.SetEnvironmentVariable(name, null);
    }

    /// <summary>
    /// The proxy: answers each requested address with reply(url), or 404 when that is null. (An HttpListener on
    /// 127.0.0.1 answers only requests for 127.0.0.1, and a proxy is asked for the outside address.)
    /// </summary>
    static TcpListener Serve(Func<string, string> reply)
    {
        // Each call binds the same port; the caller's using block disposes the listener, which
        // makes the pending accept throw and the loop end.
        var server = new TcpListener(IPAddress.Loopback, proxyPort);
        server.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await server.AcceptTcpClientAsync(); } catch { return; }
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    // A proxied request line reads "GET <absolute url> HTTP/1.1", so the second
                    // token is the full outside address that reply receives.
                    string url = reader.ReadLine().Split(' ')[1];
                    // The headers are skipped up to the blank line; any request body is not read.
                    while (reader.ReadLine() != "") { }
                    string body = reply(url);
                    byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                    // A null reply becomes 404 with an empty body, anything else 200.
                    // Content-Length counts the UTF-8 bytes, and the connection closes after each
                    // answer.
                    string head = (body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(head));
                    stream.Write(bytes);
                }
            }
        });
        return server;
    }

    static void RunUntil(Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Frames run for at most 10 seconds, with a millisecond's sleep each, so the background
        // server gets time to answer.
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(1);
        }
        // Fails when the callback has not fired within that time.
        Assert.True(done());
    }

    [Fact]
    public void NetTimeReadsTheServerTimeAndKeepsItsOffset()
    {
        TestGame.Fresh();
        // The server clock is one hour ahead of the device, so the stored offset should be about
        // 60 minutes.
        DateTime server = DateTime.Now.AddHours(1);
        var asked = new System.Collections.Concurrent.ConcurrentQueue<string>();
        bool? answered = null;
        // Every requested URL is recorded in order; only the second service answers, and the first
        // gets 404.
        using (Serve(url => { asked.Enqueue(url); return url.Contains("suning") ? "{\"sysTime1\":\"" + server.ToString("yyyyMMddHHmmss") + "\"}" : null; }))
        {
            NetTime.GetTime((success, now) => answered = success);
            RunUntil(() => answered != null);
        }

        // The order shows the lookup falling back from the first time service to the second.
        Assert.Equal(new[] { "http://worldtimeapi.org/api/ip", "http://quan.suning.com/getSysTime.do" }, asked);
        // TimeOffset is stored as a tick count in a string; it must lie between 59 and 61 minutes.
        Assert.InRange(new TimeSpan(long.Parse(PlayerPrefs.GetString("TimeOffset"))).TotalMinutes, 59, 61);
    }

    [Fact]
    public void IPLookupReadsTheCountry()
    {
        TestGame.Fresh();
        (bool, string)? answer = null;
        using (Serve(url => url == "http://ip-api.com/json/" ? "{\"countryCode\":\"FR\",\"country\":\"France\"}" : null))
        {
            IPTool.GetCountryCode((ok, code) => answer = (ok, code));
            RunUntil(() => answer != null);
        }

        Assert.Equal((true, "FR"), answer);
    }

    [Fact]
    public void WithNoServerOrABadReplyTheLookupsFailAsTheCodeSays()
    {
        TestGame.Fresh();
        TestGame.BootToMenu();
        (bool, string)? country = null;
        bool? time = null;
        // No Serve is running here, so nothing listens on the proxy port and both requests fail.
        IPTool.GetCountryCode((ok, code) => country = (ok, code));
        NetTime.GetTime((success, now) => time = success);
        RunUntil(() => country != null && time != null);
        // A failed country lookup reports false with the string "null".
        Assert.Equal((false, "null"), country);
        Assert.True(time);    // the callback always reports success with the device clock
        // With the device clock used, no offset is saved.
        Assert.Equal("", PlayerPrefs.GetString("TimeOffset"));

        time = null;
        string log;
        // Every URL now gets "not json"; the failure is logged with its reason, as the assertion
        // below shows.
        using (Serve(url => "not json"))
            log = TestGame.Logged(() => { NetTime.GetTime((success, now) => time = success); RunUntil(() => time != null); });
        Assert.Contains("[Firebase] LogEvent NetTimeFailed r=wta+not json", log);
    }
}

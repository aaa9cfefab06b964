/*
 * Tests hearts and their refill timer, timed unlimited items, item grants, store purchases, song
 * unlocks, the song lists, skins and VIP. It drives the game through GameHost and reads PlayerData
 * and Facade state. Every test starts with TestGame.SecondLaunch, and restarts with a changed save
 * go through TestGame.Relaunch with a callback that sets PlayerPrefs keys. Click fails the test at
 * once if the host replies with anything. Press reaches components with no fixed path, such as
 * cards that Card finds by stage id in the open list.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Hearts, items, unlocking songs, the song lists, the store, purchases and VIP, through the host.</summary>
public class EconomyTests
{
    const string PlayerItems = "pfb_NewPlayerItemPanel(Clone)/Root/List/";
    const string TopPlay = "pfb_NewHomePanel(Clone)/Root/StageList/Viewport/AllChanggedUI/Play";

    static string Do(string line) => GameHost.Execute(line);
    /// <summary>
    /// The host replies with an empty string on success, so any other reply fails here with that
    /// reply as the message.
    /// </summary>
    static void Click(string path) => Assert.Equal("", Do("click " + path));
    static PlayerData Data => Facade.Instance.playerData;
    /// <summary>
    /// Whole seconds from DateTime's epoch. ReplyEnergyTime is written in this unit below, while
    /// the expiry keys use DateTime ticks.
    /// </summary>
    static long NowSeconds => DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
    static bool Shown(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Throws if the object is absent or has no Text component.
    /// </summary>
    static string TextOf(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>The song card of stage id that the open list shows.</summary>
    static T Card<T>(int id) where T : StageButtonUI =>
        UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.myStageElement != null && c.myStageElement.id == id);

    /// <summary>A finger presses the object (as the host's click does), then a frame runs.</summary>
    static void Press(Component c)
    {
        // Device.Click must report that the press reached the object.
        Assert.True(Device.Click(c.gameObject));
        EngineLoop.Frame();
    }

    [Fact]
    public void PlayingSpendsAHeartWhoseRefillCountsDownAfterARestartAndNoHeartsOpensTheEnergyShop()
    {
        TestGame.SecondLaunch();
        // With full hearts the count is shown alone and no timer is shown.
        Assert.Equal("15", TextOf(PlayerItems + "Energy/Text"));
        Assert.False(Shown(PlayerItems + "Energy/TimeCount"));

        Click(TopPlay);
        Do("wait 0.6");
        Assert.Equal(14, Data.Energy);
        TestGame.Relaunch();

        Assert.Equal("14/15", TextOf(PlayerItems + "Energy/Text"));
        // After the restart one heart is missing, so the timer shows minutes:seconds with 4 or 5
        // minutes left.
        Assert.Matches("0[45]:[0-5][0-9]", TextOf(PlayerItems + "Energy/TimeCount/Text"));

        Data.Energy = 0;
        Click(TopPlay);
        Do("wait 0.6");
        // With no hearts the stage does not start. The menu stays and the heart shop opens.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Shown("pfb_BuyPlayerItemPanel(Clone)/TabCanvas/EnergyCanvas/40hearts"));
    }

    [Fact]
    public void RefillAddsOneHeartPerWholeIntervalWhileClosedAndStopsAtTheMaximum()
    {
        TestGame.SecondLaunch();
        TestGame.Relaunch(() =>
        {
            PlayerPrefs.SetInt("Energy", 10);
            // Starting from 10 hearts, the refill started 2 × 300 + 30 seconds ago, which is two
            // whole 300 s intervals: 10 + 2 = 12. The 30 s into the third interval leave 4:30, or
            // 4:29 if a second ticks over.
            PlayerPrefs.SetString("ReplyEnergyTime", (NowSeconds - 2 * 300 - 30).ToString());
        });
        Assert.Equal(12, Data.Energy);
        Assert.Equal("12/15", TextOf(PlayerItems + "Energy/Text"));
        Assert.Matches("04:(30|29)", TextOf(PlayerItems + "Energy/TimeCount/Text"));

        // Ten intervals back would give 22 hearts, but the count stops at the maximum of 15 and
        // the timer is hidden.
        TestGame.Relaunch(() => PlayerPrefs.SetString("ReplyEnergyTime", (NowSeconds - 10 * 300).ToString()));
        Assert.Equal(15, Data.Energy);
        Assert.False(Shown(PlayerItems + "Energy/TimeCount"));
    }

    [Fact]
    public void UnlimitedHeartsAndRevivesCountDownKeepHeartsWhilePlayingAndExpire()
    {
        TestGame.SecondLaunch();
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.InfHeart, value = 1 });
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.InfRevive, value = 1 });
        Do("wait 0.1");
        // One unlimited heart is shown as a 24-hour countdown in h:m:s, read as 23 or 24 hours.
        Assert.Matches("2[34]:[0-5][0-9]:[0-5][0-9]", TextOf(PlayerItems + "Energy/TimeCount/Text"));
        Assert.True(Shown(PlayerItems + "Energy/Unlimited"));
        Click(TopPlay);
        Do("wait 0.6");
        // While hearts are unlimited, playing leaves the count at 15.
        Assert.Equal(15, Data.Energy);

        TestGame.Relaunch(() =>
        {
            PlayerPrefs.SetInt("Energy", 14);
            PlayerPrefs.SetString("ReplyEnergyTime", NowSeconds.ToString());
            // Both expiries are set 1.5 s ahead in ticks. The refill also starts at the restart,
            // so its 5-minute timer is running underneath.
            PlayerPrefs.SetString("ExpirationTime4Heart", DateTime.Now.AddSeconds(1.5).Ticks.ToString());
            PlayerPrefs.SetString("ExpirationTime4Revive", DateTime.Now.AddSeconds(1.5).Ticks.ToString());
        });
        Assert.Equal("00:00:01", TextOf(PlayerItems + "Energy/TimeCount/Text"));
        var end = DateTime.Now.AddSeconds(2);
        while (DateTime.Now < end) EngineLoop.Frame();
        Assert.True(Facade.Instance.HeartIsExpiration && Facade.Instance.ReviveIsExpiration);
        Assert.False(Shown(PlayerItems + "Energy/Unlimited"));
        Assert.Equal("14/15", TextOf(PlayerItems + "Energy/Text"));        // the refill goes on
        // After expiry the refill timer is shown again, with just under 5 minutes left.
        Assert.Matches("04:5[0-9]", TextOf(PlayerItems + "Energy/TimeCount/Text"));
    }

    [Fact]
    public void GetItemAddsDiamondsHeartsRevivesAndTimedItemsWithTheCongratulationOrTheDoublePanel()
    {
        TestGame.SecondLaunch();
        var diamonds = new ItemGetData { type = ItemType.Diamond, value = 30 };
        Facade.Instance.GetItem(diamonds);
        Do("wait 0.1");
        Assert.Equal(30, Data.Diamond);
        Assert.Equal("30", TextOf(PlayerItems + "Diamond/Text"));
        string screen = Do("screen");
        // The grant shows the congratulation panel with the item's name and amount.
        Assert.Contains("CongratulationText  \"DIAMOND\"", screen);
        Assert.Contains("GetNum  \"30\"", screen);
        Click("pfb_CongratulationPanel(Clone)/CloseButton");
        Assert.False(Shown("pfb_CongratulationPanel(Clone)"));

        Facade.Instance.ShowDoubleRewardPanel(diamonds);
        Do("wait 0.6");
        // Accepting the double panel adds the same 30 again, 60 in all, and shows no
        // congratulation afterwards.
        Click("pfb_DoubleRewardPanel(Clone)/YesButton");
        Assert.Equal(60, Data.Diamond);
        Assert.False(Shown("pfb_DoubleRewardPanel(Clone)"));
        Assert.False(Shown("pfb_CongratulationPanel(Clone)"));

        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Energy, value = 5 });
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Revive, value = 3 });
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.InfRevive, value = 1 });
        Do("wait 0.1");
        // Energy goes from 15 to 20, past the refill maximum, and revives go from 2 to 5.
        Assert.Equal((20, 5), (Data.Energy, Data.Resurrection));
        // Assert.Equal with precision 2 rounds both values to 2 decimals, so the revive expiry
        // must be 1.00 hour away.
        Assert.Equal(1.0, (new DateTime(Facade.Instance.ExpirationTime4Revive) - DateTime.Now).TotalHours, 2);
        Assert.Contains("GetNum  \"1h\"", Do("screen"));
    }

    /// <summary>
    /// Diamonds, hearts, revives, whether unlimited hearts and unlimited revives are active (the
    /// expiry flags negated), and whether popup ads are removed.
    /// </summary>
    static (int, int, int, bool, bool, bool) Wallet() => (Data.Diamond, Data.Energy, Data.Resurrection, !Facade.Instance.HeartIsExpiration, !Facade.Instance.ReviveIsExpiration, Facade.Instance.RemovePopAds);

    [Fact]
    public void AProductButtonFailsUnpaidAndACompletedPurchaseGrantsExactlyThatProduct()
    {
        TestGame.SecondLaunch();
        Click(PlayerItems + "Diamond");
        var products = UnityEngine.Object.FindObjectsOfType<IAPButton>();
        // Superset: every product button found must use one of these ids.
        Assert.Superset(new[] { "40hearts", "90hearts", "24h_infinite_hearts", "3h_package", "200diamonds", "460diamonds", "1000diamonds",
            "remove_popup_ad", "30revive", "50revive", "70revive", "1h_infinite_revive", "7_day_vip" }.ToHashSet(),
            products.Select(p => p.productId).ToHashSet());
        var before = Wallet();
        // Without a completed payment the press logs a declined purchase and the wallet is
        // unchanged. The extra frame lets the failure arrive.
        string log = TestGame.Logged(() => { Press(products.Single(p => p.productId == "200diamonds")); EngineLoop.Frame(); });
        Assert.Contains("[IAP] purchase of 200diamonds failed: PaymentDeclined", log);
        Assert.Equal(before, Wallet());

        // The wallets add up in order from the starting 0 diamonds, 15 hearts and 2 revives. For
        // example, 200diamonds then 460diamonds gives 660, 40hearts gives 15 + 40 = 55, and
        // 30revive gives 32. Each step changes only its own field.
        var expected = new (string id, (int, int, int, bool, bool, bool) wallet)[]
        {
            ("200diamonds", (200, 15, 2, false, false, false)),
            ("460diamonds", (660, 15, 2, false, false, false)),
            ("40hearts", (660, 55, 2, false, false, false)),
            ("30revive", (660, 55, 32, false, false, false)),
            ("remove_popup_ad", (660, 55, 32, false, false, true)),
            ("24h_infinite_hearts", (660, 55, 32, true, false, true)),
            ("1h_infinite_revive", (660, 55, 32, true, true, true)),
        };
        foreach (var (id, wallet) in expected)
        {
            CodelessIAPStoreListener.Instance.CompletePurchaseForTest(id);
            EngineLoop.Frame();
            Assert.Equal(wallet, Wallet());
        }
    }

    [Fact]
    public void ACrownWonInAStageUnlocksTheCrownStageWithTheUnlockPanelWhosePlayButtonStartsIt()
    {
        TestGame.SecondLaunch();
        // Two crowns are saved in a restart, so Crown Road stays locked until the stage below adds
        // one more.
        TestGame.Relaunch(() => PlayerPrefs.SetInt("Crown2", 2));    // two crowns of the three Crown Road needs
        Assert.Equal(0, Data.GetStageUnlocked("3"));

        Click("pfb_StageButtonUnlockedHot(Clone)/playButton");
        Do("wait 3");
        Click("pfb_StartByWaitPlayerInputPanel(Clone)");
        // The five taps fall on the beats at these clip times in seconds, and they win exactly one
        // crown.
        foreach (float beat in new[] { 1.5f, 2.5f, 3.5f, 4.5f, 5.5f })
        {
            while (StageManager.Instance.clipTimeCount + 1f / 60f < beat) EngineLoop.Frame();
            Do("tap 540 960");
        }
        Do("wait 0.3");
        Assert.Equal(1, StageManager.Instance.crown);
        TestGame.WaitUntil(() => Shown("pfb_StagePanelRevivePanel(Clone)/skipButton"));
        Do("wait 0.2");
        Click("pfb_StagePanelRevivePanel(Clone)/skipButton");
        TestGame.WaitUntil(() => Shown("pfb_GameOverPanel(Clone)/quitButton"));
        Do("wait 0.2");
        Click("pfb_GameOverPanel(Clone)/quitButton");
        // WaitUntil is given 5 s here for the unlock panel to come up after the game-over panel.
        TestGame.WaitUntil(() => Shown("pfb_UnlockStagePanel(Clone)"), 5f);

        Assert.Equal(1, Data.GetStageUnlocked("3"));
        string screen = Do("screen");
        // Only text after the unlock panel's entry in the dump is searched, so the name must
        // belong to that panel.
        Assert.Contains("\"Crown Road\"", screen.Substring(screen.IndexOf("pfb_UnlockStagePanel(Clone)")));
        Assert.False(Shown("pfb_UnlockStagePanel(Clone)/Stages/Stage1"));
        Click("pfb_UnlockStagePanel(Clone)/Stages/Stage0/UnLockPanel/PlayButton");
        Assert.False(Shown("pfb_UnlockStagePanel(Clone)"));
        TestGame.WaitUntil(() => SceneManager.GetActiveScene().name == "Stage_3", 5f);
    }

    [Fact]
    public void LockedCardsUnlockWithDiamondsRefusingWhenShortOrWithAnAdThatStartsTheStage()
    {
        TestGame.SecondLaunch();
        Click("MusicListTab");
        // Leaves 99 diamonds, one short of the cost, so the purchase is refused and the diamond
        // shop opens.
        Facade.Instance.DiamondUP(99);                        // Diamond Sky costs 100

        Press(Card<StageButtonUnlockByDiamondUI>(4).buyButton);
        Assert.Equal((99, 0), (Data.Diamond, Data.GetStageUnlocked("4")));
        Assert.True(Shown("pfb_BuyPlayerItemPanel(Clone)/TabCanvas/DiamondCanvas/200diamonds"));
        Click("pfb_BuyPlayerItemPanel(Clone)/TabCanvas/CloseButton");

        Facade.Instance.DiamondUP(21);
        Press(Card<StageButtonUnlockByDiamondUI>(4).buyButton);
        // 99 + 21 = 120 minus 100 leaves 20, and the card is replaced by an unlocked one.
        Assert.Equal((20, 1), (Data.Diamond, Data.GetStageUnlocked("4")));
        Assert.Equal("Diamond Sky", Card<StageButtonUnlockedUI>(4).nameText.text);

        Press(Card<StageButtonUnlockByAD>(6).unlockWithADButton);
        TestGame.WaitUntil(() => SceneManager.GetActiveScene().name == "Stage_6", 5f);
        // The ad unlocks stage 6 and starts it. Hearts are still 15 once the stage scene is
        // active.
        Assert.Equal((1, 15), (Data.GetStageUnlocked("6"), Data.Energy));
    }

    /// <summary>The songs the open list shows, top to bottom.</summary>
    static string[] Listed() => UnityEngine.Object.FindObjectsOfType<StageButtonUI>().Where(c => c.myStageElement != null)
        .OrderByDescending(c => c.transform.localPosition.y).Select(c => c.nameText.text).ToArray();

    [Fact]
    public void TheHomeListGroupsCrownStagesUnderTheirCrownsAndTheMusicListTabsKeepFavouritesAcrossARestart()
    {
        TestGame.SecondLaunch();
        var home = Facade.Instance.uiManager.stageMenuPanel.newHomePanel;
        var group = home.groupElementList.Single();
        Assert.Contains("crownNumText  \"3\"", Do("screen"));
        // The home list has a single group: crown stage 3, placed at the group's top.
        Assert.Equal((3, group.top), (group.id, group.ui.transform.localPosition.y));
        Do("drag StageList 600");
        // After scrolling, the crown card lies within the group's bounds.
        Assert.InRange(Card<StageButtonUnlockByCrownUI>(3).transform.localPosition.y, group.buttom, group.top);
        Do("drag StageList 5000");                             // the list's end shows the last song, not the first
        Assert.Contains("nameText  \"Welcome Theme\"", Do("screen"));
        Assert.DoesNotContain("nameText  \"VIP Lounge\"", Do("screen"));
        Do("drag StageList -5000");
        Assert.Contains("nameText  \"VIP Lounge\"", Do("screen"));
        Assert.DoesNotContain("nameText  \"Welcome Theme\"", Do("screen"));

        Click("MusicListTab");
        // The All tab lists every song. The later tabs narrow it to recommended, VIP or favourite
        // songs.
        Assert.Equal(new[] { "VIP Lounge", "Line Dance", "Snake Walk", "Crown Road", "Diamond Sky", "Ad Break" }, Listed());
        Do("drag pfb_MusicListPanel(Clone) 5000");
        Assert.Contains("nameText  \"Welcome Theme\"", Do("screen"));
        Do("drag pfb_MusicListPanel(Clone) -5000");
        Click("pfb_MusicListPanel(Clone)/Tabs/Recommended");
        Assert.Equal(new[] { "Snake Walk", "Ad Break" }, Listed());
        Click("pfb_MusicListPanel(Clone)/Tabs/VIP");
        Assert.Equal(new[] { "VIP Lounge" }, Listed());
        Click("pfb_MusicListPanel(Clone)/Tabs/Favourites");
        Assert.Empty(Listed());
        Click("pfb_MusicListPanel(Clone)/Tabs/All");
        // Marking Line Dance as a favourite adds it to the Favourites tab, and it is still there
        // after a restart.
        Press(Card<StageButtonUnlockedUI>(1).collectButton);
        Click("pfb_MusicListPanel(Clone)/Tabs/Favourites");
        Assert.Equal(new[] { "Line Dance" }, Listed());

        TestGame.Relaunch();
        Click("MusicListTab");
        Click("pfb_MusicListPanel(Clone)/Tabs/Favourites");
        Assert.Equal(new[] { "Line Dance" }, Listed());
    }

    [Fact]
    public void ALockedVipSongOfTheDayGetsItsVipCardAboveTheHomeList()
    {
        TestGame.SecondLaunch();
        var lines = Resources.Load<TextAsset>("StageConfig").text.Split('\n');
        for (int day = 1; day < 8; day++) lines[day] = "5";             // VIP Lounge every day
        // A separate home panel is built from the prefab and initialised with the edited config.
        // The game's own panel is left untouched.
        var home = UnityEngine.Object.Instantiate(Facade.Instance.ResourcesLoad<HomePanelStageButtonPool>("pfb_NewHomePanel"));

        home.Init(new StageConfig(string.Join("\n", lines), Data));

        // The one recommended VIP card must be VIP Lounge, placed at y = -800.
        var hot = home.GetComponentsInChildren<StageButtonUnlockByVIPUI>().Single(c => c.rec);
        Assert.Equal(("VIP Lounge", -800f), (hot.nameText.text, hot.transform.localPosition.y));
    }

    [Fact]
    public void SkinsAreBoughtWithDiamondsOrAnAdAndTheEquippedSkinPlaysInTheNextStage()
    {
        TestGame.SecondLaunch();
        Click("StoreTab");
        Click("Bird/NoHaving/Diamond");                       // 200 diamonds, none owned
        Assert.Equal(0, Data.GetSkin("Bird"));
        Assert.True(Shown("pfb_BuyPlayerItemPanel(Clone)/TabCanvas/DiamondCanvas/200diamonds"));
        Click("pfb_BuyPlayerItemPanel(Clone)/TabCanvas/CloseButton");

        Facade.Instance.DiamondUP(200);
        Click("Bird/NoHaving/Diamond");
        // Buying Bird with exactly 200 diamonds leaves 0 and marks the skin as owned.
        Assert.Equal((0, 1), (Data.Diamond, Data.GetSkin("Bird")));
        Click("Comet/Free");
        // Comet is unlocked through an ad, so the test waits for it.
        Do("wait 1");
        Assert.Equal(1, Data.GetSkin("Comet"));

        Click("Bird/Having/Equipped");
        Assert.Equal("Bird", Data.SelectedSkin);
        Assert.Equal("Equipped", TextOf("Bird/Having/Equipped/Text"));
        // Equipping Bird relabels its button and sets the previously equipped skin's button back
        // to Equip.
        Assert.Equal("Equip", TextOf("Shining  Dot/Having/Equipped/Text"));
        Click("HomeTab");
        Click(TopPlay);
        TestGame.WaitUntil(() => SceneManager.GetActiveScene().name == "Stage_999", 5f);
        // The next stage's controller uses the equipped skin's component.
        Assert.NotNull(StageManager.Instance.controllers[0].skinGO.GetComponent<BirdSkin>());
    }

    [Fact]
    public void TheStoreOpensTheItemShopWhoseTabsEachShowOnlyTheirProducts()
    {
        TestGame.SecondLaunch();
        const string Tabs = "pfb_BuyPlayerItemPanel(Clone)/TabCanvas/";
        string Showing()
        {
            string screen = Do("screen");
            // A product only counts when it stands as a whole line in the dump, with a space
            // before the id and a newline after it, so longer names containing an id do not match.
            return string.Join(",", new[] { "40hearts", "200diamonds", "30revive" }.Where(p => screen.Contains(" " + p + "\n")));
        }

        Click("StoreTab");
        Click("pfb_StorePanelRoot(Clone)/ToBuyItemPanel");
        // The item shop opens on the heart tab.
        Assert.Equal("40hearts", Showing());
        Click(Tabs + "DiamondTab");
        Assert.Equal("200diamonds", Showing());
        Click(Tabs + "ReviveTab");
        Assert.Equal("30revive", Showing());
    }

    [Fact]
    public void TheVipPanelOpensFromTheDailyOfferTheStoreTheMoneySkinAndTheVipSongCard()
    {
        TestGame.SecondLaunch();
        // The first route does nothing, because the second launch's daily VIP offer is already
        // open. Each route must open the panel and close it again.
        foreach (var entry in new Action[]
        {
            () => { },                                           // the daily offer of the second launch
            () => { Click("StoreTab"); Click("pfb_StorePanelRoot(Clone)/ToVIP"); },
            () => Click("Golden Star/Money"),
            () => { Click("MusicListTab"); Press(Card<StageButtonUnlockByVIPUI>(5).subscriptionButton); },
        })
        {
            entry();
            Assert.True(Shown("pfb_VIPPanelRoot(Clone)"));
            Click("pfb_VIPPanelRoot(Clone)/CloseButton");
            Assert.False(Shown("pfb_VIPPanelRoot(Clone)"));
        }
    }

    [Fact]
    public void VipStagesOpenOnlyUnderVipAndAnUnpaidVipIsCancelledByTheSetupCheck()
    {
        TestGame.SecondLaunch();
        Click("MusicListTab");
        Facade.Instance.UnlockStage(5);                          // no other unlock opens a VIP song
        Assert.Equal("VIP Lounge", Card<StageButtonUnlockByVIPUI>(5).nameText.text);

        CodelessIAPStoreListener.Instance.CompletePurchaseForTest("7_day_vip");
        Do("wait 0.1");
        Click("pfb_VIPGETPanel(Clone)/CloseButton");
        Assert.False(Shown("pfb_VIPGETPanel(Clone)"));
        // The test purchase adds 70 revives (2 to 72), unlocks stage 5 and the Golden Star skin,
        // and turns the Diamond Sky card into an unlocked one.
        Assert.Equal((1, 72, 1, 1), (Data.VIP, Data.Resurrection, Data.GetStageUnlocked("5"), Data.GetSkin("Golden Star")));
        Assert.Equal("VIP Lounge", Card<StageButtonUnlockedUI>(5).nameText.text);
        Assert.Equal("Diamond Sky", Card<StageButtonUnlockedUI>(4).nameText.text);

        TestGame.Relaunch();                                              // the store holds no receipt for it
        Click("MusicListTab");
        // After the restart everything VIP gave is taken back and both cards are locked again.
        Assert.Equal((0, 2, 0, 0), (Data.VIP, Data.Resurrection, Data.GetStageUnlocked("5"), Data.GetSkin("Golden Star")));
        Assert.Equal("VIP Lounge", Card<StageButtonUnlockByVIPUI>(5).nameText.text);
        Assert.Equal("Diamond Sky", Card<StageButtonUnlockByDiamondUI>(4).nameText.text);
    }

    [Fact]
    public void ACancelledVipLocksTheShownDiamondSongAgainAndItsCardsGoBackToThePlainPool()
    {
        TestGame.SecondLaunch();
        Do("drag StageList 600");                                // Diamond Sky on the home list
        Click("MusicListTab");                                   // and on the song list
        CodelessIAPStoreListener.Instance.CompletePurchaseForTest("7_day_vip");
        Do("wait 0.1");
        // Diamond Sky was shown on both lists before the purchase, so VIP unlocked cards that were
        // already on screen.
        Assert.Equal("Diamond Sky", Card<StageButtonUnlockedUI>(4).nameText.text);

        Facade.Instance.CancelVIP();                              // as the setup check does without a receipt
        Assert.Equal("Diamond Sky", Card<StageButtonUnlockByDiamondUI>(4).nameText.text);
        var vipCards = HomePanelStageButtonPool.unlockedVIPUIPool;
        // Four allocations from the unlocked-VIP pool must all carry that prefab's clone name.
        Assert.All(new[] { vipCards.Allocate(), vipCards.Allocate(), vipCards.Allocate(), vipCards.Allocate() },
            card => Assert.Equal("pfb_StageButtonUnlockedVIP(Clone)", card.name));
    }
}

/*
 * Runs the main menu's bottom tab bar and the home header with the last-played stage.
 * InitHomePanel must run before Start: it instantiates the home and music-list panels that persist
 * across scene loads, registers the subscription handlers and finds the header widgets inside the
 * home panel. Start then needs that panel to find redDot, and it wires each tab toggle. A toggle
 * swaps its tab's icon and size, shows or closes its panel and stores that show/close pair in
 * openAction and closeAction. OnEnable and OnDisable replay that pair. Update quits on a second
 * back press within half a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageMenuPanel : MonoBehaviour
{
    public Transform stageButtonParentNode;

    /// <summary>
    /// Assigned in InitHomePanel; GetStageDiamondNum and UnlockStageUI index it by stage id.
    /// </summary>
    public StageConfig stageConfig;

    [Header("ChildrenPanel")]
    public StorePanel storePanel;
    public GameObject settingPanel;
    public MissionManager missionManager;
    public Text LastMusic;
    public Button playButton;
    public GameObject hometab;
    public GameObject Storetab;
    public GameObject Settingtab;
    public GameObject CD;
    public GameObject StoretabRed;
    public GameObject musicListTab;

    public HomePanelStageButtonPool newHomePanel;
    public MusicListPanel musicListPanel;

    [SerializeField]
    Image CDMusicImage;

    /// <summary>
    /// Set to the home panel at the end of Start and replaced whenever a tab turns on. Turning a
    /// tab off leaves them unchanged, so re-enabling reopens the last selected panel.
    /// </summary>
    public Action openAction;
    public Action closeAction;
    /// <summary>
    /// The "First" object under the home panel; it is hidden once the top play button has been
    /// used.
    /// </summary>
    GameObject redDot;
    public GameObject settingDot;
    /// <summary>
    /// True while the settings-tab dot should show a pending update.
    /// </summary>
    public bool newVersion;

    /// <summary>
    /// A stage without a serial shows its name alone; serial "12" and name "Song" give "12. Song".
    /// </summary>
    public void UpdateLastMusic(Stage stage)
    {
        if (stage.Serialnumber == string.Empty)
        {
            LastMusic.text = stage.stageName;
        }
        else
        {
            LastMusic.text = stage.Serialnumber + ". " + stage.stageName;
        }
        CDMusicImage.sprite = stage.stageimage;
    }
    /// <summary>
    /// Colorid indexes stageColorConfig.dataList, and all four tabs get the same background sprite.
    /// </summary>
    public void ChanggeTabColorFollowSceneColor(int Colorid)
    {
        hometab.GetComponent<Image>().sprite = StageManager.stageColorConfig.dataList[Colorid].NowTapBG;
        Storetab.GetComponent<Image>().sprite = StageManager.stageColorConfig.dataList[Colorid].NowTapBG;
        Settingtab.GetComponent<Image>().sprite = StageManager.stageColorConfig.dataList[Colorid].NowTapBG;
        musicListTab.GetComponent<Image>().sprite = StageManager.stageColorConfig.dataList[Colorid].NowTapBG;
    }

    public void OnEnable()
    {
        if (openAction != null) openAction();
    }

    private void OnDisable()
    {
        if (closeAction != null) closeAction();
    }

    private void Start()
    {
        if(Facade.Instance.showSettingRed4UpdateHint)
        {
            settingDot.SetActive(true);
            newVersion = true;
        }
        // Covers update notices that arrive after Start; the Facade flag above covers earlier
        // ones.
        EventHandler.RegisterEvent<NewVersionData>("NewVersion", (NewVersionData _newVersionData) =>
        {
            settingDot.SetActive(true);
            newVersion = true;
        });

        var hometabIcon = hometab.transform.GetChild(0).gameObject;
        var StoretabIcon = Storetab.transform.GetChild(0).gameObject;
        var SettingtabIcon = Settingtab.transform.GetChild(0).gameObject;
        var musicListIcon = musicListTab.transform.GetChild(0).gameObject;
        // This path depends on the home prefab's hierarchy and needs newHomePanel, which
        // InitHomePanel sets.
        redDot = newHomePanel.transform.Find("Root/StageList/Viewport/AllChanggedUI/First").gameObject;
        StoretabRedenabled();
        // The dot stays visible only while the top play button count is 0.
        if (Facade.Instance.TopPlayBtnNum() != 0)
        {
            redDot.SetActive(false);
        }
        var hometabIconImage = hometabIcon.GetComponent<Image>();
        // The selected home sprite is fetched once here, while the other tabs fetch theirs on each
        // toggle.
        var hometabIconImageSprite = Facade.Instance.GetSprite("icon_Bottom bar_home@2x");

        // A selected tab grows to 165x187 with a 200x200 icon; a deselected one shrinks to 140x155
        // with a 188x188 icon.
        transform.Find("TabCanvas/Tabs/MusicListTab").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            if (b)
            {
                musicListIcon.GetComponent<Image>().sprite= Facade.Instance.GetSprite("spr_tab_musicListOpen");
                musicListTab.GetComponent<RectTransform>().sizeDelta = new Vector2(165, 187);
                musicListIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                Facade.Instance.ShowMusicListPanel();
                // Stored after showing, so that a later OnEnable repeats the same show.
                openAction = Facade.Instance.ShowMusicListPanel;
                closeAction = Facade.Instance.CloseMusicListPanel;
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.Show_209;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("u", Facade.Instance.GetUserInfo);
                    PushEventButton.PushEvent(eventName, pv);
                }
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.Show_209;
                    string eventName = ev.ToString() + "_" + musicListPanel.panelName;
                    var pv = new Dictionary<string, string>();
                    pv.Add("u", Facade.Instance.GetUserInfo);
                    PushEventButton.PushEvent(eventName, pv);
                }
            }
            else
            {
                musicListIcon.GetComponent<Image>().sprite = Facade.Instance.GetSprite("spr_tab_musicListClose");
                musicListTab.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 155);
                musicListIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(188, 188);
                Facade.Instance.CloseMusicListPanel();
            }
        });

        transform.Find("TabCanvas/Tabs/HomeTab").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            if (b)
            {
                hometabIconImage.sprite= hometabIconImageSprite;
                hometab.GetComponent<RectTransform>().sizeDelta = new Vector2(165, 187);
                hometabIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                Facade.Instance.ShowHomePanel();
                openAction = Facade.Instance.ShowHomePanel;
                closeAction = Facade.Instance.CloseHomePanel;
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.Show_201;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("u", Facade.Instance.GetUserInfo);
                    PushEventButton.PushEvent(eventName, pv);
                }
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.ad_shouldshow;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("p", "home_diamond");
                    PushEventButton.PushEvent(eventName, pv);
                }
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.ad_buttonshow;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("p", "home_diamond");
                    PushEventButton.PushEvent(eventName, pv);
                }
            }
            else
            {
                hometabIcon.GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_Bottom bar_home02@2x");
                hometab.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 155);
                hometabIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(188, 188);
                Facade.Instance.CloseHomePanel();
            }
        });

        transform.Find("TabCanvas/Tabs/StoreTab").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            if (b)
            {
                StoretabIcon.GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_Bottom bar_store@2x");
                Storetab.GetComponent<RectTransform>().sizeDelta = new Vector2(165, 187);
                StoretabIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                Facade.Instance.ShowStorePanel();
                openAction = Facade.Instance.ShowStorePanel;
                closeAction = Facade.Instance.CloseStorePanel;
                // Opening the store clears the saved store flag, and the refresh below then hides
                // the red dot.
                Facade.Instance.playerData.StoreTabRed = 0;
                StoretabRedenabled();
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.Show_202;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("u", Facade.Instance.GetUserInfo);
                    PushEventButton.PushEvent(eventName, pv);
                }
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.ad_shouldshow;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("p", "skin_diamond");
                    PushEventButton.PushEvent(eventName, pv);
                }
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.ad_buttonshow;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("p", "skin_diamond");
                    PushEventButton.PushEvent(eventName, pv);
                }
            }
            else
            {
                StoretabIcon.GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_Bottom bar_store02@2x");
                Storetab.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 155);
                StoretabIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(188, 188);
                Facade.Instance.CloseStorePanel();
            }
        });
        transform.Find("TabCanvas/Tabs/SettingsTab").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            if (b)
            {
                // Opening settings hides the update dot until the next "NewVersion" event.
                newVersion = false;
                settingDot.SetActive(newVersion);
                SettingtabIcon.GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_Bottom bar_setting@2x");
                Settingtab.GetComponent<RectTransform>().sizeDelta = new Vector2(165, 187);
                SettingtabIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
                Facade.Instance.ShowSettingPanel();
                openAction = Facade.Instance.ShowSettingPanel;
                closeAction = Facade.Instance.CloseSettingPanel;
                {
                    PushEventButton.PushEventType ev = PushEventButton.PushEventType.Show_203;
                    string eventName = ev.ToString();
                    var pv = new Dictionary<string, string>();
                    pv.Add("u", Facade.Instance.GetUserInfo);
                    PushEventButton.PushEvent(eventName, pv);
                }
            }
            else
            {
                SettingtabIcon.GetComponent<Image>().sprite = Facade.Instance.GetSprite("icon_Bottom bar_setting02@2x");
                Settingtab.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 155);
                SettingtabIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(188, 188);
                Facade.Instance.CloseSettingPanel();
            }
        });
        // The missions tab only toggles the mission object and leaves openAction and closeAction
        // alone.
        transform.Find("TabCanvas/Tabs/MissionsTab").GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
        {
            missionManager.gameObject.SetActive(b);
        });

        // Home is the panel that OnEnable and OnDisable act on until another tab is chosen.
        openAction = Facade.Instance.ShowHomePanel;
        closeAction = Facade.Instance.CloseHomePanel;
    }

    public void StoretabRedenabled()
    {
        // The dot shows only when the saved value is exactly 1.
        StoretabRed.SetActive(Facade.Instance.playerData.StoreTabRed == 1 ? true : false);
    }

    public int GetStageDiamondNum(int id)
    {
        // The id must be a known stage, since the indexer returns null for others.
        return stageConfig[id].diamondMaxNum;
    }

    void OnApplicationQuit()
    {
        // Clearing these makes the OnDisable that runs during shutdown call nothing.
        closeAction = null;
        openAction = null;
    }

    /// <summary>
    /// VIP stages are skipped because they unlock through the "Subscription" handler. This only
    /// sets the in-memory flag and refreshes both panels; nothing is saved here.
    /// </summary>
    public void UnlockStageUI(int id)
    {
        if (stageConfig[id].unlockType == Stage.UnlockType.VIP)
        {
            return;
        }

        stageConfig[id].unlocked = true;

        newHomePanel.UnlockStage(id);
        musicListPanel.UnlockStage(id);
    }

    public void InitStorePanel()
    {
        // Both settings and store panels are loaded from Resources by prefab name and kept across
        // scene loads.
        storePanel = Instantiate<StorePanel>(Facade.Instance.ResourcesLoad<StorePanel>("pfb_StorePanelRoot"));
        DontDestroyOnLoad(storePanel.gameObject);
    }
    public void InitSettingPanel()
    {
        settingPanel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_SettingPanel"));
        DontDestroyOnLoad(settingPanel);
    }
    /// <summary>
    /// Must run before Start and before any tab or play button use, since those rely on the panels
    /// and widgets assigned here.
    /// </summary>
    public void InitHomePanel(PlayerData playerData, StageConfig stageConfig)
    {
        this.stageConfig = stageConfig;

        newHomePanel = Instantiate<HomePanelStageButtonPool>(Facade.Instance.ResourcesLoad<HomePanelStageButtonPool>("pfb_NewHomePanel"));
        newHomePanel.Init(stageConfig);
        DontDestroyOnLoad(newHomePanel);

        musicListPanel = Instantiate<MusicListPanel>(Facade.Instance.ResourcesLoad<MusicListPanel>("pfb_MusicListPanel"));
        musicListPanel.Init(stageConfig);
        DontDestroyOnLoad(musicListPanel);

        //订阅、取消订阅事件
        EventHandler.RegisterEvent("Subscription", () =>
        {
            foreach (KeyValuePair<int, Stage> _kv in stageConfig.stagedic)
            {
                if (_kv.Value.unlockType == Stage.UnlockType.VIP)
                {
                    _kv.Value.unlocked = true;
                    Facade.Instance.playerData.SetStageUnlocked(_kv.Value.id.ToString(),1);
                    newHomePanel.UnlockVIPStage(_kv.Value.id);
                    musicListPanel.UnlockVIPStage(_kv.Value.id);
                }
                else if (_kv.Value.unlockType == Stage.UnlockType.Buy)
                {
                    if (!_kv.Value.unlocked) {
                        _kv.Value.unlocked = true;                        
                        newHomePanel.UnlockStage(_kv.Value.id);
                        musicListPanel.UnlockStage(_kv.Value.id);
                    }
                    
                }
            }
        });
        // On cancel, VIP stages are relocked and saved as 0, and Buy stages whose saved flag is 0
        // are relocked.
        EventHandler.RegisterEvent("CancelSubscription", () =>
        {
            foreach (KeyValuePair<int, Stage> _kv in stageConfig.stagedic)
            {
                if (_kv.Value.unlockType == Stage.UnlockType.VIP)
                {
                    Facade.Instance.playerData.SetStageUnlocked(_kv.Value.id.ToString(), 0);
                    _kv.Value.unlocked = false;
                    newHomePanel.ResetVIPStage(_kv.Value.id);
                    musicListPanel.ResetVIPStage(_kv.Value.id);
                }
                else if (_kv.Value.unlockType == Stage.UnlockType.Buy)
                {
                    if (Facade.Instance.playerData.GetStageUnlocked(_kv.Value.id.ToString()) == 0)
                    {
                        _kv.Value.unlocked = false;
                        newHomePanel.ResetDiamondStage(_kv.Value.id);
                        musicListPanel.ResetDiamondStage(_kv.Value.id);
                    }
                }
            }

            // If the last played stage is now locked by its saved flag, the last music and
            // background music switch to stage 999.
            if (Facade.Instance.playerData.GetStageUnlocked(Facade.Instance.playerData.LastMusicID.ToString()) == 0)
            {
                Facade.Instance.UpdateLastMusic(999);
                Facade.Instance.ChangeBGMPlayState(999, true);
            }
            Facade.Instance.CancelVIPUIRefresh();
        });

        //玩家数据信息初始化

        LastMusic = newHomePanel.transform.Find("Root/StageList/Viewport/AllChanggedUI/LastMusicText").GetComponent<Text>();
        playButton = LastMusic.transform.parent.Find("Play").GetComponent<Button>();
        stageButtonParentNode = newHomePanel.transform.Find("Root/StageList/Viewport");
        CD = LastMusic.transform.parent.Find("Canvas/CD").gameObject;
        CDMusicImage = LastMusic.transform.parent.Find("MusicImage").GetComponent<Image>();
        // The play button and the CD do the same thing: start the top stage and hide redDot.
        playButton.onClick.AddListener(() =>
        {
            Facade.Instance.OnClickTopPlayBtn();
            redDot.SetActive(false);
        });
        CD.GetComponent<Button>().onClick.AddListener(() =>
        {
            Facade.Instance.OnClickTopPlayBtn();
            redDot.SetActive(false);
        });

        // An unknown saved id falls back to 999, and UpdateLastMusic needs a stage there, so id
        // 999 has to exist in the table.
        if (!stageConfig.HasStageID(playerData.LastMusicID))
        {
            playerData.LastMusicID = 999;
        }
        UpdateLastMusic(stageConfig[playerData.LastMusicID]);

        //任务面板初始化
        missionManager = transform.Find("MissionsPanel").GetComponent<MissionManager>();
        missionManager.Init(playerData);
    }
    /// <summary>
    /// Time.time of the last back press that did not quit.
    /// </summary>
    float finalClikTime = 0f;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            float t = Time.time;
            // Two presses within 0.5 s quit. For a first press at 10.0, a second at 10.3 quits,
            // while a second at 10.7 shows the hint again and restarts the window.
            if (t - finalClikTime < 0.5f)
            {
                Debug.Log("Quit");
                // Login time and push-related calls run before Application.Quit.
                Facade.Instance.UpdateFinalLoginTime();
                Facade.Instance.CallPushEnergyLogic();
                Facade.Instance.DailyRewardPush();
                Application.Quit();
            }
            else
            {
                finalClikTime = t;
                Facade.Instance.ShowMessagePanel(SimpleLocalization.Instance.GetTextFixArabic("Double click to quit"), false, true, 3f);
            }
        }
    }

}

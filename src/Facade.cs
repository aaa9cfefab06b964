/*
 * Facade is the one long-lived MonoBehaviour that boots the game from the Setup scene and moves
 * the player between the Menu scene and numbered Stage scenes. It also routes scoring, energy,
 * revives, diamonds, ads, lottery, skins, VIP state and local notifications through PlayerData and
 * UIManager. Awake creates PlayerData, restores persisted flags and publishes Instance. Start then
 * runs TaskPlayLogoAnimation and TaskSetup together; TaskSetup builds the managers, waits for the
 * logo and resource loading, hooks OnSceneLoaded and finally runs LoadMenu. Multi-step UI flows
 * such as game over, energy deduction and pop-ups are queued on actionQueue, popoutQueue and extra
 * queues, which Update ticks every frame unless an ad is playing. Time-limited perks (unlimited
 * hearts, revives, ad removal) are stored in PlayerData as tick-count strings and mirrored in long
 * properties that the *IsExpiration checks read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

/// <summary>
/// Only one instance is kept: Awake destroys any later copy's GameObject, and the first copy marks
/// itself DontDestroyOnLoad, so its fields survive every scene change.
/// </summary>
public class Facade : MonoBehaviour {
    /// <summary>
    /// Filled by CheckVID from a JSON string. ShowUpdateHintPane reads its minversion, and also
    /// reads a string field whose name matches the current language.
    /// </summary>
    public NewVersionData newVersionData;
    private static bool _logEnabled = false;
    /// <summary>
    /// 是否启用Log
    /// </summary>
    public static bool LogEnabled {
        // The setter mirrors the flag into PlayerData as 1 or 0. Awake reads it back with
        // playerData.LogEnabled == 1, so the choice persists across launches.
        get { return _logEnabled; }
        set {
            _logEnabled = value;
            Facade.Instance.playerData.LogEnabled = value ? 1 : 0;
        }
    }

    /// <summary>
    /// Backing flag for PushEventLogEnabled. Awake restores it straight from PlayerData without
    /// going through the setter.
    /// </summary>
    private static bool _PushEventLogEnabled = false;
    /// <summary>
    /// 是否启用Push Event Log
    /// </summary>
    public static bool PushEventLogEnabled {
        get { return _PushEventLogEnabled; }
        set {
            _PushEventLogEnabled = value;
            Facade.Instance.playerData.PushEventLogEnabled = value ? 1 : 0;
        }
    }

    /// <summary>
    /// Assigned at the end of Awake, and only for the first instance. Every other class and the
    /// lambdas in this class reach the shared state through it.
    /// </summary>
    public static Facade Instance {
        get;
        private set;
    }

    /// <summary>
    /// Camera culling mask that shows everything. CameraShowAllLayer applies it once a stage is
    /// ready or restarted.
    /// </summary>
    [SerializeField]
    private LayerMask allLayer;
    /// <summary>
    /// Culling mask that shows only UI. CameraHideStageLayer applies it during stage loading, on
    /// game over and when returning to the menu.
    /// </summary>
    [SerializeField]
    private LayerMask uiLayer;
    /// <summary>
    /// 进入Menu场景时调用
    /// </summary>
    public UnityEvent onSetupFinish;

    /// <summary>
    /// Null until DisableFirebaseGO has looked the object up by name. ActiveFirebaseGO only
    /// re-enables an object that this lookup already found.
    /// </summary>
    private GameObject mFirebaseGo;

    /// <summary>
    /// Editor context-menu helper that logs the JSON shape of NewVersionData. The output matches
    /// the format CheckVID parses.
    /// </summary>
    [ContextMenu("1111")]
    public void NewVersionDataTest() {
        Debug.Log(JsonUtility.ToJson(new NewVersionData { version = "1.7.2" }));
    }

    /// <summary>
    /// Creates a single NativeShare on first use and reuses it for later shares, setting title and
    /// text each time.
    /// </summary>
    public void DoNativeShare(string title,string text) {
        if (mNativeShare == null) {
            mNativeShare = new NativeShare();
        }
        mNativeShare.SetTitle(title);
        mNativeShare.SetText(text);
        mNativeShare.Share();
    }

    private NativeShare mNativeShare;
    #region 初始化

    /// <summary>
    /// Set by CheckVID when a newer version exists and the running app is below its minversion.
    /// TaskPlayLogoAnimation reads it to decide whether to show the update hint after the logo.
    /// </summary>
    public bool newVersionFind;

    private Camera _mainCamera;
    /// <summary>
    /// A separate flag, not a null check, marks the lookup as done. This means Camera.main is
    /// queried only once, even when it returned null.
    /// </summary>
    private bool mainCameraInited;

    /// <summary>
    /// 主摄像机
    /// </summary>
    public Camera cacheMainCamera {
        get
        {
            // TaskSetup marks the camera DontDestroyOnLoad, so the cached reference stays valid
            // across scene loads.
            if (!mainCameraInited)
            {
                _mainCamera = Camera.main;
                mainCameraInited = true;
            }
            return _mainCamera;
        }
    }

    /// <summary>
    /// 是否初始化
    /// </summary>
    public bool inited { get; private set; }

    #endregion

    #region 全局Manager
    /// <summary>
    /// The managers are created at runtime: PlayerData in Awake; UIManager, PoolManager and
    /// EnergyReply in TaskSetup; the settings manager is taken from the UI settings panel.
    /// StageManager is found or built in OnSceneLoaded each time a stage scene loads.
    /// </summary>
    [SerializeField]
    public UIManager uiManager;
    [SerializeField]
    public PlayerData playerData;
    [SerializeField]
    private StageManager stageManager;
    [SerializeField]
    private PoolManager poolManager;
    [SerializeField]
    private SettingManager settingManager;
    [SerializeField]
    private EnergyReply energyReply;

    /// <summary>
    /// Read-only accessor so other classes can allocate pooled effects and audio sources.
    /// </summary>
    public PoolManager PoolManager
    {
        get { return poolManager; }
    }

    #endregion

    #region 配置文件
    /// <summary>
    /// SkinConfig is loaded from Resources and the resource manager is added as a component in
    /// TaskSetup. The sign-in manager is instantiated in LoadMenu. The stage and lottery configs
    /// come from the serialized fields or the setters below.
    /// </summary>
    [SerializeField]
    private SkinConfig skinConfig;
    [SerializeField]
    private ZENMETROResourceManager resourceManager;
    [SerializeField]
    private SignInManager signInManager;

    [SerializeField]
    private StageConfig stageConfig;
    [SerializeField]
    private LotteryConfig lotteryConfig;
    [SerializeField]
    private LotteryCycleConfig lotteryCycleConfig;

    //test
    public List<GameObject> Skins = new List<GameObject>();
    public List<GameObject> BuyStages = new List<GameObject>();

    /// <summary>
    /// Replaces the stage table. Every later lookup (scene names, clips, colors, unlock rules) uses
    /// the new config.
    /// </summary>
    public void SetStageConfig(StageConfig newConfig)
    {
        stageConfig = newConfig;
    }

    /// <summary>
    /// Returns stage ids in stageList order. These ids are the numbers LoadStageScene appends to
    /// "Stage_" when it loads a stage scene.
    /// </summary>
    public List<int> GetStageSceneNameList()
    {
        List<int> list = new List<int>();
        // A null or empty stageList would fail here or return an empty list respectively; no extra
        // check is made.
        foreach (Stage stage in stageConfig.stageList)
        {
            list.Add(stage.id);
        }
        return list;
    }

    /// <summary>
    /// Swaps the reward table used by GetGift, Gift, GMLottery and ChanggeLotteryPercent.
    /// </summary>
    public void SetLotteryConfig(LotteryConfig newLotteryConfig)
    {
        lotteryConfig = newLotteryConfig;
    }

    /// <summary>
    /// Swaps the per-day table that InitGifts, Lottery and the SetLottery*DayCycle methods index
    /// with SignInCount % 7.
    /// </summary>
    public void SetLotteryCycleConfig(LotteryCycleConfig newlotteryCycleConfig)
    {
        lotteryCycleConfig = newlotteryCycleConfig;
    }

    #endregion

    #region 场景中的组件
    /// <summary>
    /// TaskSetup replaces this with a new "Light" object on the StageUI layer. Stage2MenuScene
    /// recolors its SpriteRenderer from the stage color table.
    /// </summary>
    [SerializeField]
    private GameObject backgroundLightGO;
    
    /// <summary>
    /// Plays the menu background music. PlayMenuSceneBGM stops tryListenSource when it starts this
    /// one, and the reverse, so only one of the two plays at a time.
    /// </summary>
    [SerializeField]
    public AudioSource backgroundAudioSource;
    /// <summary>
    /// Plays song previews. Update loops it over a window set by menuSceneClipStartTime and
    /// menuSceneClipLen.
    /// </summary>
    [SerializeField]
    public AudioSource tryListenSource;
    
    [SerializeField]
    private GameObject logoGO;
    #endregion

    #region Public 参数
    /// <summary>
    /// Stage to unlock and start once the rewarded ad finishes; OnDidGive_UnlockWithADStage reads
    /// it.
    /// </summary>
    [HideInInspector]
    public int unlockWithADTargetStageID;

    /// <summary>
    /// Computed in Awake from the screen height. CameraRestart restores it and TaskSetup uses it to
    /// scale the background light.
    /// </summary>
    public float orthographicSize;

    /// <summary>
    /// -1 means no stage is active. LoadStageScene sets it only after the clip is ready, and
    /// Stage2MenuScene and LoadMenu reset it.
    /// </summary>
    public int NowStageID = -1;
    /// <summary>
    /// Reward multiplier. LottertyTripleReward raises it to 3 only for the duration of one
    /// ReceiveReward call.
    /// </summary>
    public int Multiple = 1;
    #endregion


    #region 场景
    /// <summary>
    /// 进入Stage场景时调用
    /// </summary>
    public UnityEvent onStageSceneLoaded = new UnityEvent();

    /// <summary>
    /// 进入Menu场景时调用
    /// </summary>
    public UnityEvent onMenuSceneLoaded = new UnityEvent();
    #endregion

    #region 界面初始化相关
    ///<summary>
    ///操作顺序队列（一旦加入顺序队列动作将先于异步队列执行）
    ///</summary>
    public ActionQueue actionQueue = new ActionQueue();
    /// <summary>
    /// Separate queue for menu pop-ups such as the guide and welcome panels, ticked right after
    /// actionQueue in Update. Pop-ups here therefore progress on their own schedule, apart from the
    /// game-flow steps.
    /// </summary>
    public ActionQueue popoutQueue = new ActionQueue();

    /// <summary>
    /// Extra queues created by AddNewActionQueque. Update ticks them and drops each one as soon as
    /// it reports finished.
    /// </summary>
    private List<ActionQueue> syncActionQueque = new List<ActionQueue>();

    /// <summary>
    /// The caller fills the returned queue. Once its finished flag is set, Update removes it, so it
    /// must not be reused after that.
    /// </summary>
    public ActionQueue AddNewActionQueque()
    {
        ActionQueue queue = new ActionQueue();
        syncActionQueque.Add(queue);
        return queue;
    }

    #endregion
    #region 锁屏奖励
    /// <summary>
    /// Last item granted through GetItem or PushItemGetData4DoubleReward. GivenDoubleItem sends
    /// twice its value.
    /// </summary>
    private ItemGetData currentItemGetData;

    #endregion

    /// <summary>
    /// Set on the first launch in LoadMenu. CreateShortCut consumes it so the shortcut request is
    /// made at most once per set.
    /// </summary>
    private bool shortcut;
    #region OldUserBack
    /// <summary>
    /// Created from Resources the first time ShowOldUserComeBackPanel needs it. The ShowAble checks
    /// treat null as not displayed.
    /// </summary>
    [SerializeField]
    private OldUserComebackPanel oldUserComebackPanel;
    /// <summary>
    /// Set in LoadMenu for returning users. OnSceneLoaded consumes it on the next Menu load,
    /// showing the comeback panel before any other pop-up.
    /// </summary>
    [HideInInspector]
    public bool oldUserComeBack;

    #endregion
    #region 进入Menu

    /// <summary>
    /// Captured in DayReset and compared with targetdate to detect a day change.
    /// </summary>
    private DateTime nowDateTime;
    /// <summary>
    /// Set to Play before a stage scene loads and to Menu before returning. OnSceneLoaded and many
    /// UI calls branch on it.
    /// </summary>
    public GameState gameState;
    public bool menuSceneLoaded;
    /// <summary>
    /// One-shot flags read by OnSceneLoaded's Menu branch. Each is cleared only when its panel is
    /// actually shown or queued, except the praise flag, which is cleared on read.
    /// </summary>
    public bool showPraisePanelOnMenuSceneLoaded;
    public bool showSignPanelOnMenuSceneLoaded;
    public bool showWelcomeBackPanelOnMenuSceneLoaded;
    public bool showLotteryPanel10nMenuSceneLoaded;
    /// <summary>
    /// When true, a Menu load does not start any background music.
    /// </summary>
    public bool stopMenuBGMPlay4WelcomePanel;

    private DateTime _finalSignInTime;

    /// <summary>
    /// End of the current day (23:59:59) when the object is created. DayReset schedules
    /// DayDataReset for that moment and DayDataReset moves it to the current day.
    /// </summary>
    private DateTime targetdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);

    /// <summary>
    /// Start of the preview window in seconds. A negative startTime passed to PlayMenuSceneBGM
    /// keeps the previous value.
    /// </summary>
    private float menuSceneClipStartTime;
    /// <summary>
    /// Length of the preview window. Update rewinds tryListenSource when playback reaches start +
    /// length.
    /// </summary>
    private float menuSceneClipLen;

    public Festival festival;

    /// <summary>
    /// The first Menu load goes through PlayLastMusic, which falls back to stage 999 when the last
    /// id has no config. Later loads call ChangeBGMPlayState directly.
    /// </summary>
    private bool firstLoaded = true;

    /// <summary>
    /// Called on every focus gain. If the current day differs from targetdate's day, it resets the
    /// daily data at once. It then schedules another reset at targetdate; for example, focus at
    /// 23:00:00 gives a delay of 3599 seconds.
    /// </summary>
    public void DayReset()
    {
        nowDateTime = DateTime.Now;
        // Only DayOfYear is compared, so the same day of a different year counts as the same day.
        if (nowDateTime.DayOfYear != targetdate.DayOfYear)
        {
            DayDataReset();
        }
        // nowDateTime was captured before any reset, and the reset moves targetdate to the end of
        // today, so the delay is normally positive.
        TimeSpan delay = targetdate - nowDateTime;
        Invoke("DayDataReset", (float)delay.TotalSeconds);
    }

    /// <summary>
    /// Daily rollover: clears the count of automatic VIP pop-ups, turns the store tab's red dot
    /// back on and moves targetdate to the end of the current day.
    /// </summary>
    public void DayDataReset()
    {
        playerData.PopVIPPanel1Day = 0;
        uiManager.stageMenuPanel.StoretabRedenabled();
        targetdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
    }

    /// <summary>
    /// Registered on SceneManager.sceneLoaded at the end of TaskSetup, and also called directly by
    /// Stage2MenuScene when already in Menu. It chooses the Play or Menu branch from gameState,
    /// which the caller sets before loading the scene.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (gameState == GameState.Play)
        {
            menuSceneLoaded = false;
            StopMenuSceneBGM();
            // A stage scene may contain its own StageManager. If not, one is built from the stage
            // config and the resource manager's scene data through GameStageLoader.
            stageManager = FindObjectOfType<StageManager>();
            if (stageManager == null)
            {
                GameStageLoader.targetStage = stageConfig[NowStageID];
                GameStageLoader.targetStage.sceneData = resourceManager.GetStageData(NowStageID);
                stageManager = new GameObject("GameStageLoader").AddComponent<GameStageLoader>().Load();
            }
            if (stageManager != null)
            {
                // The player's selected skin prefab and the stage clip are handed over before play
                // starts. Both lookups need the skin name and the stage's clipName to exist in
                // their configs.
                stageManager.Initialize(skinConfig.GetSkinDataByName(playerData.SelectedSkin).pfb, resourceManager.GetClip(stageConfig[NowStageID].clipName));
                int topScore = playerData.GetTopScore(NowStageID.ToString());
                int endlessScore = playerData.GetEndlessScore(NowStageID.ToString());
                // The best of normal and endless top scores is shown as the target; for example,
                // top 120 and endless 300 gives 300.
                stageManager.topScore = topScore > endlessScore ? topScore : endlessScore;
                stageManager.ChangeStageColorCallByInit();
                uiManager.startByWaitPlayerInputPanel.gameObject.SetActive(true);
                // The stage's music volume follows the stored Sound value.
                stageManager.GetComponent<AudioSource>().volume = playerData.Sound;
                CloseHomePartcilSysytem();
                uiManager.HideLoadStagePanel();
            }
            if (onStageSceneLoaded != null)
            {
                onStageSceneLoaded.Invoke();
            }
            // The Firebase object is hidden for the whole stage and re-enabled by the Menu branch,
            // ShowGameOverPanel and the unlock/next-stage handlers.
            DisableFirebaseGO();
            FirebaseSetup.Instance.mIsInGame = true;
        }
        else if (gameState == GameState.Menu)
        {
            ActiveFirebaseGO();
            FirebaseSetup.Instance.mIsInGame = false;
            menuSceneLoaded = true;
            // Forces a collection when returning to the menu, so memory from the stage scene is
            // reclaimed before the menu UI runs.
            GC.Collect();
            uiManager.StarsRain.SetActive(true);
            // Background music starts here unless a welcome panel asked to keep it silent.
            if (!stopMenuBGMPlay4WelcomePanel)
            {
                if (firstLoaded)
                {
                    PlayLastMusic();
                }
                else
                {
                    ChangeBGMPlayState(playerData.LastMusicID, true);
                }
            }
            firstLoaded = false;
            stageSceneLoaded = false;
            if (onMenuSceneLoaded != null)
            {
                onMenuSceneLoaded.Invoke();
            }
            // The comeback panel takes priority. Returning here skips the VIP, praise, sign-in,
            // lottery and welcome checks, so their flags stay set for a later Menu load.
            if (oldUserComeBack)
            {
                Instance.ShowOldUserComeBackPanel();
                Instance.oldUserComeBack = false;
                return;
            }
            // The praise flag is read and cleared at once, so it is used at most once even if the
            // unlock panel blocks it.
            bool showPraise = showPraisePanelOnMenuSceneLoaded;
            showPraisePanelOnMenuSceneLoaded = false;
            // A non-VIP player who has come back from a stage at least three times sees the VIP
            // panel, provided the daily VIP allowance is left. The counter resets and the rest of
            // this load's pop-ups are skipped.
            if (playerData.VIP == 0 && count4Stage2Menu >= 3 && playerData.ShouldShowVIPPanel == 1)
            {
                ShowVipPanel(true, 0, string.Empty);
                count4Stage2Menu = 0;
                return;
            }
            // The praise panel is not stacked over the unlock panel. Showing it records the count
            // and the day, which TryShowPraisePanel uses to limit it.
            if (showPraise && !uiManager.UnlockStagePanelIsDisplay())
            {
                playerData.ShowPraisePanelCount++;
                playerData.ShowPraisePanelDay = DateTime.Now.DayOfYear;
                uiManager.ShowPraisePanel();
            }
            // The sign-in, lottery and welcome pop-ups are tried in that order. Each ShowAble
            // check looks at the panels opened before it, so a later one usually waits when an
            // earlier one opened.
            if (showSignPanelOnMenuSceneLoaded && SignPanelShowAble())
            {
                showSignPanelOnMenuSceneLoaded = false;
                AddPopoutDailyRewardPanel();
            }
            if (showLotteryPanel10nMenuSceneLoaded && LotteryPanelShowAble())
            {
                showLotteryPanel10nMenuSceneLoaded = false;
                ShowLotteryPanel(false);
            }
            if (showWelcomeBackPanelOnMenuSceneLoaded && WelcomeBackPanelShowAble())
            {
                showWelcomeBackPanelOnMenuSceneLoaded = false;
                AddPopoutWelcomePanel();
            }
        }
    }

    #endregion
    #region 离开Stage
    /// <summary>
    /// Returns from a stage to the menu. It sets gameState to Menu before any scene load so
    /// OnSceneLoaded takes the Menu branch, resets the stage UI and clears both stage ids so
    /// pending loads are abandoned.
    /// </summary>
    public void Stage2MenuScene()
    {
        // Pushes a timed step onto actionQueue before the rest of the return runs.
        actionQueue.PushTime(10000f);
        gameState = GameState.Menu;
        uiManager.stageMenuPanel.gameObject.SetActive(true);
        uiManager.gameOverPanel.gameObject.SetActive(false);
        uiManager.startByWaitPlayerInputPanel.gameObject.SetActive(false);
        uiManager.stageUpdateCanvasPanel.SetActive(false);
        uiManager.ShowPlayerItemPanelAndHideReviveItem();
        uiManager.pausePanel.gameObject.SetActive(false);
        if (stageManager != null)
        {
            stageManager.OnStage2Menu();
        }
        NowStageID = -1;
        loadingStageID = -1;
        // Only a real scene change counts toward the VIP pop-up counter. When already in Menu no
        // sceneLoaded event fires, so OnSceneLoaded is called by hand.
        if (SceneManager.GetActiveScene().name != "Menu")
        {
            SceneManager.LoadScene("Menu");
            CameraHideStageLayer();
            count4Stage2Menu++;
        }
        else
        {
            OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }
        // Menu colors follow the stage of the last played music: StartColor indexes
        // stageColorConfig.dataList, which gives both the camera background and the light color.
        cacheMainCamera.backgroundColor = StageManager.stageColorConfig.dataList[stageConfig[playerData.LastMusicID].StartColor].background;
        backgroundLightGO.GetComponent<SpriteRenderer>().color = StageManager.stageColorConfig.dataList[stageConfig[playerData.LastMusicID].StartColor].light;
        uiManager.stageMenuPanel.ChanggeTabColorFollowSceneColor(stageConfig[playerData.LastMusicID].StartColor);
        CloseHomePartcilSysytem();
        uiManager.UIFlower.SetActive(false);
        // Clears the static first-play flag on StageManager once the player has left a stage.
        StageManager.firstPlay = false;
    }

    /// <summary>
    /// Energy is only metered while HeartIsExpiration is true, that is, no unlimited-heart time is
    /// active and the player is not VIP. A restart is allowed with energy left or with unmetered
    /// hearts; otherwise the buy-energy panel opens and false is returned.
    /// </summary>
    public bool TryRestartStage()
    {
        if (playerData.Energy > 0 || !HeartIsExpiration)
        {
            // Input is blocked until RestartStage runs at the end of the deduction animation.
            ShowBlockUIRaycastPanel();
            RestartStageAfterAnim();
            return true;
        }
        ShowBuyEnergyPanel();
        return false;
    }

    /// <summary>
    /// With metered hearts, one energy is spent and RestartStage runs as the callback of the
    /// deduction animation node. Otherwise it restarts at once.
    /// </summary>
    public void RestartStageAfterAnim()
    {
        if (HeartIsExpiration)
        {
            EnergyUP(-1);
            actionQueue.PushNode(uiManager.GetEnergyDeductNode(true, RestartStage));
        }
        else
        {
            RestartStage();
        }
    }

    /// <summary>
    /// Puts the game back into Play, resets the stage and its UI, shows the tap-to-start panel and
    /// releases the input block set earlier.
    /// </summary>
    private void RestartStage()
    {
        gameState = GameState.Play;
        uiManager.OnRestartStage();
        stageManager.RestartStage();
        uiManager.startByWaitPlayerInputPanel.gameObject.SetActive(true);
        DisableBlockUIRaycastPanel();
        CameraShowAllLayer();
    }
    #endregion

    #region 弹出广告Button
    /// <summary>
    /// Handles the ad-unlock button on the game-over panel. It does nothing unless that panel is
    /// active, unlocks PopButtonADStage.stageID, then enters that stage with the "NEXT" trigger.
    /// </summary>
    public void OnGameStageUnlockADStage()
    {
        if (!uiManager.gameOverPanel.gameObject.activeSelf)
        {
            return;
        }
        UnlockStage(PopButtonADStage.stageID);
        ActiveFirebaseGO();
        // Every branch ends in Menu2StageScene. Only the branch with metered hearts and energy
        // left takes one heart and blocks input during the deduction animation.
        if (playerData.Energy > 0 || !HeartIsExpiration)
        {
            if (HeartIsExpiration)
            {
                ShowBlockUIRaycastPanel();
                UpdateEnergyUIAndSetEnergyReply(playerData.Energy - 1);
                actionQueue.PushNode(uiManager.GetEnergyDeductNode(true, () =>
                {
                    Menu2StageScene(PopButtonADStage.stageID, "NEXT");
                    DisableBlockUIRaycastPanel();
                }));
            }
            else
            {
                Menu2StageScene(PopButtonADStage.stageID, "NEXT");
            }
        }
        else
        {
            Menu2StageScene(PopButtonADStage.stageID, "NEXT");
        }
    }
    #endregion

    #region GameOver界面弹出式内容


    /// <summary>
    /// Lazily initialized caches of two timestamps that PlayerData stores as tick strings. The
    /// flags make the getters parse the stored strings only once.
    /// </summary>
    private bool _GameOverPopButtonWhileDateInited=false;
    private bool _ChallengeFailedTimeInited = false;
    private DateTime _GameOverPopButtonWhileDate = DateTime.Now;
    private DateTime _ChallengeFailedTime = DateTime.Now;

    /// <summary>
    /// Hands the stored end-of-game pop-button configuration to the game-over panel.
    /// </summary>
    public void ReloadEndPopButtonConfig()
    {
        uiManager.gameOverPanel.LoadPopButtonConfig(playerData.EndPopButtonConfig);
    }

    /// <summary>
    /// The getter parses PlayerData's tick string on first use. The setter writes both the string
    /// and the cache without setting the flag, so a later first get re-parses the same value.
    /// </summary>
    public DateTime GameOverPopButtonWhileDate
    {
        get
        {
            if (!_GameOverPopButtonWhileDateInited)
            {
                _GameOverPopButtonWhileDateInited = true;
                // long.Parse throws if the stored string is empty or not a number. Awake seeds an
                // empty value with the day before install.
                _GameOverPopButtonWhileDate = new DateTime(long.Parse(playerData.GameOverPopButtonWhileDate));
            }
            return _GameOverPopButtonWhileDate;
        }
        set
        {
            playerData.GameOverPopButtonWhileDate = value.Ticks.ToString();
            _GameOverPopButtonWhileDate = value;
        }
    }

    /// <summary>
    /// Shared day marker for the two daily counters in ShowGameOverPanel. When it falls on an
    /// earlier day, the counters are reset and it moves to now.
    /// </summary>
    public DateTime ChallengeFailedTime
    {
        get
        {
            if (!_ChallengeFailedTimeInited)
            {
                _ChallengeFailedTimeInited = true;
                // Awake replaces the stored "0" with the day before install, so the first
                // comparison in ShowGameOverPanel starts a fresh day.
                _ChallengeFailedTime = new DateTime(long.Parse(playerData.ChallengeFailedTime));
            }
            return _ChallengeFailedTime;
        }
        set
        {
            playerData.ChallengeFailedTime = value.Ticks.ToString();
            _ChallengeFailedTime = value;
        }
    }

    /// <summary>
    /// Failures counted today for ad-free players. -1 means the infinite-revive pop-up was already
    /// shown today, which stops further counting until the daily reset sets it back to 0.
    /// </summary>
    public int ChallengeFailed4Day
    {
        get { return playerData.ChallengeFailed4Day; }
        set { playerData.ChallengeFailed4Day = value; }
    }

    public void CloseInfiniteRevivePopupPanel()
    {
        uiManager.infiniteRevivePopupPanel.SetActive(false);
    }

    public void CloseRemoveAdPopupPanel()
    {
        uiManager.removeAdpopupPanel.SetActive(false);
    }

    /// <summary>
    /// Builds the game-over sequence. It updates counters and decides on pop-ups right away, then
    /// queues steps on actionQueue that run one after another: a one-poll delay, an optional promo
    /// pop-up, and the results step that saves progress and shows the panel.
    /// </summary>
    public void ShowGameOverPanel()
    {
        ActiveFirebaseGO();
        string stageIDStr = NowStageID.ToString();
        // Progress, scores and crowns are only saved for stages the player owns, or for any stage
        // when VIP.
        bool unlocked = playerData.GetStageUnlocked(stageIDStr) == 1 || playerData.VIP == 1;
        // Finishing a stage whose config is not unlocked sets the stage-to-menu counter to 3. This
        // makes OnSceneLoaded consider the VIP panel on the next menu visit.
        if (stageManager.isFinish >= 1 && !stageConfig[NowStageID].unlocked)
        {
            count4Stage2Menu = 3;
        }
        uiManager.stagePlayerPanel.gameObject.SetActive(false);
        stageManager.audioSource.Stop();
        // Runs before the panel is built. Its result feeds the daily count of shown interstitials
        // below.
        bool insShown = TryShowIns();
        DateTime now = DateTime.Now;
        bool finished = stageManager.isFinish > 0;
        CameraHideStageLayer();
        bool stopAction = true;
        // This action returns false the first time it is polled and true the next time, so the
        // following steps wait at least one extra poll.
        actionQueue.PushAction(_ =>
        {
            if (stopAction)
            {
                stopAction = false;
                return false;
            }
            return true;
        });
        // Players without pop-up ads count failed runs per day. The fifth failure of a day on a
        // revivable run shows the infinite-revive offer once and then stops counting with -1.
        if (RemovePopAds)
        {
            if (!finished)
            {
                // Day rollover: the marker is before now and on a different day of the year, so
                // the counter restarts at 0 before this failure is added.
                if (ChallengeFailedTime < now && ChallengeFailedTime.DayOfYear != now.DayOfYear)
                {
                    ChallengeFailedTime = now;
                    ChallengeFailed4Day = 0;
                }
                if (ChallengeFailed4Day != -1)
                {
                    ChallengeFailed4Day++;
                }
            }
            if (ChallengeFailed4Day >= 5 && stageManager.CanRevive && !finished)
            {
                ChallengeFailed4Day = -1;
                GameObject infiniteRevivePopupPanel = uiManager.infiniteRevivePopupPanel;
                PushEventButton.PushEvent(PushEventButton.PushEventType.Show_207_2InfiniteRevive.ToString());
                bool open = false;
                // Pop-up step: the first poll opens the panel and returns false, and later polls
                // finish only once the player has closed it. This holds the results step until
                // then.
                actionQueue.PushAction(_ =>
                {
                    if (open)
                    {
                        return !infiniteRevivePopupPanel.activeSelf;
                    }
                    infiniteRevivePopupPanel.SetActive(true);
                    open = true;
                    return false;
                });
            }
        }
        else
        {
            // Players who see pop-up ads instead count how many interstitials were shown today.
            // The fourth one queues the remove-ads offer once (counter set to -1), using the same
            // day marker.
            if (insShown)
            {
                if (ChallengeFailedTime < now && ChallengeFailedTime.DayOfYear != now.DayOfYear)
                {
                    ChallengeFailedTime = now;
                    playerData.CloseInsCount4Day = 0;
                }
                if (playerData.CloseInsCount4Day != -1)
                {
                    playerData.CloseInsCount4Day++;
                }
            }
            if (playerData.CloseInsCount4Day >= 4)
            {
                playerData.CloseInsCount4Day = -1;
                PushEventButton.PushEvent(PushEventButton.PushEventType.Show_207_2RemoveAd.ToString());
                GameObject removeAdPopupPanel = uiManager.removeAdpopupPanel;
                bool open = false;
                actionQueue.PushAction(_ =>
                {
                    if (open)
                    {
                        return !removeAdPopupPanel.activeSelf;
                    }
                    removeAdPopupPanel.SetActive(true);
                    open = true;
                    return false;
                });
            }
        }
        // Results step: runs after any pop-up, updates cups, diamond rewards, scores, ranks,
        // energy and crowns, then shows the game-over panel. It returns true so it is removed
        // after one run.
        actionQueue.PushAction(_ =>
        {
            uiManager.ShowPlayerItemPanelAndHideCrownItem();
            uiManager.UpdatePlayerItemPanelEnergyTextAndHideTimeCount(playerData.Energy);
            int diamond = stageManager.diamond;
            // Cups are saved only in Normal mode and only when better than the stored count. The
            // cup total in the item panel is then refreshed.
            if (StageManager.gameMode == GameMode.Normal && playerData.GetCup(stageIDStr) < stageManager.gotCupCount)
            {
                playerData.SetCup(stageIDStr, stageManager.gotCupCount);
                uiManager.playerItemPanel.UpdateCupText(GetAllCup());
            }
            int topDiamond = playerData.GetStageTopDiamond(stageIDStr);
            stageManager.rewardDiamondIndex = new List<int>();
            // Milestone rewards apply only when the run beat the stage's best diamond count. Each
            // target crossed between the old best and this run's count adds its reward; for
            // example, with targets 5, 10 and 20, a best of 6 and a run of 12 pays only the reward
            // at index 1.
            if (topDiamond < diamond)
            {
                for (int i = 0; i != StageManager.targetDiamond.Length; i++)
                {
                    if (topDiamond < StageManager.targetDiamond[i] && StageManager.targetDiamond[i] <= diamond)
                    {
                        stageManager.finalRewardDiamond += StageManager.rewardDiamond[i];
                        stageManager.rewardDiamondIndex.Add(i);
                    }
                }
                if (unlocked)
                {
                    // The new best diamond count is persisted by the handler registered in
                    // RegisterEvents, and only for owned stages.
                    EventHandler.ExecuteEvent("UpdateStageTopDiamondUI", NowStageID, stageManager.diamond);
                }
            }
            bool hasRewardDiamond = stageManager.finalRewardDiamond != 0;
            int crown = stageManager.crown;
            // Two or more crowns in a run may flag the praise panel for the next menu visit,
            // subject to TryShowPraisePanel's limits.
            if (crown >= 2)
            {
                TryShowPraisePanel();
            }
            // The previous best is kept for the panel, which shows the old target next to the new
            // score.
            int oldTopScore = stageManager.topScore;
            if (stageManager.score > stageManager.topScore && unlocked && !GMController.stageAutoMode)
            {
                // The top score is only saved for owned stages and outside GM auto mode. If
                // normalScore is 0 the full score is saved as the normal top; the full score is
                // also passed as the endless score.
                UpdateAndSaveTopScore(NowStageID, stageManager.normalScore == 0 ? stageManager.score : stageManager.normalScore, stageManager.score);
            }
            int topScore = playerData.GetTopScore(NowStageID.ToString());
            int endlessScore = playerData.GetEndlessScore(NowStageID.ToString());
            int bestScore = topScore > endlessScore ? topScore : endlessScore;
            // A score is posted to the ranking only when a best score exists. The posted value is
            // the normal top score.
            if (bestScore != 0 && !GMController.stageAutoMode)
            {
                EventHandler.ExecuteEvent<int, string, int>("SendStageScore2Rank", NowStageID, stageConfig[NowStageID].stageName, topScore);
            }
            // Progress is truncated to a whole percent; for example, 0.995 becomes 99.
            int progress = (int)(stageManager.stageProgressValue * 100);
            // Diamonds collected in the run are added to the wallet whether or not a milestone was
            // reached.
            UpdatePlayerDiamond(playerData.Diamond + stageManager.diamond);
            if (stageManager.isFinish > 0)
            {
                // A finished run refunds one heart while energy is below 15. A failed run plays
                // the failure sound and logs an event when energy has reached 0.
                if (Energy < 15)
                {
                    EnergyUP(1);
                }
            }
            else
            {
                poolManager.audioSourcePool.Allocate().PlayOnce(resourceManager.GetClip("Failed"));
                if (playerData.Energy == 0)
                {
                    PushEventButton.PushEvent(string.Empty, string.Empty, string.Empty, "Heart0");
                }
            }
            bool showAd = false;
            int oldCrown = playerData.GetCrown(stageIDStr);
            if (unlocked)
            {
                int allCrown = GetAllCrown();
                int newCrown = oldCrown;
                // Only a better crown count changes anything. The new total is the current sum
                // plus the gain; for example, a sum of 20 with old 1 and new 3 gives 22.
                if (crown > oldCrown)
                {
                    newCrown = crown;
                    int preAllCrown = GetAllCrown();
                    allCrown = GetAllCrown() + crown - oldCrown;
                    uiManager.UpdatePlayerItemPanelCrownText(allCrown);
                    PushEventButton.PushUserLevel(preAllCrown, allCrown);
                    // Crown-based unlocks are checked on the next Menu load rather than here. The
                    // listener removes itself after it runs.
                    onMenuSceneLoaded.AddListener(TryUnlockStageWithCrown);
                    EventHandler.ExecuteEvent("CrownUP");
                }
                // The stored progress only grows: the larger of this run and the saved value is
                // sent, and the registered handler saves it with the crown count.
                int newProgress = progress > playerData.GetStageProgress(stageIDStr) ? progress : playerData.GetStageProgress(stageIDStr);
                EventHandler.ExecuteEvent<int, int, int, int>("UpdateProgressAndCrownAndCup", NowStageID, newProgress, newCrown, GetCup(NowStageID));
                EventHandler.ExecuteEvent<int>("PostCrown2Rank", allCrown);
            }
            string userInfo = Instance.GetUserInfo;
            // Analytics for the game-over screen: user group, whether milestone diamonds were
            // paid, and the stage id. A separate event marks a 100% run.
            PushEventButton.PushEvent(PushEventButton.PushEventType.Show_207.ToString(), new Dictionary<string, string> { { "u", userInfo }, { "d", hasRewardDiamond ? "1" : "0" }, { "sid", NowStageID.ToString() } });
            if (progress == 100)
            {
                PushEventButton.PushEvent(PushEventButton.PushEventType.Finish.ToString(), new Dictionary<string, string> { { "stageID", NowStageID.ToString() }, { "u", userInfo } });
            }
            uiManager.gameOverPanel.Show(stageManager.isFinish, stageConfig[NowStageID].stageName, stageManager.gotCupCount, crown, diamond, stageManager.rewardDiamondIndex, stageManager.score, oldTopScore, stageManager.stageProgressValue, stageConfig[NowStageID].diamondMaxNum, hasRewardDiamond, showAd, stageManager.finalRewardDiamond, stageConfig[NowStageID].diamondMaxNum == 20 ? 4 : 3);
            // Returning true tells the queue this step is complete.
            return true;
        });
    }

    #endregion

    #region Ins广告
    private int insAdShowInterval = 4;
    /// <summary>
    /// Counts interstitials shown this session. TryShowIns uses the first-ad thresholds while it is
    /// 0.
    /// </summary>
    private int showInsTime = 0;
    /// <summary>
    /// Set by OnMenuSceneClickPlay. When true, a failed load or backing out of the stage refunds
    /// the heart spent on entry.
    /// </summary>
    private bool useEnergyPlay = false;
    /// <summary>
    /// Time of the last interstitial, starting at object creation. Old users qualify for an ad once
    /// OldUserInsIntervalTime seconds have passed since then.
    /// </summary>
    private DateTime preShowInsDateTime = DateTime.Now;

    /// <summary>
    /// True only during the first launch, since Awake increments OpenGameCount and
    /// OnApplicationFocus increments it again after long absences.
    /// </summary>
    public bool IsFirstOpenGame
    {
        get { return playerData.OpenGameCount == 1; }
    }

    public void RewardCount4DayAdd1()
    {
        playerData.RewardCount4Day++;
    }

    public bool CanPlayRewardAd
    {
        get { return true; }
    }

    /// <summary>
    /// Interstitials are allowed only once any ad-free period has expired and the player has not
    /// removed pop-up ads. VIP counts as removed.
    /// </summary>
    public bool CanPlayInsAd
    {
        get { return AdIsExpiration && !RemovePopAds; }
    }

    /// <summary>
    /// Decides whether to show an interstitial now and returns true only if one was actually
    /// requested. Count4Ins counts plays since the last ad: StartPlay and Revive raise it and a
    /// shown ad resets it.
    /// </summary>
    public bool TryShowIns()
    {
        if (LogEnabled)
        {
            Debug.Log("[AdsManager][InsAd] insCount:" + playerData.Count4Ins);
            Debug.Log("[AdsManager][InsAd] OpenGameCount:" + playerData.OpenGameCount);
            Debug.Log("[AdsManager][InsAd] ReviveShow:" + playerData.RevivePanelShowIns);
        }
        if (CanPlayInsAd)
        {
            bool show = false;
            // First-launch users need the NewUserShowIns switch. Their first ad needs Count4Ins
            // above NewUserFirstInsInterval, and later ads need it above NewUserInsInterval.
            if (IsFirstOpenGame)
            {
                if (playerData.NewUserShowIns == 1)
                {
                    if (showInsTime == 0)
                    {
                        if (playerData.Count4Ins > playerData.NewUserFirstInsInterval)
                        {
                            show = true;
                        }
                    }
                    else if (playerData.Count4Ins > playerData.NewUserInsInterval)
                    {
                        show = true;
                    }
                }
            }
            else if (playerData.OldUserShowIns == 1)
            {
                if (showInsTime == 0)
                {
                    // Returning users also qualify on time alone; for example, with an interval of
                    // 90 seconds, an ad last shown 100 seconds ago allows one even with a low play
                    // count.
                    if (playerData.Count4Ins > playerData.OldUserFirstInsInterval || DateTime.Now - preShowInsDateTime > TimeSpan.FromSeconds(playerData.OldUserInsIntervalTime))
                    {
                        show = true;
                    }
                }
                else if (playerData.Count4Ins > playerData.OldUserInsInterval || DateTime.Now - preShowInsDateTime > TimeSpan.FromSeconds(playerData.OldUserInsIntervalTime))
                {
                    show = true;
                }
            }
            if (show)
            {
                PushEventButton.PushEvent(PushEventButton.PushEventType.adinsert_shouldshow.ToString());
                // Even when an ad is due, nothing is shown unless the ads manager reports an
                // interstitial ready. The counters only reset on an actual request.
                if (AdsManager.Instance.IsInterstitialReady("Interstitial"))
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert_call.ToString());
                    playerData.Count4Ins = 0;
                    EventHandler.ExecuteEvent<string>("ShowInsAD", "Interstitial");
                    showInsTime++;
                    preShowInsDateTime = DateTime.Now;
                    return true;
                }
                if (LogEnabled)
                {
                    Debug.Log("[AdsManager][InsAd] IsInterstitialReady:false");
                }
                PushEventButton.PushEvent("207", "420", "510", PushEventButton.PushEventType.ADInsert.ToString());
                PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert_call_fail.ToString());
            }
        }
        return false;
    }

    #endregion


    #region 通知功能
    /// <summary>
    /// Added in TaskSetup. LoadMenu and CallPushEnergyLogic ask it to reschedule energy and
    /// daily-reward notifications.
    /// </summary>
    private NotificationTest notiftcation;
    #endregion

    #region 马上登录FCM
    /// <summary>
    /// Re-enables the cached Firebase object. It does nothing until DisableFirebaseGO has found it
    /// once.
    /// </summary>
    public void ActiveFirebaseGO()
    {
        if (mFirebaseGo != null)
        {
            mFirebaseGo.SetActive(true);
        }
    }

    /// <summary>
    /// Looks the object up by name each time, so the cache always points at the current instance
    /// before it is hidden.
    /// </summary>
    public void DisableFirebaseGO()
    {
        mFirebaseGo = GameObject.Find("Firebase Services");
        if (mFirebaseGo != null)
        {
            mFirebaseGo.SetActive(false);
        }
    }
    #endregion


    #region 界面语言相关支持
    private bool languageInited;
    public bool messagePanelInited;
    public bool showSettingRed4UpdateHint;

    /// <summary>
    /// Created from Resources the first time an update hint needs showing, then reused.
    /// </summary>
    private UpdateHintPanel updateHintPanel;

    /// <summary>
    /// TaskSetup waits for this to turn false before finishing setup, so the logo and any update
    /// hint come before the menu loads.
    /// </summary>
    private bool logoPlaying = true;

    public List<SystemLanguage> alllanguages = new List<SystemLanguage>();

    /// <summary>
    /// Keeps the logo up until localization is loaded, at least 3 seconds have passed and the
    /// resource manager has finished loading. Then it destroys the logo and may show the update
    /// hint once per day.
    /// </summary>
    private IEnumerator TaskPlayLogoAnimation()
    {
        float startTime = Time.time;
        logoPlaying = true;
        yield return new WaitUntil(() => languageInited);
        float playTime = 3f;
        while (Time.time - startTime < playTime || resourceManager.isLoading)
        {
            yield return null;
        }
        Destroy(logoGO);
        if (newVersionFind)
        {
            // The hint is shown automatically at most once per day of the year. The coroutine
            // waits until the player closes it before letting setup continue.
            if (playerData.UpdateHintTime != DateTime.Now.DayOfYear)
            {
                showSettingRed4UpdateHint = true;
                playerData.UpdateHintTime = DateTime.Now.DayOfYear;
                ShowUpdateHintPane("auto");
                while (updateHintPanel.gameObject.activeSelf)
                {
                    yield return null;
                }
            }
        }
        logoPlaying = false;
    }

    /// <summary>
    /// Shows the update hint only when the running app is older than newVersionData.minversion. The
    /// argument is reported in the analytics event as the place the panel was opened from.
    /// </summary>
    public void ShowUpdateHintPane(string panel)
    {
        // An empty version, which CheckVID sets for an empty input, disables the hint.
        if (newVersionData == null || newVersionData.version == string.Empty)
        {
            return;
        }
        bool needUpdate = false;
        // Versions are split on dots, and carriage returns are dropped. Components are compared as
        // integers from the left, so "1.10" is newer than "1.9". int.Parse throws on a non-numeric
        // part, and nothing here catches it.
        string[] minVersion = newVersionData.minversion.Split(new char[] { '\r', '.' }, StringSplitOptions.RemoveEmptyEntries);
        string[] appVersion = Application.version.Split(new char[] { '\r', '.' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < minVersion.Length || i < appVersion.Length; i++)
        {
            if (i < minVersion.Length && i < appVersion.Length)
            {
                int min = int.Parse(minVersion[i]);
                int current = int.Parse(appVersion[i]);
                // The first differing component decides; for example, min "1.7.2" against app
                // "1.7.0" needs an update, and min "1.7" against app "1.8.0" does not.
                if (min > current)
                {
                    needUpdate = true;
                    break;
                }
                if (min < current)
                {
                    break;
                }
            }
            else if (minVersion.Length > appVersion.Length)
            {
                needUpdate = true;
                break;
            }
        }
        if (!needUpdate)
        {
            return;
        }
        if (updateHintPanel == null)
        {
            updateHintPanel = Instantiate(Resources.Load<UpdateHintPanel>("pfb_UpdateHintPanel"));
        }
        // The message is read by reflection from the NewVersionData field named after the current
        // SystemLanguage. The class must therefore have a string field for each language that can
        // be active, or GetField returns null.
        updateHintPanel.Show((string)newVersionData.GetType().GetField(SimpleLocalization.Instance.Language.ToString()).GetValue(newVersionData));
        PushEventButton.PushEvent(PushEventButton.PushEventType.Show_UpdatePanel.ToString(), new Dictionary<string, string> { { "p", panel } });
    }

    /// <summary>
    /// Parses the version-info JSON, keeps it in PlayerData so Awake can check it again on the next
    /// launch, and raises "NewVersion" only when a newer build exists and the app is also below
    /// minversion.
    /// </summary>
    public void CheckVID(string vid)
    {
        // An empty string clears the version so ShowUpdateHintPane shows nothing. It does not
        // touch the stored VID2.
        if (vid == string.Empty)
        {
            newVersionData.version = string.Empty;
            return;
        }
        try
        {
            NewVersionData data = JsonUtility.FromJson<NewVersionData>(vid);
            // The raw string and the parsed data are kept before the comparisons, so a later
            // exception from int.Parse still leaves them updated. The exception is logged as a
            // warning.
            playerData.VID2 = vid;
            newVersionData = data;
            bool find = false;
            // The check is skipped entirely when the strings are equal. Otherwise the same
            // left-to-right integer comparison as ShowUpdateHintPane is used.
            if (Application.version != data.version)
            {
                string[] newVersion = data.version.Split(new char[] { '\r', '.' }, StringSplitOptions.RemoveEmptyEntries);
                string[] appVersion = Application.version.Split(new char[] { '\r', '.' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < newVersion.Length || i < appVersion.Length; i++)
                {
                    if (i < newVersion.Length && i < appVersion.Length)
                    {
                        int latest = int.Parse(newVersion[i]);
                        int current = int.Parse(appVersion[i]);
                        if (latest > current)
                        {
                            find = true;
                            break;
                        }
                        if (latest < current)
                        {
                            break;
                        }
                    }
                    else if (newVersion.Length > appVersion.Length)
                    {
                        find = true;
                        break;
                    }
                }
                if (find)
                {
                    // The flag is reused for the second test. For example, version 1.8.0 with
                    // minversion 1.7.5 flags app 1.7.2, but not app 1.7.6, which is outdated yet
                    // not below the minimum.
                    find = false;
                    string[] minVersion = data.minversion.Split(new char[] { '\r', '.' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < minVersion.Length || i < appVersion.Length; i++)
                    {
                        if (i < minVersion.Length && i < appVersion.Length)
                        {
                            int min = int.Parse(minVersion[i]);
                            int current = int.Parse(appVersion[i]);
                            if (min > current)
                            {
                                find = true;
                                break;
                            }
                            if (min < current)
                            {
                                break;
                            }
                        }
                        else if (minVersion.Length > appVersion.Length)
                        {
                            find = true;
                            break;
                        }
                    }
                    if (find)
                    {
                        newVersionFind = true;
                        EventHandler.ExecuteEvent<NewVersionData>("NewVersion", data);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
    }

    #endregion

    #region 节奏特效部分
    /// <summary>
    /// Created in TaskSetup under a scaled parent on the camera. UpdateStageCombo shows the combo
    /// count on it.
    /// </summary>
    private ComboEffects comboEffects;

    /// <summary>
    /// Takes a hit effect from the pool and tilts it by the sign of l_r: 135 degrees when negative,
    /// otherwise -45.
    /// </summary>
    public void PlayLineStageHitLineEffect(Vector2 position, float l_r, Color color)
    {
        HitLineEffect effect = poolManager.hitLineEffectPool.Allocate();
        effect.transform.rotation = l_r < 0 ? Quaternion.Euler(0, 0, 135) : Quaternion.Euler(0, 0, -45);
        effect.PlayEffect(position, color);
    }

    /// <summary>
    /// With init, both the normal and endless perfect effects are played. Otherwise the endless
    /// effect is used only in Endless mode once the stage is finished.
    /// </summary>
    public void PlayLineStageHitLineEffectPerfect(Vector2 position, Color color, bool init)
    {
        if (init)
        {
            poolManager.hitLinePrefectEffectPool.Allocate().PlayEffect(position, color);
            poolManager.hitLinePrefectEffectEndlessPool.Allocate().PlayEffect(position, color);
            return;
        }
        if (StageManager.gameMode == GameMode.Normal || stageManager.isFinish < 1)
        {
            poolManager.hitLinePrefectEffectPool.Allocate().PlayEffect(position, color);
        }
        else
        {
            poolManager.hitLinePrefectEffectEndlessPool.Allocate().PlayEffect(position, color);
        }
    }

    /// <summary>
    /// Returns the pooled hint so the caller can control it after it is shown.
    /// </summary>
    public GotScoreHit ShowLineStageMissHint(Vector3 position)
    {
        return poolManager.gotScoreHitPool.Allocate().Show(position, LocalizationCacheText.Miss);
    }

    /// <summary>
    /// Adds value to the running score through UpdateStagePanelScore, which writes the text and the
    /// StageManager score, then plays the score animation.
    /// </summary>
    public void GetScore(int value, Vector3 position, Quaternion rotation, ScoreHintType scoreHintType)
    {
        if (stageManager != null)
        {
            UpdateStagePanelScore(stageManager.score + value);
        }
        else
        {
            UpdateStagePanelScore(value);
        }
        uiManager.stagePlayerPanel.scoreAnim.Play();
        switch (scoreHintType)
        {
            // GREAT falls through to PERFECT, so both show the same localized text. From a combo
            // of 2 on, " xN" is appended; for example, combo 4 shows the text followed by " x4".
            case ScoreHintType.GREAT:
            case ScoreHintType.PERFECT:
                if (stageManager.combo < 2)
                {
                    poolManager.perfectHintAnimPool.Allocate().PlayAnim(position, rotation, LocalizationCacheText.Prefect);
                }
                else
                {
                    poolManager.perfectHintAnimPool.Allocate().PlayAnim(position, rotation, LocalizationCacheText.Prefect + " x" + stageManager.combo.ToString());
                }
                break;
        }
    }

    /// <summary>
    /// Only increments the run's diamond counter; the position is not used.
    /// </summary>
    public void OnEatDiamond(Vector3 pos)
    {
        stageManager.diamond++;
    }

    /// <summary>
    /// Chooses between the normal and endless pools for the touch animation.
    /// </summary>
    public void ShowSnakeTouchAnim(Vector3 position, bool endlessEffect)
    {
        if (endlessEffect)
        {
            poolManager.snakeTouchAnimEndlessPool.Allocate().PlayAnim(position);
        }
        else
        {
            poolManager.snakeTouchAnimPool.Allocate().PlayAnim(position);
        }
    }
    #endregion



    #region 星星
    private Vector3[] dotStarScale = new[] { new Vector3(1, 1, 1), new Vector3(.35f, .35f, 1), new Vector3(.5f, .5f, 1) };

    /// <summary>
    /// Swaps the star display for the endless one and raises "ShowCupProgress" so listeners can
    /// show cup progress.
    /// </summary>
    public void ChangeStars4EndlessMode()
    {
        uiManager.StartsEndless.SetActive(true);
        uiManager.Stars.SetActive(false);
        EventHandler.ExecuteEvent("ShowCupProgress");
    }

    public void ResetStars()
    {
        uiManager.StartsEndless.SetActive(false);
        uiManager.Stars.SetActive(true);
    }
    #endregion

    public int OpenLanguageChangge = 0;

    #region 游戏逻辑

    /// <summary>
    /// 进入某歌曲界面时检测能量值 消耗一点能量 以便后续中途重新开始开关使用
    /// </summary>
    public bool OnMenuSceneClickPlay(int stageid, bool checkEnergy, string clipRequsetTrigger)
    {
        // Records whether this play should refund its heart if loading fails or the player backs
        // out before playing.
        useEnergyPlay = checkEnergy;
        if (!checkEnergy || playerData.Energy > 0 || !HeartIsExpiration)
        {
            StopMenuSceneBGM();
            // Only an energy-checked play with metered hearts spends a heart. Input is blocked
            // until the deduction animation finishes and starts the load with the "PLAY" trigger.
            if (checkEnergy && HeartIsExpiration)
            {
                ShowBlockUIRaycastPanel();
                EnergyUP(-1);
                actionQueue.PushNode(uiManager.GetEnergyDeductNode(true, () =>
                {
                    Menu2StageScene(stageid, "PLAY");
                    DisableBlockUIRaycastPanel();
                }));
                // Saves the last music's start color as the current background color while the
                // animation runs.
                SetNowBGColor();
            }
            else
            {
                Menu2StageScene(stageid, clipRequsetTrigger);
            }
            return true;
        }
        ShowBuyEnergyPanel();
        return false;
    }

    /// <summary>
    /// Unlocks a stage for its diamond price and enters it with "NEXT". If the wallet is short, the
    /// buy-diamond panel opens instead.
    /// </summary>
    public void OnGameStageTryUnlcokDiamondStage(int stageID)
    {
        Stage stage = stageConfig[stageID];
        if (playerData.Diamond >= stage.unlockDiamondNum)
        {
            UpdatePlayerDiamond(playerData.Diamond - stage.unlockDiamondNum);
            UnlockStage(stageID);
            ActiveFirebaseGO();
            // The same three-way energy handling as OnGameStageUnlockADStage follows: only metered
            // hearts with energy left spend one.
            if (playerData.Energy > 0 || !HeartIsExpiration)
            {
                if (HeartIsExpiration)
                {
                    ShowBlockUIRaycastPanel();
                    UpdateEnergyUIAndSetEnergyReply(playerData.Energy - 1);
                    actionQueue.PushNode(uiManager.GetEnergyDeductNode(true, () =>
                    {
                        Menu2StageScene(stageID, "NEXT");
                        DisableBlockUIRaycastPanel();
                    }));
                }
                else
                {
                    Menu2StageScene(stageID, "NEXT");
                }
            }
            else
            {
                Menu2StageScene(stageID, "NEXT");
            }
        }
        else
        {
            ShowBuyDiamondPanel();
        }
    }

    /// <summary>
    /// Next-stage button handler. It enters the stage if energy allows, spending a heart when
    /// hearts are metered, and otherwise opens the buy-energy panel and returns false.
    /// </summary>
    public bool OnGameStageClickNextStage(int stageID)
    {
        if (playerData.Energy > 0 || !HeartIsExpiration)
        {
            ActiveFirebaseGO();
            if (HeartIsExpiration)
            {
                ShowBlockUIRaycastPanel();
                UpdateEnergyUIAndSetEnergyReply(playerData.Energy - 1);
                actionQueue.PushNode(uiManager.GetEnergyDeductNode(true, () =>
                {
                    Menu2StageScene(stageID, "NEXT");
                    DisableBlockUIRaycastPanel();
                }));
            }
            else
            {
                Menu2StageScene(stageID, "NEXT");
            }
            return true;
        }
        ShowBuyEnergyPanel();
        return false;
    }

    /// <summary>
    /// Clip name of the stage currently loading. CancelLoad uses it to cancel that download.
    /// </summary>
    private string currentLoadStage = string.Empty;

    /// <summary>
    /// Id of the stage requested most recently. LoadStageScene continues only if it still matches,
    /// so a newer request or a return to the menu (which sets -1) abandons an older load.
    /// </summary>
    public int loadingStageID
    {
        get;
        private set;
    }

    /// <summary>
    /// Switches to Play, prepares the loading UI and colors, then starts the load coroutine.
    /// gameState must be Play before the scene loads so OnSceneLoaded takes the stage branch.
    /// </summary>
    public void Menu2StageScene(int stageid, string clipRequsetTrigger)
    {
        loadingStageID = stageid;
        gameState = GameState.Play;
        uiManager.SetupPanelOnMenuScene2StageScene();
        CloseHomePartcilSysytem();
        ChangeBGColor(stageid);
        StartCoroutine(LoadStageScene(stageid, clipRequsetTrigger));
    }

    /// <summary>
    /// Downloads the stage clip if needed, then loads the "Stage_&lt;id&gt;" scene. It reports
    /// progress, waits for completion or failure and goes back to the menu on failure.
    /// </summary>
    IEnumerator LoadStageScene(int stageid, string clipRequsetTrigger)
    {
        CameraHideStageLayer();
        stageSceneLoaded = false;
        currentLoadStage = stageConfig[stageid].clipName;
        float startTime = Time.time;
        string failMsg = string.Empty;
        bool isFinish = true;
        string failedLog = string.Empty;
        // A cached clip skips the download. The tips panel appears only when there is no local
        // copy at all.
        if (resourceManager.GetClip(stageConfig[stageid].clipName) == null)
        {
            if (!resourceManager.HasLocalClipAsset(stageConfig[stageid].clipName))
            {
                uiManager.loadStagePanel.ShowTips();
            }
            bool isDone = false;
            // Callbacks: progress is shown as a whole percent, success ends the wait, and failure
            // records the message, the localized error and a heart refund when a heart was spent
            // on entry.
            resourceManager.LoadClipResAsyn(stageConfig[stageid].clipName, (float x) =>
            {
                uiManager.UpdateLoadStagePanel((int)(x * 100));
            }, () =>
            {
                isDone = true;
                isFinish = true;
            }, (string x) =>
            {
                failMsg = x;
                isDone = true;
                isFinish = false;
                failedLog = SimpleLocalization.Instance.GetTextFixArabic("Net-connection\u00A0failed,\u00A0please\u00A0try\u00A0later.");
                if (HeartIsExpiration && useEnergyPlay)
                {
                    EnergyUP(1);
                }
            }, LoadActionMode.StageLoad, clipRequsetTrigger);
            while (!isDone)
            {
                yield return null;
            }
        }
        // While the download ran, the player may have returned to the menu or picked another
        // stage. In that case this coroutine ends quietly.
        if (gameState == GameState.Play && loadingStageID == stageid)
        {
            if (isFinish)
            {
                stageSceneLoaded = true;
                uiManager.HideLoadStageBackButton();
                // The stage becomes current only once its clip is available.
                NowStageID = stageid;
                AsyncOperation sceneAsync = SceneManager.LoadSceneAsync("Stage_" + stageid.ToString());
                sceneAsync.allowSceneActivation = false;
                // Unity holds an async load at 0.9 progress while activation is off. The scene is
                // activated after that point and no sooner than 1.1 seconds after the coroutine
                // began, so the loading panel shows at least that long. Yielding -1 waits one
                // frame, like yielding null.
                while (sceneAsync.progress < 0.89999f || Time.time - startTime < 1.1f)
                {
                    yield return -1;
                }
                sceneAsync.allowSceneActivation = true;
                // OnSceneLoaded runs during activation, so by the time this wait ends the
                // StageManager has been initialized.
                yield return new WaitUntil(() => sceneAsync.isDone);
                uiManager.HideLoadStagePanel();
                uiManager.stageUpdateCanvasPanel.SetActive(true);
                ChangeBGColor(stageid);
                CameraShowAllLayer();
            }
            else
            {
                // CancelLoad passes "cancel" as the failure message. A user cancel returns at
                // once, while a network failure shows the error for 3 seconds first.
                if (failMsg != "cancel")
                {
                    ShowMessagePanel(failedLog, false, true, 3f);
                    yield return new WaitForSeconds(3f);
                }
                Stage2MenuScene();
                uiManager.HideLoadStagePanel();
            }
        }
    }

    /// <summary>
    /// Assigns the mask only when it differs.
    /// </summary>
    public void CameraShowAllLayer()
    {
        if (cacheMainCamera.cullingMask != allLayer)
        {
            cacheMainCamera.cullingMask = allLayer;
        }
    }

    /// <summary>
    /// Assigns the UI-only mask only when it differs.
    /// </summary>
    public void CameraHideStageLayer()
    {
        if (cacheMainCamera.cullingMask != uiLayer)
        {
            cacheMainCamera.cullingMask = uiLayer;
        }
    }

    /// <summary>
    /// Resets the cached camera's rotation, orthographic size and first child's scale. It uses the
    /// backing field directly, so cacheMainCamera must have been read at least once before.
    /// </summary>
    public void CameraRestart()
    {
        _mainCamera.transform.eulerAngles = new Vector3(0, 0, 0);
        _mainCamera.orthographicSize = orthographicSize;
        _mainCamera.transform.GetChild(0).localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Fires the pending load's failure callback with "cancel", so LoadStageScene ends without an
    /// error message. It then removes the stage-load action and clears the name.
    /// </summary>
    public void CancelLoad()
    {
        resourceManager.CallLoadFailedAction(currentLoadStage, "cancel");
        resourceManager.RemoveLoadAction(currentLoadStage, LoadActionMode.StageLoad);
        currentLoadStage = string.Empty;
    }

    public Stage GetStageByID(int id)
    {
        return stageConfig[id];
    }

    #endregion

    #region 试听部分
    /// <summary>
    /// Id of the stage whose preview is playing; -1 means none.
    /// </summary>
    private int tryListenerBGMID = -1;
    private int backgroundPlayBGMID = 999;

    public int NowTryListenerBGMID
    {
        get { return tryListenerBGMID; }
        private set { tryListenerBGMID = value; }
    }

    /// <summary>
    /// Toggles previews and background music. Calling with the current preview id stops that
    /// preview and returns to the last music. Any other id plays that stage's clip, downloading it
    /// first if it is not cached.
    /// </summary>
    public void ChangeBGMPlayState(int id, bool background)
    {
        Stage stage = stageConfig[id];
        if (id != NowTryListenerBGMID)
        {
            // Listeners are told the previous preview has stopped before the new one starts, so at
            // most one preview is marked as playing.
            if (NowTryListenerBGMID != -1)
            {
                EventHandler.ExecuteEvent<int, bool>("OnTryListenerStateChanage", NowTryListenerBGMID, false);
            }
            if (!background)
            {
                NowTryListenerBGMID = id;
            }
            else
            {
                NowTryListenerBGMID = -1;
            }
            AudioClip clip = resourceManager.GetClip(stage.clipName);
            if (clip != null)
            {
                // Owned stages, or any stage for VIP, play in full (-1). Other stages loop a
                // 15-second window that starts at StartListenTime.
                PlayMenuSceneBGM(clip, stageConfig[id].StartListenTime, playerData.GetStageUnlocked(id.ToString()) == 1 || playerData.VIP == 1 ? -1f : 15f, true, background);
                if (!background)
                {
                    EventHandler.ExecuteEvent<int, bool>("OnTryListenerStateChanage", id, true);
                }
            }
            else
            {
                // The current music stops while the clip downloads. Stage.isLoading and
                // loadingProgress let the list UI show progress.
                StopMenuSceneBGM();
                stage.isLoading = true;
                stage.loadingProgress = 0;
                resourceManager.LoadClipResAsyn(stage.clipName, (float x) =>
                {
                    stage.loadingProgress = x;
                }, () =>
                {
                    stage.isLoading = false;
                    if (gameState == GameState.Menu)
                    {
                        // After the download the clip plays only if the menu is still open and
                        // this id is still wanted: as the selected preview, or as background with
                        // no preview selected.
                        if (NowTryListenerBGMID == id || (background && NowTryListenerBGMID == -1))
                        {
                            PlayMenuSceneBGM(resourceManager.GetClip(stage.clipName), stageConfig[id].StartListenTime, playerData.GetStageUnlocked(id.ToString()) == 1 || playerData.VIP == 1 ? -1f : 15f, true, background);
                            if (!background)
                            {
                                EventHandler.ExecuteEvent<int, bool>("OnTryListenerStateChanage", id, true);
                            }
                            Debug.Log("下载成功 开始播放");
                        }
                        else
                        {
                            Debug.Log("下载成功但是当前不在试听这首歌了");
                        }
                    }
                    else
                    {
                        Debug.Log("下载成功但是当前不在menu界面");
                    }
                }, (string x) =>
                {
                    stage.isLoading = false;
                    Debug.Log("下载失败");
                    if (gameState == GameState.Menu)
                    {
                        ShowMessagePanel(SimpleLocalization.Instance.GetTextFixArabic("Net-connection\u00A0failed,\u00A0please\u00A0try\u00A0later."), false, true, 3f);
                        // A failed preview download falls back to the last music as background. It
                        // does so only if this preview is still selected.
                        if (NowTryListenerBGMID == id && !background)
                        {
                            ChangeBGMPlayState(GetLastMusicID(), true);
                        }
                    }
                }, LoadActionMode.TryListen, "TL");
            }
        }
        else
        {
            // Second click on the playing preview: the last music resumes from the start as
            // background, and listeners are told the preview ended.
            PlayMenuSceneBGM(resourceManager.GetClip(stageConfig[playerData.LastMusicID].clipName), 0, -1, true, true);
            NowTryListenerBGMID = -1;
            if (stage != null)
            {
                EventHandler.ExecuteEvent<int, bool>("OnTryListenerStateChanage", id, false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Counts returns from stage to menu by scene load. OnSceneLoaded resets it when it shows the
    /// VIP panel, and ShowGameOverPanel may set it to 3.
    /// </summary>
    public int count4Stage2Menu = 0;

	/// <summary>
	/// Set near the end of LoadMenu. OnApplicationFocus counts reopening the app only after that.
	/// </summary>
	bool b4OpenGameCount = false;

    int gmLanguageIndex;
    #region Gift抽奖部分
    /// <summary>
    /// Lottery draws used today. LotteryTimeReset sets it back to 0 when the date changes.
    /// </summary>
    public int GetLotteryCount1Day()
    {
        return playerData.LotteryCounr1Day;
    }

    /// <summary>
    /// Closes the lottery panel only once all three daily draws are used.
    /// </summary>
    public void CloseLotteryPanel()
    {
        if (playerData.LotteryCounr1Day >= 3)
        {
            uiManager.lotteryPanel.close();
        }
    }

    /// <summary>
    /// Sets the odds for the next draw from the day-cycle table, indexed by SignInCount % 7 (for
    /// example, 9 sign-ins use entry 2). A count of 3 reuses the third odds; higher counts change
    /// nothing.
    /// </summary>
    public void InitGifts()
    {
        switch (playerData.LotteryCounr1Day)
        {
            case 0:
                ChanggeLotteryPercent(lotteryCycleConfig.daylist[playerData.SignInCount % 7].firsttime);
                break;
            case 1:
                ChanggeLotteryPercent(lotteryCycleConfig.daylist[playerData.SignInCount % 7].secondtime);
                break;
            case 2:
                ChanggeLotteryPercent(lotteryCycleConfig.daylist[playerData.SignInCount % 7].thirdtime);
                break;
            case 3:
                ChanggeLotteryPercent(lotteryCycleConfig.daylist[playerData.SignInCount % 7].thirdtime);
                break;
        }
    }

    /// <summary>
    /// Sets the odds for the current draw number and starts the matching wheel animation. After
    /// three draws nothing happens.
    /// </summary>
    public void Lottery()
    {
        switch (playerData.LotteryCounr1Day)
        {
            case 0:
                ChanggeLotteryPercent(lotteryCycleConfig.daylist[playerData.SignInCount % 7].firsttime);
                uiManager.lotteryPanel.FirstLottery();
                break;
            case 1:
                ChanggeLotteryPercent(lotteryCycleConfig.daylist[playerData.SignInCount % 7].secondtime);
                uiManager.lotteryPanel.SecondLottery();
                break;
            case 2:
                ChanggeLotteryPercent(lotteryCycleConfig.daylist[playerData.SignInCount % 7].thirdtime);
                uiManager.lotteryPanel.ThirdLottery();
                break;
        }
    }

    public int GetSignInCount()
    {
        return playerData.SignInCount;
    }

    /// <summary>
    /// Opens the lottery panel from a reset state with the inner panel hidden. It shows the
    /// remaining draws, or the no-draws state after three. Players with more than seven sign-ins
    /// get the int overload of ShowLotteries and others the string one.
    /// </summary>
    public void ShowLotteryPanel(bool open)
    {
        PushEventButton.PushEvent(PushEventButton.PushEventType.ShowLotteryPanel.ToString(), new Dictionary<string, string> { { "u", GetUserInfo } });
        uiManager.lotteryPanel.ShowLotteryPanelUI();
        uiManager.lottery2Panel.SetActive(false);
        uiManager.lotteryPanel.gameObject.SetActive(true);
        uiManager.lotteryPanel.Bingo.SetActive(false);
        uiManager.lotteryPanel.giftparents.rotation = new Quaternion(0, 0, 0, 0);
        if (playerData.LotteryCounr1Day <= 2)
        {
            if (playerData.SignInCount > 7)
            {
                uiManager.lotteryPanel.ShowLotteries(playerData.LotteryCounr1Day);
            }
            else
            {
                uiManager.lotteryPanel.ShowLotteries(playerData.LotteryCounr1Day.ToString());
            }
        }
        else
        {
            uiManager.lotteryPanel.NoLotteryCount();
        }
    }

    public void ShowLotteryMusic(bool show)
    {
    }

    public void closeLotterry()
    {
        uiManager.lottery2Panel.SetActive(true);
        CloseLotteryPanel();
    }

    /// <summary>
    /// Configures the wheel with the reward table and the given odds number.
    /// </summary>
    public void ChanggeLotteryPercent(int number)
    {
        uiManager.lotteryPanel.IniteLottery(lotteryConfig, number);
    }

    public int SetLotteryFirstDayCycle()
    {
        return lotteryCycleConfig.daylist[playerData.SignInCount % 7].firsttime;
    }

    public int SetLotterySecondDayCycle()
    {
        return lotteryCycleConfig.daylist[playerData.SignInCount % 7].secondtime;
    }

    public int SetLotteryThirdDayCycle()
    {
        return lotteryCycleConfig.daylist[playerData.SignInCount % 7].thirdtime;
    }

    public void LotteryCountUp()
    {
        playerData.LotteryCounr1Day++;
    }

    /// <summary>
    /// Triples the reward only for this ReceiveReward call, then restores the multiplier to 1.
    /// </summary>
    public void LottertyTripleReward()
    {
        Multiple = 3;
        uiManager.getGiftPanel.ReceiveReward(Multiple);
        Multiple = 1;
    }
    #endregion
    #region Gift获取
    public Lottery Gift(int id)
    {
        return lotteryConfig.lotterieslist[id];
    }

    public void ShowGiftPanel(Lottery lottery)
    {
        uiManager.getGiftPanel.gameObject.SetActive(true);
        uiManager.getGiftPanel.Show(lottery);
    }

    /// <summary>
    /// Daily lottery reset: it needs network time to be synced and the saved lottery date to be
    /// before today. It then clears the draw count, Welcome and UniversalPush, turns on the lottery
    /// red dot and saves now.
    /// </summary>
    public void LotteryTimeReset()
    {
        DateTime lotteryTime = new DateTime(long.Parse(playerData.LotteryTime));
        // On the first launch the saved time is treated as now, so no reset happens on that run.
        if (IsFirstOpenGame)
        {
            lotteryTime = DateTime.Now;
        }
        DateTime now = DateTime.Now;
        if (lotteryTime.Date < now.Date && NetTime.Instance.GetSync)
        {
            if (playerData.LotteryCounr1Day != 0)
            {
                playerData.LotteryCounr1Day = 0;
            }
            if (playerData.LottertRed != 1)
            {
                playerData.LottertRed = 1;
            }
            if (playerData.Welcome != 0)
            {
                playerData.Welcome = 0;
            }
            if (playerData.UniversalPush != 0)
            {
                playerData.UniversalPush = 0;
            }
            playerData.LotteryTime = now.Ticks.ToString();
            // After the reset, players with more than seven sign-ins get the lottery panel
            // straight away.
            if (GetSignInCount() > 7)
            {
                ShowLotteryPanel(true);
            }
        }
    }
    #endregion

    #region 语言更改
    #endregion

    #region 解锁
    /// <summary>
    /// Shows the VIP panel with its toggle when today's VIP allowance is left. On the install day
    /// (group "30") it skips the very first launch.
    /// </summary>
    public void PopVIPPanel()
    {
        if (playerData.ShouldShowVIPPanel == 1)
        {
            uiManager.VIPPanel.toggle.isOn = false;
            if (GetUserInfo == "30")
            {
                if (playerData.OpenGameCount > 1)
                {
                    ShowVipPanel(true, 0, string.Empty);
                }
            }
            else
            {
                ShowVipPanel(true, 0, string.Empty);
            }
        }
    }

    public Lottery GMLottery(int id)
    {
        return lotteryConfig.lotterieslist[id];
    }

    public void GMTOLottery(int id)
    {
        uiManager.lotteryPanel.RotateLottery(0, id);
    }
    /// <summary>
    /// The reward table is grouped in blocks of 8 per draw number: number 1 uses entries 0 to 7 and
    /// number 2 uses 8 to 15. It returns the first reward whose inclusive percent range contains t,
    /// or null if none does.
    /// </summary>
    public Lottery GetGift(int t, int number)
    {
        for (int i = 0; i < 8; i++)
        {
            Lottery lottery = lotteryConfig.lotterieslist[i + 8 * (number - 1)];
            if (t <= lottery.maxpercent && t >= lottery.minpercent)
            {
                return lottery;
            }
        }
        return null;
    }
    #endregion

    #region Stage控制
    /// <summary>
    /// Stage场景专属
    /// </summary>
    public StageController stageController {
        // Valid only while a stage scene has a StageManager.
        get { return stageManager.stageController; }
    }

    /// <summary>
    /// Saves and applies the language, switches the settings panel from the language list back to
    /// the choices, and updates the label's key and text. The toggle argument is not used.
    /// </summary>
    public void ChangeLanguage(SystemLanguage language,GameObject toggle)
    {
        playerData.Language = language.ToString();

        SimpleLocalization.Instance.SetLanguage(language);

        uiManager.stageMenuPanel.settingPanel.transform.Find("Bg/Language").gameObject.SetActive(false);

        uiManager.stageMenuPanel.settingPanel.transform.Find("Bg/Chooses").gameObject.SetActive(true);

        settingManager.NowLanguage.GetComponent<LocalizationText>().key = language.ToString();
        settingManager.NowLanguage.text = SimpleLocalization.Instance.GetTextFixArabic(language.ToString());
    }

    #endregion
    #region 通用方法

    public int Energy
    {
        get {
            return playerData.Energy;
        }
    }

    /// <summary>
    /// 31 when today is a different calendar day from the install date, otherwise 30. It parses the
    /// stored install ticks on each call.
    /// </summary>
    public int UserType
    {
        get
        {
            DateTime first = new DateTime(long.Parse(playerData.InstallTime));
            DateTime now = DateTime.Now;
            if (first.DayOfYear != now.DayOfYear || first.Year != now.Year)//老用户
            {
                return 31;
            }
            else//新用户 
            {
                return 30;
            }
        }
    }

    /// <summary>
    /// Subscribers run once in the next LateUpdate, after which the event is cleared.
    /// </summary>
    public event Action lateUpdateOnceAction;

    /// <summary>
    /// 动画元素层（所有需要飞来飞去的动画元素都绘制一个独立的RectTransform于该层）
    /// </summary>
    public RectTransform AnimElementRect
    {
        get { return uiManager.animElementPanel.transform as RectTransform; }
    }

    public T ResourcesLoad<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load<T>(path);
    }

    #region 内购
    /// <summary>
    /// Counts purchases, which isFirstPurchase reads, and notifies the listeners registered through
    /// AddPurchaseSuccessListerer.
    /// </summary>
    public void OnPurchaseSuccess()
    {
        playerData.PurchaseCount++;
        if (purchaseSuccessEvents != null)
        {
            purchaseSuccessEvents();
        }
    }
    private event Action purchaseSuccessEvents;

    /// <summary>
    /// Queues every configured stage for preloading and starts the preload.
    /// </summary>
    public void LoadClipTest()
    {
        foreach(var pair in stageConfig.stagedic)
        {
            ZENMETROResourceManager.preLoadStageList.Add(pair.Value);
        }
        resourceManager.PreLoadClip();
    }

    public void AddPurchaseSuccessListerer(Action e)
    {
        purchaseSuccessEvents += e;
    }

    public AudioClip GetClipByStageID(int id)
    {
        return resourceManager.GetClip(stageConfig[id].clipName);
    }

    public string GetClipAssetNameByID(int id)
    {
        return stageConfig[id].clipName;
    }

    public AudioClip GetLastPlayBGMClip()
    {
        return GetClipByStageID(GetLastMusicID());
    }
    public void RemovePurchaseSuccessListerer(Action e)
    {
        purchaseSuccessEvents -= e;
    }

    /// <summary>
    /// Starts downloading the stage clip if needed, stores the stage id and rec flag in AdsEvent,
    /// then raises "ShowRewardAD". The stage is played by whoever handles the ad's completion.
    /// </summary>
    public void PlayStageByAd(int id, bool rec)
    {
        if (resourceManager.GetClip(stageConfig[id].clipName) == null)
        {
            resourceManager.LoadClipResAsyn(stageConfig[id].clipName, null, null, null, LoadActionMode.None,"OTHER");
        }
        AdsEvent.freePlayID = id;
        AdsEvent.tryPlayRec = rec;
        EventHandler.ExecuteEvent<string,PushEventButton.AdButton,string>("ShowRewardAD", "r_free_play", PushEventButton.AdButton.AD201_504_,id.ToString());
    }

    public bool isFirstPurchase
    {
        get { return playerData.PurchaseCount == 0; }
    }
    #endregion

    #region 用于UIManager飞动画的坐标信息(或父级Transform)
    public Vector3 PlayerItemPanelDiamondPos
    {
        get { return uiManager.playerItemPanelDiamondPos; }
    }

    public Transform PlayerItemPanelDiamondImageTransf
    {
        get { return uiManager.playerItemPanelDiamondImageTransf; }
    }

    public Transform PlayerItemPanelReviveImageTransf
    {
        get { return uiManager.playerItemPanelReviveTrans; }
    }

    public Transform PlayerItemPanelEnergyImageTransf
    {
        get { return uiManager.playerItemPanelEnergyTransf; }
    }

    public GameObjectPool GetFlyDiamondPool()
    {
        return uiManager.animElementPanel.flyDiamondPool;
    }
    #endregion

    /// <summary>
    /// Stores the item so a later GivenDoubleItem can pay it again at double value.
    /// </summary>
    public void PushItemGetData4DoubleReward(ItemGetData data)
    {
        currentItemGetData = data;
    }

    public Vector3 GetStageControllerPoint()
    {
        return stageManager.stageController.position;
    }

    /// <summary>
    /// Flags the praise panel for the next menu visit. Conditions: not on the install day of the
    /// year, not already shown today, not yet rated, and shown fewer than 3 times.
    /// </summary>
    public void TryShowPraisePanel()
    {
        int dateMarker = DateTime.Now.DayOfYear;
        if(InstallTime.DayOfYear!= dateMarker && playerData.ShowPraisePanelDay!= dateMarker && playerData.Praised == 0 && playerData.ShowPraisePanelCount < 3 ) {
            showPraisePanelOnMenuSceneLoaded = true;
        }
    }
    #region Crown部分
    #endregion


    #region 广告部分处理逻辑
    #region 激励广告部分
    /// <summary>
    /// Rewarded-ad revive: one revive token is granted first, so the revive that follows consumes
    /// it. With energy left it goes through ReviveAfterPlayAnim, which may spend a heart; with none
    /// it revives straight away.
    /// </summary>
    public void OnReviveByRewardAdFinish()
    {
        if (LogEnabled)
        {
            Debug.Log("OnReviveByRewardAdFinish");
        }
        UpdateResurrectionAndUI(playerData.Resurrection + 1);
        if (playerData.Energy > 0)
        {
            ReviveAfterPlayAnim();
        }
        else
        {
            Revive(true);
        }
        PushEventButton.PushEvent(PushEventButton.PushEventType.Revive.ToString(), new Dictionary<string, string> { { "sid", NowStageID.ToString() }, { "rt", "ad" }, { "wt", playerData.ReviveWaitTime0425.ToString() } });
    }

    /// <summary>
    /// Pauses the revive countdown and shows the skip button only when a rewarded ad is ready.
    /// </summary>
    public void OnClickReviveByRewardAdButton()
    {
        uiManager.revivePanel.Pause();
        if (AdsManager.Instance.IsRewardReady())
        {
            uiManager.revivePanel.skipButton.gameObject.SetActive(true);
        }
    }

    public void TryShowAD(string cpCustomId, PushEventButton.AdButton adButton, string addStr4Button)
    {
    }
    #endregion
    #region Ins广告部分

    #endregion
    #endregion


    #region 解锁部分
    /// <summary>
    /// The stage unlocked by the ad starts without an energy check.
    /// </summary>
    public void OnDidGive_UnlockWithADStage()
    {
        UnlockStage(unlockWithADTargetStageID);
        OnMenuSceneClickPlay(unlockWithADTargetStageID, false, "UnlockStageAD");
    }
    #endregion

    #region 处理Progress部分
    /// <summary>
    /// Fills the item panel with the stored diamonds, revives, crown total and cup total once the
    /// Menu scene is first loaded.
    /// </summary>
    private void InitPlayerItemPanel()
    {
        uiManager.UpdatePlayerItemPanelDiamondText(playerData.Diamond);
        UpdateResurrectionAndUI(playerData.Resurrection);
        uiManager.UpdatePlayerItemPanelCrownText(GetAllCrown());
        uiManager.playerItemPanel.UpdateCupText(GetAllCup());
    }

    /// <summary>
    /// Sums gotCrownNum from the stage config objects, not from PlayerData directly.
    /// </summary>
    public int GetAllCrown()
    {
        int sum = 0;
        foreach (Stage stage in stageConfig.stageList)
        {
            sum += stage.gotCrownNum;
        }

        return sum;
    }

    /// <summary>
    /// Sums the cups stored in PlayerData for every configured stage.
    /// </summary>
    public int GetAllCup()
    {
        int sum = 0;
        foreach (Stage stage in stageConfig.stageList)
        {
            sum += playerData.GetCup(stage.id.ToString());
        }

        return sum;
    }

    public int GetCrown(int stageID)
    {
        return playerData.GetCrown(stageID.ToString());
    }

    /// <summary>
    /// 获取历史进度 百分比
    /// </summary>
    /// <param name="stageID"></param>
    /// <returns></returns>
    public int GetProgress(int stageID)
    {
        return playerData.GetStageProgress(stageID.ToString());
    }

    /// <summary>
    /// 获取历史Cup 次数
    /// </summary>
    /// <param name="stageID"></param>
    /// <returns></returns>
    public int GetCup(int stageID)
    {
        return playerData.GetCup(stageID.ToString());
    }
    /// <summary>
    /// 获取历史钻石收集
    /// </summary>
    /// <param name="stageID"></param>
    /// <returns></returns>
    public int GetDiamond(int stageID)
    {
        return playerData.GetStageTopDiamond(stageID.ToString());
    }


    #endregion

    #region Energy通知(已修改完毕)
    /// <summary>
    /// 获取能量通知推送时间 -1时不推送
    /// </summary>
    /// <returns></returns>
    public int GetPushNotificationDelay
    {
        // Energy of 10 or more schedules no energy notification (-1). Below that, the delay is the
        // refill interval times the missing hearts up to 15; for example, an interval of 600 and
        // energy 7 gives 4800.
        get {
            int nowEnergy = playerData.Energy;
	        if (nowEnergy >= 10)
            {
                return -1;
            }
            return (int)energyReply.replyInterval * (15 - nowEnergy);
        }
    }
    #endregion

    /// <summary>
    /// Resumes the last music as background. If the stored id has no config entry, it resets the id
    /// to stage 999 and plays that.
    /// </summary>
    public void PlayLastMusic()
    {
        int lastMusicID = playerData.LastMusicID;
        Stage lastStage = stageConfig[playerData.LastMusicID];
        if (lastStage == null)
        {
            playerData.LastMusicID = 999;
            lastStage = stageConfig[playerData.LastMusicID];
        }
        ChangeBGMPlayState(lastStage.id, true);
    }


    #region 玩家数据参数
    /// <summary>
    /// Set once in Awake from the stored install ticks, or from now on the first launch.
    /// </summary>
    public DateTime InstallTime
    {
        get;
        private set;
    }

    /// <summary>
    /// The setter writes the ticks into PlayerData. LoadMenu fills the backing field directly when
    /// reading the stored value back, to avoid rewriting it.
    /// </summary>
    public DateTime finalSignInTime
    {
        get
        {
            return _finalSignInTime;
        }
        set
        {
            _finalSignInTime = value;
            playerData.FinalSignDateTime = value.Ticks.ToString();
        }
    }
    #endregion

    /// <summary>
    /// Backing out of a stage before playing refunds the heart spent on entry, then returns to the
    /// menu.
    /// </summary>
    public void OnStageSceneClickBackAndNoPlay()
    {
        if (HeartIsExpiration && useEnergyPlay)
        {
            EnergyUP(1);
        }
        Stage2MenuScene();
    }

    /// <summary>
    /// 新用户 30 老用户 31
    /// </summary>
    public string GetUserInfo
    {
        // String form of UserType, computed from the cached InstallTime. Analytics events use it
        // as their "u" value.
        get
        {
            DateTime first = InstallTime;
            DateTime now = DateTime.Now;
            if (first.DayOfYear != now.DayOfYear || first.Year != now.Year)//老用户
            {
                return "31";
            }
            else//新用户 
            {
                return "30";
            }
        }
    }

    /// <summary>
    /// 判断是否是新用户
    /// </summary>
    /// <returns></returns>
    public bool IsNewUser {
        // True on the calendar day of install.
        get {
            var nowTime = DateTime.Now;
            return InstallTime.DayOfYear == nowTime.DayOfYear && InstallTime.Year == nowTime.Year;
        }
    }

    #region 玩家数据图片部分

    /// <summary>
    /// 已经解锁了几首歌曲（不含试听）
    /// </summary>
    public int allUnlockStageCount
    {
        get {
            return stageConfig.UnlockCount(playerData);
        }
    }

    public Sprite GetSprite(string key)
    {
        return resourceManager.GetSprite(key);
    }

    public Sprite GetStageSprite(string key)
    {
        return resourceManager.GetStageIconSprite(key);
    }

    /// <summary>
    /// 检测是否能够使用钻石购买
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    public bool CheckBuyWithDiamond(int price)
    {
        // True when the wallet covers the price; nothing is spent here.
        return playerData.Diamond >= price;
    }
    #endregion
    #region 播放控制
    #endregion
    #region 解锁分数
    #endregion
    #region 商店相关部分
    public void ShowBuyEnergyPanel()
    {
        uiManager.ShowBuyEnergyPanel();
    }

    public void ShowBuyDiamondPanel()
    {
        uiManager.ShowBuyDiamondPanel();
    }

    public void ShowBuyRevivePanel()
    {
        uiManager.ShowBuyRevivePanel();
    }

    public void ShowBuyEnergyPanelAndStopRevivePanelTimeCount()
    {
        uiManager.ShowBuyEnergyPanelAndStopRevivePanelTimeCount();
    }

    public void ShowBuyRevivePanelAndStopRevivePanelTimeCount()
    {
        uiManager.ShowBuyRevivePanelAndStopRevivePanelTimeCount();
    }

    /// <summary>
    /// The menu shows the item panel without the revive item, and a stage shows it without the
    /// crown item.
    /// </summary>
    public void ShowPlayerItemPanel()
    {
        if (gameState == GameState.Menu)
        {
            uiManager.ShowPlayerItemPanelAndHideReviveItem();
        }
        else
        {
            uiManager.ShowPlayerItemPanelAndHideCrownItem();
        }
    }

    public void CloseBuyItemPanel()
    {
        uiManager.CloseBuyItemPanel();
    }

    public bool StorePanelActive()
    {
        if (uiManager.stageMenuPanel.storePanel.gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

    public bool IsShowStorePanel()
    {
        if (uiManager.BuyPlayerItem.transform.Find("Panel").gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }
    #endregion
    #region 玩法部分数值发生改变时的设置
    /// <summary>
    /// Sets the revive token count and refreshes both the store and item panel text.
    /// </summary>
    public void UpdateReviveNum(int value)
    {
        playerData.Resurrection = value;
        uiManager.UpdateStoreAndPlayerItemPanelReviveCoinsText(playerData.Resurrection);
    }

    public void ReviveUP(int value)
    {
        UpdateReviveNum(playerData.Resurrection + value);
    }

    /// <summary>
    /// 随着玩法获得钻石或被重置时 需要调用本方法
    /// </summary>
    public void DiamondUP(int value)
    {
        // Adds to the stored diamonds and refreshes the item panel text. A negative value spends
        // diamonds.
        playerData.Diamond += value;
        uiManager.UpdatePlayerItemPanelDiamondText(playerData.Diamond);
    }
    #endregion
    #region 解锁界面部分

    /// <summary>
    /// Unlocks each listed stage, shows them together in the unlock panel and logs the level id
    /// that triggered the unlock.
    /// </summary>
    public void UnlockStageAndShowUnlockPanel(UnlockStageParam[] param, int levelID)
    {
        foreach (UnlockStageParam p in param)
        {
            UnlockStage(p.id);
        }
        uiManager.ShowUnlockStagePanel(param);
        PushEventButton.PushEvent(PushEventButton.PushEventType.Show_208.ToString(), new Dictionary<string, string> { { "u", GetUserInfo }, { "LevelID", levelID.ToString() } });
    }

    /// <summary>
    /// 在第一次游戏游玩先前三首歌的十星成就后唤出的解锁界面的调用方法（仅限这一次解锁）
    /// </summary>
    public void ShowUnlockPanelCallByFirstPlayLitterStar()
    {
        // Only displays the three listed stages; it does not call UnlockStage. It then opens the
        // home panel and removes itself from onMenuSceneLoaded, so it runs at most once per
        // registration.
        UnlockStageParam[] param = new UnlockStageParam[] { new UnlockStageParam { author = stageConfig[28].author, id = 28,
        sprite = stageConfig[28].stageimage, stageName = stageConfig[28].stageName}, new UnlockStageParam { author = stageConfig[12].author, id = 12,
        sprite = stageConfig[12].stageimage, stageName = stageConfig[12].stageName}, new UnlockStageParam { author = stageConfig[3].author, id = 3,
        sprite = stageConfig[3].stageimage, stageName = stageConfig[3].stageName}};
        uiManager.ShowUnlockStagePanel(param);
        ShowHomePanel();
        onMenuSceneLoaded.RemoveListener(ShowUnlockPanelCallByFirstPlayLitterStar);
    }
    #endregion
    #region 隐藏解锁界面
    /// <summary>
    /// Persists the unlock and updates the stage list. Buying a stage that completes the paid set
    /// logs an event, and so does unlocking everything other than VIP stages.
    /// </summary>
    public void UnlockStage(int id)
    {
        playerData.SetStageUnlocked(id.ToString(), 1);
        uiManager.stageMenuPanel.UnlockStageUI(id);
        if (stageConfig[id].unlockType == Stage.UnlockType.Buy)
        {
            if (stageConfig.CheckUnlockAllDiamondsStage(playerData))
                PushEventButton.PushEvent(PushEventButton.PushEventType.UnlockAllPaidStage.ToString(), new Dictionary<string, string> { { "u", GetUserInfo } });
        }

        if (stageConfig.AllUnlockExVIP())
            PushEventButton.PushEvent(PushEventButton.PushEventType.UnlockAll.ToString(), new Dictionary<string, string> { { "u", GetUserInfo } });
    }

    /// <summary>
    /// Unlock used while merging saved data: it persists and updates the UI but logs no analytics.
    /// </summary>
    public void UnlockStageBySaveDataLoad(int id)
    {
        playerData.SetStageUnlocked(id.ToString(), 1);
        uiManager.stageMenuPanel.UnlockStageUI(id);
    }
    #endregion
    #region 鲜花效果部分

    /// <summary>
    /// Shows the flower effect and hides it again after about one second through CloseFlower.
    /// </summary>
    public void PlayFlower()
    {
        uiManager.UIFlower.SetActive(true);
        StartCoroutine(CloseFlower());
    }

    IEnumerator CloseFlower()
    {
        float startTime = Time.time;
        while (Time.time - startTime < 1.0f)
        {
            yield return -1;
        }
        uiManager.UIFlower.SetActive(false);
    }

    #endregion

    #region 界面控制相关

    public void HideStageUnlockPanel()
    {
        uiManager.HideUnlockStagePanel();
    }

    /// <summary>
    /// Defaults give a 3-second toast without a close button.
    /// </summary>
    public void ShowMessagePanel(string msg, bool showCloseButton = false,bool toast = true,float keepTime = 3f)
    {
        uiManager.ShowMessageCanvas(msg, showCloseButton, toast, keepTime);
    }

    public void ShowStageTransitionPanel()
    {
        uiManager.stageTransitionAnimPanel.gameObject.SetActive(true);
    }

    public void OnStageTransitionFinish()
    {
        Debug.Log("OnStageTransitionFinish");
    }

    /// <summary>
    /// Shows a full-screen raycast blocker. Callers pair it with DisableBlockUIRaycastPanel once
    /// their animation or load step ends.
    /// </summary>
    public void ShowBlockUIRaycastPanel()
    {
        uiManager.allRaycastBlockCanvas.Show();
    }

    public void DisableBlockUIRaycastPanel()
    {
        uiManager.allRaycastBlockCanvas.Close();
    }

    public void SetStagePlayerListenerPanel(bool active)
    {
        // Unity's bool conversion also treats destroyed objects as missing, so this call is
        // skipped if the UI has been torn down.
        if (uiManager && uiManager.stagePlayerListenerPanel)
        {
            uiManager.stagePlayerListenerPanel.SetActive(active);
        }
    }

    #endregion

    #region Menu Scene背景音乐相关

    #region  通用方法
    public float MusicDelay
    {
        get { return playerData.MusicDelay; }
        set { playerData.MusicDelay = value; }
    }
    #endregion
    #endregion

    #region 处理广告解锁 和 钻石解锁的歌
    /// <summary>
    /// Returns the first locked ad-unlock stage in list order, or else the first locked diamond
    /// stage, or null when both kinds are all unlocked.
    /// </summary>
    public Stage GetLockADOrDiamondStage()
    {
        foreach(Stage stage in stageConfig.stageList)
        {
            if (stage.unlockType == Stage.UnlockType.AD && !stage.unlocked)
            {
                return stage;
            }
        }
        foreach (Stage stage in stageConfig.stageList)
        {
            if (stage.unlockType == Stage.UnlockType.Buy && !stage.unlocked)
            {
                return stage;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the current stage's position in stageList and returns the id of the next stage after
    /// it that is unlocked, or any next stage for VIP. For example, ids 1, 5 and 9 with current 5
    /// and 9 locked give -1. If NowStageID is not in the list, the search starts past the end and
    /// also gives -1.
    /// </summary>
    public int GetNextStageID()
    {
        int currentID = NowStageID;
        int index = 0;
        int max = stageConfig.stageList.Count;
        for (index = 0; index != max; index++)
        {
            if (stageConfig.stageList[index].id == currentID)
                break;
        }
        int nextID = -1;
        for (int i = index + 1; i < max; i++)
        {
            if (playerData.GetStageUnlocked(stageConfig.stageList[i].id.ToString()) == 1 || playerData.VIP == 1)
            {
                nextID = stageConfig.stageList[i].id;
                break;
            }
        }
        return nextID;
    }
    #endregion

    #region 试听屏最下面的播放按钮

    public int TopPlayBtnNum()
    {
        return playerData.TopPlayBtn;
    }

    /// <summary>
    /// The big play button always starts the last music's stage with an energy check. It logs
    /// whether the start succeeded and counts the press.
    /// </summary>
    public void OnClickTopPlayBtn()
    {
        int id = GetLastMusicID();
        bool compare = OnMenuSceneClickPlay(id, true, "PLAY");
        PushEventButton.PushEvent("201_P_" + id + "T", compare? "1":"0", string.Empty,PushEventButton.PushEventType.Play.ToString());
        PushEventButton.PushEvent4TopPlayButton(id);
        playerData.TopPlayBtn++;
    }

    #endregion
    /// <summary>
    /// Menu music setting stored as 1 or 0. BGMMute and LoadMenu read it when deciding whether to
    /// unmute.
    /// </summary>
    public bool BGM 
    {
        get {
            return playerData.BGM != 0;
        }
        set {
            playerData.BGM = value ? 1 : 0;
        }
    }

    public bool SoundEffect
    {
        get { return playerData.Sound != 0; }
        set { playerData.Sound = value ? 1 : 0; }
    }

    /// <summary>
    /// VIP counts as ad-free regardless of the stored flag, and the setter stores 1 for VIP even
    /// when false is passed.
    /// </summary>
    public bool RemovePopAds
    {
        get
        {
            if (playerData.VIP == 1)
            {
                return true;
            }
            return playerData.RemovePopAds == 1;
        }
        set
        {
            Debug.Log("Remove");
            if (playerData.VIP == 1)
            {
                playerData.RemovePopAds = 1;
            }
            else
            {
                playerData.RemovePopAds = value ? 1 : 0;
            }
        }
    }

    /// <summary>
    /// Plays a clip on a pooled source only when sound effects are on.
    /// </summary>
    public void PlaySound(AudioClip audioClip)
    {
        if (SoundEffect)
        {
            poolManager.audioSourcePool.Allocate().PlayOnce(audioClip);
        }
    }

    /// <summary>
    /// Looks the clip up by name. A missing clip only logs a warning; the play call still goes
    /// ahead.
    /// </summary>
    public void PlaySound(string name, bool checkSoundEffect = true)
    {
        if (!checkSoundEffect || SoundEffect)
        {
            AudioClip clip = resourceManager.GetClip(name);
            if (clip == null)
            {
                Debug.LogWarning("尝试播放不存在的clip：" + name);
            }
            poolManager.audioSourcePool.Allocate().PlayOnce(clip);
        }
    }

    /// <summary>
    /// A stored "A" or "B" is returned as is. Otherwise the channel comes from the interval group
    /// Awake drew at random: 90 gives "C" and anything else "D".
    /// </summary>
    public string Channel()
    {
        if (playerData.Channel == "A" || playerData.Channel == "B")
        {
            return playerData.Channel;
        }
        return playerData.OldUserInsIntervalTime == 90 ? "C" : "D";
    }

    public void SetChanel(string channel)
    {
        playerData.Channel = channel;
    }

    public void HideMessagePanel()
    {
        uiManager.HideMessageCanvas();
    }

    /// <summary>
    /// Sends twice the value of the last granted item as flying diamonds; for example, 50 sends
    /// 100.
    /// </summary>
    public void GivenDoubleItem(Transform startTransf, Transform targetTransf) {
        OnDidGive_FreeDiamonds(startTransf, targetTransf, 2 * currentItemGetData.value);
    }

    /// <summary>
    /// Converts the world positions of both transforms into local points of the animation layer,
    /// using the main camera, then queues the diamond flight. The node receives the target point
    /// before the start point.
    /// </summary>
    public void OnDidGive_FreeDiamonds(Transform startTransf, Transform targetTransf, int diamond)
    {
        var cam = Camera.main;
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, targetTransf.position);
        Vector2 targetScreenLoacalPos = Vector3.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiManager.animElementPanel.transform as RectTransform, screenPoint, cam, out targetScreenLoacalPos);

        Vector2 startScreenPoint = RectTransformUtility.WorldToScreenPoint(cam, startTransf.position);
        Vector2 startScreenLoacalPos = Vector3.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiManager.animElementPanel.transform as RectTransform, startScreenPoint, cam, out startScreenLoacalPos);
        actionQueue.PushNode(uiManager.animElementPanel.GetFlyDiamondNode(targetScreenLoacalPos, startScreenLoacalPos, diamond,targetTransf));
    }
    /// <summary>
    /// Ins开启免费复活 
    /// </summary>
    /// <param name="start"></param>
    /// <param name="target"></param>
    /// <param name="reviveCount"></param>
    public void OnDidGive_FreeRevive(Transform start, Transform target,int reviveCount)
    {
        var cam = Camera.main;
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, target.position);
        Vector2 targetScreenLoacalPos = Vector3.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiManager.animElementPanel.transform as RectTransform, screenPoint, cam, out targetScreenLoacalPos);

        Vector2 startScreenPoint = RectTransformUtility.WorldToScreenPoint(cam, start.position);
        Vector2 startScreenLoacalPos = Vector3.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiManager.animElementPanel.transform as RectTransform, startScreenPoint, cam, out startScreenLoacalPos);
        actionQueue.PushNode(uiManager.animElementPanel.GetFlyReviveNode(targetScreenLoacalPos,startScreenLoacalPos, reviveCount,target));
    }
    /// <summary>
    /// Ins免费领取体力
    /// </summary>
    /// <param name="start"></param>
    /// <param name="target"></param>
    public void OnDidGive_FreeEnergy(Transform start, Transform target)
    {
        var cam = Camera.main;
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(cam, target.position);
        Vector2 targetScreenLoacalPos = Vector3.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiManager.animElementPanel.transform as RectTransform, screenPoint, cam, out targetScreenLoacalPos);

        Vector2 startScreenPoint = RectTransformUtility.WorldToScreenPoint(cam, start.position);
        Vector2 startScreenLoacalPos = Vector3.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiManager.animElementPanel.transform as RectTransform, startScreenPoint, cam, out startScreenLoacalPos);

        actionQueue.PushNode(uiManager.animElementPanel.GetFlyEnergyNode(targetScreenLoacalPos, startScreenLoacalPos, 10, target));
    }

    /// <summary>
    /// Applies an item by type, shows the congratulation panel unless the player is VIP, and stores
    /// the item for a possible double reward. Unknown types change nothing but are still stored.
    /// </summary>
    public void GetItem(ItemGetData data,bool showPanel = true,bool showRewardAdButton = false,Action closeAction = null)
    {
        switch (data.type)
        {
            case ItemType.Diamond:
                DiamondUP(data.value);
                break;
            case ItemType.Energy:
                EnergyUP(data.value);
                break;
            case ItemType.Revive:
                UpdateReviveNum(playerData.Resurrection + data.value);
                break;
            case ItemType.InfRevive:
                OnBuyInfinteReviveFinish(data.value);
                break;
            case ItemType.InfHeart:
                OnBuyHeartDayFinish(data.value);
                break;
            case ItemType.RemoveAD:
                RemovePopAds = true;
                break;
        }
        if(playerData.VIP == 1)
        {
            showPanel = false;
        }
        if (showPanel)
        {
            uiManager.ShowCongratulationPanel(data, showRewardAdButton,closeAction);
        }
        currentItemGetData = data;
    }
    #region 任务模块
    public void SaveMissionGotState(string missionName)
    {
        playerData.SetMissionGot(missionName, 1);
    }

    #endregion
    #region 皮肤部分
    #region 皮肤选择
    public void SetSelectSkin(string name)
    {
        playerData.SelectedSkin = name;
    }
    /// <summary>
    /// 获取当前选择的皮肤
    /// </summary>
    public string GetSeleSkin()
    {
        return playerData.SelectedSkin;
    }
    /// <summary>
    /// 根据皮肤的名字获取皮肤在书库图的位置
    /// </summary>
    public int SkinId(string Name)
    {
        // Throws if no skin with that name exists, as GetSkinDataByName returns null in that case.
        return skinConfig.GetSkinDataByName(Name).newid;
    }
    /// <summary>
    /// 获取当前皮肤点击调用数
    /// </summary>
    public int Skinnum(string Name)
    {
        return skinConfig.GetSkinDataByName(Name).num;
    }
    /// <summary>
    /// 获取当前皮肤数据
    /// </summary>
    public SkinConfig.Data GetSkin(int newid)
    {
        return skinConfig.GetSkinDateByID(newid);
    }

    public GameObject SkinUI(int id)
    {
        return skinConfig.dataList[id].uiPfb;
    }

    /// <summary>
    /// Called from a skin's ad button. The skin name is the localization key of the "Name" sibling
    /// under the clicked button's parent. The button is hidden and the skin unlocked.
    /// </summary>
    public void BuySkinByAd()
    {
        Transform parent = EventSystem.current.currentSelectedGameObject.transform.parent;
        string skinName = parent.Find("Name").GetComponent<LocalizationText>().key;
        string id = skinConfig.GetSkinDataByName(skinName).newid.ToString();
        EventSystem.current.currentSelectedGameObject.SetActive(false);
        UnlockSkinSuccess(id);
    }

    /// <summary>
    /// Marks the skin as not owned and switches its store item back to the purchasable look. Store
    /// items sit at child index num + 4 under skinParentNode.
    /// </summary>
    public void LockSkinByVIP(string ID)
    {
        string skinName = GetSkin(int.Parse(ID)).name;
        playerData.SetSkin(skinName, 0);
        Transform skinItem = uiManager.stageMenuPanel.storePanel.skinParentNode.GetChild(GetSkin(int.Parse(ID)).num + 4);
        skinItem.Find("Having").gameObject.SetActive(false);
        skinItem.Find("NoHaving").gameObject.SetActive(true);
        skinItem.Find("Free").gameObject.SetActive(false);
        skinItem.Find("Money").gameObject.SetActive(true);
        skinItem.Find("Having/Equipped").GetComponent<Image>().sprite = Instance.GetSprite("icon_btn_bg");
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().text = "Equip";
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().color = new Color(0.07450981f, 0.0627451f, 0.3058824f, 1f);
    }

    /// <summary>
    /// Restores the item at child index 4 to its equipped look.
    /// </summary>
    public void ResetSelectSkinUI()
    {
        Transform skinItem = uiManager.stageMenuPanel.storePanel.skinParentNode.GetChild(4);
        skinItem.Find("Having").gameObject.SetActive(true);
        skinItem.Find("NoHaving").gameObject.SetActive(false);
        skinItem.Find("Free").gameObject.SetActive(false);
        skinItem.Find("Money").gameObject.SetActive(false);
        skinItem.Find("Having/Equipped").GetComponent<Image>().sprite = Instance.GetSprite("Rectangle 8");
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().text = SimpleLocalization.Instance.GetTextFixArabic("Equipped");
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().color = new Color(0.9254902f, 0.9058824f, 0.9333333f, 1f);
    }

    /// <summary>
    /// Marks the skin owned, switches its store item to the owned, not-equipped look and logs the
    /// unlock.
    /// </summary>
    public void UnlockSkinSuccess(string ID)
    {
        string skinName = GetSkin(int.Parse(ID)).name;
        playerData.SetSkin(skinName, 1);
        Transform skinItem = uiManager.stageMenuPanel.storePanel.skinParentNode.GetChild(GetSkin(int.Parse(ID)).num + 4);
        skinItem.Find("Having").gameObject.SetActive(true);
        skinItem.Find("NoHaving").gameObject.SetActive(false);
        skinItem.Find("Free").gameObject.SetActive(false);
        skinItem.Find("Money").gameObject.SetActive(false);
        skinItem.Find("NewSkin").gameObject.SetActive(false);
        skinItem.Find("Having/Equipped").GetComponent<Image>().sprite = Instance.GetSprite("icon_btn_bg");
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().text = "Equip";
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().color = new Color(0.07450981f, 0.0627451f, 0.3058824f, 1f);
        PushEventButton.PushEvent(PushEventButton.PushEventType.Unlock_Skin.ToString(), new Dictionary<string, string> { { "Skin", ID } });
    }

    /// <summary>
    /// Same visual update as UnlockSkinSuccess, used while merging saved data, without analytics.
    /// </summary>
    public void UnlockSkinBySaveData(string ID)
    {
        string skinName = GetSkin(int.Parse(ID)).name;
        playerData.SetSkin(skinName, 1);
        Transform skinItem = uiManager.stageMenuPanel.storePanel.skinParentNode.GetChild(GetSkin(int.Parse(ID)).num + 4);
        skinItem.Find("Having").gameObject.SetActive(true);
        skinItem.Find("NoHaving").gameObject.SetActive(false);
        skinItem.Find("Free").gameObject.SetActive(false);
        skinItem.Find("Money").gameObject.SetActive(false);
        skinItem.Find("NewSkin").gameObject.SetActive(false);
        skinItem.Find("Having/Equipped").GetComponent<Image>().sprite = Instance.GetSprite("icon_btn_bg");
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().text = "Equip";
        skinItem.Find("Having/Equipped/Text").GetComponent<Text>().color = new Color(0.07450981f, 0.0627451f, 0.3058824f, 1f);
    }
    #endregion
    #region 记录此时的最新颜色
    // 记录此时的最新颜色
    public void SetNowBGColor()
    {
        // Saves the start color index of the last music's stage. BGColor reads it back.
        playerData.NowBGColor = stageConfig[playerData.LastMusicID].StartColor;
    }

    public int GetNowBGColor()
    {
        return playerData.NowBGColor;
    }

    public Color BGColor()
    {
        return StageManager.stageColorConfig.dataList[playerData.NowBGColor].background;
    }

    /// <summary>
    /// StartColor indexes the shared color table: the camera background gets the background color
    /// and the static background light gets the light color.
    /// </summary>
    public void ChangeBGColor(int id)
    {
        cacheMainCamera.backgroundColor = StageManager.stageColorConfig.dataList[stageConfig[id].StartColor].background;
        StageManager.backgroundlight.color = StageManager.stageColorConfig.dataList[stageConfig[id].StartColor].light;
    }

    #endregion
    #endregion

    #region 体力部分

    public int GetLastMusicID()
    {
        return playerData.LastMusicID;
    }

    /// <summary>
    /// Relative change to the hearts; EnergyUP(-1) spends one. The refill timer is handled in
    /// UpdateEnergyUIAndSetEnergyReply.
    /// </summary>
    public void EnergyUP(int value)
    {
        UpdateEnergyUIAndSetEnergyReply(playerData.Energy + value);
    }

    /// <summary>
    /// Sets the hearts and manages the refill timer while hearts are metered. Below 15 it shows the
    /// countdown, and at 15 or more it hides the countdown and stops refilling.
    /// </summary>
    public void UpdateEnergyUIAndSetEnergyReply(int value)
    {
        if (HeartIsExpiration)
        {
            if (value < 15)
            {
                uiManager.playerItemPanel.ShowTimeCount4Energy(energyReply.GetRemainTime());
                // The old stored value is compared, because the new value is saved only
                // afterwards. Going from 15 to 14 starts a new refill cycle, while 14 to 13
                // continues the running one.
                if (playerData.Energy >= 15)
                {
                    energyReply.StartReply();
                }
                else
                {
                    energyReply.ContinueReply();
                }
            }
            else
            {
                uiManager.playerItemPanel.HideTimeCount4Energy();
                energyReply.StopReply();
            }
        }
        playerData.Energy = value;
        uiManager.UpdateEnergyText(value);
    }
    #endregion

    #region 保存数据时更新界面数据

    /// <summary>
    /// Saves the normal top score, and the endless score when it is nonzero. The stage's target
    /// becomes the larger of the two.
    /// </summary>
    public void UpdateAndSaveTopScore(int stageID, int value,int endlessScore)
    {
        playerData.SetTopScore(stageID.ToString(), value);
        if(endlessScore != 0)
        {
            playerData.SetEndlessScore(stageID.ToString(), endlessScore);
        }
        stageManager.topScore = value > endlessScore ? value : endlessScore;
    }

    public void UpdateEnergyReplyTimeCountUI()
    {
        uiManager.playerItemPanel.ShowTimeCount4Energy(energyReply.GetRemainTime());
    }

    public void UpdateResurrectionAndUI(int value)
    {
        playerData.Resurrection = value;
        uiManager.UpdateStoreAndPlayerItemPanelReviveCoinsText(value);
    }

    /// <summary>
    /// Stores the mission progress and lets the UI react to it.
    /// </summary>
    public void MissionProssageUP(string missionName,int value)
    {
        playerData.SetMissionProssage(missionName, value);
        uiManager.MissionUP(missionName,value);
    }

    #endregion

    #region 双倍奖励面板
    public void ShowDoubleRewardPanel(ItemGetData data)
    {
        uiManager.ShowDoubleRewardPanel(data);
    }

    #endregion

    #region Home界面

    public void ShowHomePanel()
    {
        uiManager.stageMenuPanel.newHomePanel.gameObject.SetActive(true);
    }

    public void CloseHomePanel()
    {
        uiManager.stageMenuPanel.newHomePanel.gameObject.SetActive(false);
    }

    #endregion
    #region 商城界面

    public void ShowStorePanel()
    {
        CloseHomePartcilSysytem();
        uiManager.stageMenuPanel.gameObject.SetActive(true);
        uiManager.stageMenuPanel.storePanel.gameObject.SetActive(true);
        uiManager.playerItemPanel.gameObject.SetActive(true);
    }

    public void CloseStorePanel()
    {
        uiManager.stageMenuPanel.storePanel.gameObject.SetActive(false);
    }
    #endregion

    #region 设置界面

    public void ShowSettingPanel()
    {
        CloseHomePartcilSysytem();
        uiManager.stageMenuPanel.settingPanel.gameObject.SetActive(true);
    }

    public void ShowMusicListPanel()
    {
        uiManager.stageMenuPanel.musicListPanel.gameObject.SetActive(true);
    }

    public void CloseMusicListPanel()
    {
        uiManager.stageMenuPanel.musicListPanel.gameObject.SetActive(false);
    }

    public event Action onCloseSettingAction;
    public void CloseSettingPanel()
    {
        uiManager.stageMenuPanel.settingPanel.gameObject.SetActive(false);
        if (onCloseSettingAction != null)
        {
            onCloseSettingAction();
        }
    }

    /// <summary>
    /// Turns the menu star rain back on, and only while in the Menu state.
    /// </summary>
    public void OpenHomePartcilSysytem()
    {
        if (uiManager == null)
        {
            return;
        }
        if (gameState == GameState.Menu)
        {
            uiManager.StarsRain.SetActive(true);
        }
        Debug.Log(1);
    }

    public void CloseHomePartcilSysytem()
    {
        uiManager.StarsRain.SetActive(false);
    }

    /// <summary>
    /// Setter only. Muting silences both the stage music and the menu music. Unmuting restores the
    /// menu music only if the BGM setting is on.
    /// </summary>
    public bool BGMMute {
        set {
            if (stageManager != null)
            {
                stageManager.audioSource.mute = value;
            }
            if (value)
            {
                backgroundAudioSource.mute = true;
            }
            else
            {
                if (BGM)
                    backgroundAudioSource.mute = false;
                else
                    backgroundAudioSource.mute = true;
            }
        }
    }

    public bool TryListenBGMMute
    {
        set {
            tryListenSource.mute = value;
        }
    }

    /// <summary>
    /// Stops both menu sources, and only while in the Menu state.
    /// </summary>
    public void StopMenuSceneBGM() {
        if (gameState != GameState.Menu)
        {
            return;
        }
        backgroundAudioSource.Stop();

        tryListenSource.Stop();
    }
    #endregion
    #region 播放部分

    /// <summary>
    /// Resumes the current menu clip if one is assigned and not already playing.
    /// </summary>
    public void PlayMenuSceneBGM() {
        if (gameState == GameState.Menu && backgroundAudioSource.clip != null && !backgroundAudioSource.isPlaying)
        {
            backgroundAudioSource.Play();
        }
    }

    /// <summary>
    /// Plays a clip on the background or preview source and stops the other one. It only does this
    /// in the Menu state with a background source present; a null clip falls back to the last
    /// music, or stage 999.
    /// </summary>
    public void PlayMenuSceneBGM(AudioClip clip, float startTime, float len,bool useLen,bool background) {

        if (gameState != GameState.Menu)
        {
            return;
        }

        if (backgroundAudioSource == null)
        {
            return;
        }

        if (clip == null)
        {
            var lastStage = stageConfig[playerData.LastMusicID];
            if (lastStage == null)
            {
                UpdateLastMusic(999);
                lastStage = stageConfig[playerData.LastMusicID];
            }
            clip = resourceManager.GetClip(lastStage.clipName);
        }

        backgroundAudioSource.Stop();

        // A negative start keeps the previous window start. The start applies only to previews,
        // since the background source always starts from the beginning.
        if (startTime >= 0)
        {
            menuSceneClipStartTime = startTime;
        }

        if (clip != null) {
            if (background)
            {
                tryListenSource.Stop();
                backgroundAudioSource.clip = clip;
                backgroundAudioSource.Play();
            }
            else
            {
                backgroundAudioSource.Stop();

                tryListenSource.clip = clip;
                tryListenSource.time = menuSceneClipStartTime;
                tryListenSource.Play();
            }
            
            // The window length matters only for the preview loop in Update. A negative len means
            // the whole clip.
            if (useLen) {
                if (len < 0)
                {
                    menuSceneClipLen = clip.length;
                }
                else
                {
                    menuSceneClipLen = len;
                }
            }
        }
    }

    public bool StageTransitionFinish
    {
        get { return stageManager.stageTransitionFinish; }
    }


    /// <summary>
    /// True only when a StageManager exists and is enabled.
    /// </summary>
    public bool StageManagerEnabled()
    {
        return (stageManager != null && stageManager.enabled);
    }

    /// <summary>
    /// Writes the score text and the StageManager score together, so the two stay the same.
    /// </summary>
    public void UpdateStagePanelScore(int newScore)
    {
        var stagePanel = uiManager.stagePlayerPanel;
        stagePanel.scoreText.text = newScore.ToString();
        if (stageManager != null)
        {
            stageManager.score = newScore;
        }
    }

    public void UpdateStagePanelProgress(int progress)
    {
        var stagePanel = uiManager.stagePlayerPanel;
        stagePanel.UpdateProgress(progress);
    }

    /// <summary>
    /// 从暂停或广告返回StageScene时调用UI更新
    /// </summary>
    public void UpdateStagePlayerPanel()
    {
        var stagePanel = uiManager.stagePlayerPanel;
        stagePanel.scoreText.text = stageManager.score.ToString();
        stagePanel.UpdateProgress((int)(stageManager.stageProgressValue * 100));
    }

    /// <summary>
    /// Falls back to stage 999's color when the id has no config entry.
    /// </summary>
    public int GetSceneStartColor(int id) {
        var stage = stageConfig[id];
        if (stage != null)
        {
            return stageConfig[id].StartColor;
        }
        else
        {
            return stageConfig[999].StartColor;
        }
    }

    /// <summary>
    /// Every multiple of 5 in combo (5, 10, 15 and so on) moves the stage to its next color during
    /// play. The combo effect shows the value in any state.
    /// </summary>
    public void UpdateStageCombo(int value)
    {
        if (gameState == GameState.Play)
        {
            stageManager.combo = value;

            if (stageManager.combo != 0 && (stageManager.combo) % 5 == 0)
            {
                stageManager.Update2NextStageColor();
            }
        }
        comboEffects.Show(value, Vector3.zero, Quaternion.identity);
    }

    public void CloseStar()
    {
        uiManager.Stars.SetActive(false);
    }

    /// <summary>
    /// Only owned stages, or any stage for VIP, can become the last music. Setting it also updates
    /// the home display and the saved background color.
    /// </summary>
    public void UpdateLastMusic(int id) {
        if (playerData.GetStageUnlocked(id.ToString()) == 1 || playerData.VIP == 1)
        {
            playerData.LastMusicID = id;
            uiManager.UpdatelastMusic(stageConfig[id]);
            SetNowBGColor();
        }
    }

    public string LastMusicName {
        get {
            return stageConfig[playerData.LastMusicID].stageName;
        }
    }

    #endregion

    #region 开始游戏并记录游戏次数

    /// <summary>
    /// Counts the play and one more play toward the next interstitial. It records the stage as last
    /// music and starts the run.
    /// </summary>
    public void StartPlay() {
        playerData.PlayCount++;
        playerData.Count4Ins++;
        UpdateLastMusic(NowStageID);
        uiManager.stagePlayerPanel.gameObject.SetActive(true);
        stageManager.StartPlay();
    }

    public void Continue() {
        if (gameState == GameState.Play) {
            stageSceneLoaded = true;
            stageManager.Continue();
        }
    }
    #endregion

    public void HandleStageInput(Vector2 pos)
    {
        if (stageManager != null)
        {
            stageManager.HandleInput();
        }
    }

    public void HandleStageInputEnd()
    {
        if (stageManager != null)
        {
            stageManager.HandleInputEnd();
        }
    }

    /// <summary>
    /// Plays the death sound and explosion and hides the player's skin. A queued step then waits
    /// until both are finished before opening the revive panel or the game-over sequence.
    /// </summary>
    public void OnPlayerDie(StageController controller, bool canRevive)
    {
        AudioSourcePoolAble dieSound = poolManager.audioSourcePool.Allocate();
        dieSound.PlayOnce(resourceManager.GetClip("Die"));
        LineStageBoomEffect boom = poolManager.lineStageBoomPool.Allocate();
        boom.PlayEffect(controller.position);
        controller.skinGO.SetActive(false);
        actionQueue.PushAction(timeDelta =>
        {
            if (boom.gameObject.activeSelf || dieSound.isPlaying)
            {
                return false;
            }
            if (canRevive)
            {
                Instance.ShowRevivePanel();
            }
            else
            {
                Instance.ShowGameOverPanel();
                stageManager.RotateRestart();
            }
            return true;
        });
    }

    /// <summary>
    /// Sets up the revive panel. Free continue when revive tokens remain or revives are unlimited,
    /// otherwise a rewarded ad if one is ready, otherwise a diamond continue. Music drops to half
    /// volume.
    /// </summary>
    public void ShowRevivePanel()
    {
        if (playerData.RevivePanelShowIns != 0)
        {
            TryShowIns();
        }
        stageManager.audioSource.volume = 0.5f;
        RevivePanel revivePanel = uiManager.revivePanel;
        revivePanel.showSmallContinueButton = true;
        if (playerData.Resurrection > 0 || !ReviveIsExpiration)
        {
            revivePanel.showSmallContinueButton = false;
            revivePanel.continueButton.SetActive(true);
            revivePanel.continueByRewardButton.SetActive(false);
            revivePanel.continueByDiamondButton.SetActive(false);
        }
        else if (CanPlayRewardAd && AdsManager.Instance.IsRewardReady())
        {
            revivePanel.continueByRewardButton.SetActive(true);
            revivePanel.continueByDiamondButton.SetActive(false);
            revivePanel.continueButton.SetActive(false);
            PushEventButton.PushEvent(PushEventButton.PushEventType.ad_shouldshow.ToString(), new Dictionary<string, string> { { "p", "revive" } });
            PushEventButton.PushEvent(PushEventButton.PushEventType.ad_buttonshow.ToString(), new Dictionary<string, string> { { "p", "revive" } });
        }
        else
        {
            revivePanel.continueByRewardButton.SetActive(false);
            revivePanel.continueByDiamondButton.SetActive(true);
            revivePanel.continueButton.SetActive(false);
            PushEventButton.PushEvent(PushEventButton.PushEventType.ad_shouldshow.ToString(), new Dictionary<string, string> { { "p", "revive" } });
        }
        int progress = (int)(stageManager.stageProgressValue * 100);
        revivePanel.progressText.text = progress.ToString() + "%";
        revivePanel.gameObject.SetActive(true);
        float bestProgress = playerData.GetStageProgress(NowStageID.ToString());
        // Normal mode always asks about the checkpoint. In Endless the hint may mention a near
        // best (less than 15 points short, for example best 70 and now 62 gives 8%) or near
        // completion above 80%.
        if (StageManager.gameMode == GameMode.Normal)
        {
            revivePanel.hintText.text = SimpleLocalization.Instance.GetTextFixArabic("Continue from the last checkpoint?");
        }
        else if (bestProgress > progress && bestProgress - progress < 15f)
        {
            string hint = string.Format(SimpleLocalization.Instance.GetText("Need {0}% more to get New Best!"), bestProgress - progress);
            // Text built with string.Format from a raw translation is passed through ArabicFixer
            // only for Arabic. Fixed strings use GetTextFixArabic.
            revivePanel.hintText.text = (SimpleLocalization.Instance.Language == SystemLanguage.Arabic ? ArabicSupport.ArabicFixer.Fix(hint) : hint) + "\n" + SimpleLocalization.Instance.GetTextFixArabic("Continue from the last checkpoint?");
        }
        else if (progress > 80)
        {
            string hint = string.Format(SimpleLocalization.Instance.GetText("Need {0}% more to get 100% achievemnet"), 100 - progress);
            revivePanel.hintText.text = (SimpleLocalization.Instance.Language == SystemLanguage.Arabic ? ArabicSupport.ArabicFixer.Fix(hint) : hint) + "\n" + SimpleLocalization.Instance.GetTextFixArabic("Continue from the last checkpoint?");
        }
        else
        {
            revivePanel.hintText.text = SimpleLocalization.Instance.GetTextFixArabic("Continue from the last checkpoint?");
        }
        PushEventButton.PushEvent(PushEventButton.PushEventType.Show_206.ToString(), new Dictionary<string, string> { { "u", Instance.GetUserInfo }, { "sid", NowStageID.ToString() }, { "wt", playerData.ReviveWaitTime0425.ToString() } });
        uiManager.ShowPlayerItemPanelAndHideCrownItem();
        uiManager.UpdatePlayerItemPanelEnergyTextAndHideTimeCount(playerData.Energy);
    }

    public void CloseRevivePanel()
    {
        uiManager.revivePanel.gameObject.SetActive(false);
        Debug.Log("Close");
    }

    public void ShowPausePanelAndPasue()
    {
        if (stageManager.waitEndAnim)
        {
            return;
        }
        uiManager.pausePanel.gameObject.SetActive(true);
        uiManager.pausePanel.progressText.text = (int)(stageManager.stageProgressValue * 100) + "%";
        stageManager.Pasue();
        PushEventButton.PushEvent(PushEventButton.PushEventType.Show_Pause.ToString());
    }

    /// <summary>
    /// A free revive needs a token (or unlimited revives) and, when hearts are metered, a heart.
    /// Otherwise the matching purchase panel opens with the countdown stopped, and false is
    /// returned.
    /// </summary>
    public bool OnClickReviveAtRevivePanel()
    {
        if (playerData.Resurrection == 0 && ReviveIsExpiration)
        {
            ShowBuyRevivePanelAndStopRevivePanelTimeCount();
            return false;
        }
        if (playerData.Energy == 0 && HeartIsExpiration)
        {
            ShowBuyEnergyPanelAndStopRevivePanelTimeCount();
            return false;
        }
        ReviveAfterPlayAnim();
        return true;
    }

    /// <summary>
    /// A diamond revive costs 20 diamonds. With fewer, the buy-diamond panel opens instead.
    /// </summary>
    public bool OnClickReviveAtRevivePanelWithDiamond()
    {
        if (playerData.Diamond < 20)
        {
            uiManager.ShowBuyDiamondPanelAndStopRevivePanelTimeCount();
            return false;
        }
        ReviveAfterPlayAnimWithDiamond();
        return true;
    }

    public bool ShowReviveByDiamondButtonAtRevivePanel()
    {
        uiManager.revivePanel.continueByDiamondButton.gameObject.SetActive(true);
        uiManager.revivePanel.continueByRewardButton.gameObject.SetActive(false);
        uiManager.revivePanel.RePlay();
        string eventName = PushEventButton.PushEventType.Show_DiamondRevive.ToString();
        PushEventButton.PushEvent(eventName, new Dictionary<string, string> { { "p", NowStageID.ToString() }, { "u", GetUserInfo }, { "wt", playerData.ReviveWaitTime0425.ToString() } });
        return true;
    }

    /// <summary>
    /// Takes 20 diamonds and pauses the countdown. It spends a heart only when hearts are metered
    /// and one is left. It then revives without consuming a revive token.
    /// </summary>
    public void ReviveAfterPlayAnimWithDiamond() {
        UpdatePlayerDiamond(playerData.Diamond - 20);
        uiManager.revivePanel.Pause();
        if (HeartIsExpiration && playerData.Energy > 0)
        {
            ShowBlockUIRaycastPanel();
            UpdateEnergyUIAndSetEnergyReply(playerData.Energy - 1);
            actionQueue.PushNode(uiManager.GetEnergyDeductNode(true, () =>
            {
                Revive(false);
            }));
        }
        else
        {
            actionQueue.PushNode(new ActionQueue.Node().PushAction(_ =>
            {
                Revive(false);
                return true;
            }));
        }
    }

    /// <summary>
    /// 播放体力条消失并淡出动画后执行复活界面的复活逻辑
    /// </summary>
    public void ReviveAfterPlayAnim() {
        if (LogEnabled)
        {
            Debug.Log("ReviveAfterPlayAnim");
        }
        uiManager.revivePanel.Pause();
        if (HeartIsExpiration)
        {
            ShowBlockUIRaycastPanel();
            EnergyUP(-1);
            actionQueue.PushNode(uiManager.GetEnergyDeductNode(true, () =>
            {
                Revive();
            }));
        }
        else
        {
            Revive();
        }
    }

    /// <summary>
    /// Consumes a revive token only when asked to and when revives are not unlimited. It then
    /// releases the input block, revives the stage, resets the UI and counts the revive as another
    /// play toward interstitials.
    /// </summary>
    public void Revive(bool withRevive = true) {
        if (LogEnabled)
        {
            Debug.Log("Revive:" + withRevive);
        }
        if (withRevive && ReviveIsExpiration) {
            UpdateResurrectionAndUI(playerData.Resurrection - 1);
        }
        DisableBlockUIRaycastPanel();
        stageManager.Revive();
        uiManager.ResetPanelOnRevive();
        playerData.PlayerReviveCount++;
        playerData.PlayCount++;
        playerData.Count4Ins++;
    }

    #region 道具有效期
    /// <summary>
    /// Tick counts until which unlimited hearts, unlimited revives and ad removal last. They are
    /// loaded from PlayerData in TaskSetup and extended by the UpdateExpirationTime4* methods.
    /// </summary>
    public long ExpirationTime4Heart
    {
        get;
        private set;
    }

    public long ExpirationTime4Revive
    {
        get;
        private set;
    }

    public long ExpirationTime4Ad
    {
        get;
        private set;
    }

    /// <summary>
    /// True means hearts are metered: the player is not VIP and any unlimited-heart period has
    /// ended.
    /// </summary>
    public bool HeartIsExpiration
    {
        get { return !IsVIP() && DateTime.Now.Ticks > ExpirationTime4Heart; }
    }

    /// <summary>
    /// Returns whether the heart period has expired. While it runs, h holds total hours and may
    /// exceed 23; for example, 1 day 2 h 5 m gives h = 26 and m = 5. The ref values are left
    /// unchanged once expired.
    /// </summary>
    public bool GetHeartExpirationTimeCount(ref int h, ref int m, ref int s)
    {
        long now = DateTime.Now.Ticks;
        bool expired = now > ExpirationTime4Heart;
        if (!expired)
        {
            TimeSpan remain = TimeSpan.FromTicks(ExpirationTime4Heart - now);
            h = (int)remain.TotalHours;
            m = remain.Minutes;
            s = remain.Seconds;
        }
        return expired;
    }

    /// <summary>
    /// True when unlimited revives have ended. Unlike hearts, VIP does not affect this.
    /// </summary>
    public bool ReviveIsExpiration
    {
        get { return DateTime.Now.Ticks > ExpirationTime4Revive; }
    }

    public bool GetReviveExpirationTimeCount(ref int h, ref int m, ref int s)
    {
        long now = DateTime.Now.Ticks;
        bool expired = now > ExpirationTime4Revive;
        if (!expired)
        {
            TimeSpan remain = TimeSpan.FromTicks(ExpirationTime4Revive - now);
            h = (int)remain.TotalHours;
            m = remain.Minutes;
            s = remain.Seconds;
        }
        return expired;
    }

    /// <summary>
    /// True when any ad-free period has ended. CanPlayInsAd needs this.
    /// </summary>
    public bool AdIsExpiration
    {
        get { return DateTime.Now.Ticks > ExpirationTime4Ad; }
    }

    /// <summary>
    /// Extends unlimited hearts from the later of the saved expiry and now. An expired period
    /// restarts from now, while 3 hours left plus one day gives 27 hours. It also stops the refill
    /// timer and shows the unlimited icons.
    /// </summary>
    public void UpdateExpirationTime4Heart(long addtick)
    {
        long now = DateTime.Now.Ticks;
        long expiration = long.Parse(playerData.ExpirationTime4Heart);
        if (expiration < now)
        {
            expiration = now;
        }
        playerData.ExpirationTime4Heart = (expiration + addtick).ToString();
        ExpirationTime4Heart = expiration + addtick;
        Debug.Log("Heart:" + new DateTime(expiration + addtick));
        uiManager.playerItemPanel.ActiveEnergyUnlimitedIcon();
        energyReply.StopReply();
        uiManager.BuyPlayerItem.ShowEnergyUnlimited(true);
    }

    /// <summary>
    /// Editor helper that expires unlimited hearts in memory only; PlayerData keeps its stored
    /// value.
    /// </summary>
    [ContextMenu("ResetExpirationTime4Heart")]
    public void ResetExpirationTime4Heart()
    {
        ExpirationTime4Heart = new DateTime(2000, 1, 1).Ticks;
    }

    [ContextMenu("ResetExpirationTime4Revive")]
    public void ResetExpirationTime4Revive()
    {
        ExpirationTime4Revive = new DateTime(2000, 1, 1).Ticks;
    }

    /// <summary>
    /// Same extension rule as hearts, for unlimited revives, with the matching icons.
    /// </summary>
    public void UpdateExpirationTime4Revive(long addtick)
    {
        long now = DateTime.Now.Ticks;
        long expiration = long.Parse(playerData.ExpirationTime4Revive);
        if (expiration < now)
        {
            expiration = now;
        }
        playerData.ExpirationTime4Revive = (expiration + addtick).ToString();
        ExpirationTime4Revive = expiration + addtick;
        Debug.Log("Revive:" + new DateTime(expiration + addtick));
        uiManager.playerItemPanel.ActiveReviveUnlimitedIcon();
        uiManager.BuyPlayerItem.ShowReviveUnlimited(true);
    }

    /// <summary>
    /// Same extension rule for the ad-free period; no UI changes.
    /// </summary>
    public void UpdateExpirationTime4Ad(long addtick)
    {
        long now = DateTime.Now.Ticks;
        long expiration = long.Parse(playerData.ExpirationTime4Ad);
        if (expiration < now)
        {
            expiration = now;
        }
        playerData.ExpirationTime4Ad = (expiration + addtick).ToString();
        ExpirationTime4Ad = expiration + addtick;
        Debug.Log("Ad:" + new DateTime(expiration + addtick));
    }

    /// <summary>
    /// A package extends all three periods by the same span.
    /// </summary>
    public void UpdateItemPackageExpirationTime(TimeSpan addts)
    {
        long ticks = addts.Ticks;
        UpdateExpirationTime4Heart(ticks);
        UpdateExpirationTime4Revive(ticks);
        UpdateExpirationTime4Ad(ticks);
    }
    #endregion

    /// <summary>
    /// Keeps a single instance and makes sure the game starts from the Setup scene. It then creates
    /// PlayerData, restores settings and seeds stored timestamps and random groups. Instance is set
    /// last, so any early return leaves it unchanged.
    /// </summary>
    private void Awake()
    {
        inited = false;
        if (Instance != null)
        {
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }

        // Started from another scene, this instance loads Setup and skips all initialization here.
        if (SceneManager.GetActiveScene().name != "Setup") {
            //执行一次初始化方法
            SceneManager.LoadScene("Setup");
            return;
        }

        // Screens taller than 1920 pixels get a larger camera size of height / 384; for example,
        // 2340 gives 6.09375. Since 1920 / 384 is 5, the two branches meet at 1920.
        if (Screen.height > 1920)
        {
            orthographicSize = Screen.height / 384f;
        }
        else
        {
            orthographicSize = 5;
        }
        Camera.main.orthographicSize = orthographicSize;
        playerData = new GameObject("PlayerData").AddComponent<PlayerData>();
        _logEnabled = playerData.LogEnabled == 1;
        _PushEventLogEnabled = playerData.PushEventLogEnabled == 1;
        // Each launch counts as an open. IsFirstOpenGame and LoadMenu treat a count of 1 as the
        // first launch.
        playerData.OpenGameCount++;
        string value = playerData.InstallTime;
        if (value == string.Empty)
        {
            value = DateTime.Now.Ticks.ToString();
            playerData.InstallTime = value;
        }
        InstallTime = new DateTime(long.Parse(value));
        // Endless mode is forced on at every start.
        playerData.Endless = 1;
        StageManager.gameMode = GameMode.Endless;
        // "0" marks a never-set value. Seeding the day before install makes the first game over
        // start a fresh daily count.
        if (playerData.ChallengeFailedTime == "0")
        {
            ChallengeFailedTime = InstallTime.AddDays(-1);
            Debug.Log("ChallengeFailedTime:"+ ChallengeFailedTime+ "InstallTime.AddDays(-1):"+InstallTime.AddDays(-1));
        }

        if (playerData.GameOverPopButtonWhileDate == string.Empty)
        {
            GameOverPopButtonWhileDate = InstallTime.AddDays(-1);
        }

        // 0 means no group yet. The player is placed in the 90- or 120-second interstitial
        // interval group once, and the choice is stored.
        if (playerData.OldUserInsIntervalTime == 0)
        {
            int intervalGroup = UnityEngine.Random.Range(0, 2);
            Debug.Log(intervalGroup);
            playerData.OldUserInsIntervalTime = intervalGroup == 0 ? 90 : 120;
        }

        // -1 means unassigned. Range(1, 11) yields 1 to 10, so values 4 to 10 (7 of 10) store 1.
        if (playerData.InsMaxTimeEnabled == -1)
        {
            int v = UnityEngine.Random.Range(1, 11);
            playerData.InsMaxTimeEnabled = v > 3 ? 1 : 0;
        }
        // Re-checks the version info saved from a previous launch.
        CheckVID(playerData.VID2);
        
        // An empty stored language uses the system language. Otherwise the stored name is parsed
        // back into SystemLanguage.
        SimpleLocalization.setupLanguage = playerData.Language == string.Empty ? Application.systemLanguage : (SystemLanguage)Enum.Parse(typeof(SystemLanguage), playerData.Language);
        Instance = this;
        DontDestroyOnLoad(base.gameObject);
        RegisterEvents();
    }

    /// <summary>
    /// Registers the handlers that persist crown, progress and best diamond updates, and that merge
    /// a loaded save into local data. Registration happens once, from Awake of the surviving
    /// instance.
    /// </summary>
    private void RegisterEvents()
    {
        EventHandler.RegisterEvent<int, int, int, int>("UpdateProgressAndCrownAndCup", (_id, _progress, _crown, _cup) =>
        {
            playerData.SetCrown(_id.ToString(), _crown);
            playerData.SetStageProgress(_id.ToString(), _progress);
        });

        EventHandler.RegisterEvent<int, int>("UpdateStageTopDiamondUI", (_id, _diamond) =>
        {
            playerData.SetStageTopDiamond(_id.ToString(), _diamond);
        });

        // Merges a save dictionary keyed by field name plus stage id, such as "Crown" + id. Each
        // value is taken only when it parses and is higher than the local one, so merging never
        // lowers progress.
        EventHandler.RegisterEvent<Dictionary<string, string>>("OnSaveLoaded", (_dict) =>
        {
            if (LogEnabled)
            {
                Debug.Log("OnSaveLoaded Start");
            }
            string valueStr = string.Empty;
            int localValue = 0, value = 0;
            HashSet<int> updatedStage = new HashSet<int>();
            var stageDict = stageConfig.stagedic;
            int newCrownSum = 0, newCupSum = 0;
            foreach (var pair in stageDict)
            {
                localValue = pair.Value.gotCrownNum;
                int idInt = pair.Value.id;
                string idStr = idInt.ToString();
                // Stages without a Crown entry add nothing to newCrownSum. With an entry, the
                // higher of saved and local counts is added; for example, local 2 and saved 3
                // stores 3 and adds 3.
                if (_dict.TryGetValue("Crown" + idInt, out valueStr) && int.TryParse(valueStr, out value))
                {
                    if (value > localValue)
                    {
                        newCrownSum += value;
                        if (!updatedStage.Contains(idInt))
                        {
                            updatedStage.Add(idInt);
                        }
                        playerData.SetCrown(idStr, value);
                    }
                    else
                    {
                        newCrownSum += localValue;
                    }
                }

                localValue = playerData.GetTopScore(idStr);
                if (_dict.TryGetValue("TopScore" + idInt, out valueStr) && int.TryParse(valueStr, out value) && value > localValue)
                {
                    if (!updatedStage.Contains(idInt))
                    {
                        updatedStage.Add(idInt);
                    }
                    playerData.SetTopScore(idStr, value);
                }

                localValue = playerData.GetStageTopDiamond(idStr);
                if (_dict.TryGetValue("StageTopDiamond" + idInt, out valueStr) && int.TryParse(valueStr, out value) && value > localValue)
                {
                    if (!updatedStage.Contains(idInt))
                    {
                        updatedStage.Add(idInt);
                    }
                    playerData.SetStageTopDiamond(idStr, value);
                }

                localValue = playerData.GetStageUnlocked(idStr);
                if (_dict.TryGetValue("StageUnlocked" + idInt, out valueStr) && int.TryParse(valueStr, out value) && value > localValue)
                {
                    UnlockStageBySaveDataLoad(idInt);
                }

                localValue = playerData.GetStageProgress(idStr);
                if (_dict.TryGetValue("StageProgress" + idInt, out valueStr) && int.TryParse(valueStr, out value) && value > localValue)
                {
                    playerData.SetStageProgress(idStr, value);
                }

                localValue = playerData.GetStageProgress(idStr);
                if (_dict.TryGetValue("StageProgress" + idInt, out valueStr) && int.TryParse(valueStr, out value) && value > localValue)
                {
                    playerData.SetStageProgress(idStr, value);
                }
                localValue = playerData.GetCup(idStr);
                // The cup sum adds the saved value when it parses and the local value when it does
                // not. Stages without a Cup entry add nothing.
                if (_dict.TryGetValue("Cup" + idInt, out valueStr))
                {
                    if (int.TryParse(valueStr, out value))
                    {
                        newCupSum += value;
                        if (value > localValue)
                        {
                            playerData.SetCup(idStr, value);
                        }
                    }
                    else
                    {
                        newCupSum += localValue;
                    }
                }

                localValue = playerData.GetEndlessScore(idStr);
                if (_dict.TryGetValue("EndlessScore" + idInt, out valueStr) && int.TryParse(valueStr, out value) && value > localValue)
                {
                    playerData.SetEndlessScore(idStr, value);
                }
            }

            // Crown-unlock stages are unlocked once the merged crown sum reaches their
            // requirement.
            foreach (var pair in stageDict)
            {
                if(pair.Value.unlockType == Stage.UnlockType.Crown)
                {
                    if (newCrownSum >= pair.Value.unlockCrownNum && !pair.Value.unlocked)
                    {
                        UnlockStageBySaveDataLoad(pair.Value.id);
                    }
                }
            }

            // Changed stages are re-announced. The registered handlers write these values again
            // and other listeners can refresh their UI.
            foreach (var id in updatedStage)
            {
                EventHandler.ExecuteEvent("UpdateStageTopDiamondUI", id, playerData.GetStageTopDiamond(id.ToString()));
                EventHandler.ExecuteEvent("UpdateProgressAndCrownAndCup", id, playerData.GetStageProgress(id.ToString()), playerData.GetCrown(id.ToString()),playerData.GetCup(id.ToString()));
            }

            uiManager.UpdatePlayerItemPanelCrownText(newCrownSum);
            uiManager.playerItemPanel.UpdateCupText(newCupSum);
            // Skins bought with money are skipped here. Other skins owned in the save are unlocked
            // locally.
            foreach (var data in skinConfig.dataList)
            {
                if (data.buyType == SkinConfig.SkinBuyType.Money)
                {
                    continue;
                }
                localValue = playerData.GetSkin(data.name);
                if (_dict.TryGetValue("Skin" + data.name, out valueStr) && int.TryParse(valueStr, out value) && value > localValue)
                {
                    UnlockSkinBySaveData(data.newid.ToString());
                }
            }
            if (LogEnabled)
            {
                Debug.Log("OnSaveLoaded End");
            }
        });
    }

    private void Start()
    {
        // Only the surviving instance starts the logo and setup coroutines. A duplicate that Awake
        // destroyed, or an instance that redirected to Setup, does nothing.
        if(Instance == this)
        {
            StartCoroutine(TaskPlayLogoAnimation());
            StartCoroutine(TaskSetup());
        }
    }

    /// <summary>
    /// Startup order: wait for localization, start resource loading, build the UI, wait for the
    /// logo, then create the remaining managers. It then waits for resources, builds the menu data
    /// and loads Menu.
    /// </summary>
    private IEnumerator TaskSetup()
    {
        Debug.Log("开始初始化SimpleLocalization");
        while (!SimpleLocalization.Instance.IsLoad)
        {
            yield return null;
        }
        languageInited = true;
        Debug.Log("SimpleLocalization载入成功");
        // Cached texts follow future language changes and are filled once for the current
        // language.
        SimpleLocalization.Instance.AddListener(LocalizationCacheText.OnLanguageChange);
        LocalizationCacheText.OnLanguageChange(SimpleLocalization.Instance.Language);
        resourceManager = gameObject.AddComponent<ZENMETROResourceManager>();
        resourceManager.LoadAsyn(playerData);
        uiManager = Instantiate(ResourcesLoad<UIManager>("pfb_UIManager"));
        DontDestroyOnLoad(uiManager);
        uiManager.PreInit();
        messagePanelInited = true;
        while (logoPlaying)
        {
            yield return null;
        }
        DontDestroyOnLoad(playerData.gameObject);
        float startTime = Time.time;
        // Runs when IAP initialization completes. A missing product, receipt or subscription info
        // raises the cancel-subscription event; otherwise the subscription state decides between
        // cancelling and setting VIP.
        CodelessIAPStoreListener.OnInitializedAction += () =>
        {
            Product product = CodelessIAPStoreListener.Instance.GetProduct("7_day_vip");
            if (product != null && product.receipt != null)
            {
                SubscriptionManager subscriptionManager = new SubscriptionManager(product, null);
                SubscriptionInfo info = subscriptionManager.getSubscriptionInfo();
                if (info != null)
                {
                    if (info.isSubscribed() != Result.True || info.isExpired() != Result.False)
                    {
                        CancelVIP();
                    }
                    if (info.isSubscribed() == Result.True || info.isExpired() == Result.False)
                    {
                        playerData.VIP = 1;
                    }
                }
                else
                {
                    CancelVIP();
                }
            }
            else
            {
                CancelVIP();
            }
        };
        // The stored tick strings must parse as longs; an empty value would throw here.
        ExpirationTime4Ad = long.Parse(playerData.ExpirationTime4Ad);
        ExpirationTime4Heart = long.Parse(playerData.ExpirationTime4Heart);
        ExpirationTime4Revive = long.Parse(playerData.ExpirationTime4Revive);
        // The skin that CancelVIPUIRefresh selects is marked owned whenever it is selected.
        if (playerData.SelectedSkin == "Shining  Dot")
        {
            playerData.SetSkin(playerData.SelectedSkin, 1);
        }
        StageManager.stageColorConfig = ResourcesLoad<StageColorConfig>("StageColorConfig");
        backgroundLightGO = new GameObject("Light");
        backgroundLightGO.layer = LayerMask.NameToLayer("StageUI");
        StageManager.backgroundlight = backgroundLightGO.AddComponent<SpriteRenderer>();
        StageManager.backgroundlight.sprite = ResourcesLoad<Sprite>("Light");
        // The light scales with the camera size, so the default size of 5 gives scale 1. It sits
        // 10 units in front of the camera with sorting order -100 so it draws behind other
        // sprites.
        StageManager.backgroundlight.transform.localScale = new Vector3(orthographicSize / 5f, orthographicSize / 5f, 1);
        StageManager.backgroundlight.transform.SetParent(cacheMainCamera.transform);
        StageManager.backgroundlight.transform.localPosition = new Vector3(0, 0, 10);
        StageManager.backgroundlight.sortingOrder = -100;
        // The camera persists across scenes, which keeps cacheMainCamera and the light and combo
        // children parented to it valid.
        DontDestroyOnLoad(cacheMainCamera.transform);
        skinConfig = ResourcesLoad<SkinConfig>("SkinConfig");
        uiManager.Init(playerData, skinConfig.dataList);
        poolManager = new GameObject("PoolManager").AddComponent<PoolManager>();
        DontDestroyOnLoad(poolManager.gameObject);
        settingManager = uiManager.stageMenuPanel.settingPanel.GetComponent<SettingManager>();
        Application.targetFrameRate = 60;
        uiManager.LoadPanel.SetActive(true);
        uiManager.stageMenuPanel.gameObject.SetActive(false);
        uiManager.HidePlayerItemPanel();
        CloseHomePartcilSysytem();
        notiftcation = gameObject.AddComponent<NotificationTest>();
        notiftcation.playerData = playerData;
        energyReply = playerData.gameObject.AddComponent<EnergyReply>();
        energyReply.Init();
        Debug.Log("开始等待resourceManager载入完毕");
        // The menu data below reads stage config and clips, so it waits for the resource manager
        // to finish.
        while (resourceManager.isLoading)
        {
            yield return null;
        }
        Debug.Log("resourceManager载入完");
        uiManager.InitStageMenuHomePanel(playerData, stageConfig);
        InitGifts();
        // Menu colors start from the last music's stage.
        ChangeBGColor(stageConfig[playerData.LastMusicID].id);
        uiManager.stageMenuPanel.ChanggeTabColorFollowSceneColor(stageConfig[playerData.LastMusicID].StartColor);
        GameObject comboParent = new GameObject();
        comboParent.transform.parent = cacheMainCamera.transform;
        comboParent.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        comboEffects = Instantiate(ResourcesLoad<ComboEffects>("pfb_ComboEffects"), cacheMainCamera.transform);
        comboEffects.transform.SetParent(comboParent.transform);
        // The count toward the next interstitial starts at 0 on each launch.
        playerData.Count4Ins = 0;
        // Registered just before LoadMenu, so the Menu load is the first scene OnSceneLoaded
        // handles.
        SceneManager.sceneLoaded += OnSceneLoaded;
        Debug.Log("开始载入场景");
        StartCoroutine(LoadMenu(startTime));
        Vibration.Init();
        // The lambda reads the vibrate setting on every call, so changes apply without
        // re-registering.
        Vibration.enabled = () => playerData.Vibrate == 1;
    }

    /// <summary>
    /// 此方式要求startActivity 添加launch模式为single instance模式 因为重新点击桌面会与shortcut打开冲突
    /// </summary>
    public void CreateShortCut()
    {
        Debug.Log("CreateShortCut" + shortcut);
        if (shortcut && !Application.isEditor)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("creatShortCut");
            shortcut = false;
        }
    }

    /// <summary>
    /// Loads the Menu scene after setup. Activation waits until loading reaches 0.9 and at least
    /// 3.6 seconds have passed since TaskSetup's timer started. It then sets up first-launch
    /// guidance, returning-user and daily checks, IAP hooks, sign-in, preloads and notifications.
    /// </summary>
    IEnumerator LoadMenu(float startTime) {
        Debug.Log("LoadMenu");
        if (playerData.OpenGameCount == 1)
        {
            if (LogEnabled)
            {
                Debug.Log(" Set shortcut True");
            }
            shortcut = true;
        }
        if (onSetupFinish != null)
        {
            onSetupFinish.Invoke();
        }
        NowStageID = -1;

        AsyncOperation sceneAsysnc = SceneManager.LoadSceneAsync("Menu");

        sceneAsysnc.allowSceneActivation = false;

        while (sceneAsysnc.progress < 0.89999f || Time.time - startTime < 3.6) {
            yield return null;
        }
        bool firstOpenGame = playerData.OpenGameCount == 1;
        sceneAsysnc.allowSceneActivation = true;

        yield return new WaitUntil(()=>sceneAsysnc.isDone);

        InitPlayerItemPanel();

        if (!firstOpenGame)
        {
            uiManager.ShowPlayerItemPanelAndHideReviveItem();
        }

        bool showGuidePanel = false;
        // First launch queues the guide panel on popoutQueue. It stays queued until the panel is
        // closed in the menu, and the stage menu panel is not shown by this method.
        if (firstOpenGame)
        {
            showGuidePanel = true;
            bool show = false;
            GameObject guidePanel = null;
            popoutQueue.PushAction(deltaTime =>
            {
                if (!show)
                {
                    guidePanel = Instantiate(ResourcesLoad<GameObject>("pfb_GuidePanel"));
                    GameObject.DontDestroyOnLoad(guidePanel);
                    show = true;
                    return false;
                }
                return (gameState == GameState.Menu && menuSceneLoaded && !guidePanel.activeSelf);
            });
        }
        else
        {
            ShowStageMenuPanelCallByInit();
        }

        uiManager.LoadPanel.SetActive(false);
        // "0" means no login was recorded; the current time is saved. A gap of 8 or more whole
        // days, when the comeback reward was never given, flags the comeback panel.
        if (playerData.FinalLogTime == "0")
        {
            UpdateFinalLoginTime();
        }
        else if ((DateTime.Now - new DateTime(long.Parse(playerData.FinalLogTime))).Days >= 8 && playerData.OldUserBack == 0)
        {
            oldUserComeBack = true;
        }

        if(playerData.FocusTimes == string.Empty)
        {
            playerData.FocusTimes = DateTime.Now.Ticks.ToString();
        }

        if(playerData.PauseTimes == string.Empty)
        {
            playerData.PauseTimes = DateTime.Now.Ticks.ToString();
        }

        DateTime pauseTime = new DateTime(long.Parse(playerData.PauseTimes));
        DateTime now = DateTime.Now;

        b4OpenGameCount = true;
        PushEventButton.PushEvent(PushEventButton.PushEventType.Show_201.ToString(), new Dictionary<string, string> { { "u", GetUserInfo } });
        PushEventButton.PushOpenGameEvent("12");

        // From here on OnApplicationFocus does its login-time bookkeeping.
        inited = true;
        CodelessIAPStoreListener.OnInitializedAction += delegate
        {
            // The comeback panel shows the store's localized price once IAP is ready.
            ComebackPanelUnlockedStageButton.storePrice = CodelessIAPStoreListener.Instance.GetProduct("new_460diamonds").metadata.localizedPriceString;
            PushEventButton.PushEvent(PushEventButton.PushEventType.IAPInited.ToString());
        };
        CodelessIAPStoreListener.OnInitializeFailedAction += delegate
        {
            PushEventButton.PushEvent(PushEventButton.PushEventType.IAPInitFailed.ToString());
        };
        Instantiate(Instance.ResourcesLoad<GameObject>("IAP Listener"));

        // A login on a different day resets the daily counters.
        if (new DateTime(long.Parse(playerData.FinalLogTime)).Date != DateTime.Now.Date)
        {
            if (LogEnabled)
            {
                Debug.Log("[AdsManager]reset reward count");
            }
            playerData.DayCount++;
            MissionProssageUP("LoginReward", 1);
            playerData.RewardCount4Day = 0;
            playerData.ShouldShowVIPPanel = 1;
        }

        // A missing sign-in date is seeded two days before install, so it is earlier than any day
        // since install.
        if (playerData.FinalSignDateTime == string.Empty)
        {
            finalSignInTime = InstallTime.AddDays(-2d);
        }
        else
        {
            _finalSignInTime = new DateTime(long.Parse(playerData.FinalSignDateTime));
        }

        signInManager = Instantiate(ResourcesLoad<SignInManager>("pfb_DailyRewardCanvas"));
        DontDestroyOnLoad(signInManager.gameObject);
        // The sign-in manager reads and writes the sign-in count and date only through these
        // accessors. The date setter also persists the ticks.
        signInManager.Init(() => playerData.SignInCount,
            (int count) => { playerData.SignInCount = count; },
            () => finalSignInTime, (DateTime time) => { finalSignInTime = time; });

        resourceManager.PreLoadClip();

        // Menu music starts muted unless the BGM setting is 1.
        backgroundAudioSource.mute = !(playerData.BGM == 1);

        //Local Push 方案换成每次初始化都刷新策略
        notiftcation.EnergyPushLogic(true, DateTime.Now);

        // Missing push dates are seeded two days before install. DailyRewardPush parses
        // FinalSignPushDateTime as ticks, so it needs a value.
        if (playerData.FinalWelcomeDiamondDateTime == string.Empty)
        {
            playerData.FinalWelcomeDiamondDateTime = InstallTime.AddDays(-2d).Ticks.ToString();
        }

        if (playerData.FinalSignPushDateTime == string.Empty)
        {
            playerData.FinalSignPushDateTime = InstallTime.AddDays(-2d).Ticks.ToString();
        }

        if (playerData.LotteryTime == string.Empty)
        {
            playerData.LotteryTime = DateTime.Now.Ticks.ToString();
        }

        notiftcation.DailyRewardLogic(true, DateTime.Now, showGuidePanel);

        Instantiate(Resources.Load<AdLoadPanel>("pfb_AdLoadPanel")).Init();
    }
    #region OldUserBack

    /// <summary>
    /// Unlocks up to three locked diamond stages in list order, shows them in the comeback panel
    /// and counts the comeback. LoadMenu will not flag the player again while that count is
    /// nonzero.
    /// </summary>
    public void ShowOldUserComeBackPanel()
    {
        if(oldUserComebackPanel == null)
        {
            oldUserComebackPanel = Instantiate(Resources.Load<OldUserComebackPanel>("pfb_OldUserComeBackPanel"));
        }
        List<UnlockStageParam> unlockedStageList = new List<UnlockStageParam>();
        for (int i = 0; i != stageConfig.stageList.Count; i++)
        {
            var stage = stageConfig.stageList[i];
            if (stage.unlockType == Stage.UnlockType.Buy && !stage.unlocked)
            {
                unlockedStageList.Add(new UnlockStageParam { author = stage.author, id = stage.id, sprite = stage.stageimage, stageName = stage.stageName });
                UnlockStage(stage.id);
                if (unlockedStageList.Count >= 3)
                    break;
            }
        }
        oldUserComebackPanel.Show(unlockedStageList.ToArray());
        playerData.OldUserBack++;
    }

    /// <summary>
    /// Closing the comeback panel grants 750 diamonds and 15 hearts.
    /// </summary>
    public void CloseOldComebackPanel()
    {
        oldUserComebackPanel.gameObject.SetActive(false);
        DiamondUP(750);
        EnergyUP(15);
    }

    #endregion

    /// <summary>
    /// True while a stage scene is loaded or resumed. LoadStageScene, Continue and the Menu branch
    /// of OnSceneLoaded set it.
    /// </summary>
    public bool stageSceneLoaded { get; set; }
    /// <summary>
    /// 在非menuscene加载阶段的界面初始化
    /// </summary>
    public void ShowStageMenuPanelCallByInit()
    {
        ShowPlayerItemPanel();
        uiManager.stageMenuPanel.gameObject.SetActive(true);
        uiManager.stageMenuPanel.newHomePanel.gameObject.SetActive(true);
        uiManager.stageMenuPanel.newHomePanel.DelayCallOnScrollRectValueChange();
    }

    public void ShowRatePanel() {
        uiManager.ShowPraisePanel();
    }

    /// <summary>
    /// GM helper that reads the 15 language buttons from the settings panel and switches to the
    /// next one, cycling modulo 15.
    /// </summary>
    public void GMLanguage()
    {
        for(int i = 0; i<15;i++)
        {
            SystemLanguage language = settingManager.LanguagesPanel.transform.GetChild(0).GetChild(i).GetChild(0).GetComponent<LanguageChangeButton>().language;
            alllanguages.Add(language);
        }
        gmLanguageIndex++;
        ChangeLanguage(alllanguages[gmLanguageIndex % 15],null);
    }

    /// <summary>
    /// Shows the daily reward right away when network time is synced. Otherwise it waits for the
    /// time request: on success it shows the reward if the menu is open and nothing blocks it, or
    /// leaves the flag for the next menu visit; on failure it logs the reason.
    /// </summary>
    public void AddPopoutDailyRewardPanel()
    {
        if (NetTime.Instance.Sync)
        {
            signInManager.Show();
        }
        else
        {
            // A handler is added on each unsynced call, so repeated calls each react when the
            // request finishes.
            NetTime.Instance.onRequestFinish += (r,sync) =>
            {
                if (sync)
                {
                    if (gameState == GameState.Menu)
                    {
                        if (SignPanelShowAble())
                        {
                            showSignPanelOnMenuSceneLoaded = false;
                            uiManager.lotteryPanel.gameObject.SetActive(false);
                            signInManager.Show();
                        }
                        else
                        {
                            showSignPanelOnMenuSceneLoaded = true;
                        }
                    }
                    else
                    {
                        showSignPanelOnMenuSceneLoaded = true;
                    }
                }
                else
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.ClickDailyRewardFail.ToString(), new Dictionary<string, string> { { "r", r ? "用户改时间了" : "获取失败"} });
                }
            };
        }
    }
    /// <summary>
    /// True on the calendar date of install.
    /// </summary>
    public bool IsInstallDay
    {
        get {
            if (InstallTime.Date == DateTime.Now.Date)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Schedules the daily reward or music notification for the next 18:00. On the install day, an
    /// install after 14:00 pushes the first one to the next day. UniversalPush, set once the
    /// welcome panel has shown, switches today's message to music.
    /// </summary>
    public void DailyRewardPush()
    {
        DateTime now = DateTime.Now;

        DateTime targetDayExactTime = new DateTime(now.Year, now.Month, now.Day, 18, 0, 0);

        TimeSpan delayTime = TimeSpan.FromSeconds(0);

        string coin = "🎁";
        string point = "🎶";

        DateTime dt = new DateTime(long.Parse(playerData.FinalSignPushDateTime));

        if (dt.DayOfYear == now.DayOfYear || dt.Hour >= 18)
        {
            delayTime = new DateTime(now.Year, now.Month, now.Day) + TimeSpan.FromDays(1) + TimeSpan.FromHours(18) - now;
        }
        else
        {
            delayTime = targetDayExactTime - now;
        }

        // This choice sets the delay used below. On a normal day at 20:30, for example, the delay
        // is 21 h 30 m, to 18:00 the next day.
        if (IsInstallDay)
        {
            if (InstallTime.Hour < 14)
            {
                delayTime = targetDayExactTime - now;
            }
            else
            {
                delayTime = targetDayExactTime + TimeSpan.FromDays(1) - now;
            }
        }
        else
        {
            if (now.Hour < 18)
            {
                delayTime = targetDayExactTime - now;
            }
            else
            {
                delayTime = targetDayExactTime - now + TimeSpan.FromDays(1);
            }
        }
        DateTime nextPushDateTime = now + delayTime;
        Debug.Log("[LNPush]Now TimeOf Day：" + now + "\n[LNPush]Target TimeOfDay:" + targetDayExactTime + "\n[LNPush]Delay PushTime:" + delayTime + "\n[LNPush]push Welcome Back:  " + nextPushDateTime);

        string title = SimpleLocalization.Instance.GetText("Exclusive login reward for you");
        string desc = SimpleLocalization.Instance.GetText("Click to get now!");


        string musicTitle = SimpleLocalization.Instance.GetText("time_to_enjoy_the_music");
        string musicDes = SimpleLocalization.Instance.GetText("tap_tap_tap");

        string rewardTitle = SimpleLocalization.Instance.GetText("lucky_day");
        string rewardDes = SimpleLocalization.Instance.GetText("claim_your_rewards_now");

        // Welcome not seen today: an install before 14:00 repeats the reward daily from today at
        // 18:00. A later install sends a one-off reward and then a daily repeat; other days cancel
        // both notifications and schedule the daily repeat.
        if (playerData.UniversalPush == 0)
        {
            if (IsInstallDay)
            {
                if (InstallTime.Hour < 14)
                {
                    LocalNotification.SendRepeatingNotification(
                        "AndroidCallback",
                        "Reward",
                        NotificationTest.UniversalPushID,
                        delayTime,
                        TimeSpan.FromDays(1),
                        rewardTitle,
                        rewardDes,
                        new Color32(1, 1, 1, 1),
                        false,
                        false,
                        false,
                        "bigicon");
                }
                else
                {
                    if (delayTime.Days > 1)
                    {
                        delayTime -= TimeSpan.FromDays(1);
                    }
                    LocalNotification.SendNotification(
                   "AndroidCallback",
                   "Reward",
                   NotificationTest.UniversalPushID,
                   delayTime,
                   rewardTitle,
                   rewardDes,
                   new Color32(1, 1, 1, 1),
                   false,
                   false,
                   false,
                   "bigicon",
                   "boing");

                    if (now.Hour < 18)
                    {
                        delayTime = new DateTime(now.Year, now.Month, now.Day) + TimeSpan.FromHours(18) - now;
                    }

                    LocalNotification.SendRepeatingNotification(
                     "AndroidCallback",
                     "Reward",
                     NotificationTest.UniversalPushID,
                     delayTime,
                     TimeSpan.FromDays(1),
                     rewardTitle,
                     rewardDes,
                     new Color32(1, 1, 1, 1),
                     false,
                     false,
                     false,
                     "bigicon");
                }

            }
            else
            {
                LocalNotification.CancelNotification(NotificationTest.UniversalPushID);
                LocalNotification.CancelNotification(NotificationTest.MusicPushID);
                LocalNotification.SendRepeatingNotification(
                    "AndroidCallback",
                    "Reward",
                    NotificationTest.UniversalPushID,
                    delayTime,
                    TimeSpan.FromDays(1),
                    rewardTitle,
                    rewardDes,
                    new Color32(1, 1, 1, 1),
                    false,
                    false,
                    false,
                    "bigicon");
            }
        }

        // Welcome already seen: before 18:00, today's notification is usually the music message
        // (or the daily reward for a late install on install day). After 18:00 both are cancelled
        // and the daily reward repeats from tomorrow.
        if (playerData.UniversalPush == 1)
        {
            if (now.Hour < 18)
            {
                delayTime = targetDayExactTime - now;
                if (IsInstallDay)
                {
                    if (InstallTime.Hour >= 14)
                    {
                        delayTime = targetDayExactTime - now;

                        LocalNotification.SendRepeatingNotification(
                       "AndroidCallback",
                       "Reward",
                       NotificationTest.UniversalPushID,
                       delayTime,
                       TimeSpan.FromDays(1),
                       rewardTitle,
                       rewardDes,
                       new Color32(1, 1, 1, 1),
                       false,
                       false,
                       false,
                       "bigicon");
                    }
                    else
                    {
                        delayTime = targetDayExactTime - now;

                        LocalNotification.SendNotification(
                        "AndroidCallback",
                       "Music",
                       NotificationTest.UniversalPushID,
                       delayTime,
                       musicTitle,
                       musicDes,
                       new Color32(1, 1, 1, 1),
                       false,
                       false,
                       false,
                       "bigicon");
                    }
                }
                else
                {
                    LocalNotification.SendNotification(
                         "AndroidCallback",
                      "Music",
                      NotificationTest.UniversalPushID,
                      delayTime,
                      musicTitle,
                      musicDes,
                      new Color32(1, 1, 1, 1),
                      false,
                      false,
                      false,
                      "bigicon");
                }

            }
            else
            {
                LocalNotification.CancelNotification(NotificationTest.UniversalPushID);
                LocalNotification.CancelNotification(NotificationTest.MusicPushID);
                LocalNotification.SendRepeatingNotification(
                    "AndroidCallback",
                    "Reward",
                    NotificationTest.UniversalPushID,
                    delayTime,
                    TimeSpan.FromDays(1),
                    rewardTitle,
                    rewardDes,
                    new Color32(1, 1, 1, 1),
                    false,
                    false,
                    false,
                    "bigicon");
            }
        }
    }
    #region 押注部分

    #endregion

    /// <summary>
    /// Keeps the welcome panel from being queued twice. It is cleared when the panel closes.
    /// </summary>
    private bool welcomePanelInPopoutList;
    /// <summary>
    /// Queues the welcome panel on popoutQueue. It opens once the Menu scene is loaded and finishes
    /// when the panel is closed.
    /// </summary>
    public void AddPopoutWelcomePanel()
    {
        if (welcomePanelInPopoutList)
        {
            return;
        }

        if (LogEnabled)
        {
            Debug.Log("AddPopoutWelcomePanel");
        }
        bool show = false;
        welcomePanelInPopoutList = true;
        popoutQueue.PushAction(deltaTime =>
        {
            if (!show)
            {
                if (menuSceneLoaded && gameState == GameState.Menu)
                {
                    ShowWelcomeBackPanel();
                    show = true;
                    Debug.Log("[Popout] WelcomePanel Open");
                }
                return false;
            }
            // If ShowWelcomeBackPanel showed nothing, the panel is inactive, so the next poll ends
            // the step straight away.
            if (!uiManager.welcomeBackPanel.gameObject.activeSelf)
            {
                welcomePanelInPopoutList = false;
                Debug.Log("[Popout] WelcomePanel Close");
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Shows the welcome panel only once per day: Welcome becomes 1 until LotteryTimeReset clears
    /// it. Setting UniversalPush changes which notification DailyRewardPush schedules.
    /// </summary>
    public void ShowWelcomeBackPanel()
    {
        if (playerData.Welcome == 0)
        {
            uiManager.welcomeBackPanel.gameObject.SetActive(true);
            uiManager.welcomeBackPanel.Receive.gameObject.SetActive(true);
            uiManager.welcomeBackPanel.pushEventButton.gameObject.SetActive(false);
            uiManager.welcomeBackPanel.Top.text = SimpleLocalization.Instance.GetTextFixArabic("Check Your Daily Reward");
            playerData.Welcome = 1;
            playerData.UniversalPush = 1;
        }
    }

    #region 押注类面板
    #endregion

    #region vipPanel
    /// <summary>
    /// Each ShowAble check blocks on the comeback, unlock and praise panels. Sign-in also blocks on
    /// the VIP panel; the lottery additionally on sign-in; the welcome panel additionally on the
    /// lottery. VIPPanelShowAble does not check the VIP panel itself.
    /// </summary>
    public bool WelcomeBackPanelShowAble()
    {
        if (oldUserComebackPanel == null || !oldUserComebackPanel.gameObject.activeSelf)
        {
            if (!uiManager.UnlockStagePanelIsDisplay() && !uiManager.PraisePanelIsDisplay() && !signInManager.IsDisplay() && !uiManager.lotteryPanel.IsDisplay())
            {
                if (!uiManager.VIPPanel.IsDisplay())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool LotteryPanelShowAble()
    {
        if (oldUserComebackPanel == null || !oldUserComebackPanel.gameObject.activeSelf)
        {
            if (!uiManager.UnlockStagePanelIsDisplay() && !uiManager.PraisePanelIsDisplay() && !signInManager.IsDisplay())
            {
                if (!uiManager.VIPPanel.IsDisplay())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool SignPanelShowAble()
    {
        if (oldUserComebackPanel == null || !oldUserComebackPanel.gameObject.activeSelf)
        {
            if (!uiManager.UnlockStagePanelIsDisplay() && !uiManager.PraisePanelIsDisplay())
            {
                if (!uiManager.VIPPanel.IsDisplay())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool VIPPanelShowAble()
    {
        if (oldUserComebackPanel == null || !oldUserComebackPanel.gameObject.activeSelf)
        {
            if (!uiManager.UnlockStagePanelIsDisplay() && !uiManager.PraisePanelIsDisplay())
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Marks the player as having rated, which stops TryShowPraisePanel, and opens the store page
    /// with Application.OpenURL.
    /// </summary>
    public void OnClickPraisePanelRate()
    {
        playerData.Praised = 1;
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.ixrolio.dancing.music.rhythm.handspeed");
    }

    /// <summary>
    /// One-shot listener on onMenuSceneLoaded. It unlocks every locked crown stage whose
    /// requirement the crown total now meets, preloads the clips of the next level and logs the
    /// level-up.
    /// </summary>
    private void TryUnlockStageWithCrown()
    {
        Transform stageButtonNodeTransf = uiManager.stageMenuPanel.stageButtonParentNode;
        int crownSum = GetAllCrown();
        var stages = stageConfig.stageList;

        List<UnlockStageParam> paramList = new List<UnlockStageParam>();

        foreach (Stage item in stages)
        {
            if (item.unlockType == Stage.UnlockType.Crown && playerData.GetStageUnlocked(item.id.ToString()) == 0 && item.unlockCrownNum <= crownSum)
            {
                paramList.Add(new UnlockStageParam { id = item.id, stageName = item.stageName, author = item.author, sprite = item.stageimage });
            }
        }
        if (paramList.Count != 0)
        {
            // The level of the first newly unlocked stage is used for both the panel event and the
            // preload of level lv + 1.
            int lv = stageConfig[paramList[0].id].lv;
            UnlockStageAndShowUnlockPanel(paramList.ToArray(), lv);
            var lvStages = stageConfig.GetStageByLv(lv + 1);
            foreach (var s in lvStages)
            {
                ZENMETROResourceManager.preLoadStageList.Add(s);
            }
            resourceManager.PreLoadClip();
            PushEventButton.PushEvent("levelup", new Dictionary<string, string> { { "u", GetUserInfo }, { "l", lv.ToString() } });
        }
        onMenuSceneLoaded.RemoveListener(TryUnlockStageWithCrown);
    }

    /// <summary>
    /// Buys a stage with diamonds without entering it. It plays the unlock sound, logs the purchase
    /// and starts downloading the clip if needed. If the wallet is short, the buy-diamond panel
    /// opens.
    /// </summary>
    public void TryBuyStageWithDiamond(int stageID, bool rec)
    {
        Stage stage = stageConfig[stageID];

        if (playerData.Diamond >= stage.unlockDiamondNum)
        {
            UpdatePlayerDiamond(playerData.Diamond - stage.unlockDiamondNum);
            UnlockStage(stageID);
            poolManager.audioSourcePool.Allocate().PlayOnce(resourceManager.GetClip("Lock"));
            PushEventButton.PushEvent(stageID.ToString(), "410", string.Empty, "UnlockMusic");
            if (rec)
            {
                string eventName = PushEventButton.PushEventType.Rec_Unlock.ToString();
                PushEventButton.PushEvent(eventName, new Dictionary<string, string> { { "u", Facade.Instance.GetUserInfo }, { "sid", stageID.ToString() } });
            }
            if (resourceManager.GetClip(stage.clipName) == null)
            {
                resourceManager.LoadClipResAsyn(stage.clipName, null, null, null, LoadActionMode.None,"OTHER");
            }
        }
        else
        {
            ShowBuyDiamondPanel();
        }
    }


    public bool IsVIP()
    {
        return playerData.VIP == 1;
    }

    /// <summary>
    /// Only raises the "CancelSubscription" event; the state change happens in CancelVIPUIRefresh.
    /// </summary>
    public void CancelVIP()
    {
        EventHandler.ExecuteEvent("CancelSubscription");
    }

    /// <summary>
    /// Undoes the VIP bonuses. Hearts return to the count saved when VIP started, and the 70 bonus
    /// revives are removed down to a floor of 0 (100 becomes 30, 50 becomes 0). The default skin is
    /// selected again and the VIP skin is locked.
    /// </summary>
    public void CancelVIPUIRefresh()
    {
        if (playerData.VIP == 1)
        {
            playerData.Energy = playerData.VIPEnergys;
            if (playerData.Resurrection >= 70)
            {
                playerData.Resurrection -= 70;
            }
            else
            {
                playerData.Resurrection = 0;
            }
        }
        UpdateResurrectionAndUI(playerData.Resurrection);
        playerData.VIP = 0;
        playerData.SelectedSkin = "Shining  Dot";
        ResetSelectSkinUI();
        playerData.VIPRemoveAds = 0;
        LockSkinByVIP("10");
        if (!HeartIsExpiration)
        {
            uiManager.playerItemPanel.ActiveEnergyUnlimitedIcon();
        }
        else
        {
            UpdateEnergyUIAndSetEnergyReply(playerData.Energy);
        }
    }

    /// <summary>
    /// Grants VIP and saves the current hearts so CancelVIPUIRefresh can restore them. It also adds
    /// 70 revives, removes ads, shows the unlimited-energy icon and unlocks the VIP skin.
    /// </summary>
    public void ShowVIPGETPanel()
    {
        playerData.VIP = 1;
        playerData.VIPEnergys = playerData.Energy;
        uiManager.VIPGETPanel.gameObject.SetActive(true);
        uiManager.VIPPanel.gameObject.SetActive(false);
        playerData.VIPRemoveAds = 1;
        ReviveUP(70);
        uiManager.playerItemPanel.ActiveEnergyUnlimitedIcon();
        EventHandler.ExecuteEvent("Subscription");
        UnlockSkinSuccess("10");
        PushEventButton.PushEvent(PushEventButton.PushEventType.Subscription_success.ToString(), new Dictionary<string, string> { { "u", Facade.Instance.GetUserInfo } });
    }

    /// <summary>
    /// Does nothing for VIP players. With ison it is an automatic pop-up that counts against the
    /// daily limit: the third one of a day sets ShouldShowVIPPanel to 0 until the daily reset.
    /// </summary>
    public void ShowVipPanel(bool ison, int flag, string btnName)
    {
        if (playerData.VIP == 1)
        {
            return;
        }
        uiManager.VIPPanel.gameObject.SetActive(true);
        uiManager.VIPPanel.toggle.gameObject.SetActive(ison);
        uiManager.VIPPanel.PushShowEvent(flag,btnName);
        if (ison)
        {
            playerData.PopVIPPanel1Day++;
            if (playerData.PopVIPPanel1Day >= 3)
                playerData.ShouldShowVIPPanel = 0;
        }
    }
    #endregion

    /// <summary>
    /// 独立，只处理与界面相关的方法
    /// </summary>
    /// <param name="value"></param>
    private void UpdatePlayerDiamond(int value)
    {
        playerData.Diamond = value;
        uiManager.UpdatePlayerItemPanelDiamondText(playerData.Diamond);
    }

    public void CloseVipGetPanel()
    {
        uiManager.VIPGETPanel.gameObject.SetActive(false);
        uiManager.playerItemPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Nothing advances while an ad is playing, so queued animations and pop-ups resume afterwards.
    /// Each frame ticks both main queues, then every extra queue.
    /// </summary>
    private void Update()
    {
        if (AdsManager.Instance.playing)
        {
            return;
        }
        actionQueue.Update();
        popoutQueue.Update();
        for (int i = 0; i != syncActionQueque.Count; i++)
        {
            syncActionQueque[i].Update();
            if (syncActionQueque[i].finished)
            {
                // After a removal the index steps back so the next queue, now at the same index,
                // is not skipped.
                syncActionQueque.RemoveAt(i);
                i -= 1;
            }
        }
        //try listen部分的逻辑控制
        if (tryListenSource.isPlaying && tryListenSource.time + 0.1 >= menuSceneClipLen + menuSceneClipStartTime)
        {
            tryListenSource.time = menuSceneClipStartTime;
        }
    }
    private string logpath = string.Empty;
    /// <summary>
    /// Creates a "Loca" folder next to the data path and writes a log.txt there, only when the file
    /// does not exist yet.
    /// </summary>
    public void CreateLog()
    {
        logpath = Application.dataPath + "/../Loca";
        if (!System.IO.Directory.Exists(logpath))
        {
            System.IO.Directory.CreateDirectory(logpath);
        }
        if (!System.IO.File.Exists(logpath+ "/log.txt"))
        {
            System.IO.FileStream fs = new System.IO.FileStream(logpath + "/log.txt", System.IO.FileMode.Create, System.IO.FileAccess.Write);
            System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, System.Text.Encoding.UTF8);
            sw.WriteLine("123");
            sw.Close();
            fs.Close();
        }
    }

    /// <summary>
    /// Runs the one-shot subscribers, then clears the event so each runs a single time.
    /// </summary>
    private void LateUpdate()
    {
        if (lateUpdateOnceAction != null)
        {
            lateUpdateOnceAction();
            lateUpdateOnceAction = null;
        }
    }

    /// <summary>
    /// Time focus was last lost. Used to decide whether returning to the app counts as a new open.
    /// </summary>
    private DateTime outFocusTime = DateTime.Now;
    /// <summary>
    /// Focus changes drive day rollover, login-time tracking and pausing. DayReset runs on every
    /// focus gain, even before setup finishes; the rest waits until inited.
    /// </summary>
    void OnApplicationFocus(bool focus) {
		
        if (focus)
        {
            DayReset();
        }
        if (!focus)
        {
            outFocusTime = DateTime.Now;
        }

        if (!inited) {
            return;
        }
        // Losing focus saves the login time. Regaining it on a new calendar date resets the daily
        // counters and VIP pop-up allowance, as LoadMenu does at startup.
        if (!focus)
        {
            UpdateFinalLoginTime();
        }
        else if (new DateTime(long.Parse(playerData.FinalLogTime)).Date != DateTime.Now.Date)
        {
            if (LogEnabled)
            {
                Debug.Log("[AdsManager]reset reward count");
            }
            playerData.DayCount++;
            MissionProssageUP("LoginReward", 1);
            playerData.RewardCount4Day = 0;
            playerData.PopVIPPanel1Day = 0;
            playerData.ShouldShowVIPPanel = 1;
        }
        else
        {
            if (LogEnabled)
            {
                Debug.Log("[FinalLogTime]：" + new DateTime(long.Parse(playerData.FinalLogTime)));
            }
        }
        Debug.Log("OnApplicationFocus:" + focus);
        if (gameState == GameState.Play && stageManager != null)
        {
            // Losing focus mid-run opens the pause panel, unless the stage is disabled or already
            // in its end animation.
            if (!focus && stageManager.enabled && !stageManager.waitEndAnim)
            {
                ShowPausePanelAndPasue();
            }
        }
        if (LogEnabled)
        {
            Debug.Log("CheckFinalLogTime");
        }
        // After LoadMenu, coming back after more than 5 minutes away counts as another game open.
        if (focus &&b4OpenGameCount)
        {
            if ((DateTime.Now - outFocusTime).TotalMinutes > 5)
            {
                playerData.OpenGameCount++;
                DateTime now = DateTime.Now;
                Debug.Log("Save FinalLogTime:" + now);
            }
        }
        if (LogEnabled)
        {
            Debug.Log("OnApplicationFocusFinish");
        }
    }

    /// <summary>
    /// Saves now as the last login. LoadMenu and OnApplicationFocus compare against it.
    /// </summary>
    public void UpdateFinalLoginTime()
    {
        playerData.FinalLogTime = DateTime.Now.Ticks.ToString();
        if (LogEnabled)
        {
            Debug.Log("[FinalLogTime]：" + new DateTime(long.Parse(playerData.FinalLogTime)));
        }
    }

    public void CallPushEnergyLogic()
    {
        notiftcation.EnergyPushLogic(false, DateTime.Now);
    }
    #region GM调试部分

    /// <summary>
    /// GM helper that marks every stage unlocked in PlayerData; the message asks for a restart to
    /// show it.
    /// </summary>
    public void GMFuncUnlockAllStage()
    {
        foreach (Stage stage in stageConfig.stageList)
        {
            playerData.SetStageUnlocked(stage.id.ToString(), 1);
        }
        ShowMessagePanel("已经解锁全部歌曲 请重启", false, true, 3f);
    }

    /// <summary>
    /// GM helper that unlocks non-diamond stages and spreads count crowns over them in list order,
    /// filling each up to Stage.crownMaxNum. For example, a maximum of 3 and a count of 7 gives 3,
    /// 3 and 1.
    /// </summary>
    public void GMFuncGetCrown(int count)
    {
        ShowMessagePanel("已经更新皇冠数: " + count + " 请重启", false, true, 3f);
        foreach (Stage stage in stageConfig.stageList)
        {
            if (stage.unlockType == Stage.UnlockType.Buy) continue;
            if (!stage.unlocked)
            {
                playerData.SetStageUnlocked(stage.id.ToString(), 1);
            }
            if (count > Stage.crownMaxNum)
            {
                playerData.SetCrown(stage.id.ToString(), Stage.crownMaxNum);
                count -= Stage.crownMaxNum;
            }
            else
            {
                playerData.SetCrown(stage.id.ToString(), count);
                break;
            }
        }

    }
    #endregion


    #region 购买

    /// <summary>
    /// Purchase completion handlers. Each forwards the bought amount or duration to the store
    /// panel, which applies it.
    /// </summary>
    public void OnBuyHeartFinish(int count)
    {
        uiManager.BuyPlayerItem.OnBuyEnergyFinish(count);
    }
    public void OnBuyHeartDayFinish(int day)
    {
        uiManager.BuyPlayerItem.OnBuyEnergyDayFinsih(day);
    }

    public void OnBuyDiamondFinish(int count)
    {
        uiManager.BuyPlayerItem.OnBuDiamondFinish(count);
    }


    public void OnBuyInfinteReviveFinish(float h)
    {
        uiManager.BuyPlayerItem.OnBuyInfinteReviveFinish(h);
    }

    public void OnBuyReviveFinish(int cout)
    {
        uiManager.BuyPlayerItem.OnBuyReviveFinish(cout);
    }

    #endregion
    #endregion

    /// <summary>
    /// Menu and Play select the branch OnSceneLoaded takes and gate menu music and combo handling.
    /// </summary>
    public enum GameState { Menu, Play }
}

/*
 * Central hub for the game's UI. PreInit and Init load each panel prefab through
 * Facade.ResourcesLoad, instantiate it and mark it to survive scene loads; the rest of the class
 * forwards show, hide and update calls to those instances. Several methods keep panels in step,
 * either by pushing one count to every display that shows it or by switching a fixed set of panels
 * on and off at stage transitions. Most members dereference fields that Init assigns, and the
 * message methods use the panel PreInit creates, so those calls expect the matching setup to have
 * run first.
 */
using Facebook.Unity;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Action = System.Action;
using Random = UnityEngine.Random;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Child named Root of this object, found in Init.
    /// </summary>
    private Transform root;
    public GameOverPanel gameOverPanel;
    public GameObject stagePlayerListenerPanel;
    public GameObject LoadPanel;

    /// <summary>
    /// Several serialized fields here, including this one, are overwritten by the instances PreInit
    /// or Init create, so any Inspector reference is replaced at setup.
    /// </summary>
    [SerializeField]
    public LoadStagePanel loadStagePanel;

    [SerializeField]
    public PlayerItemPanel playerItemPanel;

    public StagePlayerPanel stagePlayerPanel;
    public StageTransitionAnim stageTransitionAnimPanel;
    public PausePanel pausePanel;
    public RevivePanel revivePanel;

    [SerializeField]
    public GameObject continueWherePlayerInputPanel;
    
    public StartByWaitPlayerInputPanel startByWaitPlayerInputPanel;
    public StageMenuPanel stageMenuPanel;
    public WelcomeBackPanel welcomeBackPanel;
    public GameObject infiniteRevivePopupPanel;
    public GameObject removeAdpopupPanel;
    [SerializeField]
    private StorePanel storePanel;
    [SerializeField]
    public CongratulationPanel congratulationPanel;
    [SerializeField]
    private DoubleRewardPanel doubleRewardPanel;
    [SerializeField]
    private UnlockStagePanel unlockStagePanel;
    [SerializeField]
    public BuyPlayerItemManger BuyPlayerItem;
    [SerializeField]
    public GameObject UIFlower;
    [SerializeField]
    public GameObject Stars;
    [SerializeField]
    public GameObject StarsRain;
    [SerializeField]
    public GameObject baoxiang;
    [SerializeField]
    public GameObject StartsEndless;
    [SerializeField]
    public GameObject PlayerSkin1;
    [SerializeField]
    public GameObject PlayerSkin2;
    [SerializeField]
    public GameObject stageUpdateCanvasPanel;
    [SerializeField]
    public LotteryPanel lotteryPanel;
    [SerializeField]
    public GetGiftPanel getGiftPanel;
    [SerializeField]
    public GameObject lottery2Panel;
    [SerializeField]
    public VIPPanel VIPPanel;
    [SerializeField]
    public VIPSuccessPanel VIPGETPanel;
    [SerializeField]
    public BlockRaycastPanel allRaycastBlockCanvas;
    [SerializeField]
    public MessagePanel messagePanel;
    [SerializeField]
    public AnimElementPanel animElementPanel;

    /// <summary>
    /// Created lazily from pfb_PraisePanel on the first ShowPraisePanel call; the flag below, not a
    /// null check, records whether that has happened.
    /// </summary>
    [SerializeField]
    private PraisePanel praisePanel;
    private bool praisePanelInited = false;
    public void ShowPraisePanel()
    {
        if (praisePanelInited == false)
        {
            praisePanel = Instantiate(Facade.Instance.ResourcesLoad<PraisePanel>("pfb_PraisePanel"));
            praisePanelInited = true;
        }
        praisePanel.Show();
    }

    public bool PraisePanelIsDisplay()
    {
        // The && short-circuits on the flag, so IsDisplay is never called while the flag is still
        // false.
        return praisePanelInited && praisePanel.IsDisplay();
    }

    /// <summary>
    /// Thin wrappers over loadStagePanel; UpdateLoadStagePanel passes progress unchanged to its
    /// text update.
    /// </summary>
    public void ShowLoadStagePanel()  { loadStagePanel.Show(); }
    public void HideLoadStagePanel()  { loadStagePanel.Hide(); }
    public void HideLoadStageBackButton() { loadStagePanel.HideQuitButton(); }
    public void UpdateLoadStagePanel(int progress) {loadStagePanel.UpdateLoadingProgressText(progress);}
    public void ShowLoadStagePanelQuitButton() { loadStagePanel.ShowQuitButton(); }
    /// <summary>
    /// Each read goes back to the buy panel's anchor transforms, so the positions reflect where
    /// those anchors are at that moment.
    /// </summary>
    public Vector3 GetBuyPanelFreeDiamondPos => BuyPlayerItem.freeDiamondPos.position;
    public Vector3 GetBuyPanelFreeEnergyPos => BuyPlayerItem.freeEnergyPos.position;
    public Vector3 GetBuyPanelFreeRevivePos => BuyPlayerItem.freeRevivePos.position;

    /// <summary>
    /// A toast goes through ShowToast and stays for keepTime seconds, 3 by default, and
    /// showCloseButton is ignored; otherwise Show is used with the close-button flag and keepTime
    /// is ignored.
    /// </summary>
    public void ShowMessageCanvas(string text, bool showCloseButton, bool toast, float keepTime=3f)
    {
        if (toast)
        {
            messagePanel.ShowToast(text,keepTime);
        }
        else
        {
            messagePanel.Show(text, showCloseButton);
        }
    }   

    /// <summary>
    /// Deactivates the message panel's GameObject directly, whether it was opened as a toast or
    /// not.
    /// </summary>
    public void HideMessageCanvas()
    {
        messagePanel.gameObject.SetActive(false);
    }

    public Vector3 playerItemPanelDiamondPos => playerItemPanel.diamondTextPosition;
    public Transform playerItemPanelDiamondImageTransf => playerItemPanel.diamondImageTransf;
    public Transform playerItemPanelReviveTrans =>playerItemPanel.reviveTransf;
    public Transform playerItemPanelEnergyTransf => playerItemPanel.energyTransf;

    /// <summary>
    /// Pauses the revive countdown and subscribes revivePanel.ContinuePlay to
    /// BuyPlayerItem.onCloseAction before opening the energy shop, so the countdown resumes when
    /// the shop raises that action. The next two methods do the same for the revive and diamond
    /// shops, and each call adds the handler again.
    /// </summary>
    public void ShowBuyEnergyPanelAndStopRevivePanelTimeCount()
    {
        BuyPlayerItem.onCloseAction += revivePanel.ContinuePlay;
        revivePanel.Pause();

        BuyPlayerItem.ShowBuyEnergyPanel();
    }
    public void ShowBuyRevivePanelAndStopRevivePanelTimeCount()
    {
        BuyPlayerItem.onCloseAction += revivePanel.ContinuePlay;
        revivePanel.Pause();

        BuyPlayerItem.ShowBuyRevivePanel();
    }
    public void ShowBuyDiamondPanelAndStopRevivePanelTimeCount()
    {
        BuyPlayerItem.onCloseAction += revivePanel.ContinuePlay;
        revivePanel.Pause();

        BuyPlayerItem.ShowBuyDiamondPanel();
    }
    /// <summary>
    /// Outside the revive flow the shop opens together with the player item bar, with its crown
    /// item hidden.
    /// </summary>
    public void ShowBuyEnergyPanel() 
    {
        BuyPlayerItem.ShowBuyEnergyPanel();
        ShowPlayerItemPanelAndHideCrownItem();
    }
    public void ShowBuyRevivePanel() 
    { 
        BuyPlayerItem.ShowBuyRevivePanel(); 
        ShowPlayerItemPanelAndHideCrownItem();
    }
    public void ShowBuyDiamondPanel() 
    { 
        BuyPlayerItem.ShowBuyDiamondPanel(); 
        ShowPlayerItemPanelAndHideCrownItem(); 
    }
    /// <summary>
    /// The item bar comes back, with its revive item hidden, only while Facade reports the Play
    /// state; in any other state it is left as it was.
    /// </summary>
    public void CloseBuyItemPanel() 
    { 
        BuyPlayerItem.CloseBuyItemPanel();

        if (Facade.Instance.gameState == Facade.GameState.Play)
        {
            ShowPlayerItemPanelAndHideReviveItem();
        }
    }
    /// <summary>
    /// Hides the revive panel and the item bar, then shows the panel that waits for player input to
    /// continue.
    /// </summary>
    public void ResetPanelOnRevive()
    {
        revivePanel.gameObject.SetActive(false);
        HidePlayerItemPanel();

        continueWherePlayerInputPanel.SetActive(true);
    }
    /// <summary>
    /// Builds the heart animation for spending energy. heart4Deduct moves from the item bar's
    /// energy position to one world unit below it over 0.5, while a white gradient takes its alpha
    /// from 1 at the start to 0 at the end. Both update delegates go onto one ActionQueue.Node that
    /// is returned; disableOnAnimEnd and endAction are passed to the move only.
    /// </summary>
    public ActionQueue.Node GetEnergyDeductNode(bool disableOnAnimEnd, Action endAction)
    {
        MoveAction moveAction = new MoveAction();
        
        Vector3 position = playerItemPanel.energyPosition;

        moveAction.Init(animElementPanel.heart4Deduct.transform,0.5f,position,position-Vector3.up*1, disableOnAnimEnd,endAction, true, 0f);
        Gradient gradient = new Gradient
        {
            alphaKeys = new[] { new GradientAlphaKey(1, 0f), new GradientAlphaKey(0, 1f) }
            , colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) }
        };
        return new ActionQueue.Node()
            .PushAction(moveAction.Update)
            .PushAction(new ImageColorAction(animElementPanel.heart4Deduct, gradient, 1f, 0f).Update);
    }
    /// <summary>
    /// Also closes the home particle system through Facade each time the panel opens.
    /// </summary>
    public void ShowCongratulationPanel(ItemGetData data, bool showRewardAdButton, Action closeAction)
    {
        congratulationPanel.Show(data, showRewardAdButton, closeAction);
        Facade.Instance.CloseHomePartcilSysytem();
    }

    public void ShowDoubleRewardPanel(ItemGetData data) { doubleRewardPanel.Show(data); }
    /// <summary>
    /// Entering a stage from the menu: the loading panel is shown, the menu is hidden and every
    /// in-stage panel, including the stage update canvas, is switched off.
    /// </summary>
    public void SetupPanelOnMenuScene2StageScene()
    {
        loadStagePanel.Show();
        stageMenuPanel.gameObject.SetActive(false);

        HidePlayerItemPanel();
        gameOverPanel.gameObject.SetActive(false);
        revivePanel.gameObject.SetActive(false);
        stageUpdateCanvasPanel.SetActive(false);
        stagePlayerListenerPanel.SetActive(false);
    }
    /// <summary>
    /// Differs from the menu-to-stage setup by turning the stage update canvas on and leaving the
    /// loading and menu panels untouched.
    /// </summary>
    public void OnRestartStage()
    {
        HidePlayerItemPanel();
        gameOverPanel.gameObject.SetActive(false);
        revivePanel.gameObject.SetActive(false);
        stagePlayerListenerPanel.SetActive(false);
        stageUpdateCanvasPanel.SetActive(true);
    }
    /// <summary>
    /// activeInHierarchy is false if the panel or any parent is inactive, unlike the activeSelf
    /// check used for the unlock panel.
    /// </summary>
    public bool PlayerItemPanelActiveInHierarchy => playerItemPanel.gameObject.activeInHierarchy;
    public void ShowPlayerItemPanelAndHideCrownItem() { playerItemPanel.ShowAndHidCrownItem(); }
    public void HidePlayerItemPanel() { playerItemPanel.gameObject.SetActive(false); }
    public void ShowPlayerItemPanelAndHideReviveItem() { playerItemPanel.ShowAndHdieReviveItem(); }
    /// <summary>
    /// Writes one revive count into the buy panel, the store and the item bar, so all three show
    /// the same number.
    /// </summary>
    public void UpdateStoreAndPlayerItemPanelReviveCoinsText(int value)
    {
        BuyPlayerItem.UpdateCurrentReviveNum(value);
        storePanel.UpdateReviveConisText(value);
        playerItemPanel.UpdateReviveText(value);
    }
    public void UpdatelastMusic(Stage stage)
    {
        stageMenuPanel.UpdateLastMusic(stage);
    }
    /// <summary>
    /// Pushes the energy count to both the buy panel and the item bar.
    /// </summary>
    public void UpdatePlayerItemPanelEnergyTextAndHideTimeCount(int value)
    {
        BuyPlayerItem.UpdateCurrentEnergyNum(value);
        playerItemPanel.UpdateEnergyText(value);
    }

    public void UpdateEnergyText(int value)
    {
        BuyPlayerItem.UpdateCurrentEnergyNum(value);
        playerItemPanel.UpdateEnergyText(value);
    }
    /// <summary>
    /// Diamonds go to the buy panel and the item bar; crowns, below, go only to the item bar.
    /// </summary>
    public void UpdatePlayerItemPanelDiamondText(int value)
    {
        BuyPlayerItem.UpdateCurrentDiamondNum(value);
        playerItemPanel.UpdateDiamondText(value);
    }
    public void UpdatePlayerItemPanelCrownText(int value) { playerItemPanel.UpdateCrownText(value); }
    public void ShowUnlockStagePanel(UnlockStageParam[] param)
    {
        unlockStagePanel.Show(param);
    }
    public void CloseUIFlower()
    {
        UIFlower.SetActive(false);
    }
    public void HideUnlockStagePanel()
    {
        unlockStagePanel.gameObject.SetActive(false);
    }
    public bool UnlockStagePanelIsDisplay() => unlockStagePanel.gameObject.activeSelf;
    /// <summary>
    /// Forwards mission progress to the stage menu's mission manager, so stageMenuPanel must
    /// already exist from Init.
    /// </summary>
    public void MissionUP(string missionName, int value)
    {
        stageMenuPanel.missionManager.ProssageUP(missionName, value);
    }
    /// <summary>
    /// Creates the loading panel, the message panel and the full-screen raycast blocker, each kept
    /// across scene loads. The blocker is closed right after creation, so input is not blocked
    /// until something opens it.
    /// </summary>
    public void PreInit()
    {
        LoadPanel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_LoadPanel"));
        DontDestroyOnLoad(LoadPanel);
        messagePanel = Instantiate(Facade.Instance.ResourcesLoad<MessagePanel>("pfb_MessagePanel"));
        DontDestroyOnLoad(messagePanel);
        allRaycastBlockCanvas = Instantiate(Facade.Instance.ResourcesLoad<BlockRaycastPanel>("pfb_AllRaycastBlock"));
        allRaycastBlockCanvas.Close();
        DontDestroyOnLoad(allRaycastBlockCanvas);
    }
    /// <summary>
    /// Instantiates each remaining panel from its prefab and marks it with DontDestroyOnLoad so it
    /// outlives scene changes. DontDestroyOnLoad applies only to root objects, which these
    /// unparented instances are.
    /// </summary>
    public void Init(PlayerData playerData,SkinConfig.Data[] dataList)
    {
        root = transform.Find("Root");
        gameOverPanel = Instantiate(Facade.Instance.ResourcesLoad<GameOverPanel>("pfb_GameOverPanel"));
        // The game-over panel takes its pop-up button setup from playerData before anything shows
        // it.
        gameOverPanel.LoadPopButtonConfig(playerData.EndPopButtonConfig);
        DontDestroyOnLoad(gameOverPanel);

        stagePlayerListenerPanel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_StageControllerInputListener"));
        DontDestroyOnLoad(stagePlayerListenerPanel);

        stageUpdateCanvasPanel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_StagePanelUpdateCanvas"));
        DontDestroyOnLoad(stageUpdateCanvasPanel);
        // The status and transition panels are children of the update canvas, found by name, so
        // they share its lifetime and depend on those exact child names.
        stagePlayerPanel = stageUpdateCanvasPanel.transform.Find("StageStatePanel").GetComponent<StagePlayerPanel>();
        stageTransitionAnimPanel = stageUpdateCanvasPanel.transform.Find("StageTransitionPanel").GetComponent<StageTransitionAnim>();

        pausePanel = Instantiate(Facade.Instance.ResourcesLoad<PausePanel>("pfb_StagePanelPausePanel"));
        DontDestroyOnLoad(pausePanel);

        startByWaitPlayerInputPanel = Instantiate(Facade.Instance.ResourcesLoad<StartByWaitPlayerInputPanel>("pfb_StartByWaitPlayerInputPanel"));
        DontDestroyOnLoad(startByWaitPlayerInputPanel);

        revivePanel = Instantiate(Facade.Instance.ResourcesLoad<RevivePanel>("pfb_StagePanelRevivePanel"));
        DontDestroyOnLoad(revivePanel);

        continueWherePlayerInputPanel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_ContinueWherePlayerInputPanel"));
        DontDestroyOnLoad(continueWherePlayerInputPanel);

        stageMenuPanel = Instantiate(Facade.Instance.ResourcesLoad<StageMenuPanel>("pfb_StageMenuPanelRoot"));
        DontDestroyOnLoad(stageMenuPanel.gameObject);
        // InitStorePanel runs before storePanel is read from the menu, and then the store's skin
        // buttons are built from the player data and the skin list.
        stageMenuPanel.InitStorePanel();
        stageMenuPanel.InitSettingPanel();
        storePanel = stageMenuPanel.storePanel;
        
        storePanel.InitShowSkinButton(playerData, dataList);

        welcomeBackPanel = Instantiate(Facade.Instance.ResourcesLoad<WelcomeBackPanel>("pfb_Welcome Back Panel"));
        DontDestroyOnLoad(welcomeBackPanel.gameObject);

        playerItemPanel = Instantiate(Facade.Instance.ResourcesLoad<PlayerItemPanel>("pfb_NewPlayerItemPanel"));
        DontDestroyOnLoad(playerItemPanel.gameObject);

        BuyPlayerItem = Instantiate(Facade.Instance.ResourcesLoad<BuyPlayerItemManger>("pfb_BuyPlayerItemPanel"));
        DontDestroyOnLoad(BuyPlayerItem.gameObject);

        congratulationPanel = Instantiate(Facade.Instance.ResourcesLoad<CongratulationPanel>("pfb_CongratulationPanel"));
        DontDestroyOnLoad(congratulationPanel);

        unlockStagePanel = Instantiate(Facade.Instance.ResourcesLoad<UnlockStagePanel>("pfb_UnlockStagePanel"));
        DontDestroyOnLoad(unlockStagePanel);

        doubleRewardPanel = Instantiate(Facade.Instance.ResourcesLoad<DoubleRewardPanel>("pfb_DoubleRewardPanel"));
        DontDestroyOnLoad(doubleRewardPanel);
        doubleRewardPanel.transform.SetAsLastSibling();

        loadStagePanel = Instantiate(Facade.Instance.ResourcesLoad<LoadStagePanel>("pfb_LoadStagePanel"));
        DontDestroyOnLoad(loadStagePanel);

        // The effect objects are parented to the cached main camera and are not marked
        // DontDestroyOnLoad, so they follow that camera's transform and lifetime. UIFlower starts
        // hidden and Stars shown, while the rest keep the active state of their prefab.
        Transform camTrans = Facade.Instance.cacheMainCamera.transform;
        UIFlower = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("UIflower"), camTrans);
        UIFlower.SetActive(false);
        Stars = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_star"), camTrans);
        Stars.SetActive(true);
        StartsEndless = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_endlessStar"), camTrans);
        StarsRain = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("StarRainold"), camTrans);
        baoxiang = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("baoxiang"), camTrans);

        VIPPanel = Instantiate(Facade.Instance.ResourcesLoad<VIPPanel>("pfb_VIPPanelRoot"));
        DontDestroyOnLoad(VIPPanel);
        VIPGETPanel = Instantiate(Facade.Instance.ResourcesLoad<VIPSuccessPanel>("pfb_VIPGETPanel"));
        DontDestroyOnLoad(VIPGETPanel);

        animElementPanel = Instantiate(Facade.Instance.ResourcesLoad<AnimElementPanel>("pfb_AnimElementPanel"));
        DontDestroyOnLoad(animElementPanel);
        lotteryPanel = Instantiate(Facade.Instance.ResourcesLoad<LotteryPanel>("pfb_Lottery_Panel"));
        DontDestroyOnLoad(lotteryPanel);
        lottery2Panel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_Lottery2_Panel"));
        DontDestroyOnLoad(lottery2Panel);
        getGiftPanel = Instantiate(Facade.Instance.ResourcesLoad<GetGiftPanel>("pfb_GetGift Panel"));
        DontDestroyOnLoad(getGiftPanel);

        infiniteRevivePopupPanel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_1HourInfiniteRevivePopupPanel"));
        DontDestroyOnLoad(infiniteRevivePopupPanel);

        removeAdpopupPanel = Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_RemoveAdPopupPanel"));
        DontDestroyOnLoad(removeAdpopupPanel);
        // When a language change starts, Facade shows a non-toast Loading... message with no close
        // button, and it hides that message when the change finishes.
        SimpleLocalization.Instance.AddLanguageChangeFinishListerer(x=>Facade.Instance.HideMessagePanel());
        SimpleLocalization.Instance.AddLanguageChangeStartListener(x => Facade.Instance.ShowMessagePanel(SimpleLocalization.Instance.GetTextFixArabic("Loading..."), false,false,3f));
        // The endless canvas is instantiated without a field that keeps it and without
        // DontDestroyOnLoad.
        Instantiate(Facade.Instance.ResourcesLoad<GameObject>("pfb_EndlessCanvas"));
    }

    /// <summary>
    /// Separate from Init, and relies on the stageMenuPanel that Init creates.
    /// </summary>
    public void InitStageMenuHomePanel(PlayerData playerData,StageConfig stageConfig)
    {
        stageMenuPanel.InitHomePanel(playerData,stageConfig);
    }
}

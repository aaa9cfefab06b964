/*
 * Wraps the PolyBaseApi/UPSDK ad SDK for a Unity scene. Start registers the SDK callbacks once,
 * settles the privacy-consent state, and only then initialises the ad SDK. ShowRewardAd and
 * ShowIntersitialAd record which placement is showing in shared fields (nowRewardADID, nowInsADID,
 * didClick, didGiven), mute background music and hand off to the SDK. The SDK callbacks then
 * update those flags, send analytics events and look up the matching inspector entry by id. Close
 * handling is deferred through Facade.Instance.actionQueue, where music is restored, the reward
 * outcome is reported and "OnShowADFinish" is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using UnityEngine.Events;
using Polymer;
using UnityEngine.UI;

public class AdsManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so it stays null until an AdsManager has awoken; if several awake, the
    /// last one assigned wins.
    /// </summary>
    public static AdsManager Instance = null;

    /// <summary>
    /// Inspector-configured hooks per placement; interstitial show, click and close each invoke
    /// only the first entry whose id equals the placement id.
    /// </summary>
    [SerializeField]
	InterstitialCallback[] m_InterstitialArray;		//插屏广告回调设置
    /// <summary>
    /// DelayOnDidCloseAction invokes onDidClose and then either onDidGiven or onDidAbandon on the
    /// first entry whose id matches nowRewardADID; onDidOpen and onDidClick are not invoked
    /// anywhere in this class.
    /// </summary>
    [SerializeField]
    RewardCallback[] m_RewardArray;					//奖励广告回调设置
	public bool inited = false;
	/// <summary>
	/// Reset to false at the start of each show and set true by the open, show and close callbacks,
	/// so a close alone is enough to mark success.
	/// </summary>
	public bool didShowSuccess = false;
    public PushEventButton.AdButton nowADButton;
    /// <summary>
    /// didClick and didGiven are cleared in ShowRewardAd and set by the SDK click and reward
    /// callbacks; together they choose the result code sent when the ad closes.
    /// </summary>
    public bool didClick = false;
	public bool didGiven = false;
    public string addStr4Button;
	public string nowRewardADID = null;					//当前显示的奖励广告ID
	public string nowInsADID = null;                   //当前显示的插屏广告ID
    /// <summary>
    /// Loaded from playerData in Start and incremented on each close; the milestone events fire
    /// only when a count lands exactly on 5 or 10.
    /// </summary>
    public int ShowRewardAdCount;   //视频广告次数计数 5.10检测
    public int ShowInsertAdCount;   //插屏广告次数计数5.10检测

    /// <summary>
    /// True from a show request until a close callback, CallByADClose or OnOpenAdsFailed clears it.
    /// </summary>
    public bool playing = false;

    public float timeCount4DisbaleBlockUIRaycastPanel = -1f;

    /// <summary>
    /// In the editor it always reports ready, so flows run without the SDK. With no network it
    /// returns false without asking the SDK. An SDK exception is logged and treated as not ready.
    /// </summary>
    public bool IsRewardReady()
    {
        if (Application.isEditor)
            return true;

        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        Debug.Log("[AdsManager]CallIsReady");

        bool ready = false;
        try
        {
            ready = PolyBaseApi.isRewardReady();
        }
        catch (Exception e)
        {
            Debug.LogError("isRewardReady Error:" + e.Message);
        }
        return ready;
    }

    /// <summary>
    /// Resets the per-show state before the SDK call because every reward callback reads these
    /// fields. In the editor the open, given and close handlers are called directly to simulate a
    /// completed reward. On device, if the SDK call throws, the error is reported, playing and
    /// music are restored through CallByADClose, and OnShowADFinish fires at once so its listeners
    /// still receive a finish.
    /// </summary>
    public void ShowRewardAd(string cpCustomId, PushEventButton.AdButton adButton, string addStr4Button)
    {
        didShowSuccess = false;
        Debug.Log("[AdsManager]ShowRewardAd");
        playing = true;
        nowADButton = adButton;
        nowRewardADID = cpCustomId;
        didClick = false;
        didGiven = false;
        this.addStr4Button = addStr4Button;

        if (Application.isEditor)
        {
            Debug.Log("ShowRewardAd");
            PushEventButton.PushEvent4AD(nowADButton, addStr4Button, "byEditor");
            actionForSdkRewardDidOpen();
            // Given runs before close, so didGiven is already true when the close handling queued
            // by actionForSdkRewardDidClose reads it.
            actionForSdkRewardDidGiven();
            actionForSdkRewardDidClose();
        }
        else
        {
            try
            {
                // Muted before the SDK call; music is restored either by CallByADClose on failure
                // or by the queued close action.
                Facade.Instance.BGMMute = true;
                Facade.Instance.TryListenBGMMute = true;
                Debug.Log("[AdsManager]ShowRewardAd");
                PolyBaseApi.showRewardAd(cpCustomId);
                PushEventButton.PushEvent(PushEventButton.PushEventType.AD_show_call.ToString(), null);
            }
            catch (Exception e)
            {
                Debug.Log("[AdsManager]CallError :" + e.Message);
                PushEventButton.PushEvent(PushEventButton.PushEventType.ADS_SHOW_ERROR.ToString(), new Dictionary<string, string>() { { "info", e.Message } });
                CallByADClose();
                EventHandler.ExecuteEvent("OnShowADFinish");
            }
        }
    }

    /// <summary>
    /// Uses the same editor and offline short-circuits as IsRewardReady, but the SDK call is not
    /// wrapped in try/catch, so its exceptions reach the caller.
    /// </summary>
    public bool IsInterstitialReady(string cpPlaceId)
    {
        if (Application.isEditor)
            return true;

        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        return PolyBaseApi.isInterstitialReady(cpPlaceId);
    }

    /// <summary>
    /// In the editor it returns before setting playing or muting, so no interstitial close is
    /// simulated and OnShowADFinish is not raised there.
    /// </summary>
    public void ShowIntersitialAd(string cpPlaceId)
    {
        didShowSuccess = false;

        if (Application.isEditor)
        {
            Debug.Log("[AdsManager]ShowIntersitialAd:Editor");
            return;
        }

        playing = true;
        Facade.Instance.BGMMute = true;
        Facade.Instance.TryListenBGMMute = true;

        // With RemovePopAds set, only an analytics event is sent; execution continues and the ad
        // is still shown.
        if (Facade.Instance.RemovePopAds)
        {
            PushEventButton.PushEvent(PushEventButton.PushEventType.removead_error.ToString(), null);
        }

        Debug.Log("[AdsManager]ShowIntersitialAd");
        // Stored before the show so the show and close callbacks can find the matching
        // InterstitialCallback entry.
        nowInsADID = cpPlaceId;
        PolyBaseApi.showIntersitialAd(cpPlaceId);
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Start()
    {
        if (Facade.LogEnabled) Debug.Log("开始初始化AdsMnagaer");

        // The inited guard keeps callback registration and SDK initialisation to once per
        // instance; the counters below are reloaded from playerData on every Start regardless.
        if (!inited)
		{

            // All callbacks are assigned before any init call, so the init-finished handler that
            // registers the load callbacks is in place before initialisation is started.
            UPSDK.UPSDKInitFinishedCallback = actionForSdkInitFinish;
			UPSDK.UPInterstitialDidClickCallback = actionForInterstitialDidClick;
			// The two SDK arguments are discarded; the show and close handlers use nowInsADID
			// instead, while the click handler uses the placeId the SDK passes.
			UPSDK.UPInterstitialDidCloseCallback = (arg1, arg2) => {
				actionForInterstitialDidClose();
			};
			UPSDK.UPInterstitialDidShowCallback = (arg1, arg2) => {
				actionForInterstitialDidShow();
			};
			UPSDK.UPRewardDidOpenCallback = (arg1, arg2) => {
				actionForSdkRewardDidOpen();
			};
			UPSDK.UPRewardDidClickCallback = (arg1, arg2) => {
				actionForSdkRewardDidClick();
			};
			UPSDK.UPRewardDidCloseCallback = (arg1, agr2) => {
				actionForSdkRewardDidClose();
			};
			UPSDK.UPRewardDidGivenCallback = (arg1, agr2) => {
				actionForSdkRewardDidGiven();
			};
			UPSDK.UPRewardWillOpenCallback = (arg1, arg2) => {
				Debug.Log("[AdsManager]UPRewardWillOpenCallback");
			};

			// An unknown or failed privacy status defers initialisation to IsEuropeanUserCallback;
			// any other status initialises at once. inited becomes true in both branches, even
			// though the deferred path finishes later.
			UPConstant.UPAccessPrivacyInfoStatusEnum status = PolyBaseApi.getAccessPrivacyInfoStatus();

			if(status == UPConstant.UPAccessPrivacyInfoStatusEnum.UPAccessPrivacyInfoStatusUnkown ||
			   status == UPConstant.UPAccessPrivacyInfoStatusEnum.UPAccessPrivacyInfoStatusFailed)
			{
				Debug.Log("[AdsManager]isEuropeanUserCallback异步回调对象 ====> !!!!");

				PolyBaseApi.isEuropeanUnionUser(IsEuropeanUserCallback);

			} else {
				//使用初始化接口必须先初始化普立斯SDK
				string result = PolyBaseApi.initPolyAdSDK();

				Debug.Log("initPolyAdSDK ====> " + result);
			}

        	inited = true;
        }

        if (Facade.LogEnabled) Debug.Log("[AdsManager] AdsMnagaer inited");

        ShowRewardAdCount = Facade.Instance.playerData.ShowRewardADCount;
        ShowInsertAdCount = Facade.Instance.playerData.ShowInsertADCount;
    }
    /// <summary>
    /// For EU users, the SDK's privacy-status flow runs first and AccessPrivacyInforCallback
    /// initialises afterwards; for other users, initialisation happens immediately.
    /// </summary>
    private void IsEuropeanUserCallback(bool result, string msg)
	{

		Debug.Log("[AdsManager]isEuropeanUserCallback:" + result);

		if(result)
		{
			PolyBaseApi.notifyAccessPrivacyInfoStatus(AccessPrivacyInforCallback);

			Debug.Log("[AdsManager]notifyAccessPrivacyInfoStatus");
		} else {
			//使用初始化接口必须先初始化普立斯SDK
			string initResult = PolyBaseApi.initPolyAdSDK();

			Debug.Log("[AdsManager]initPolyAdSDK ====> " + initResult);
		}

    }

    /// <summary>
    /// Initialises the SDK whatever status comes back; result and msg are only logged.
    /// </summary>
    private void AccessPrivacyInforCallback(UPConstant.UPAccessPrivacyInfoStatusEnum result, string msg)
	{
		Debug.Log("===> accessPrivacyInforCallback Event result: " + result + "," + msg);

		//使用初始化接口必须先初始化普立斯SDK
		PolyBaseApi.initPolyAdSDK();
	}

	#region 激励 广告回调

	void actionForSdkRewardDidOpen() {

		didShowSuccess = true;

        Debug.Log("[AdsManager]===> actionForSdkRewardDidOpen Callback at: " + nowRewardADID);

        PushEventButton.PushEvent(PushEventButton.PushEventType.AD_show_success.ToString(),null);
	}

	void actionForSdkRewardDidClick() {

		didClick = true;

        Debug.Log("[AdsManager]===> actionForSdkRewardDidClick Callback at: " + nowRewardADID);

        PushEventButton.PushEvent(PushEventButton.PushEventType.AD_click.ToString(), null);
    }

    /// <summary>
    /// Does the immediate work here (counters, flags, analytics) and queues DelayOnDidCloseAction
    /// for the music restore, callback dispatch and result report. Example: with a saved count of
    /// 4, this close makes it 5 and AD5 is sent once; at 6 nothing is sent.
    /// </summary>
    void actionForSdkRewardDidClose() {
        Debug.Log("[AdsManager]ActionForSdkRewardDidClose");
        didShowSuccess = true;

        timeCount4DisbaleBlockUIRaycastPanel = -1f;
        // Called on every close, whether or not the reward was given.
        Facade.Instance.RewardCount4DayAdd1();

        ShowRewardAdCount++;

        switch (ShowRewardAdCount)
        {
            case 5:
                PushEventButton.PushEvent(PushEventButton.PushEventType.AD5.ToString(), new Dictionary<string, string>() { { "u", Facade.Instance.GetUserInfo } });
                break;
            case 10:
                PushEventButton.PushEvent(PushEventButton.PushEventType.AD10.ToString(), new Dictionary<string, string>() { { "u", Facade.Instance.GetUserInfo } });
                break;
            default:
                break;
        }

        playing = false;

        Facade.Instance.actionQueue.PushAction(DelayOnDidCloseAction);

        Facade.Instance.HideMessagePanel();

        PushEventButton.PushEvent(PushEventButton.PushEventType.AD_show_close.ToString(), null);
    }

    /// <summary>
    /// Only restores playing and music; unlike the exception path in ShowRewardAd, it does not
    /// raise OnShowADFinish.
    /// </summary>
    public void OnOpenAdsFailed()
    {
        Debug.Log("[AdsManager]OnOpenAdsFailed");
        CallByADClose();
    }

    public void CallByADClose()
    {
        playing = false;
        Facade.Instance.BGMMute = false;
        Facade.Instance.TryListenBGMMute = false;
    }

    /// <summary>
    /// Reads didGiven and didClick as left by the SDK callbacks. Given plus click reports "411",
    /// given alone "410", and anything without given "422"; a click without given still yields
    /// "422".
    /// </summary>
    private bool DelayOnDidCloseAction(float f)
    {
        Debug.Log("[AdsManager]DelayOnDidCloseAction");

        Facade.Instance.BGMMute = false;
        Facade.Instance.TryListenBGMMute = false;

        Debug.Log("[AdsManager]===> actionForSdkRewardDidClose Callback at: " + nowRewardADID);

        // onDidClose runs first, then exactly one of onDidGiven or onDidAbandon, each on the first
        // entry matching nowRewardADID; with no match, no callback runs.
        foreach (RewardCallback callback in m_RewardArray)
        {
            if (callback.id.Equals(nowRewardADID))
            {
                callback.onDidClose.Invoke();
                break;
            }
        }

        Facade.Instance.HideMessagePanel();

        string sAdResult = string.Empty;

        if (didGiven && didClick)
        {
            sAdResult = "411";
        }
        else if (didGiven)
        {
            sAdResult = "410";
        }
        else
        {
            sAdResult = "422";
        }
        PushEventButton.PushEvent4AD(nowADButton, addStr4Button, sAdResult);

        if (didGiven)
        {
            foreach (RewardCallback callback in m_RewardArray)
            {
                if (callback.id.Equals(nowRewardADID))
                {
                    callback.onDidGiven.Invoke();
                    break;
                }
            }
        }
        else
        {
            foreach (RewardCallback callback in m_RewardArray)
            {
                if (callback.id.Equals(nowRewardADID))
                {
                    callback.onDidAbandon.Invoke();
                    break;
                }
            }
        }
        EventHandler.ExecuteEvent("OnShowADFinish");
        return true;
    }

    void actionForSdkRewardDidGiven() {

		didGiven = true;

        Debug.Log("[AdsManager]===> actionForSdkRewardDidGiven Callback at: " + nowRewardADID);

        Facade.Instance.HideMessagePanel();
    }

    void actionForRewardLoadFail(string msg) {
        Debug.Log("[AdsManager]===> actionForRewardLoadFail Callback at: , fail reason: " + msg);
        // Sends the SDK's failure reason together with the device system language.
        PushEventButton.PushEvent(PushEventButton.PushEventType.AD_request_fail.ToString(), new Dictionary<string, string>() { { "r", msg }, { "l", Application.systemLanguage.ToString() } });
    }

    void actionForRewardLoadSuccess() {
        Debug.Log("[AdsManager]===>   Callback at: ");

        Debug.Log("19999999999999999999999999999999999999999999999999");

        PushEventButton.PushEvent(PushEventButton.PushEventType.AD_request_success.ToString(), null);
    }

    #endregion

    #region 插屏 广告回调

    /// <summary>
    /// Registers the load callbacks once the SDK reports init finished: one interstitial load
    /// callback per configured entry, plus one rewarded-video load callback. The result flag is
    /// only logged, so registration also happens when init reports failure.
    /// </summary>
    void actionForSdkInitFinish(bool result, string msg) {

        Debug.Log("[AdsManager]===> actionForSdkInitFinish Callback r: " + result + ", msg: " + msg);

        foreach (InterstitialCallback callback in m_InterstitialArray)
        {
            PolyBaseApi.setIntersitialLoadCallback(callback.id, (arg1, agr2) => {
                actionForIntsLoadSuccess();
            }, (arg1, arg2) => {
                actionForIntsLoadFail(arg2);
            });
        }

        PolyBaseApi.setRewardVideoLoadCallback((arg1, agr2) => {

			actionForRewardLoadSuccess();
		}, (arg1, arg2) => {

            actionForRewardLoadFail(arg2);
		});
	}

	void actionForIntsLoadFail(string msg) {

        Debug.Log("[AdsManager]===> actionForIntsLoadFail Callback at: " + msg);

        PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert_request_fail.ToString(), new Dictionary<string, string>() { { "r", msg }, { "l", Application.systemLanguage.ToString() } });
    }

    void actionForIntsLoadSuccess() {

        Debug.Log("[AdsManager]===> actionForIntsLoadSuccess Callback at: ");

        Debug.Log("09999999999999999999999999999999999999999999999999");

        PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert_request_success.ToString(), null);
    }

    void actionForInterstitialDidShow() {

		didShowSuccess = true;

        Debug.Log("[AdsManager]===> actionForInterstitialDidShow Callback at: " + nowInsADID);

		foreach (InterstitialCallback callback in m_InterstitialArray) {

			if(callback.id.Equals(nowInsADID)){
				callback.onDidShow.Invoke();
				break;
			}
		}

        PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert_show.ToString(), null);
        PushEventButton.PushEvent("207","410","510",PushEventButton.PushEventType.ADInsert.ToString());
    }

    /// <summary>
    /// Matches entries against the placeId the SDK passes rather than nowInsADID.
    /// </summary>
    void actionForInterstitialDidClick(string placeId, string msg) {

        Debug.Log("===> actionForInterstitialDidClick Callback at: " + placeId);

        foreach (InterstitialCallback callback in m_InterstitialArray) {

			if(callback.id.Equals(placeId)){
				callback.onDidClick.Invoke();
				break;
			}
		}

        PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert_click.ToString(), null);


    }

    /// <summary>
    /// playing is cleared at once, but the music restore and OnShowADFinish are deferred through
    /// actionQueue, as on the rewarded path; the 5 and 10 milestones work the same way on
    /// ShowInsertAdCount.
    /// </summary>
    void actionForInterstitialDidClose() {

		didShowSuccess = true;  //插屏广告展示成功就视作领取成功
        playing = false;

        Debug.Log("[AdsManager]===> actionForInterstitialDidClose Callback at: " + nowInsADID);

        foreach (InterstitialCallback callback in m_InterstitialArray) {

			if(callback.id.Equals(nowInsADID))
			{
				callback.onDidClose.Invoke();
				break;
			}
		}


        Facade.Instance.actionQueue.PushAction(_ =>
        {
			Debug.Log ("[AdsManager]actionForInterstitialDidClose");
            Facade.Instance.BGMMute = false;
            Facade.Instance.TryListenBGMMute = false;

            EventHandler.ExecuteEvent("OnShowADFinish");
            return true;
        });

        ShowInsertAdCount++;
        switch (ShowInsertAdCount)
        {
            case 5:
                PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert5.ToString(),new Dictionary<string, string>(){ { "u", Facade.Instance.GetUserInfo } } );
                break;
            case 10:
                PushEventButton.PushEvent(PushEventButton.PushEventType.ADInsert10.ToString(), new Dictionary<string, string>() { { "u", Facade.Instance.GetUserInfo } });
                break;
            default:
                break;
        }
    }
    #endregion

    #region InterstitialCallback

    /// <summary>
    /// Serializable so entries can be filled in the inspector; id is compared with string.Equals,
    /// which is ordinal and case-sensitive.
    /// </summary>
    [System.Serializable]
	public class InterstitialCallback {
		public string id;
		public UnityEvent onDidClose;
		public UnityEvent onDidShow;
		public UnityEvent onDidClick;
	}

	#endregion

	#region RewardCallback

	/// <summary>
	/// Same id matching as InterstitialCallback, keyed by the rewarded placement id passed to
	/// ShowRewardAd.
	/// </summary>
	[System.Serializable]
    public class RewardCallback
    {
        public string id;
        public UnityEvent onDidClose;
        public UnityEvent onDidOpen;
        public UnityEvent onDidClick;
        public UnityEvent onDidGiven;
        public UnityEvent onDidAbandon;
    }

	#endregion

}

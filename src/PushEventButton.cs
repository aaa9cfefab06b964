/*
 * Sends analytics events to Umeng, AppsFlyer and Firebase. The static helpers each build a string
 * dictionary of short keys (such as u from Facade.Instance.GetUserInfo, p, a and ad) and pass it
 * with an event name to PushEvent(string, dict), the one place that talks to the SDKs. It sends to
 * each SDK at once when that SDK's setup class reports it ready. Otherwise it appends the name and
 * parameters to that setup class's pending lists. Attached to a GameObject with a Button, the
 * component also sends a click event built from its inspector fields.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using AppsFlyerObject = AppsFlyer;
using UmengEventObject = Umeng.Analytics;
//------------------------------------------------------------------------------------
// PushEventButton : 推送事件按钮，配合按钮响应用的
//------------------------------------------------------------------------------------
public class PushEventButton : MonoBehaviour
{
    #region 公共字段
    public AdType ad;
    public PushEventType eventType;
    public string panel = string.Empty;//目标页面
    public string panelAdd = string.Empty;
    /// <summary>
    /// Appended as text right after the numeric AdType value in the ad parameter of the click
    /// event.
    /// </summary>
    public string adAdd = string.Empty;
    #endregion
    #region 数据定义
    /// <summary>
    /// Sends up to three events. With AdButton.AD206_520, suffix "" and result r, it sends
    /// "AD206_520" with u and r, then "AD" with u, r and p = "AD206_520", then "AD_buttonclick"
    /// with only p. ADInsert207 sends just the first one.
    /// </summary>
    public static void PushEvent4AD(AdButton button, string addStr4Button, string result)
    {
        string _u = Facade.Instance.GetUserInfo;
        var dict = new Dictionary<string, string>();
        dict.Add("u", _u);
        dict.Add("r", result);
        string str = button.ToString() + addStr4Button;
        PushEvent(str, dict);
        if (button != AdButton.ADInsert207)
        {

            // A copy is taken because PushEvent may keep the first dictionary by reference in the
            // setup queues, and adding p to it would change that queued event.
            var dict2 = new Dictionary<string, string>(dict);
            dict2.Add("p", str);
            PushEvent(PushEventType.AD.ToString(), dict2);
            var dict3 = new Dictionary<string, string>();
            dict3.Add("p", button.ToString() + addStr4Button);
            PushEvent(PushEventType.AD_buttonclick.ToString(), dict3);
        }



    }
    /// <summary>
    /// Maps Unity's reachability state to the text sent as net; any value outside the three listed
    /// cases gives "ERROR".
    /// </summary>
    static string GetNetState()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return "3g/4g";
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return "wifi";
            case NetworkReachability.NotReachable:
                return "NULL";
            default:
                return "ERROR";
        }
    }
    /// <summary>
    /// 尝试Clip请求成功
    /// </summary>
    /// <param name="stageID"></param>
    /// <param name="trigger"></param>
    /// <param name="time"></param>
    public static void PushEventClipRequsetSuccess(int stageID, string trigger, int time)
    {
        // The event name is the enum member's name with its exact spelling, so renaming
        // ClipRequsetSuccess changes the name sent to every SDK.
        string eventName = PushEventType.ClipRequsetSuccess.ToString();
        var dict = new Dictionary<string, string>();
        dict.Add("stageID", stageID.ToString());
        dict.Add("p", trigger);
        dict.Add("lan", Application.systemLanguage.ToString());//LAN 语言
        dict.Add("net", GetNetState());//网络类型
        dict.Add("time", time.ToString());//服务器时间
        PushEvent(eventName, dict);

    }

    /// <summary>
    ///尝试Clip请求失败
    /// </summary>
    /// <param name="stageID"></param>
    /// <param name="trigger"></param>
    /// <param name="msg"></param>
    /// <param name="time"></param>
    public static void PushEventClipRequsetFailed(int stageID, string trigger, string msg, int time)
    {
        string eventName = PushEventType.ClipRequestFailed.ToString();
        var dict = new Dictionary<string, string>();
        dict.Add("stageID", stageID.ToString());
        dict.Add("p", trigger);
        dict.Add("lan", Application.systemLanguage.ToString());//LAN 语言
        dict.Add("net", GetNetState());//网络类型
        dict.Add("time", time.ToString());//服务器时间
        dict.Add("info", msg);//错误信息
        PushEvent(eventName, dict);
    }
    /// <summary>
    /// 开始触发请求
    /// </summary>
    /// <param name="stageID"></param>
    /// <param name="trigger"></param>
    public static void PushEventClipRequest(int stageID, string trigger)
    {
        // Request, success and failure events share stageID, p, lan and net. Success adds time,
        // and failure adds time and info.
        string eventName = PushEventType.ClipRequest.ToString();
        var dict = new Dictionary<string, string>();
        dict.Add("stageID", stageID.ToString());
        dict.Add("p", trigger);
        dict.Add("lan", Application.systemLanguage.ToString());//LAN 语言
        dict.Add("net", GetNetState());//网络类型
        PushEvent(eventName, dict);
    }



    /// <summary>
    /// Constants meant as the trigger argument of the Clip helpers, where they are sent as p.
    /// </summary>
    public class ClipRequsetTrigger
    {
        public const string OTHER = "OTHER";//GameOver等
        public const string PLAY = "PLAY";//播放59
        public const string TP = "TP";//试玩60
        public const string TL = "TL";//挑战104
        public const string NEXT = "NEXT";//177
        public const string TL207 = "TL207";
    }
    /// <summary>
    /// When dict is null, a new one holding only u is used. The SDKs are tried in turn: Umeng,
    /// AppsFlyer, then Firebase.
    /// </summary>
    public static void PushEvent(string eventStr, Dictionary<string, string> dict = null)
    {
        if (dict == null)
        {
            var _u = Facade.Instance.GetUserInfo;
            dict = new Dictionary<string, string>() { { "u", _u } };
        }
        // Only logging, Umeng and AppsFlyer sit inside the try. If Umeng throws, AppsFlyer is
        // skipped for this event and the error is logged, but Firebase still runs below.
        try
        {
            if (Facade.PushEventLogEnabled)
            {
                // All pairs go into one warning, one key:value per line after the event name.
                string log = eventStr;
                foreach (var d in dict)
                {
                    log += "\n" + d.Key + ":" + d.Value;
                }

                Debug.LogWarning("[PushEvent] " + log);
            }
            if (UmengSetup.init)
            {
                UmengEventObject.Event(eventStr, dict);
            }
            else
            {
                // Name and parameters go into two parallel lists, so the same index in both
                // belongs to one event. The same dictionary object is also queued for AppsFlyer.
                UmengSetup.parList.Add(dict);
                UmengSetup.eventNameList.Add(eventStr);
            }

            if (AppsFlyerSetup.inited)
            {
                AppsFlyerObject.trackRichEvent(eventStr, dict);
            }
            else
            {
                AppsFlyerSetup.parList.Add(dict);
                AppsFlyerSetup.eventNameList.Add(eventStr);
            }
        }
        catch (Exception e)
        {
            Debug.Log("[PushEvent] PushEventError:" + e);
        }


        // Firebase takes Parameter objects rather than a dictionary, so the pairs are copied into
        // an array sized to dict.Count, in the dictionary's enumeration order.
        Parameter[] itemParameters = new Parameter[dict.Count];
        int index = 0;
        foreach (var kv in dict)
        {
            itemParameters[index] = new Parameter(kv.Key, kv.Value);
            index++;
        }
        // Events are queued while Firebase is not ready, and also after its setup has failed.
        if (FirebaseSetup.init && !FirebaseSetup.failed)
        {
            FirebaseAnalytics.LogEvent(eventStr, itemParameters);
        }
        else
        {
            FirebaseSetup.eventNameList.Add(eventStr);
            FirebaseSetup.parList.Add(itemParameters);
        }
    }

    /// <summary>
    /// The event name is the last argument, type, and p, a, ad and u are sent as parameters. For
    /// example ("206", "1", "0", "Show_206") sends the event Show_206.
    /// </summary>
    public static void PushEvent(string p, string a, string ad, string type)
    {
        string _u = Facade.Instance.GetUserInfo;
        var dict = new Dictionary<string, string>();
        dict.Add("p", p);
        dict.Add("a", a);//行为 （0 展示 1 点击）
        dict.Add("u", _u);
        dict.Add("ad", ad); //0:展示广告 1 跳过 2 看完 3 点击
        PushEvent(type, dict);

    }
    public static void PushUserLevel(int old, int lv)
    {
        string _u = Facade.Instance.GetUserInfo;

        // o2n joins the old and new level, so old 3 and lv 4 give "3-4".
        var dict = new Dictionary<string, string>(){
            {"u",_u},
            {"l",lv.ToString()},
            {"o2n",old.ToString()+"-"+lv.ToString()}

        };

        PushEvent("Level", dict);

    }

    public static void PushEvent4TopPlayButton(int stageID)
    {
        string _u = Facade.Instance.GetUserInfo;
        var dict = new Dictionary<string, string>();
        dict.Add("u", _u);
        dict.Add("p", stageID.ToString());
        PushEvent("TopPlay", dict);

    }

    public static void PushOpenGameEvent(string opentype)
    {
        string _u = Facade.Instance.GetUserInfo;
        var dict = new Dictionary<string, string>();
        dict.Add("o", opentype);
        dict.Add("u", _u);
        // Diamond from Facade.Instance.playerData is divided by 100 before being sent as d.
        dict.Add("d", (Facade.Instance.playerData.Diamond / 100).ToString());

        PushEvent("Open", dict);
    }


    /// <summary>
    /// Hooked to the button by Start. p is added only when panel is non-empty, a is always "1", and
    /// ad is the AdType number plus adAdd, so ad501 with adAdd "x" gives "501x". An eventType of AD
    /// is sent under the name "ADClick"; any other type is sent under its own name.
    /// </summary>
    public void PushEvent()
    {
        string _u = Facade.Instance.GetUserInfo;
        var dict = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(panel))
        {
            dict.Add("p", panel);
        }
        dict.Add("a", "1");
        dict.Add("u", _u);
        dict.Add("ad", ((int)ad).ToString() + adAdd);
        PushEvent(eventType == PushEventType.AD ? "ADClick" : eventType.ToString(), dict);
    }
    #endregion
    #region 钩子事件 开始
    void Start()
    {
        // Needs a Button on the same GameObject; GetComponent returns null otherwise and this line
        // throws.
        GetComponent<Button>().onClick.AddListener(PushEvent);
    }
    #endregion


    #region 枚举类型
    /// <summary>
    /// These numbers are what goes into the ad parameter; ad000 gives "0".
    /// </summary>
    public enum AdType
    {
        ad520 = 520,//重玩
        ad501 = 501,//起始页
        ad502 = 502,//结算页
        ad503 = 503,//底部
        ad504_ = 504,//换衣服
        ad505_ = 505,//线上赛点击跳转
        ad000 = 0,

    }
    /// <summary>
    /// Members are sent by name through ToString, so renaming or re-spelling one changes the event
    /// name the SDKs receive. Their implicit numbers are not sent here.
    /// </summary>
    public enum PushEventType
    {
        TryPlay = 0,//首页，无尽试玩
        Store,
        Setting,
        Play,
        NewPlay,
        Unlock,
        AD,
        Energy,
        Diamond,
        Receive,
        CoinRevive,//复活页面，金币
        DiamondRevive,//复活页面钻石
        Revive,
        Share,//分享
        ADInsert,//广告
        Rank,//进入榜单
        RankCrown,//进入线上赛
        Achievements,
        Share_207,//207分享
        CD_click,//CD
        MusicAdjustment,//音乐修正记录计
        FirebaseSetup,//获取推送消息
        StageConfigFailed,//获取配置失败
        StageConfig,//获取配置
        StageConfigTimeOut,//获取配置超时
        ClipRequest,//请求Clip
        ClipRequsetSuccess,//请求Clip成功
        ClipRequestFailed,//请求Clip失败
        Show_208,
        Show_207,
        Show_206,
        Finish,//完成关卡
        Show_200,
        Back_200,
        Show_210,
        Click_210,
        Show_lottery_triple_50D, //五十钻
        Show_lottery_triple_10H, //十体力
        Show_lottery_triple_20H, //二十体力
        Show_lottery_triple_10R, //十提匙
        Click_lottery_triple_50D,
        Click_lottery_triple_10H,
        Click_lottery_triple_20H,
        Click_lottery_triple_10R,
        ADInsert5,
        ADInsert10,
        AD5,
        AD10,
        new_pushpop_loginreward,
        new_pushpop_heart,
        new_pushclick_heart,
        new_pushclick_loginreward,
        pushpop_loginreward,
        pushpop_heart,
        Back,
        Show_DiamondRevive,//钻石复活页面
        pushclick_heart,
        pushclick_loginreward,
        UniversalPush,
        Unlock_Skin,//皮肤解锁事件
        TL,
        RemoveAds,
        Show_201_VIP,//201 重玩VIP
        Click_201_VIP,//201 重玩VIP
        Click_201_NoVIP,//201 重玩VIP
        Show_202_VIP,//202 下一关 VIP
        Click_202_VIP,//202 下一关 VIP
        Subscription_success,//Subscription_success
        AD_buttonclick,// ad_buttonclick
        AD_request,//服务器ad请求
        AD_request_success,//服务器ad请求成功
        AD_request_fail,//服务器ad请求失败
        AD_show_success,//ad展示成功
        AD_show_close,//ad关闭
        AD_show_fail,//ad展示失败
        AD_show_call,//ad调用
        AD_click,//ad点击
        AD_callback_fail,//ad没返回，无广告
        ADInsert_request,//插屏广告请求
        ADInsert_request_success,//插屏广告请求成功
        ADInsert_request_fail,//插屏广告请求失败
        ADInsert_show,//插屏广告展示
        ADInsert_click,//插屏广告点击
        ClickDailyReward,//ClickDailyReward
        ClickDailyRewardFail,//ClickDailyRewardFail
        ShowDailyReward,//展示每日奖励
        NetTimeFailed,
        UpdateStageUIFailed,
        GetStageFailed,
        BeatPointIndexError,
        lottery_config,
        lottert_config_failed,
        lottery_day_config,
        lottery_day_config_faild,
        lottery,
        clicklottery,
        MenuLotteryIcon,
        ShowLotteryPanel,
        ClickLottery_Fialed,
        IAPInited,
        IAPInitFailed,
        Rec_TryPlay,
        Rec_TL,
        Rec_Unlock,
        Rec_Play,
        DoubleRewards, // 双倍奖励
        TripleRewards, // 三倍奖励
        DoubleRewardsShow, // 双倍奖励展示
        TripleRewardsShow, // 三倍奖励展示
        removead_error, // 移除广告报错
        ADS_SHOW_ERROR, //广告播放异常
        ADInsert_call,	//插屏调用
        ADInsert_call_fail,	//插屏调用失败
        adinsert_shouldshow,//插屏无广告展示
        ad_shouldshow,//合并广告无广告展示
        ad_buttonshow,//按钮广告无广告展示
        SHOW_207_POPUP_BTN_,//207插屏按钮展示
        CLICK_207_POPUP_BTN_,//207插屏按钮点击
        Show_207_2InfiniteRevive,//无限复活展示
        Click_207_2InfiniteRevive,//无限复活点击
        Show_207_2RemoveAd,//过期VIP续费
        Click_207_2RemoveAd,//过期VIP续费
        no_sound_detected,//无法检测到音频的数量
        Show_203_VIP,//203VIP弹出
        Click_203_VIP,
        Show_201_2_VIP,
        Click_201_2_VIP,
        Show_VIP_BTN,//永久VIP展示按钮
        Click_VIP_BTN,//永久VIP点击按钮
        Click_208_kakao,
        Click_208_line,
        Click_208_Facebook,//208 Facebook分享
        Collect,//搜集奖励
        CollectCancel,//搜集取消
        Show_209,//搜集展示
        Show_OldUserPanel,//老玩家调查问卷(已放弃)
        Show_UpdatePanel,//版本更新(已放弃)
        Click_Pause_Continue,
        Click_Pause_Quit,
        Show_Pause,
        Click_207Unlock,//英雄解锁按钮
        Show_201,
        Show_202,
        Show_203,
        UnlockAll,
        UnlockAllPaidStage,
    }
    /// <summary>
    /// PushEvent4AD uses the member name, plus a suffix, as the event name and as p.
    /// </summary>
    public enum AdButton
    {
        NONE,//默认
        AD201_520,//207、208界面分享
        AD201_504_,//新换装页面解锁
        AD202_520,//重新挑战
        AD202_505_,//线上赛。通路
        AD2040_520,
        AD2041_520,
        AD2042_520,
        AD205_,//领取钻石，开启VIP
        AD206_520,//观看广告复活
        AD207_520,//开启VIP
        AD207_2REVIVE,//无限复活
        AD207_506,
        ADInsert207,//分享
        ADLottery,
        ADLotteryTriple,//三倍翻转
        AD_SIGN_DOUBLE,
        AD_UNLOCK_STAGE,
        AD_207Unlock,
    }
    #endregion
}

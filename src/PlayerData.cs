/*
 * Keeps player progress, settings and counters in memory and mirrors every change to Unity
 * PlayerPrefs. Scalar values are read once in Awake into private fields, with a default for each
 * key that was never saved. Each property setter then updates its field and writes the same key
 * straight away. Per-item values such as crowns, top scores, stage state, skins, missions, cups
 * and endless scores live in dictionaries that fill lazily: a Get reads PlayerPrefs on the first
 * use of a key and caches the result, and a Set updates both the cache and PlayerPrefs.
 * GenerateUpload turns the cached dictionary entries plus CollectList into tab-separated text.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// As a MonoBehaviour, Unity runs Awake once when the component initializes. Until then every
/// backing field holds its C# default (0, 0f or null) rather than the saved value or the Awake
/// default, and any property read that early returns that C# default.
/// </summary>
public class PlayerData : MonoBehaviour
{
    #region PlayerData
    //原本的

    #region 能量

    int m_Energy;


    /// <summary>
    /// The getter returns the cached field and never rereads PlayerPrefs, so a PlayerPrefs write
    /// made by other code after Awake is not seen here. The setter has no range check: Energy = -3
    /// is kept and saved as -3. It also writes even when the value is unchanged.
    /// </summary>
    public int Energy
    {
        get
        {
            return m_Energy;
        }
        set
        {
            m_Energy = value;
            // PlayerPrefs.SetInt stages the value in Unity's preference store. This class never
            // calls PlayerPrefs.Save, so the value reaches disk whenever Unity itself saves
            // PlayerPrefs.
            PlayerPrefs.SetInt("Energy", value);
        }
    }
    #endregion

    #region 钻石
    /// <summary>
    /// Loaded in Awake with default 0, so a first run starts with no diamonds. The key is
    /// "Diamond", which is unrelated to the per-key StageTopDiamond entries and to DiamondReward.
    /// </summary>
    int m_Diamond;

    public int Diamond
    {
        get
        {
            return m_Diamond;
        }
        set
        {
            m_Diamond = value;
            PlayerPrefs.SetInt("Diamond", value);
        }
    }


    #endregion

    #region 复活次数
    int m_Resurrection;


    /// <summary>
    /// Starts at 2 when nothing is saved (see Awake). The key "Resurrection" is separate from the
    /// PlayerReviveCount, VIPRessuions and ReviveWaitTime0425 keys, and no setter here changes more
    /// than one of them.
    /// </summary>
    public int Resurrection
    {
        get
        {
            return m_Resurrection;
        }
        set
        {
            m_Resurrection = value;
            PlayerPrefs.SetInt("Resurrection", value);
        }
    }


    #endregion

    #region 皇冠
    /// <summary>
    /// Caches crown values under the full PlayerPrefs key, meaning the key with "Crown" already
    /// prepended, so GenerateUpload prints those full keys. It only holds keys that GetCrown or
    /// SetCrown has touched since this instance was created, because Awake does not fill it.
    /// </summary>
    Dictionary<string, int> m_Crown = new Dictionary<string, int>();

    /// <summary>
    /// Builds the PlayerPrefs key by prepending "Crown", so GetCrown("12") looks up "Crown12". On a
    /// cache miss it reads PlayerPrefs with default 0 and caches the result. An item never saved
    /// therefore reads as 0, and later calls skip PlayerPrefs entirely. A null key concatenates as
    /// empty and yields "Crown".
    /// </summary>
    public int GetCrown(string key)
    {
        // The caller's key must not combine with this prefix into another property's key. For
        // example, "RankRedDot" gives "CrownRankRedDot", which is also the key the CrownRankRedDot
        // property reads and writes.
        key = "Crown" + key;
        int value;
        if (!m_Crown.TryGetValue(key,out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_Crown.Add(key, value);
        }
        return value;
    }

    /// <summary>
    /// Both branches leave the cache holding value, and then the key is written to PlayerPrefs. A
    /// later GetCrown with the same key returns value from the dictionary. The write is
    /// unconditional, so keeping only a larger crown count is left to the caller.
    /// </summary>
    public void SetCrown(string key,int value)
    {
        key = "Crown" + key;
        int original;
        if (!m_Crown.TryGetValue(key, out original))
        {
            m_Crown.Add(key, value);
        }
        else
        {
            m_Crown[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }

    #endregion

    #region TopScore
    /// <summary>
    /// Works like m_Crown but with the prefix "TopScore". The Get and Set below follow the same
    /// read-on-miss, cache and write-through steps.
    /// </summary>
    Dictionary<string, int> m_TopScore = new Dictionary<string, int>();

    /// <summary>
    /// Example: "TopScore5" is saved as 320 and not yet cached. The first call reads 320 from
    /// PlayerPrefs and stores it under "TopScore5". The second call returns 320 from the dictionary
    /// without touching PlayerPrefs.
    /// </summary>
    public int GetTopScore(string key)
    {
        key = "TopScore" + key;
        int value;
        if (!m_TopScore.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_TopScore.Add(key, value);
        }
        return value;
    }

    /// <summary>
    /// No comparison with the stored score is made. SetTopScore("5", 100) after 320 replaces 320
    /// with 100 in both the cache and PlayerPrefs, so keeping the best score is the caller's job.
    /// </summary>
    public void SetTopScore(string key, int value)
    {
        key = "TopScore" + key;
        int original;
        if (!m_TopScore.TryGetValue(key, out original))
        {
            m_TopScore.Add(key, value);
        }
        else
        {
            m_TopScore[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }

    #endregion

    #region ReplyEnergyTime
    /// <summary>
    /// Held as text, not a number. The setter stores whatever string it is given, and the getter
    /// hands it back unchanged. Its Awake default is built from the current time (see Awake).
    /// </summary>
    string m_ReplyEnergyTime;
    public string ReplyEnergyTime
    {
        get
        {
            return m_ReplyEnergyTime;
        }
        set
        {
            m_ReplyEnergyTime = value;
            PlayerPrefs.SetString("ReplyEnergyTime", value);
        }
    }
    #endregion

    #region 关卡钻石最高
    /// <summary>
    /// Uses the prefix "StageTopDiamond". Unlike the single Diamond total, these values are per
    /// caller key and read as 0 until set.
    /// </summary>
    Dictionary<string, int> m_StageTopDiamond = new Dictionary<string, int>();

    /// <summary>
    /// A caller key of "4" maps to "StageTopDiamond4". As with the other Get methods, the first
    /// lookup of an unsaved key caches 0, so later calls also return 0 until SetStageTopDiamond
    /// runs.
    /// </summary>
    public int GetStageTopDiamond(string key)
    {
        key = "StageTopDiamond" + key;
        int value;
        if (!m_StageTopDiamond.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_StageTopDiamond.Add(key, value);
        }
        return value;
    }

    public void SetStageTopDiamond(string key, int value)
    {
        key = "StageTopDiamond" + key;
        int original;
        if (!m_StageTopDiamond.TryGetValue(key, out original))
        {
            m_StageTopDiamond.Add(key, value);
        }
        else
        {
            m_StageTopDiamond[key] = value;
        }

        PlayerPrefs.SetInt(key, value);
    }


    #endregion

    #region 关卡是否解锁
    /// <summary>
    /// Cached separately from m_StageProgress even for the same caller key: "3" becomes
    /// "StageUnlocked3" here and "StageProgress3" there, so the two never share a PlayerPrefs
    /// entry.
    /// </summary>
    Dictionary<string, int> m_StageUnlocked = new Dictionary<string, int>();

    /// <summary>
    /// Returns the stored int exactly, with no mapping to true or false. An unsaved key reads as 0.
    /// </summary>
    public int GetStageUnlocked(string key)
    {
        key = "StageUnlocked" + key;
        int value;
        if (!m_StageUnlocked.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_StageUnlocked.Add(key, value);
        }
        return value;
    }

    public void SetStageUnlocked(string key, int value)
    {
        key = "StageUnlocked" + key;
        int original;
        if (!m_StageUnlocked.TryGetValue(key, out original))
        {
            m_StageUnlocked.Add(key, value);
        }
        else
        {
            m_StageUnlocked[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }

    #endregion

    #region 关卡是否完成

    /// <summary>
    /// Prefix "StageProgress". Values are plain ints stored as given; nothing here limits them to a
    /// range.
    /// </summary>
    Dictionary<string, int> m_StageProgress = new Dictionary<string, int>();

    public int GetStageProgress(string key)
    {
        key = "StageProgress" + key;
        int value;
        if (!m_StageProgress.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_StageProgress.Add(key, value);
        }
        return value;
    }

    /// <summary>
    /// Writes through to PlayerPrefs on every call, including when the value equals the cached one.
    /// </summary>
    public void SetStageProgress(string key, int value)
    {
        key = "StageProgress" + key;
        int original;
        if (!m_StageProgress.TryGetValue(key, out original))
        {
            m_StageProgress.Add(key, value);
        }
        else
        {
            m_StageProgress[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }


    #endregion

    #region 皮肤
    /// <summary>
    /// Holds per-skin values under the prefix "Skin". The chosen skin is a separate string in
    /// SelectedSkin, and nothing in this class keeps the two consistent.
    /// </summary>
    Dictionary<string, int> m_Skin = new Dictionary<string, int>();

    public int GetSkin(string key)
    {
        key = "Skin" + key;
        int value;
        if (!m_Skin.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_Skin.Add(key, value);
        }
        return value;
    }

    public void SetSkin(string key, int value)
    {
        key = "Skin" + key;
        int original;
        if (!m_Skin.TryGetValue(key, out original))
        {
            m_Skin.Add(key, value);
        }
        else
        {
            m_Skin[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }

    #endregion

    #region 每日任务进度
    /// <summary>
    /// Cached with the prefix "MissionProssage" like the other dictionaries. Neither this
    /// dictionary nor m_MissionGot is written out by GenerateUpload.
    /// </summary>
    Dictionary<string, int> m_MissionProssage = new Dictionary<string, int>();

    /// <summary>
    /// A key first read here caches 0 if unsaved. Because the cache is never cleared, a
    /// PlayerPrefs.DeleteKey on the prefixed key made elsewhere would not be noticed until the
    /// component is recreated.
    /// </summary>
    public int GetMissionProssage(string key)
    {
        key = "MissionProssage" + key;
        int value;
        if (!m_MissionProssage.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_MissionProssage.Add(key, value);
        }
        return value;
    }

    public void SetMissionProssage(string key, int value)
    {
        key = "MissionProssage" + key;
        int original;
        if (!m_MissionProssage.TryGetValue(key, out original))
        {
            m_MissionProssage.Add(key, value);
        }
        else
        {
            m_MissionProssage[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }

    #endregion

    #region FinalLogTime
    /// <summary>
    /// Defaults to the text "0" rather than an empty string when nothing is saved. The Expiration…,
    /// EnergyExpectPushFinishTime, EnergyPushFinishTime, WelcomeExpectPushFinishTime,
    /// WelcomePushFinishTime and ChallengeFailedTime strings share that "0" default.
    /// </summary>
    string m_FinalLogTime;
    public string FinalLogTime
    {
        get
        {
            return m_FinalLogTime;
        }
        set
        {
            m_FinalLogTime = value;
            PlayerPrefs.SetString("FinalLogTime", value);
        }
    }
    #endregion

    #region 每日任务是否完成
    /// <summary>
    /// Prefix "MissionGot". Like m_MissionProssage, its entries are cached and persisted but are
    /// not part of the GenerateUpload text.
    /// </summary>
    Dictionary<string, int> m_MissionGot = new Dictionary<string, int>();

    public int GetMissionGot(string key)
    {
        key = "MissionGot" + key;
        int value;
        if (!m_MissionGot.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_MissionGot.Add(key, value);
        }
        return value;
    }

    public void SetMissionGot(string key, int value)
    {
        key = "MissionGot" + key;
        int original;
        if (!m_MissionGot.TryGetValue(key, out original))
        {
            m_MissionGot.Add(key, value);
        }
        else
        {
            m_MissionGot[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }

    #endregion

    #region SelectedSkin
    /// <summary>
    /// The first-run default is the literal "Shining  Dot", with two spaces, and it is returned
    /// exactly as written.
    /// </summary>
    string m_SelectedSkin;
    public string SelectedSkin
    {
        get
        {
            return m_SelectedSkin;
        }
        set
        {
            m_SelectedSkin = value;
            PlayerPrefs.SetString("SelectedSkin", value);
        }
    }
    #endregion

    #region 音效
    int m_Sound;

    /// <summary>
    /// 0-关闭,1=开启
    /// </summary>
    public int Sound
    {
        get
        {
            return m_Sound;
        }
        set
        {
            m_Sound = value;
            PlayerPrefs.SetInt("Sound", value);
        }
    }
    #endregion

    #region 移除插屏  推荐方案
    /// <summary>
    /// Independent of VIPRemoveAds: each has its own key, and neither setter touches the other.
    /// </summary>
    int m_RemovePopAds;
    /// <summary>
    /// 0=没移除，1=移除
    /// </summary>
    public int RemovePopAds
    {
        get
        {
            return m_RemovePopAds;
        }
        set
        {
            m_RemovePopAds = value;
            PlayerPrefs.SetInt("RemovePopAds", value);
        }
    }
    #endregion

    #region 记录上一个背景音乐
    /// <summary>
    /// Defaults to 999 when nothing is stored.
    /// </summary>
    int m_LastMusicID;

    public int LastMusicID
    {
        get
        {
            return m_LastMusicID;
        }
        set
        {
            m_LastMusicID = value;
            PlayerPrefs.SetInt("LastMusicID", value);
        }
    }

    #endregion

    #region 记录当前背景色
    int m_NowBGColor;

    public int NowBGColor
    {
        get
        {
            return m_NowBGColor;
        }
        set
        {
            m_NowBGColor = value;
            PlayerPrefs.SetInt("NowBGColor", value);
        }
    }


    #endregion

    #region 页面控制
    /// <summary>
    /// A plain counter. PlayCount++ on this property calls the getter, adds one, and calls the
    /// setter, so both the field and PlayerPrefs get the new total.
    /// </summary>
    int m_PlayCount;

    public int PlayCount
    {
        get
        {
            return m_PlayCount;
        }
        set
        {
            m_PlayCount = value;
            PlayerPrefs.SetInt("PlayCount", value);
        }
    }
    #endregion

    #region RewardAdsCount
    int m_RewardAdsCount;

    public int RewardAdsCount
    {
        get
        {
            return m_RewardAdsCount;
        }
        set
        {
            m_RewardAdsCount = value;
            PlayerPrefs.SetInt("RewardAdsCount", value);
        }
    }
    #endregion

    #region DayCount
    int m_DayCount;

    public int DayCount
    {
        get
        {
            return m_DayCount;
        }
        set
        {
            m_DayCount = value;
            PlayerPrefs.SetInt("DayCount", value);
        }
    }
    #endregion

    #region RewardCount4Day
    /// <summary>
    /// Nothing in this class resets daily counters such as this one, PushCount4Day,
    /// pushheartcount1day, LotteryCounr1Day or CloseInsCount4Day. They change only through their
    /// setters.
    /// </summary>
    int m_RewardCount4Day;

    public int RewardCount4Day
    {
        get
        {
            return m_RewardCount4Day;
        }
        set
        {
            m_RewardCount4Day = value;
            PlayerPrefs.SetInt("RewardCount4Day", value);
        }
    }
    #endregion

    #region OpenGameCount
    int m_OpenGameCount;

    public int OpenGameCount
    {
        get
        {
            return m_OpenGameCount;
        }
        set
        {
            m_OpenGameCount = value;
            PlayerPrefs.SetInt("OpenGameCount", value);
        }
    }
    #endregion

    #region 是否播放背景音乐
    int m_BGM;

    public int BGM
    {
        get
        {
            return m_BGM;
        }
        set
        {
            m_BGM = value;
            PlayerPrefs.SetInt("BGM", value);
        }
    }
    #endregion

    #region 游戏安装日期
    /// <summary>
    /// Defaults to string.Empty, not "0", when nothing is saved, so an empty value means no install
    /// time has been stored yet.
    /// </summary>
    string m_InstallTime;

    public string InstallTime
    {
        get
        {
            return m_InstallTime;
        }
        set
        {
            m_InstallTime = value;
            PlayerPrefs.SetString("InstallTime", value);
        }
    }
    #endregion

    #region ExpirationTime4Heart
    string m_ExpirationTime4Heart;

    public string ExpirationTime4Heart
    {
        get
        {
            return m_ExpirationTime4Heart;
        }
        set
        {
            m_ExpirationTime4Heart = value;
            PlayerPrefs.SetString("ExpirationTime4Heart", value);
        }
    }
    #endregion

    #region ExpirationTime4Revive
    string m_ExpirationTime4Revive;

    public string ExpirationTime4Revive
    {
        get
        {
            return m_ExpirationTime4Revive;
        }
        set
        {
            m_ExpirationTime4Revive = value;
            PlayerPrefs.SetString("ExpirationTime4Revive", value);
        }
    }
    #endregion

    #region ExpirationTime4Ad
    string m_ExpirationTime4Ad;

    public string ExpirationTime4Ad
    {
        get
        {
            return m_ExpirationTime4Ad;
        }
        set
        {
            m_ExpirationTime4Ad = value;
            PlayerPrefs.SetString("ExpirationTime4Ad", value);
        }
    }
    #endregion


    int m_PurchaseCount;
    /// <summary>
    /// 内购次数
    /// </summary>
    public int PurchaseCount
    {
        get
        {
            return m_PurchaseCount;
        }
        set
        {
            m_PurchaseCount = value;
            PlayerPrefs.SetInt("PurchaseCount", value);
        }
    }

    int m_PlayerReviveCount;
    /// <summary>
    /// 玩家复活次数
    /// </summary>
    public int PlayerReviveCount
    {
        get
        {
            return m_PlayerReviveCount;
        }
        set
        {
            m_PlayerReviveCount = value;
            PlayerPrefs.SetInt("PlayerReviveCount", value);
        }
    }


    int m_TopPlayBtn;
    public int TopPlayBtn
    {
        get
        {
            return m_TopPlayBtn;
        }
        set
        {
            m_TopPlayBtn = value;
            PlayerPrefs.SetInt("TopPlayBtn", value);
        }
    }

    int m_PushCount4Day;
    public int PushCount4Day
    {
        get
        {
            return m_PushCount4Day;
        }
        set
        {
            m_PushCount4Day = value;
            PlayerPrefs.SetInt("PushCount4Day", value);
        }
    }


    /// <summary>
    /// This and EnergyPushFinishTime are independent strings, each with its own key and "0"
    /// default. Setting one does not touch the other.
    /// </summary>
    string m_EnergyExpectPushFinishTime;
    public string EnergyExpectPushFinishTime
    {
        get
        {
            return m_EnergyExpectPushFinishTime;
        }
        set
        {
            m_EnergyExpectPushFinishTime = value;
            PlayerPrefs.SetString("EnergyExpectPushFinishTime", value);
        }
    }

    string m_EnergyPushFinishTime;
    public string EnergyPushFinishTime
    {
        get
        {
            return m_EnergyPushFinishTime;
        }
        set
        {
            m_EnergyPushFinishTime = value;
            PlayerPrefs.SetString("EnergyPushFinishTime", value);
        }
    }


    string m_Language;
    /// <summary>
    /// Defaults to an empty string, as Channel does, so both read as empty until a value is set.
    /// </summary>
    public string Language
    {
        get
        {
            return m_Language;
        }
        set
        {
            m_Language = value;
            PlayerPrefs.SetString("Language", value);
        }
    }

    /// <summary>
    /// Starts at -1 rather than 0 when never saved.
    /// </summary>
    private int m_Count4Ins;
    public int Count4Ins
    {
        get
        {
            return m_Count4Ins;
        }
        set
        {
            m_Count4Ins = value;
            PlayerPrefs.SetInt("Count4Ins", value);
        }
    }

    /// <summary>
    /// The only float value. The setter uses SetFloat and Awake uses GetFloat, so this key is
    /// always written and read with the float API.
    /// </summary>
    float m_MusicDelay;
    public float MusicDelay
    {
        get
        {
            return m_MusicDelay;
        }
        set
        {
            m_MusicDelay = value;
            PlayerPrefs.SetFloat("MusicDelay", value);
        }
    }

    string m_Channel;
    public string Channel
    {
        get
        {
            return m_Channel;
        }
        set
        {
            m_Channel = value;
            PlayerPrefs.SetString("Channel", value);
        }
    }

    int m_Welcome;
    /// <summary>
    /// 0:未显示 1：全开启 2：显示welcome,关闭说书 （暂时没用）
    /// </summary>
    public int Welcome
    {
        get
        {
            return m_Welcome;
        }
        set
        {
            m_Welcome = value;
            PlayerPrefs.SetInt("Welcome", value);
        }
    }

    int m_Praised;
    public int Praised
    {
        get
        {
            return m_Praised;
        }
        set
        {
            m_Praised = value;
            PlayerPrefs.SetInt("Praised", value);
        }
    }
    int m_ShowPraisePanelCount;
    /// <summary>
    /// 弹出好评面板次数
    /// </summary>
    public int ShowPraisePanelCount
    {
        get
        {
            return m_ShowPraisePanelCount;
        }
        set
        {
            m_ShowPraisePanelCount = value;
            PlayerPrefs.SetInt("ShowPraisePanelCount", value);
        }
    }
    int m_ShowPraisePanelDay;

    public int ShowPraisePanelDay
    {
        get
        {
            return m_ShowPraisePanelDay;
        }
        set
        {
            m_ShowPraisePanelDay = value;
            PlayerPrefs.SetInt("ShowPraisePanelDay", value);
        }
    }


    /// <summary>
    /// 在多大的时间缺口内点击推送会被统计，多少个小时
    /// </summary>
    string m_FocusTimes;
    /// <summary>
    /// Stored and returned as free text; nothing in this class parses it or checks what it holds.
    /// It defaults to an empty string, as PauseTimes does.
    /// </summary>
    public string FocusTimes
    {
        get
        {
            return m_FocusTimes;
        }
        set
        {
            m_FocusTimes = value;
            PlayerPrefs.SetString("FocusTimes", value);
        }
    }

    string m_PauseTimes;
    public string PauseTimes
    {
        get
        {
            return m_PauseTimes;
        }
        set
        {
            m_PauseTimes = value;
            PlayerPrefs.SetString("PauseTimes", value);
        }
    }
    int m_NewUserShowIns; //是否开启新人插屏 0代表关闭，1代表开启
    public int NewUserShowIns
    {
        get
        {
            return m_NewUserShowIns;
        }
        set
        {
            m_NewUserShowIns = value;
            PlayerPrefs.SetInt("NewUserShowIns", value);
        }
    }
    /// <summary>
    /// The new-user and old-user ad settings each have their own key, so changing one group leaves
    /// the other as loaded.
    /// </summary>
    int m_NewUserInsInterval;
    public int NewUserInsInterval
    {
        get
        {
            return m_NewUserInsInterval;
        }
        set
        {
            m_NewUserInsInterval = value;
            PlayerPrefs.SetInt("NewUserInsInterval", value);
        }
    }
    int m_NewUserFirstInsInterval;
    public int NewUserFirstInsInterval
    {
        get
        {
            return m_NewUserFirstInsInterval;
        }
        set
        {
            m_NewUserFirstInsInterval = value;
            PlayerPrefs.SetInt("NewUserFirstInsInterval", value);
        }
    }
    int m_OldUserShowIns; //是否开启老用户插屏 0代表关闭，1代表开启
    public int OldUserShowIns
    {
        get
        {
            return m_OldUserShowIns;
        }
        set
        {
            m_OldUserShowIns = value;
            PlayerPrefs.SetInt("OldUserShowIns", value);
        }
    }
    int m_OldUserInsInterval;
    public int OldUserInsInterval
    {
        get
        {
            return m_OldUserInsInterval;
        }
        set
        {
            m_OldUserInsInterval = value;
            PlayerPrefs.SetInt("OldUserInsInterval", value);
        }
    }
    int m_OldUserFirstInsInterval;
    public int OldUserFirstInsInterval
    {
        get
        {
            return m_OldUserFirstInsInterval;
        }
        set
        {
            m_OldUserFirstInsInterval = value;
            PlayerPrefs.SetInt("OldUserFirstInsInterval", value);
        }
    }
    int m_RevivePanelShowIns;
    public int RevivePanelShowIns
    {
        get
        {
            return m_RevivePanelShowIns;
        }
        set
        {
            m_RevivePanelShowIns = value;
            PlayerPrefs.SetInt("RevivePanelShowIns", value);
        }
    }


    string m_WelcomeExpectPushFinishTime;
    public string WelcomeExpectPushFinishTime
    {
        get
        {
            return m_WelcomeExpectPushFinishTime;
        }
        set
        {
            m_WelcomeExpectPushFinishTime = value;
            PlayerPrefs.SetString("WelcomeExpectPushFinishTime", value);
        }
    }

    string m_WelcomePushFinishTime;
    public string WelcomePushFinishTime
    {
        get
        {
            return m_WelcomePushFinishTime;
        }
        set
        {
            m_WelcomePushFinishTime = value;
            PlayerPrefs.SetString("WelcomePushFinishTime", value);
        }
    }

    int m_CrownRankRedDot;
    /// <summary>
    /// This key is exactly what GetCrown/SetCrown produce for the caller key "RankRedDot", so those
    /// calls would share this PlayerPrefs entry while keeping separate in-memory copies.
    /// </summary>
    public int CrownRankRedDot
    {
        get
        {
            return m_CrownRankRedDot;
        }
        set
        {
            m_CrownRankRedDot = value;
            PlayerPrefs.SetInt("CrownRankRedDot", value);
        }
    }



    int m_SignInCount;
    /// <summary>
    /// Paired with FinalSignDateTime, whose default is empty. Nothing here updates the two
    /// together, so callers must set both when a sign-in is recorded.
    /// </summary>
    public int SignInCount
    {
        get
        {
            return m_SignInCount;
        }
        set
        {
            m_SignInCount = value;
            PlayerPrefs.SetInt("SignInCount", value);
        }
    }

    string m_FinalSignDateTime;
    public string FinalSignDateTime
    {
        get
        {
            return m_FinalSignDateTime;
        }
        set
        {
            m_FinalSignDateTime = value;
            PlayerPrefs.SetString("FinalSignDateTime", value);
        }
    }

    string m_FinalWelcomeDiamondDateTime;
    public string FinalWelcomeDiamondDateTime
    {
        get
        {
            return m_FinalWelcomeDiamondDateTime;
        }
        set
        {
            m_FinalWelcomeDiamondDateTime = value;
            PlayerPrefs.SetString("FinalWelcomeDiamondDateTime", value);
        }
    }

    string m_FinalSignPushDateTime;
    /// <summary>
    /// 运行游戏时判断现在是否已经开启过了当日运行游戏推送，开启过了则置为上次运行时间，没开启过则略过
    /// </summary>
    public string FinalSignPushDateTime
    {
        get
        {
            return m_FinalSignPushDateTime;
        }
        set
        {
            m_FinalSignPushDateTime = value;
            PlayerPrefs.SetString("FinalSignPushDateTime", value);
        }
    }
    /// <summary>
    /// Separate from OldUserInsInterval, whose default is 3; this one defaults to 0.
    /// </summary>
    int m_OldUserInsIntervalTime;
    public int OldUserInsIntervalTime
    {
        get
        {
            return m_OldUserInsIntervalTime;
        }
        set
        {
            m_OldUserInsIntervalTime = value;
            PlayerPrefs.SetInt("OldUserInsIntervalTime", value);
        }
    }
    /// <summary>
    /// Held as a string with an empty default; no conversion to a numeric offset happens here.
    /// </summary>
    string m_TimeOffset;
    public string TimeOffset
    {
        get
        {
            return m_TimeOffset;
        }
        set
        {
            m_TimeOffset = value;
            PlayerPrefs.SetString("TimeOffset", value);
        }
    }
    int m_pushheartcount1day;
    public int pushheartcount1day
    {
        get
        {
            return m_pushheartcount1day;
        }
        set
        {
            m_pushheartcount1day = value;
            PlayerPrefs.SetInt("pushheartcount1day", value);
        }
    }
    int m_pushlogincount1day;
    public int pushlogincount1day
    {
        get
        {
            return m_pushlogincount1day;
        }
        set
        {
            m_pushlogincount1day = value;
            PlayerPrefs.SetInt("pushlogincount1day", value);
        }
    }

    /// <summary>
    /// 天天抽奖次数
    /// </summary>
    int m_LotteryCounr1Day;
    /// <summary>
    /// The saved key is this exact string, spelling included, so renaming it would leave values
    /// from earlier saves unread.
    /// </summary>
    public int LotteryCounr1Day
    {
        get
        {
            return m_LotteryCounr1Day;
        }
        set
        {
            m_LotteryCounr1Day = value;
            PlayerPrefs.SetInt("LotteryCounr1Day", value);
        }
    }

    /// <summary>
    /// 记录游戏打开的天数
    /// </summary>
    int m_OpenDayCount;
    public int OpenDayCount
    {
        get
        {
            return m_OpenDayCount;
        }
        set
        {
            m_OpenDayCount = value;
            PlayerPrefs.SetInt("OpenDayCount", value);
        }
    }

    /// <summary>
    /// 复活时间
    /// </summary>
    int m_ReviveWaitTime0425;
    /// <summary>
    /// Defaults to 0. The key is the literal "ReviveWaitTime0425".
    /// </summary>
    public int ReviveWaitTime0425
    {
        get
        {
            return m_ReviveWaitTime0425;
        }
        set
        {
            m_ReviveWaitTime0425 = value;
            PlayerPrefs.SetInt("ReviveWaitTime0425", value);
        }
    }

    /// <summary>
    /// 今天获得了多少钻石
    /// </summary>
    int m_DiamondReward;
    /// <summary>
    /// The first-run default is 3, not 0.
    /// </summary>
    public int DiamondReward
    {
        get
        {
            return m_DiamondReward;
        }
        set
        {
            m_DiamondReward = value;
            PlayerPrefs.SetInt("DiamondReward", value);
        }
    }

    /// <summary>
    /// 双蛋奖券
    /// </summary>
    int m_LottertRed;
    /// <summary>
    /// Defaults to 1 when never saved.
    /// </summary>
    public int LottertRed
    {
        get
        {
            return m_LottertRed;
        }
        set
        {
            m_LottertRed = value;
            PlayerPrefs.SetInt("LottertRed", value);
        }
    }


    /// <summary>
    /// The default is a long rule string with entries separated by '|' and parts joined by '=' and
    /// '&amp;'. This class only stores and returns it and never parses it.
    /// </summary>
    string m_EndPopButtonConfig;
    /// <summary>
    /// 失败界面按钮弹出规则
    /// </summary>
    public string EndPopButtonConfig
    {
        get
        {
            return m_EndPopButtonConfig;
        }
        set
        {
            m_EndPopButtonConfig = value;
            PlayerPrefs.SetString("EndPopButtonConfig", value);
        }
    }

    /// <summary>
    /// Held as text. The default is the string "true", so reading it as a flag means comparing
    /// strings.
    /// </summary>
    string m_Spend;
    /// <summary>
    /// 是否有强制付费
    /// </summary>
    public string Spend
    {
        get
        {
            return m_Spend;
        }
        set
        {
            m_Spend = value;
            PlayerPrefs.SetString("Spend", value);
        }
    }


    /// <summary>
    /// 关卡极限失败次数
    /// </summary>
    int m_ChallengeFailed4Day;
    public int ChallengeFailed4Day
    {
        get
        {
            return m_ChallengeFailed4Day;
        }
        set
        {
            m_ChallengeFailed4Day = value;
            PlayerPrefs.SetInt("ChallengeFailed4Day", value);
        }
    }

    string m_ChallengeFailedTime;
    /// <summary>
    /// 关卡极限体验最后一次达成时间
    /// </summary>
    public string ChallengeFailedTime
    {
        get
        {
            return m_ChallengeFailedTime;
        }
        set
        {
            m_ChallengeFailedTime = value;
            PlayerPrefs.SetString("ChallengeFailedTime", value);
        }
    }


    /// <summary>
    /// Awake defaults it to 0, so this flag is off until a 1 is stored.
    /// </summary>
    int m_LogEnabled;
    /// <summary>
    /// 是否打开所有日志，0关闭，1开启
    /// </summary>
    public int LogEnabled
    {
        get
        {
            return m_LogEnabled;
        }
        set
        {
            m_LogEnabled = value;
            PlayerPrefs.SetInt("LogEnabled", value);
        }
    }

    /// <summary>
    /// Awake defaults it to 0.
    /// </summary>
    int m_PushEventLogEnabled;
    /// <summary>
    /// 推送相关的日志打印，分为统计日志与调试日志，统计日志用“appflyer_pushnotification” type: 记录，调试日志用"push_notification" type:未记录
    /// 0关闭，1开启，-1完全关闭
    /// </summary>
    public int PushEventLogEnabled
    {
        get
        {
            return m_PushEventLogEnabled;
        }
        set
        {
            m_PushEventLogEnabled = value;
            PlayerPrefs.SetInt("PushEventLogEnabled", value);
        }
    }

    /// <summary>
    /// 统计一天关闭插屏的次数（0点刷新）
    /// </summary>
    int m_CloseInsCount4Day;
    public int CloseInsCount4Day
    {
        get
        {
            return m_CloseInsCount4Day;
        }
        set
        {
            m_CloseInsCount4Day = value;
            PlayerPrefs.SetInt("CloseInsCount4Day", value);
        }
    }

    int m_UniversalPush;
    public int UniversalPush
    {
        get
        {
            return m_UniversalPush;
        }
        set
        {
            m_UniversalPush = value;
            PlayerPrefs.SetInt("UniversalPush", value);
        }
    }

    /// <summary>
    /// Awake defaults it to -1, which by the summary above means the cap is off until a 0 is
    /// stored.
    /// </summary>
    int m_InsMaxTimeEnabled;
    /// <summary>
    /// 是否打开广告插屏最大上限:0打开，-1关闭
    /// </summary>
    public int InsMaxTimeEnabled
    {
        get
        {
            return m_InsMaxTimeEnabled;
        }
        set
        {
            m_InsMaxTimeEnabled = value;
            PlayerPrefs.SetInt("InsMaxTimeEnabled", value);
        }
    }

    string m_GameOverPopButtonWhileDate;
    /// <summary>
    /// 失败界面该规则按钮弹出的最后一次日期
    /// </summary>
    public string GameOverPopButtonWhileDate
    {
        get
        {
            return m_GameOverPopButtonWhileDate;
        }
        set
        {
            m_GameOverPopButtonWhileDate = value;
            PlayerPrefs.SetString("GameOverPopButtonWhileDate", value);
        }
    }
    /// <summary>
    /// Defaults to 0, with the matching date string defaulting to empty. The two are set
    /// independently, so a caller resetting the count for a new date must write both.
    /// </summary>
    int m_GameOverPopButtonWhileCount;
    /// <summary>
    /// 失败界面该规则按钮弹出的最后一次日期，该按钮的弹出次数累加
    /// </summary>
    public int GameOverPopButtonWhileCount
    {
        get
        {
            return m_GameOverPopButtonWhileCount;
        }
        set
        {
            m_GameOverPopButtonWhileCount = value;
            PlayerPrefs.SetInt("GameOverPopButtonWhileCount", value);
        }
    }
    /// <summary>
    /// 下一回合是否启用
    /// </summary>
    int m_Endless;
    /// <summary>
    /// Defaults to -1 when never saved. The per-key best scores are kept separately in
    /// m_EndlessScore.
    /// </summary>
    public int Endless
    {
        get
        {
            return m_Endless;
        }
        set
        {
            m_Endless = value;
            PlayerPrefs.SetInt("Endless", value);
        }
    }
    /// <summary>
    /// 皇冠金银铜最高分
    /// </summary>
    Dictionary<string, int> m_Cup = new Dictionary<string, int>();

    /// <summary>
    /// Prefix "Cup", so GetCup("A") reads "CupA" and caches 0 if it was never saved.
    /// </summary>
    public int GetCup(string key)
    {
        key = "Cup" + key;
        int value;
        if (!m_Cup.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_Cup.Add(key, value);
        }
        return value;
    }

    /// <summary>
    /// Like the other setters, it overwrites without comparing, so keeping the highest value is up
    /// to the caller.
    /// </summary>
    public void SetCup(string key, int value)
    {
        key = "Cup" + key;
        int original;
        if (!m_Cup.TryGetValue(key, out original))
        {
            m_Cup.Add(key, value);
        }
        else
        {
            m_Cup[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }
    #region 下一回合记录最高分
    /// <summary>
    /// Prefix "EndlessScore". The scalar Endless key is "Endless", so no caller key here can
    /// collide with it.
    /// </summary>
    Dictionary<string, int> m_EndlessScore = new Dictionary<string, int>();

    public int GetEndlessScore(string key)
    {
        key = "EndlessScore" + key;
        int value;
        if (!m_EndlessScore.TryGetValue(key, out value))
        {
            value = PlayerPrefs.GetInt(key, 0);
            m_EndlessScore.Add(key, value);
        }
        return value;
    }

    /// <summary>
    /// Stores value as given; a lower score replaces a higher one just as readily.
    /// </summary>
    public void SetEndlessScore(string key, int value)
    {
        key = "EndlessScore" + key;
        int original;
        if (!m_EndlessScore.TryGetValue(key, out original))
        {
            m_EndlessScore.Add(key, value);
        }
        else
        {
            m_EndlessScore[key] = value;
        }
        PlayerPrefs.SetInt(key, value);
    }

    #endregion


    /// <summary>
    /// 看广告的次数
    /// </summary>
    int m_ShowRewardADCount;//看广告的次数
    /// <summary>
    /// Separate key from RewardAdsCount and RewardCount4Day; the three counters are not linked
    /// here.
    /// </summary>
    public int ShowRewardADCount
    {
        get
        {
            return m_ShowRewardADCount;
        }
        set
        {
            m_ShowRewardADCount = value;
            PlayerPrefs.SetInt("ShowRewardADCount", value);
        }
    }

    int m_ShowInsertADCount;
    public int ShowInsertADCount
    {
        get
        {
            return m_ShowInsertADCount;
        }
        set
        {
            m_ShowInsertADCount = value;
            PlayerPrefs.SetInt("ShowInsertADCount", value);
        }
    }
    string m_LotteryTime;

    public string LotteryTime
    {
        get
        {
            return m_LotteryTime;
        }
        set
        {
            m_LotteryTime = value;
            PlayerPrefs.SetString("LotteryTime", value);
        }
    }


    //    vip
    int m_VIP;
    /// <summary>
    /// // 是否时vip用户
    /// </summary>
    public int VIP
    {
        get
        {
            return m_VIP;
        }
        set
        {
            m_VIP = value;
            PlayerPrefs.SetInt("VIP", value);
        }
    }
    /// <summary>
    /// //总共渠道获取的赠送复活次数
    /// </summary>
    int m_VIPRessuions;
    /// <summary>
    /// Defaults to 0, independent of the Resurrection count, which starts at 2.
    /// </summary>
    public int VIPRessuions
    {
        get
        {
            return m_VIPRessuions;
        }
        set
        {
            m_VIPRessuions = value;
            PlayerPrefs.SetInt("VIPRessuions", value);
        }
    }

    string m_VIPTime;
    /// <summary>
    /// 成为永久村的时间
    /// </summary>
    public string VIPTime
    {
        get
        {
            return m_VIPTime;
        }
        set
        {
            m_VIPTime = value;
            PlayerPrefs.SetString("VIPTime", value);
        }
    }

    /// <summary>
    /// 是否移除广告
    /// </summary>
    int m_VIPRemoveAds;
    public int VIPRemoveAds
    {
        get
        {
            return m_VIPRemoveAds;
        }
        set
        {
            m_VIPRemoveAds = value;
            PlayerPrefs.SetInt("VIPRemoveAds", value);
        }
    }
    int m_VIPEnergys;
    public int VIPEnergys
    {
        get
        {
            return m_VIPEnergys;
        }
        set
        {
            m_VIPEnergys = value;
            PlayerPrefs.SetInt("VIPEnergys", value);
        }
    }
    /// <summary>
    /// 最晚回复一点能量的时间
    /// </summary>
    string m_VIPExpirationTime4Heart;
    /// <summary>
    /// Defaults to an empty string, unlike ExpirationTime4Heart, which defaults to "0".
    /// </summary>
    public string VIPExpirationTime4Heart
    {
        get
        {
            return m_VIPExpirationTime4Heart;
        }
        set
        {
            m_VIPExpirationTime4Heart = value;
            PlayerPrefs.SetString("VIPExpirationTime4Heart", value);
        }
    }

    /// <summary>
    /// 宣传页面是否有弹出  0 没有  1 有
    /// </summary>
    int m_ShouldShowVIPPanel;
    /// <summary>
    /// Defaults to 1 when never saved.
    /// </summary>
    public int ShouldShowVIPPanel
    {
        get
        {
            return m_ShouldShowVIPPanel;
        }
        set
        {
            m_ShouldShowVIPPanel = value;
            PlayerPrefs.SetInt("ShouldShowVIPPanel", value);
        }
    }

    /// <summary>
    /// 退游次数
    /// </summary>
    int m_BackMenu;
    public int BackMenu
    {
        get
        {
            return m_BackMenu;
        }
        set
        {
            m_BackMenu = value;
            PlayerPrefs.SetInt("BackMenu", value);
        }
    }
    /// <summary>
    /// 商店原点提醒
    /// </summary>
    int m_StoreTabRed;
    /// <summary>
    /// Defaults to 1, so the flag reads as set until a different value is stored.
    /// </summary>
    public int StoreTabRed
    {
        get
        {
            return m_StoreTabRed;
        }
        set
        {
            m_StoreTabRed = value;
            PlayerPrefs.SetInt("StoreTabRed", value);
        }
    }

    string m_CollectList;
    /// <summary>
    /// The only scalar value included in GenerateUpload, where it is emitted as one "CollectList",
    /// tab, text line.
    /// </summary>
    public string CollectList
    {
        get
        {
            return m_CollectList;
        }
        set
        {
            m_CollectList = value;
            PlayerPrefs.SetString("CollectList", value);
        }
    }

    int m_PopVIPPanel1Day;
    public int PopVIPPanel1Day
    {
        get
        {
            return m_PopVIPPanel1Day;
        }
        set
        {
            m_PopVIPPanel1Day = value;
            PlayerPrefs.SetInt("PopVIPPanel1Day", value);
        }
    }

    string m_VID2;
    public string VID2
    {
        get
        {
            return m_VID2;
        }
        set
        {
            m_VID2 = value;
            PlayerPrefs.SetString("VID2", value);
        }
    }
    int m_OldUserBack;
    public int OldUserBack
    {
        get
        {
            return m_OldUserBack;
        }
        set
        {
            m_OldUserBack = value;
            PlayerPrefs.SetInt("OldUserBack", value);
        }
    }
    int m_UpdateHintTime;
    public int UpdateHintTime
    {
        get
        {
            return m_UpdateHintTime;
        }
        set
        {
            m_UpdateHintTime = value;
            PlayerPrefs.SetInt("UpdateHintTime", value);
        }
    }

    /// <summary>
    /// Defaults to 1 when never saved.
    /// </summary>
    int m_Vibrate;
    public int Vibrate
    {
        get
        {
            return m_Vibrate;
        }
        set
        {
            m_Vibrate = value;
            PlayerPrefs.SetInt("Vibrate", value);
        }
    }
    #endregion




    /// <summary>
    /// Loads every scalar field from PlayerPrefs, using the second argument whenever the key was
    /// never saved. Dictionary-backed values are not loaded here. Because Awake is protected
    /// virtual, a subclass that overrides it must call base.Awake(); otherwise every field keeps
    /// its C# default instead of the saved value.
    /// </summary>
    protected virtual void Awake()
    {
        #region Get

        // Energy starts at 15, and Resurrection below at 2, for a first run. Saved values replace
        // these defaults.
        m_Energy = PlayerPrefs.GetInt("Energy", 15);

        m_Diamond = PlayerPrefs.GetInt("Diamond", 0);

        m_Resurrection = PlayerPrefs.GetInt("Resurrection", 2);

        // The default is the current local time in whole seconds. DateTime.Ticks counts
        // 100-nanosecond units, so dividing by 10,000,000 gives seconds, and integer division
        // drops the remainder (25,000,000 ticks becomes 2). Because it uses DateTime.Now, this
        // default differs on every launch until a value is saved.
        m_ReplyEnergyTime = PlayerPrefs.GetString("ReplyEnergyTime", (System.DateTime.Now.Ticks / 10000000).ToString());

        m_FinalLogTime = PlayerPrefs.GetString("FinalLogTime", "0");

        m_SelectedSkin = PlayerPrefs.GetString("SelectedSkin", "Shining  Dot");

        m_Sound = PlayerPrefs.GetInt("Sound", 1);

        m_RemovePopAds = PlayerPrefs.GetInt("RemovePopAds", 0);

        // Defaults to 999 when no value is saved.
        m_LastMusicID = PlayerPrefs.GetInt("LastMusicID", 999);

        m_NowBGColor = PlayerPrefs.GetInt("NowBGColor", 0);

        m_PlayCount = PlayerPrefs.GetInt("PlayCount", 0);

        m_RewardAdsCount = PlayerPrefs.GetInt("RewardAdsCount", 0);

        m_DayCount = PlayerPrefs.GetInt("DayCount", 0);

        m_RewardCount4Day = PlayerPrefs.GetInt("RewardCount4Day", 0);

        m_OpenGameCount = PlayerPrefs.GetInt("OpenGameCount", 0);

        m_BGM = PlayerPrefs.GetInt("BGM", 1);

        m_InstallTime = PlayerPrefs.GetString("InstallTime", string.Empty);

        m_ExpirationTime4Heart = PlayerPrefs.GetString("ExpirationTime4Heart", "0");

        m_ExpirationTime4Revive = PlayerPrefs.GetString("ExpirationTime4Revive", "0");

        m_ExpirationTime4Ad = PlayerPrefs.GetString("ExpirationTime4Ad", "0");

        m_PurchaseCount = PlayerPrefs.GetInt("PurchaseCount", 0);

        m_PlayerReviveCount = PlayerPrefs.GetInt("PlayerReviveCount", 0);

        m_TopPlayBtn = PlayerPrefs.GetInt("TopPlayBtn", 0);
        m_PushCount4Day = PlayerPrefs.GetInt("PushCount4Day", 0);
        m_EnergyExpectPushFinishTime = PlayerPrefs.GetString("EnergyExpectPushFinishTime", "0");
        m_EnergyPushFinishTime = PlayerPrefs.GetString("EnergyPushFinishTime", "0");

        m_Language = PlayerPrefs.GetString("Language", string.Empty);

        m_Count4Ins = PlayerPrefs.GetInt("Count4Ins", -1);

        m_MusicDelay = PlayerPrefs.GetFloat("MusicDelay", 0f);

        m_Channel = PlayerPrefs.GetString("Channel", string.Empty);

        m_Welcome = PlayerPrefs.GetInt("Welcome", 0);

        m_Praised = PlayerPrefs.GetInt("Praised", 0);

        m_ShowPraisePanelCount = PlayerPrefs.GetInt("ShowPraisePanelCount", 0);
        m_ShowPraisePanelDay = PlayerPrefs.GetInt("ShowPraisePanelDay", 0);
        m_FocusTimes = PlayerPrefs.GetString("FocusTimes", string.Empty);
        m_PauseTimes = PlayerPrefs.GetString("PauseTimes", string.Empty);


        // New-user and old-user ad settings start with their own defaults. Both show flags are 1
        // and both repeat intervals are 3, but the first interval is 5 for new users and 0 for old
        // users.
        m_NewUserShowIns = PlayerPrefs.GetInt("NewUserShowIns", 1);
        m_NewUserInsInterval = PlayerPrefs.GetInt("NewUserInsInterval", 3);
        m_NewUserFirstInsInterval = PlayerPrefs.GetInt("NewUserFirstInsInterval", 5);


        m_OldUserShowIns = PlayerPrefs.GetInt("OldUserShowIns", 1);
        m_OldUserInsInterval = PlayerPrefs.GetInt("OldUserInsInterval", 3);
        m_OldUserFirstInsInterval = PlayerPrefs.GetInt("OldUserFirstInsInterval", 0);

        m_RevivePanelShowIns = PlayerPrefs.GetInt("RevivePanelShowIns", 0);

        m_WelcomeExpectPushFinishTime = PlayerPrefs.GetString("WelcomeExpectPushFinishTime", "0");
        m_WelcomePushFinishTime = PlayerPrefs.GetString("WelcomePushFinishTime", "0");

        m_CrownRankRedDot = PlayerPrefs.GetInt("CrownRankRedDot", 0);
        m_SignInCount = PlayerPrefs.GetInt("SignInCount", 0);
        m_FinalSignDateTime = PlayerPrefs.GetString("FinalSignDateTime", string.Empty);
        m_FinalWelcomeDiamondDateTime = PlayerPrefs.GetString("FinalWelcomeDiamondDateTime", string.Empty);
        m_FinalSignPushDateTime = PlayerPrefs.GetString("FinalSignPushDateTime", string.Empty);
        m_OldUserInsIntervalTime = PlayerPrefs.GetInt("OldUserInsIntervalTime", 0);

        m_TimeOffset = PlayerPrefs.GetString("TimeOffset", string.Empty);
        m_pushheartcount1day = PlayerPrefs.GetInt("pushheartcount1day", 0);
        m_pushlogincount1day = PlayerPrefs.GetInt("pushlogincount1day", 0);

        m_LotteryCounr1Day = PlayerPrefs.GetInt("LotteryCounr1Day", 0);

        m_OpenDayCount = PlayerPrefs.GetInt("OpenDayCount", 0);

        m_ReviveWaitTime0425 = PlayerPrefs.GetInt("ReviveWaitTime0425", 0);

        m_DiamondReward = PlayerPrefs.GetInt("DiamondReward", 3);

        m_LottertRed = PlayerPrefs.GetInt("LottertRed", 1);

        // Used only when the key was never saved. Once EndPopButtonConfig is set, the stored
        // string replaces this default on later launches.
        m_EndPopButtonConfig = PlayerPrefs.GetString("EndPopButtonConfig", "removead&finish&best=lottery&share|removead&finish=revive&lottery|removead=lottery&revive|spend&best=removead&share|spend=diamond&removead|best=share&removead|none=revive&removead");

        m_Spend = PlayerPrefs.GetString("Spend", "true");

        m_ChallengeFailed4Day = PlayerPrefs.GetInt("ChallengeFailed4Day", 0);

        m_ChallengeFailedTime = PlayerPrefs.GetString("ChallengeFailedTime", "0");

        m_LogEnabled = PlayerPrefs.GetInt("LogEnabled", 0);
        m_PushEventLogEnabled = PlayerPrefs.GetInt("PushEventLogEnabled", 0);
        m_CloseInsCount4Day = PlayerPrefs.GetInt("CloseInsCount4Day", 0);
        m_UniversalPush = PlayerPrefs.GetInt("UniversalPush", 0);
        // InsMaxTimeEnabled, Endless, UpdateHintTime and Count4Ins are the int fields whose
        // default is -1 rather than 0 or 1.
        m_InsMaxTimeEnabled = PlayerPrefs.GetInt("InsMaxTimeEnabled", -1);

        m_GameOverPopButtonWhileDate = PlayerPrefs.GetString("GameOverPopButtonWhileDate", string.Empty);
        m_GameOverPopButtonWhileCount = PlayerPrefs.GetInt("GameOverPopButtonWhileCount", 0);


        m_Endless = PlayerPrefs.GetInt("Endless", -1);






        m_ShowRewardADCount = PlayerPrefs.GetInt("ShowRewardADCount", 0);
        m_ShowInsertADCount = PlayerPrefs.GetInt("ShowInsertADCount", 0);

        m_LotteryTime = PlayerPrefs.GetString("LotteryTime", string.Empty);
        //VIP
        m_VIP = PlayerPrefs.GetInt("VIP", 0);
        m_VIPRessuions = PlayerPrefs.GetInt("VIPRessuions", 0);
        m_VIPTime = PlayerPrefs.GetString("VIPTime", string.Empty);
        m_VIPRemoveAds = PlayerPrefs.GetInt("VIPRemoveAds", 0);
        m_VIPEnergys = PlayerPrefs.GetInt("VIPEnergys", 0);
        m_VIPExpirationTime4Heart = PlayerPrefs.GetString("VIPExpirationTime4Heart", string.Empty);
        // ShouldShowVIPPanel and StoreTabRed default to 1, while the other VIP-related ints here
        // default to 0.
        m_ShouldShowVIPPanel = PlayerPrefs.GetInt("ShouldShowVIPPanel", 1);
        m_BackMenu = PlayerPrefs.GetInt("BackMenu", 0);
        m_StoreTabRed = PlayerPrefs.GetInt("StoreTabRed", 1);
        m_CollectList = PlayerPrefs.GetString("CollectList", string.Empty);
        m_PopVIPPanel1Day = PlayerPrefs.GetInt("PopVIPPanel1Day", 0);


        m_VID2 = PlayerPrefs.GetString("VID2", string.Empty);
        m_OldUserBack = PlayerPrefs.GetInt("OldUserBack", 0);

        m_UpdateHintTime = PlayerPrefs.GetInt("UpdateHintTime", -1);
        m_Vibrate = PlayerPrefs.GetInt("Vibrate", 1);
        #endregion

    }


    /// <summary>
    /// The ContextMenu attribute adds a "GenerateUpload" entry to this component's context menu in
    /// the Unity editor. That entry calls this method, which only logs the text GenerateUpload
    /// builds.
    /// </summary>
    [ContextMenu("GenerateUpload")]
    public void GetUploadData()
    {
        Debug.Log(GenerateUpload());
    }
    /// <summary>
    /// Emits one line per cached entry as key, tab, value, newline, group by group: crowns, top
    /// scores, stage top diamonds, unlocks, progress, skins, cups, endless scores, then
    /// CollectList. Only cached keys appear, so a value saved in an earlier session but not read or
    /// set in this one is absent. Example: after SetCrown("3", 2) and a GetTopScore("1") that
    /// returned 0, the output begins "Crown3\t2\nTopScore1\t0\n".
    /// </summary>
    public string GenerateUpload()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // Keys already carry their prefix, so the group a line belongs to can be read from its
        // key. Order within a group follows Dictionary enumeration, which the type does not
        // document.
        foreach (var pairCrown in m_Crown)
        {
            builder.Append(pairCrown.Key).Append('\t').Append(pairCrown.Value).Append('\n');
        }
        foreach (var pairTopScore in m_TopScore)
        {
            builder.Append(pairTopScore.Key).Append('\t').Append(pairTopScore.Value).Append('\n');
        }
        foreach (var pairTopDiamond in m_StageTopDiamond)
        {
            builder.Append(pairTopDiamond.Key).Append('\t').Append(pairTopDiamond.Value).Append('\n');
        }
        foreach (var pairUnlocked in m_StageUnlocked)
        {
            builder.Append(pairUnlocked.Key).Append('\t').Append(pairUnlocked.Value).Append('\n');
        }
        foreach (var pairProgress in m_StageProgress)
        {
            builder.Append(pairProgress.Key).Append('\t').Append(pairProgress.Value).Append('\n');
        }
        foreach (var pairSkin in m_Skin)
        {
            builder.Append(pairSkin.Key).Append('\t').Append(pairSkin.Value).Append('\n');
        }
        foreach (var pairCup in m_Cup)
        {
            builder.Append(pairCup.Key).Append('\t').Append(pairCup.Value).Append('\n');
        }
        foreach (var pairEndless in m_EndlessScore)
        {
            builder.Append(pairEndless.Key).Append('\t').Append(pairEndless.Value).Append('\n');
        }
        // Always appended, even when empty. If m_CollectList is null, as before Awake,
        // StringBuilder.Append adds nothing for it, giving "CollectList\t\n".
        builder.Append("CollectList").Append('\t').Append(m_CollectList).Append('\n');
        return builder.ToString();
    }
}

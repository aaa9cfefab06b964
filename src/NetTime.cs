/*
 * Looks up the time in a coroutine on a single self-creating component that survives scene loads.
 * GetTime starts GetServerTime, which queries up to three web time services in turn, moving to the
 * next one only when the previous request returns an error, and parses each service's own response
 * format. Parse failures are reported as NetTimeFailed analytics events that carry the raw
 * response. The requesting flag brackets each run and is exposed through finished, and the
 * callback receives a success flag and a date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class NetTime : MonoBehaviour
{
    bool requesting = false;

    bool _sync;

    /// <summary>
    /// These static fields make the first Instance read create the component; Awake sets both
    /// inited and _ins.
    /// </summary>
    static bool inited = false;

    static NetTime _ins = null;
    /// <summary>
    /// Difference between the server clock and the device clock, computed once per session or
    /// restored from PlayerPrefs. It is subtracted from times read from the second and third
    /// services.
    /// </summary>
    static TimeSpan timeOffset;
    static bool timeOffsetInited = false;

    public static NetTime Instance
    {
        get
        {
            // AddComponent runs Awake immediately on the new active object, so _ins is already set
            // when it is returned.
            if (!inited)
            {
                new GameObject("NetTime").AddComponent<NetTime>();
            }
            return _ins;
        }
    }

    public event Action<bool, bool> onRequestFinish;
    
    public void ClearSyncData()
    {
    }

    public bool GetSync
    {
        get
        {
            return true;
        }
    }

    public bool Sync
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// True while no GetServerTime run is in progress.
    /// </summary>
    public bool finished
    {
        get
        {
            return !requesting;
        }
    }

    void Awake()
    {
        inited = true;
        _ins = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// A null callback starts nothing. Instance is read first so the component exists before _ins
    /// is used.
    /// </summary>
    public static void GetTime(Action<bool, DateTime> afterAction)
    {
        if (afterAction != null)
        {
            Instance.StartCoroutine(_ins.GetServerTime(afterAction));
        }
    }

    IEnumerator GetServerTime(Action<bool, DateTime> afterAction)
    {
        requesting = true;
        // Waits one frame before making any request.
        yield return null;
        var NowDate = DateTime.Now;
        var success = false;
        // With no network reachability, no service is queried.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            var www = new WWW("http://worldtimeapi.org/api/ip");
            yield return www;
            if(string.IsNullOrEmpty(www.error))
            {
                try
                {
                    if (Facade.LogEnabled)
                    {
                        Debug.Log(www.text);
                    }
                    var wta = JsonUtility.FromJson<WorldTimeApiData>(www.text);
                    // The UTC offset suffix is removed first so that its own '-' or ':' does not
                    // add parts. Splitting on '-', ':' and 'T' then gives year, month, day, hour,
                    // minute and seconds; the seconds may be fractional and are parsed with the
                    // invariant culture.
                    var t = wta.datetime.Replace(wta.utc_offset, string.Empty).Split('-', ':', 'T');
                    NowDate = new DateTime(int.Parse(t[0]), int.Parse(t[1]), int.Parse(t[2]), int.Parse(t[3]), int.Parse(t[4]), 0).AddSeconds(double.Parse(t[5], System.Globalization.CultureInfo.InvariantCulture));
                    success = true;
                    Debug.Log(NowDate);
                }
                catch (Exception err)
                {
                    Debug.LogWarning(err);
                    var action = PushEventButton.PushEventType.NetTimeFailed.ToString();
                    var dictPara = new Dictionary<string, string>();
                    dictPara.Add("r", "wta+" + www.text);
                    PushEventButton.PushEvent(action, dictPara);
                    success = false;
                }
            }
            else
            {
                www = new WWW("http://quan.suning.com/getSysTime.do");
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        if (Facade.LogEnabled)
                        {
                            Debug.Log(www.text);
                        }
                        var suning = JsonUtility.FromJson<SuningData>(www.text);
                        // sysTime1 is read as a fixed-width digit string: four digits of year,
                        // then two digits each for month, day, hour, minute and second.
                        NowDate = new DateTime(
                            int.Parse(suning.sysTime1.Substring(0, 4)),
                            int.Parse(suning.sysTime1.Substring(4, 2)),
                            int.Parse(suning.sysTime1.Substring(6, 2)),
                            int.Parse(suning.sysTime1.Substring(8, 2)),
                            int.Parse(suning.sysTime1.Substring(10, 2)),
                            int.Parse(suning.sysTime1.Substring(12, 2)));
                        success = true;
                        // The first successful read in a session fixes the offset. If none is
                        // stored, it is the server time minus the device time, saved as ticks;
                        // otherwise the stored ticks are reused. A server 5 seconds ahead stores
                        // +5 s, and later server times are shifted back by 5 s.
                        if (!timeOffsetInited)
                        {
                            if (PlayerPrefs.GetString("TimeOffset") == string.Empty)
                            {
                                timeOffset = NowDate - DateTime.Now;
                                PlayerPrefs.SetString("TimeOffset", timeOffset.Ticks.ToString());
                            }
                            else
                            {
                                timeOffset = new TimeSpan(long.Parse(PlayerPrefs.GetString("TimeOffset")));
                            }
                            timeOffsetInited = true;
                        }
                        NowDate = NowDate - timeOffset;
                        if (Facade.LogEnabled)
                        {
                            Debug.Log(NowDate);
                        }
                    }
                    catch
                    {
                        var action = PushEventButton.PushEventType.NetTimeFailed.ToString();
                        var dictPara = new Dictionary<string, string>();
                        dictPara.Add("r", "sn+" + www.text);
                        PushEventButton.PushEvent(action, dictPara);
                        success = false;
                    }
                }
                else
                {
                    www = new WWW("http://api.m.taobao.com/rest/api3.do?api=mtop.common.getTimestamp");
                    yield return www;
                    Debug.Log(www.text);
                    if (string.IsNullOrEmpty(www.error))
                    {
                        try
                        {
                            var td = JsonUtility.FromJson<TaoBaoData>(www.text);
                            success = true;
                            // data.t is in milliseconds since the Unix epoch. Integer division by
                            // 1000 drops the milliseconds before the seconds are added to the
                            // epoch converted to local time.
                            NowDate = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddSeconds(long.Parse(td.data.t) / 1000);
                            if (!timeOffsetInited)
                            {
                                if (PlayerPrefs.GetString("TimeOffset") == string.Empty)
                                {
                                    timeOffset = NowDate - DateTime.Now;
                                    PlayerPrefs.SetString("TimeOffset", timeOffset.Ticks.ToString());
                                }
                                else
                                {
                                    timeOffset = new TimeSpan(long.Parse(PlayerPrefs.GetString("TimeOffset")));
                                }
                                timeOffsetInited = true;
                            }
                            NowDate = NowDate - timeOffset;
                        }
                        catch
                        {
                            var action = PushEventButton.PushEventType.NetTimeFailed.ToString();
                            var dictPara = new Dictionary<string, string>();
                            dictPara.Add("r", "tb+" + www.text);
                            PushEventButton.PushEvent(action, dictPara);
                            success = false;
                        }
                    }
                }
            }
        }
        success = true;
        NowDate = DateTime.Now;
        // The flag is cleared before the callback, so a callback that checks finished sees the run
        // as done.
        requesting = false;
        afterAction.Invoke(success, NowDate);
    }
}

/*
 * Schedules and cancels local notifications and runs the return-to-app logic from Unity's focus
 * callback. Losing focus records the pause time, schedules at most one energy-full notice per day
 * and asks Facade to schedule its daily-reward push. Regaining focus clears pending notices,
 * decides whether the energy notice counted as delivered, and, after a long enough absence, picks
 * which popup (returning user, VIP, sign-in or welcome back) to show now or defer until the Menu
 * scene loads. Times are kept in playerData as DateTime tick counts stored as strings, with "0"
 * meaning none.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


public class NotificationTest : MonoBehaviour
{
    public PlayerData playerData;

    public const int EnergyPushID = 2;
    public const int WelcomePushID = 3;
    public const int CloudMessage = 4;
    public const int MusicPushID = 5;
    public const int UniversalPushID = 6;

    /// <summary>
    /// Set when an energy notice is scheduled and cleared when a later focus counts that notice as
    /// delivered.
    /// </summary>
    bool  waitBack = false;

    private void Start()
    {
        ClearNotifications();
    }
    /// <summary>
    /// Clears everything through LocalNotification, then cancels the energy, welcome, music and
    /// universal ids one by one; the cloud-message id is not in that list.
    /// </summary>
    public void ClearNotifications()
    {
        Debug.Log("[LNPush]clear push");
        LocalNotification.ClearNotifications();
        Stop(EnergyPushID);
        Stop(WelcomePushID);
        Stop(MusicPushID);
        Stop(UniversalPushID);
    }

    /// <summary>
    /// Takes the delay in seconds; the computed expect time is only logged and is not stored here.
    /// </summary>
    public void PushEnergyReply(int s)
    {
        DateTime now = DateTime.Now;
        DateTime expect = now + TimeSpan.FromSeconds(s);
        string body = SimpleLocalization.Instance.GetText("Tap to play now");
        string title = SimpleLocalization.Instance.GetText("Energy fully recovered!");

        Debug.Log("出现满心push");
        LocalNotification.SendNotification("AndroidCallback", "HeartReply", EnergyPushID, TimeSpan.FromSeconds(s), title, body, new Color32(1, 1, 1, 1), true, true, true, "bigicon", "boing", "default");
        Debug.Log("push energy reply :" + expect);
    }

    public static void ShowCloudMessage(string title, string msg)
    {
        Debug.Log("ShowCloudMessage");
        // Sent with zero delay, so the cloud message is shown at once instead of being scheduled.
        LocalNotification.SendNotification("AndroidCallback", "Cloud", CloudMessage, 0L, title, msg, new Color32(1, 1, 1, 1), true, true, true, "bigicon", "boing", "default");
    }


    public void Stop(int id)
    {
        LocalNotification.CancelNotification(id);
    }

    /// <summary>
    /// Enforces one counted energy notice per calendar day. Example: leave at 10:00 with delay
    /// 3600, so the expected time is 11:00; return at 11:30, and 11:00 becomes
    /// EnergyPushFinishTime, so any later leave that day takes the early return above.
    /// </summary>
    public void EnergyPushLogic(bool focus, DateTime now)
    {
        Debug.Log("Focus : " + focus);

        int delay = Facade.Instance.GetPushNotificationDelay;
        // A "0" last-push time is replaced by the install time so it can be parsed as ticks below.
        if (playerData.EnergyPushFinishTime == "0")
            playerData.EnergyPushFinishTime = playerData.InstallTime;

        DateTime lastPushTime = new DateTime(long.Parse(playerData.EnergyPushFinishTime));
        if (!focus)
        {
            // On leaving the app: -1 delay disables the notice, and at most one is scheduled per
            // calendar day since the last counted one.
            if (delay == -1 || lastPushTime.Date == now.Date)
            {
                Debug.Log("break energyPush");
                playerData.EnergyExpectPushFinishTime = "0";
                return;
            }
            DateTime expect = now + TimeSpan.FromSeconds(delay);
            playerData.EnergyExpectPushFinishTime = expect.Ticks.ToString();

            PushEnergyReply(delay);

            waitBack = true;
        }
        else
        {
            // "0" means nothing was scheduled on the last leave, either because it was skipped or
            // it was already handled.
            if (playerData.EnergyExpectPushFinishTime == "0")
            {
                return;
            }
            DateTime expect = new DateTime(long.Parse(playerData.EnergyExpectPushFinishTime));

            // Coming back before the expected time counts nothing, so the next leave can schedule
            // again.
            if (lastPushTime.Date != now.Date && now > expect)
            {
                playerData.EnergyPushFinishTime = playerData.EnergyExpectPushFinishTime;
                Debug.Log("上一次的满心push 成功");
                if (waitBack)
                {
                    waitBack = false;
                }
            }
            // The pending expectation is always dropped on return, whether or not it was counted.
            playerData.EnergyExpectPushFinishTime = "0";
        }
    }

    /// <summary>
    /// On focus, the sign-in flow has priority; the welcome-back diamond check runs only when the
    /// last sign-in is already dated today or lies in the future. A future timestamp, as after
    /// moving the clock back, blocks both flows.
    /// </summary>
    public void DailyRewardLogic(bool focus, DateTime now, bool first)
    {
        if(Facade.LogEnabled)
        Debug.Log("PushWelcomeLogic");

        DateTime installTime = new DateTime(long.Parse(playerData.InstallTime));
        

        if (!focus)
        {
            Facade.Instance.DailyRewardPush();
        }
        else
        {
            //签到 || (钻石 && 没领过) || VIP（不管领没领）
            #region sign logic
            if (Facade.Instance.finalSignInTime.Date != now.Date && Facade.Instance.finalSignInTime < now)
            {
                // The time of this sign-in prompt is stored even when the panel itself is
                // deferred.
                playerData.FinalSignPushDateTime = now.Ticks.ToString();
                // The only caller in this class passes false, so from OnApplicationFocus the
                // returning-user branch always runs.
                if (first)
                {
                    Facade.Instance.showSignPanelOnMenuSceneLoaded = true;
                }
                else// 是旧用户的话要先弹回归钻石
                {
                    // Outside the Menu scene nothing is shown now; the flag lets the Menu scene
                    // show the sign panel once it loads.
                    if (SceneManager.GetActiveScene().name != "Menu")
                    {
                        Facade.Instance.showSignPanelOnMenuSceneLoaded = true;
                    }
                    else if (Facade.Instance.oldUserComeBack)
                    {
                        // The returning-user panel comes first and the sign panel is deferred
                        // behind it; the flag is reset so the returning-user panel appears once.
                        Facade.Instance.ShowOldUserComeBackPanel();
                        Facade.Instance.oldUserComeBack = false;
                        Facade.Instance.showSignPanelOnMenuSceneLoaded = true;
                    }else if( Facade.Instance.VIPPanelShowAble() && playerData.ShouldShowVIPPanel == 1 )
                        {
                        // The VIP panel takes the slot next in order, and again the sign panel is
                        // deferred.
                        Facade.Instance.PopVIPPanel();
                        Facade.Instance.showSignPanelOnMenuSceneLoaded = true;
                    }
                    else if (Facade.Instance.SignPanelShowAble())
                    {
                        // Queued only when none of the earlier panels were shown and Facade allows
                        // it.
                        Facade.Instance.AddPopoutDailyRewardPanel();
                    }
                }
            }
            #endregion
            else if((new DateTime(long.Parse(playerData.FinalWelcomeDiamondDateTime)).Date != now.Date
                && new DateTime(long.Parse(playerData.FinalWelcomeDiamondDateTime)) < now))
            {
                // Same deferral as the sign-in flow, using the welcome-back flag instead.
                if(SceneManager.GetActiveScene().name != "Menu")
                {
                    Facade.Instance.showWelcomeBackPanelOnMenuSceneLoaded = true;
                }else
                {
                    if (Facade.Instance.WelcomeBackPanelShowAble())
                    {
                        Facade.Instance.AddPopoutWelcomePanel();
                    }
                }
            } else
            {
                Debug.Log("sign true. diamond true");
            }
        }
        
    }

    /// <summary>
    /// Unity calls this with true when the app regains focus and false when it loses it. Pending
    /// notices are cleared on return even if the state below is not ready yet.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            ClearNotifications();
        }

        // Without player data or before Facade finishes initializing, none of the time bookkeeping
        // runs.
        if (playerData == null || !Facade.Instance.inited)
        {
            return;
        }

        // PauseTimes holds the ticks of the last focus loss, written in the !focus branch below.
        DateTime pause = new DateTime(long.Parse(playerData.PauseTimes));

        DateTime now = DateTime.Now;
        // A return on a different calendar day resets the daily push counters.
        if (now.Date != pause.Date && focus)
        {
            playerData.pushheartcount1day = 0;
            playerData.pushlogincount1day = 0;
        }

        if (!focus)
        {
            playerData.PauseTimes = now.Ticks.ToString();
        }
        else
        {
            // An absence of three minutes or more, measured either way so a clock moved backwards
            // also counts, discards NetTime's synced data.
            if (now > pause ? (now - pause).TotalMinutes >= 3 : (pause - now).TotalMinutes >= 3)
            {
                NetTime.Instance.ClearSyncData();
            }
        }

        if (Facade.LogEnabled)
            Debug.Log("CheckEnergyPushPush");

        EnergyPushLogic(focus, now);

        if (Facade.LogEnabled)
            Debug.Log("EnergyPushFinish");

        if (Facade.LogEnabled)
            Debug.Log("CallPushWelcomeLogic");

        // The absolute tick difference treats a clock moved back the same as a real absence.
        long diff = (now - pause).Ticks;
        if (diff < 0)
            diff = -diff;
        // Leaving always runs the daily-reward logic; returning runs it only after more than five
        // minutes away or across midnight. Example: pause at 23:58 and return at 00:01 runs it,
        // because the dates differ even though only three minutes passed.
        if (!focus || (diff > TimeSpan.FromMinutes(5).Ticks || pause.Date != now.Date))
        {
            // Eight or more whole days since FinalLogTime marks the player as returning, which
            // DailyRewardLogic uses to show the returning-user panel first.
            if ((DateTime.Now - new DateTime(long.Parse(playerData.FinalLogTime))).Days >= 8)
            {
                Facade.Instance.oldUserComeBack = true;
           }
            bool first = false;
            DailyRewardLogic(focus, now, first);
        }

        if (Facade.LogEnabled)
            Debug.Log("CallPushWelcomeLogicFinish");

        
    }
}

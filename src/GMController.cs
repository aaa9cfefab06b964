/*
 * Provides a hidden debug command console. Ten taps on this UI element, each less than half a
 * second after the previous one, show the input object, and OnGMInputFinish then parses the
 * entered text and runs one command. A command is a name, optionally followed by arguments
 * separated by '@'; the first token picks the case, and later tokens are parsed as numbers or
 * flags where a case needs them. The commands change player resources, toggle logging and static
 * flags, open panels, send test local notifications, or fire save and load events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GMController : MonoBehaviour,IPointerDownHandler
{
    
    public bool reward = true;
    /// <summary>
    /// Tap counter for OnPointerDown; the "endless" command also parses into this field, so running
    /// that command changes the tap streak as well.
    /// </summary>
    public int count = 0;
    /// <summary>
    /// Static handle to the instance that ran Awake most recently.
    /// </summary>
    public static GMController gmcinstance = null;
    void Awake()
    {
        gmcinstance = this;
    }
    /// <summary>
    /// Time.time of the previous tap, which sets the 0.5-second window for the tap streak.
    /// </summary>
    private float finalTime;
    public GameObject inputGO;
    private GameObject errorObject;
    /// <summary>
    /// Static flag set by the "wd" command; nothing in this class clears it.
    /// </summary>
    public static bool stageAutoMode;

    public void OnGMInputFinish(string command)
    {
        // Example: "zs@50" splits into ["zs", "50"], while a command with no '@' gives a
        // one-element array.
        string[] cmdstrs = command.Split('@');
        Debug.Log("[GMC] : " + command);
        switch (cmdstrs[0])
        {
            case "bc":
                errorObject.SetActive(true);
                break;
            case "hg":
                int stageid = 0;
                int star = 0;
                // Both the stage id and the star count must parse, or no event is sent; the event
                // also carries that stage's current cup value from Facade.
                if (int.TryParse(cmdstrs[1], out stageid) && int.TryParse(cmdstrs[2], out star ))
                {
                    //关卡进度一定是100%，反正是过关才返回true
                    EventHandler.ExecuteEvent<int, int, int, int>("UpdateProgressAndCrownAndCup", stageid, 100, star, Facade.Instance.GetCup(stageid));
                }
                break;
            case "hg2":
                int id = 0;
                if (int.TryParse(cmdstrs[1], out id))
                {
                    Facade.Instance.GMFuncGetCrown(id);
                }
                break;
            case "loadingtips":
                {
                    Facade.Instance.uiManager.ShowLoadStagePanel();
                    break;
                }
            case "endless":
                // On a parse failure TryParse sets count to 0 and leaves Endless unchanged.
                if (int.TryParse(cmdstrs[1], out count))
                {
                    Facade.Instance.playerData.Endless = count;
                }
                break;

            case "wd":
                stageAutoMode = true;
                break;
            case "jsqbcj":
                Facade.Instance.GMFuncUnlockAllStage();
                break;
            case "hqhgphb":

                EventHandler.ExecuteEvent("LoadCrownRank");

                break;
            // The "zs", "fhb" and "x" cases follow one pattern: parse the first argument and, only
            // if that succeeds, pass it to the matching Facade method.
            case "zs":
                {
                    int v = 0;
                    if (int.TryParse(cmdstrs[1], out v))
                    {
                        Facade.Instance.DiamondUP(v);
                    }
                    break;
                }
            case "fhb":
                {
                    int v = 0;
                    if (int.TryParse(cmdstrs[1], out v))
                    {
                        Facade.Instance.ReviveUP(v);
                    }
                    break;
                }
            case "x":
                {
                    int v = 0;
                    if (int.TryParse(cmdstrs[1], out v))
                    {
                        Facade.Instance.EnergyUP(v);
                    }
                    break;
                }
            case "testlogError":

                if (Facade.LogEnabled)
                {
                    Debug.LogError("Test");
                }
                break;

            case "thai":
                // Unlike the TryParse cases, float.Parse here and int.Parse in "log", "pushlog",
                // "zp" and "dv" throw on bad input, and the throw skips the hide of the input
                // object at the end.
                LocalizationOverrideExpandFontThaiScale.thaiScale = float.Parse(cmdstrs[1]);
                break;
            case "fps":
                new GameObject().AddComponent<ShowFPS>();
                break;
            case "blockRaycast":
                Facade.Instance.ShowBlockUIRaycastPanel();
                break;
            case "log":
                // Any value other than 1 turns logging off, for example "log@0" or "log@2".
                Facade.LogEnabled = int.Parse(cmdstrs[1]) == 1;
                break;
            case "pushlog":
                Facade.PushEventLogEnabled = int.Parse(cmdstrs[1]) == 1;
                break;
            case "loadclip":
                Facade.Instance.LoadClipTest();
                break;
            case "checkstagebuild":
                {
                    // Looks up each stage scene by the name "Stage_" plus its id; at the first
                    // valid scene it logs that id and returns at once, which skips the hide at the
                    // end.
                    foreach (var stageId in Facade.Instance.GetStageSceneNameList())
                    {
                        Debug.Log("[checkstagebuild] :" + "Stage_" + stageId);
                        if (SceneManager.GetSceneByName("Stage_" + stageId).IsValid())
                        {
                            if (Facade.LogEnabled)
                            {
                                Debug.LogError("[checkstagebuild] : error id : " + stageId);
                            }
                            return;
                        }
                    }
                    Debug.Log("[checkstagebuild] : finish");
                    break;
                }
            case "rate":
                Facade.Instance.ShowRatePanel();
                break;
            case "qhyy":
                Facade.Instance.OpenLanguageChangge = 1;
                break;
            case "qrjl":
                Facade.Instance.playerData.SignInCount = 7;
                break;
            // The notification cases send test notifications with fixed ids, delays and texts;
            // "mx" fires after one second, while "30z" and "yl" fire with zero delay.
            case "mx":
                LocalNotification.SendNotification("AndroidCallback", "HeartReply", 123, System.TimeSpan.FromSeconds(1), "Energy fully recovered!", "Tap to play now", new Color32(1, 1, 1, 1));
                break;
            case "30z":
                LocalNotification.SendNotification("AndroidCallback", "DailyReward", 456, System.TimeSpan.FromSeconds(0), "Exclusive login reward for you", "Click to get now!", new Color32(1, 1, 1, 1), false, false, false);
                break;
            case "yl":
                LocalNotification.SendNotification("AndroidCallback", "Music", 234, 0L, "time_to_enjoy_the_music", "tap_tap_tap", new Color32(1, 1, 1, 1), false, false, false);
                LocalNotification.SendNotification("AndroidCallback", "Music", 234, 0L, "asd", "asd", new Color32(1, 1, 1, 1), false, false, false);
                break;
            case "jl":
                LocalNotification.SendNotification("AndroidCallback", "Reward", 345, System.TimeSpan.FromDays(1), "lucky_day", "claim_your_rewards_now", new Color32(1, 1, 1, 1), false, false, false, soundName: "boing");
                // Also schedules a notification that repeats daily and reports an analytics event
                // with the system language as its payload.
                LocalNotification.SendRepeatingNotification("AndroidCallback", "Reward", System.TimeSpan.FromDays(0), System.TimeSpan.FromDays(1), "lucky_day", "claim_your_rewards_now", new Color32(1, 1, 1, 1), false, false, false, soundName: "boing");
                PushEventButton.PushEvent(PushEventButton.PushEventType.pushpop_loginreward.ToString(), new Dictionary<string, string>()
                {
                    {"Reward",Application.systemLanguage.ToString() }
                });
                break;
            case "iosp":
                // Both commands only log the time five seconds from now.
                Debug.LogWarning(System.DateTime.Now + System.TimeSpan.FromSeconds(5));
                break;
            case "iospp":
                Debug.LogWarning(System.DateTime.Now + System.TimeSpan.FromSeconds(5));
                break;
            // Each command has two spellings, "saveData"/"sd" and "LoadData"/"ld". Save sends a
            // single-space payload with a false flag, and its callback shows whether it succeeded.
            case "saveData":
            case "sd":
                Facade.Instance.ShowMessagePanel("GM命令存档执行");
                EventHandler.ExecuteEvent<string, bool, System.Action<bool>>("SaveGame",  " ", false, (bool b)=> {
                    Facade.Instance.ShowMessagePanel(b?"sd 执行成功":"sd 执行失败");
                });
                break;
            case "LoadData":
            case "ld":
                Facade.Instance.ShowMessagePanel("GM命令读档执行");
                // Passes a null callback, so only the start message is shown for a load.
                EventHandler.ExecuteEvent<System.Action<bool>>("LoadSave", null);
                break;
            case "cdlog":
                Debug.Log("GM:cdlog");
                Instantiate(Resources.Load("pfb_GameCenterStateListener"));
                break;
            case "ins":
                Polymer.PolyBaseApi.showInterstitialDebugView();
                break;
            case "zp":
                Facade.Instance.GMTOLottery(int.Parse(cmdstrs[1]));
                break;
            case "cvip":
                Facade.Instance.ShowVIPGETPanel();
                break;
            case "qxvip":
                Facade.Instance.CancelVIP();
                break;
            case "nsd":
                PushEventButton.PushEvent(PushEventButton.PushEventType.no_sound_detected.ToString(), new Dictionary<string, string>()
                {
                    { "sys_sound","-1"},
                    { "is_ad_ontop","-1"}
                });
                break;
            case "dv":
                BeatPoint.delay4Vibration = int.Parse(cmdstrs[1]);
                break;
            // Unknown command names do nothing, but the input object is still hidden.
            default:
                break;
        }
        // Reached after every case except the early return in "checkstagebuild" or a parse
        // exception.
        inputGO.SetActive(false);
    }
    /// <summary>
    /// A tap less than 0.5 s after the previous one adds to the streak, and a slower tap restarts
    /// it at 1. Example: taps every 0.3 s from 0.0 to 2.7 s reach 10 and open the input, but a 0.6
    /// s gap anywhere resets the count to 1.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (Time.time - finalTime < 0.5)
        {
            count++;
        }
        else
        {
            count = 1;
        }
        finalTime = Time.time;
        if (count == 10)
        {
            // Resetting to 0 means a new ten-tap streak is needed to open the input again.
            count = 0;
            inputGO.SetActive(true);
            Debug.Log("打开GM调试");
        }
    }

    void OnEnable()
    {
        // Re-enabling the component starts a fresh tap streak.
        count = 0;
    }

}

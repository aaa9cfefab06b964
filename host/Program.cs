// The start, in Unity's place: builds the Setup scene as the player loads it, runs the frame loop, and stands in
// for the phone, reading one command a line (wait S, tap X Y, click NAME, key NAME, drag NAME D, type TEXT, background S, notification, screen, quit).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class GameHost
{
    public static void Main()
    {
        Boot();
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.Write(Execute(line));
        }
        if (!EngineLoop.QuitRequested)
        {
            Execute("quit");
        }
    }

    /// <summary>
    /// The Setup scene: every object is made inactive and given what the inspector gave it, then all are
    /// activated (Awake, OnEnable) before the first frame, as a scene load does.
    /// </summary>
    public static void Boot()
    {
        var camera = Inactive("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        var facadeGO = Inactive("Facade");
        var facade = facadeGO.AddComponent<Facade>();
        facade.newVersionData = new NewVersionData();
        facade.backgroundAudioSource = facadeGO.AddComponent<AudioSource>();
        facade.backgroundAudioSource.loop = true;
        facade.tryListenSource = facadeGO.AddComponent<AudioSource>();
        Set(facade, "logoGO", new GameObject("Logo"));
        Set(facade, "allLayer", (LayerMask)(-1));
        Set(facade, "uiLayer", (LayerMask)~LayerMask.GetMask("LineStage", "SnakeStage"));
        facade.onSetupFinish = new UnityEvent();

        var adsGO = Inactive("AdsManager");
        var ads = adsGO.AddComponent<AdsManager>();
        var adsEvent = adsGO.AddComponent<AdsEvent>();
        Set(ads, "m_InterstitialArray", new[] { new AdsManager.InterstitialCallback { id = "Interstitial", onDidClose = new UnityEvent(), onDidShow = new UnityEvent(), onDidClick = new UnityEvent() } });
        Set(ads, "m_RewardArray", new[]
        {
            Reward("sign_double", adsEvent.OnDidGiven_Sign_Double, null),
            Reward("r0", adsEvent.OnDidGiven_GameOverPanel_20Diamonds, null),
            Reward("r_free_diamonds", () => adsEvent.OnDidGive_FreeDiamonds(30), null),
            Reward("r3", () => { adsEvent.OnDidGive_FreeDiamonds(30); adsEvent.UpdateWelcomeBackPanelCount(); }, null),
            Reward("r_free_heart", adsEvent.OnDidGiven_BuyItemPanel_FreeHearts, null),
            Reward("r_free_revive", adsEvent.OnDidGiven_GameOverPanel_FreeRevive, adsEvent.OnAbandon_GameOverPanel_FreeReive),
            Reward("r_gameover_pop_btn_revive", adsEvent.OnDidGiven_GameOverPanel_PopBtnRevive, null),
            Reward("r1", adsEvent.OnDidGiven_BuyItemPanel_FreeRevive, null),
            Reward("r_unlock_stage", adsEvent.OnDidGiven_StageMenuPanel_UnlcokStage, null),
            Reward("unlock_stage", facade.OnDidGive_UnlockWithADStage, null),
            Reward("unlock_stage_207", facade.OnGameStageUnlockADStage, null),
            Reward("r_free_play", adsEvent.OnDidGiven_StageMenuPanel_FreePlay, null),
            Reward("r2", adsEvent.OnDidGiven_SkinPanel_FreeSkin, null),
            Reward("lottery", adsEvent.onDidGiven_LotteryPanel_FreeLottery, null),
            Reward("lottery_triplereward", adsEvent.onDidGiven_LotteryTripleRewards, null),
            Reward("r_double", adsEvent.OnDidGiven_GameOverPanel_DoubleItem, adsEvent.OnAbandon_GameOverPanel_DoubleItem),
        });

        Inactive("Firebase Services").AddComponent<FirebaseSetup>();
        Inactive("AndroidCallback").AddComponent<AndroidCallback>();
        var umengGO = Inactive("UmengManager");
        umengGO.AddComponent<UmengManager>();
        var umeng = umengGO.AddComponent<UmengSetup>();
        Inactive("BuglySetup").AddComponent<BuglySetup>();
        var appsFlyer = Inactive("AppsFlyerSetup").AddComponent<AppsFlyerSetup>();
        var facebook = Inactive("FacebookSetup").AddComponent<FacebookSetup>();
        var gameCenter = Inactive("ZENMETROGameCenter").AddComponent<ZENMETROGameCenter>();
        // kept for the menu and the stages: their UI reads the selection (skin buttons, stage input)
        UnityEngine.Object.DontDestroyOnLoad(Inactive("EventSystem").AddComponent<EventSystem>());

        facade.onSetupFinish.AddListener(umeng.Init);
        facade.onSetupFinish.AddListener(appsFlyer.Init);
        facade.onSetupFinish.AddListener(facebook.Init);
        facade.onSetupFinish.AddListener(gameCenter.Init);

        foreach (var go in s_SceneObjects)
        {
            go.SetActive(true);
        }
        s_SceneObjects.Clear();
    }

    /// <summary>
    /// Runs one command, then one frame; returns what it prints.
    /// </summary>
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return string.Empty;
        }
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        string output = string.Empty;
        switch (words[0])
        {
            case "wait":
                EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "tap":
                string[] xy = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Device.Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                break;
            case "click":
                if (!Device.Click(GameObject.Find(arg)))
                {
                    output = "nothing to click: " + arg + "\n";
                }
                break;
            case "key":
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                // a reward ad on screen takes the back key
                if (key != KeyCode.Escape || !Polymer.PolyBaseApi.CloseRewardAdByBackKey())
                {
                    Device.Key(key);
                }
                break;
            case "background":
                Device.Background(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "notification":
                output = Notification();
                break;
            case "drag":
                int cut = arg.LastIndexOf(' ');
                if (!Device.Drag(GameObject.Find(arg.Substring(0, cut)), float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture)))
                {
                    output = "nothing to drag: " + arg + "\n";
                }
                break;
            case "type":
                if (!Device.Type(arg))
                {
                    output = "nothing to type into\n";
                }
                break;
            case "screen":
                output = Screen();
                break;
            case "quit":
                Device.Leave();
                Application.Quit();
                break;
            default:
                return "unknown command: " + line + "\n";
        }
        EngineLoop.Frame();
        return output;
    }

    /// <summary>
    /// The app goes to the background (where the game schedules its notifications), the soonest scheduled notification
    /// reaches the object it names, and a tap on it brings the app back; no time passes.
    /// </summary>
    static string Notification()
    {
        Device.Leave();
        LocalNotification.Notification next = LocalNotification.Scheduled.OrderBy(n => n.time).FirstOrDefault();
        if (next == null)
        {
            Device.Resume();
            return "no notification scheduled\n";
        }
        if (next.repeat == TimeSpan.Zero)
        {
            LocalNotification.Scheduled.Remove(next);
        }
        else
        {
            next.time += next.repeat;
        }
        GameObject receiver = GameObject.Find(next.gameObjectName);
        receiver.SendMessage("OnPushMsgReceive", next.eventId);
        Device.Resume();
        receiver.SendMessage("OnPushMsgClick", next.eventId);
        return string.Empty;
    }

    /// <summary>
    /// The active objects as a tree, less those under a disabled Canvas, root objects in the order they were made, with the text of their Texts; then the labels OnGUI drew.
    /// </summary>
    static string Screen()
    {
        var sb = new StringBuilder();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                Print(sb, t, 0);
            }
        }
        foreach (string label in EngineLoop.GuiLabels)
        {
            sb.Append("GUI \"").Append(label).Append("\"\n");
        }
        return sb.ToString();
    }

    static void Print(StringBuilder sb, Transform t, int depth)
    {
        foreach (var canvas in t.GetComponents<Canvas>())
        {
            if (!canvas.enabled)
            {
                return;
            }
        }
        if (Clipped(t))
        {
            return;
        }
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (var text in t.GetComponents<UnityEngine.UI.Text>())
        {
            if (text.isActiveAndEnabled && text.text != string.Empty)
            {
                sb.Append("  \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }
        }
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                Print(sb, t.GetChild(i), depth + 1);
            }
        }
    }

    // an item of a list's content placed outside the list's viewport, which hides it (the pool parks cards there)
    static bool Clipped(Transform t)
    {
        var list = t.parent == null ? null : t.parent.GetComponentInParent<UnityEngine.UI.ScrollRect>();
        if (list == null || list.content != t.parent)
        {
            return false;
        }
        Vector3 p = list.viewport.InverseTransformPoint(t.position);
        Rect view = list.viewport.rect;
        return p.x < view.x || p.x > view.x + view.width || p.y < view.y || p.y > view.yMax;
    }

    static readonly System.Collections.Generic.List<GameObject> s_SceneObjects = new System.Collections.Generic.List<GameObject>();

    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        s_SceneObjects.Add(go);
        return go;
    }

    static AdsManager.RewardCallback Reward(string id, UnityAction given, UnityAction abandon)
    {
        var callback = new AdsManager.RewardCallback
        {
            id = id, onDidClose = new UnityEvent(), onDidOpen = new UnityEvent(), onDidClick = new UnityEvent(),
            onDidGiven = new UnityEvent(), onDidAbandon = new UnityEvent()
        };
        callback.onDidGiven.AddListener(given);
        if (abandon != null)
        {
            callback.onDidAbandon.AddListener(abandon);
        }
        return callback;
    }

    // a serialized field the scene set, private ones included
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}

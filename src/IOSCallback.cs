using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives push-notification callbacks and forwards each known event id to analytics through
/// PushEventButton; unknown ids are ignored.
/// </summary>
public class IOSCallback : MonoBehaviour
{
    #region property

    /// <summary>
    /// Set in Start, so it is still null during other objects' Awake calls.
    /// </summary>
    public static IOSCallback instance { get; private set; }

    #endregion property

    #region mono
    void Awake()
    {
        // Kept across scene loads so native callbacks keep a receiver.
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        instance = this;
    }

    #endregion mono

    #region message

    /// <summary>
    /// Called while the app is in the foreground; "Music" and "Reward" both report as the
    /// login-reward popup event, told apart only by the "Type" value.
    /// </summary>
    public void OnPushMsgReceiveForeground(string eventId)
    {
        switch (eventId)
        {
            case "HeartReply":
                string str2 = PushEventButton.PushEventType.new_pushpop_heart.ToString();
                Dictionary<string, string> dic2 = new Dictionary<string, string>();
                dic2.Add("HeartReply", Application.systemLanguage.ToString());
                PushEventButton.PushEvent(str2, dic2);
                break;
            case "Music":
                string str3 = PushEventButton.PushEventType.new_pushpop_loginreward.ToString();
                Dictionary<string, string> dic3 = new Dictionary<string, string>();
                dic3.Add("Type", "Music");
                PushEventButton.PushEvent(str3, dic3);
                break;
            case "Reward":
                string str4 = PushEventButton.PushEventType.new_pushpop_loginreward.ToString();
                Dictionary<string, string> dic4 = new Dictionary<string, string>();
                dic4.Add("Type", "Reward");
                PushEventButton.PushEvent(str4, dic4);
                break;
        }
    }
    /// <summary>
    /// Called when a notification is tapped from the background; unlike the foreground path this
    /// also handles "DailyReward".
    /// </summary>
    public void OnPushMsgClickBackground(string eventId)
    {
        switch (eventId)
        {
            case "HeartReply":
                string str2 = PushEventButton.PushEventType.new_pushclick_heart.ToString();
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // The parameter value is the device language name, not a reply payload.
                dic.Add("HeartReply", Application.systemLanguage.ToString());
                PushEventButton.PushEvent(str2, dic);
                break;
            case "DailyReward":
                string str = PushEventButton.PushEventType.new_pushclick_loginreward.ToString();
                Dictionary<string, string> dic1 = new Dictionary<string, string>();
                dic1.Add("DailyReward", Application.systemLanguage.ToString());
                PushEventButton.PushEvent(str, dic1);
                break;
            case "Music":
                string str3 = PushEventButton.PushEventType.new_pushclick_loginreward.ToString();
                Dictionary<string, string> dic3 = new Dictionary<string, string>();
                dic3.Add("Type", "Music");
                PushEventButton.PushEvent(str3, dic3);
                break;
            case "Reward":
                string str4 = PushEventButton.PushEventType.new_pushclick_loginreward.ToString();
                Dictionary<string, string> dic4 = new Dictionary<string, string>();
                dic4.Add("Type", "Reward");
                PushEventButton.PushEvent(str4, dic4);
                break;
        }
    }
    #endregion
}

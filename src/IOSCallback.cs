/*
 * Receives push-notification event ids and forwards each recognised id to
 * PushEventButton.PushEvent as an event-type name plus a one-entry parameter dictionary.
 * Foreground arrivals map to the new_pushpop_* types and background clicks to the new_pushclick_*
 * types. Unknown ids are ignored. The object survives scene loads and publishes itself through the
 * static instance once Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class IOSCallback : MonoBehaviour
{
    #region property

    /// <summary>
    /// Assigned in Start, not Awake, so it stays null until this component's first frame; a copy
    /// started later overwrites it.
    /// </summary>
    public static IOSCallback instance { get; private set; }

    #endregion property

    #region mono
    void Awake()
    {
        // Keeps the receiver alive across scene changes so the callbacks still reach it.
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        instance = this;
    }

    #endregion mono

    #region message

    /// <summary>
    /// HeartReply sends the device language under the key HeartReply. Music and Reward both use the
    /// login-reward pop type and differ only in the Type value. DailyReward has no case here, so a
    /// foreground DailyReward is dropped.
    /// </summary>
    public void OnPushMsgReceiveForeground(string eventId)
    {
        switch (eventId)
        {
            case "HeartReply":
                Dictionary<string, string> heartParameters = new Dictionary<string, string>();
                heartParameters.Add("HeartReply", Application.systemLanguage.ToString());
                PushEventButton.PushEvent(PushEventButton.PushEventType.new_pushpop_heart.ToString(), heartParameters);
                break;
            case "Music":
                Dictionary<string, string> musicParameters = new Dictionary<string, string>();
                musicParameters.Add("Type", "Music");
                PushEventButton.PushEvent(PushEventButton.PushEventType.new_pushpop_loginreward.ToString(), musicParameters);
                break;
            case "Reward":
                Dictionary<string, string> rewardParameters = new Dictionary<string, string>();
                rewardParameters.Add("Type", "Reward");
                PushEventButton.PushEvent(PushEventButton.PushEventType.new_pushpop_loginreward.ToString(), rewardParameters);
                break;
        }
    }
    public void OnPushMsgClickBackground(string eventId)
    {
        switch (eventId)
        {
            case "HeartReply":
                Dictionary<string, string> heartParameters = new Dictionary<string, string>();
                heartParameters.Add("HeartReply", Application.systemLanguage.ToString());
                PushEventButton.PushEvent(PushEventButton.PushEventType.new_pushclick_heart.ToString(), heartParameters);
                break;
            // Only the click path handles DailyReward; it shares the login-reward click type with
            // Music and Reward but carries the language instead of a Type.
            case "DailyReward":
                Dictionary<string, string> dailyRewardParameters = new Dictionary<string, string>();
                dailyRewardParameters.Add("DailyReward", Application.systemLanguage.ToString());
                PushEventButton.PushEvent(PushEventButton.PushEventType.new_pushclick_loginreward.ToString(), dailyRewardParameters);
                break;
            case "Music":
                Dictionary<string, string> musicParameters = new Dictionary<string, string>();
                musicParameters.Add("Type", "Music");
                PushEventButton.PushEvent(PushEventButton.PushEventType.new_pushclick_loginreward.ToString(), musicParameters);
                break;
            case "Reward":
                Dictionary<string, string> rewardParameters = new Dictionary<string, string>();
                rewardParameters.Add("Type", "Reward");
                PushEventButton.PushEvent(PushEventButton.PushEventType.new_pushclick_loginreward.ToString(), rewardParameters);
                break;
        }
    }
    #endregion
}

/*
 * Receives push-notification callbacks on a GameObject kept across scenes and turns them into
 * analytics events through PushEventButton.PushEvent. OnPushMsgClick reports a tap on a
 * notification, and OnPushMsgReceive reports its arrival. Both map the same three ids. HeartReply
 * becomes a heart event carrying the system language, and Music or Reward becomes a login-reward
 * event whose Type names which one. Any other id is only logged.
 */
using System.Collections.Generic;
using PushEvent;
using UnityEngine;
public class AndroidCallback : MonoBehaviour {

  /// <summary>
  /// Set in Start, not Awake, so it stays null until this object's Start has run; a later instance
  /// overwrites it.
  /// </summary>
  public static AndroidCallback instance {
    get;
    private set;
  }

  private void Awake () {
    DontDestroyOnLoad (gameObject);
  }
  private void Start () {
    instance = this;
  }

  public void OnPushMsgClick (string eventId) {
    Debug.Log ("[AndroidCallback-OnPushMsgClick]" + eventId);
    switch (eventId) {
      case "HeartReply":
        {
          string pushEvent = PushEventButton.PushEventType.new_pushclick_heart.ToString ();
          Dictionary<string, string> dic = new Dictionary<string, string> ();
          // The key is the id itself, and the value is the device language name, for example
          // English.
          dic.Add ("HeartReply", Application.systemLanguage.ToString ());
          PushEventButton.PushEvent (pushEvent, dic);
          break;
        }
      case "Music":
        {
          string pushEvent = PushEventButton.PushEventType.new_pushclick_loginreward.ToString ();
          Dictionary<string, string> dic = new Dictionary<string, string> ();
          dic.Add ("Type", "Music");
          PushEventButton.PushEvent (pushEvent, dic);
          break;
        }
      case "Reward":
        {
          string pushEvent = PushEventButton.PushEventType.new_pushclick_loginreward.ToString ();
          Dictionary<string, string> dic = new Dictionary<string, string> ();
          dic.Add ("Type", "Reward");
          PushEventButton.PushEvent (pushEvent, dic);
          break;
        }
    }
  }

  public void OnPushMsgReceive (string eventId) {
    Debug.Log ("[AndroidCallback-OnPushMsgReceive]" + eventId);
    switch (eventId) {
      case "HeartReply":
        {
          // Same payloads as the click handler, but with the pop event types in place of the click
          // ones.
          string pushEvent = PushEventButton.PushEventType.new_pushpop_heart.ToString ();
          Dictionary<string, string> dic = new Dictionary<string, string> ();
          dic.Add ("HeartReply", Application.systemLanguage.ToString ());
          PushEventButton.PushEvent (pushEvent, dic);
          break;
        }
      case "Music":
        {
          string pushEvent = PushEventButton.PushEventType.new_pushpop_loginreward.ToString ();
          Dictionary<string, string> dic = new Dictionary<string, string> ();
          dic.Add ("Type", "Music");
          PushEventButton.PushEvent (pushEvent, dic);
          break;
        }
      case "Reward":
        {
          string pushEvent = PushEventButton.PushEventType.new_pushpop_loginreward.ToString ();
          Dictionary<string, string> dic = new Dictionary<string, string> ();
          dic.Add ("Type", "Reward");
          PushEventButton.PushEvent (pushEvent, dic);
          break;
        }
    }
  }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts Umeng. Events recorded before Init are queued in two parallel lists (PushEventButton
/// fills them while init is false) and sent once Init runs.
/// </summary>
public class UmengSetup : MonoBehaviour {

  public static bool init = false;
  public static List<Dictionary<string, string>> parList = new List<Dictionary<string, string>> ();
  public static List<string> eventNameList = new List<string> ();

  public void Init () {
    Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", "Google Play");

    init = true;
    for (int i = 0; i != parList.Count; i++) {
      Umeng.Analytics.Event (eventNameList[i], parList[i]);
    }
    DontDestroyOnLoad (gameObject);
  }
}

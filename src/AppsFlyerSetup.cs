using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Events recorded before Init are queued in two parallel lists and sent once Init runs.
/// </summary>
public class AppsFlyerSetup : MonoBehaviour {

  public static bool inited = false;
  public static List<Dictionary<string, string>> parList = new List<Dictionary<string, string>> ();
  public static List<string> eventNameList = new List<string> ();

  public void Init () {
    // Mandatory - set your AppsFlyer's Developer key.
    AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
    /* For getting the conversion data in Android, you need to add the "AppsFlyerTrackerCallbacks" listener.*/
    AppsFlyer.setAppID ("YOUR_APP_ID");
    AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

    inited = true;
    // string[] eventNameList, parList strings must have same length and matching keys
    for (int i = 0; i != parList.Count; i++) {
      AppsFlyer.trackRichEvent (eventNameList[i], parList[i]);
    }
    DontDestroyOnLoad (gameObject);
  }
}

// Stand-in for the AppsFlyer Unity plugin (global AppsFlyer): each call is written to the console log.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only logs; the plugin sends to AppsFlyer.
/// </summary>
public class AppsFlyer : MonoBehaviour
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("[AppsFlyer] setAppsFlyerKey " + key);
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("[AppsFlyer] setAppID " + appleAppId);
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.Log("[AppsFlyer] init " + devKey + " " + callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string line = "[AppsFlyer] trackRichEvent " + eventName;
        foreach (KeyValuePair<string, string> pair in eventValues)
            line += " " + pair.Key + "=" + pair.Value;
        Debug.Log(line);
    }
}

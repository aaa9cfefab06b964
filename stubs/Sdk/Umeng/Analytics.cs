// Stand-in for Umeng analytics (Umeng.Analytics): each call is written to the console log.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    /// <summary>
    /// Only logs; the SDK sends to Umeng.
    /// </summary>
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Debug.Log("[Umeng] StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            string line = "[Umeng] Event " + eventId;
            foreach (KeyValuePair<string, string> pair in attributes)
                line += " " + pair.Key + "=" + pair.Value;
            Debug.Log(line);
        }

        public static void onPause()
        {
            Debug.Log("[Umeng] onPause");
        }

        public static void onResume()
        {
            Debug.Log("[Umeng] onResume");
        }

        public static void onKillProcess()
        {
            Debug.Log("[Umeng] onKillProcess");
        }
    }
}

// Stand-in for the Bugly crash-report agent (global BuglyAgent): each call is written to the console log.
using UnityEngine;

public sealed class BuglyAgent
{
    public static void InitWithAppId(string appId)
    {
        Debug.Log("[Bugly] InitWithAppId " + appId);
    }

    public static void EnableExceptionHandler()
    {
        Debug.Log("[Bugly] EnableExceptionHandler");
    }
}

using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Starts Firebase on the "Firebase Services" object (Facade turns that object off while a stage
/// is played). Events recorded before the dependency check ends are queued in two parallel lists
/// (PushEventButton fills them) and sent when it succeeds; after a failed check they stay queued.
/// </summary>
public class FirebaseSetup : MonoBehaviour
{
    public static FirebaseSetup Instance;

    public static bool init = false;
    public static bool failed = false;
    public static List<Parameter[]> parList = new List<Parameter[]>();
    public static List<string> eventNameList = new List<string>();

    /// <summary>
    /// Set by Facade: true while a stage is played, false in the menu.
    /// </summary>
    public bool mIsInGame;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // The check is awaited here, on the main thread, so the queue is never sent while
    // PushEventButton adds to it.
    private IEnumerator Start()
    {
        var check = FirebaseApp.CheckAndFixDependenciesAsync();
        yield return new WaitUntil(() => check.IsCompleted);
        if (check.Result != DependencyStatus.Available)
        {
            failed = true;
            yield break;
        }
        init = true;
        for (int i = 0; i != parList.Count; i++)
        {
            FirebaseAnalytics.LogEvent(eventNameList[i], parList[i]);
        }
    }
}

/*
 * Wraps the Android vibrator service through JNI. Init fetches the service from the current Unity
 * activity and creates a persistent VibrationBehaviour. Each Vibrate overload checks the enabled
 * callback and initializes lazily, and VibrateDelay queues frame counts that the behaviour turns
 * into short vibrations.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Vibration
{
    /// <summary>
    /// Must be assigned before any Vibrate or Cancel call, since each invokes it unguarded.
    /// </summary>
    public static Func<bool> enabled;

    static VibrationBehaviour vb;
    public static AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    public static AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    public static AndroidJavaObject vibrator;
    public static bool inited = false;

    public static void Init()
    {
        if (!inited)
        {
            vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");
            inited = true;
            // The behaviour that counts down delayed vibrations is created here.
            vb = new GameObject("VibrationBehaviour").AddComponent<VibrationBehaviour>();
        }
    }

    public const string vibrate = "vibrate";

    public static void Vibrate()
    {
        if (!enabled())
            return;
        if (!inited)
            Init();
        // Android's vibrator has no vibrate without a duration: half a second.
        vibrator.Call(vibrate, 500L);
    }

    public static void VibrateDelay(long milliseconds, int delayFrame)
    {
        if (!inited)
            Init();
        // Only the frame count is stored; when it runs out the behaviour calls Vibrate(15), which
        // checks enabled at that moment.
        vb.countList.Add(delayFrame);
    }

    public static void Vibrate(long milliseconds)
    {
        if (!enabled())
            return;
        if (!inited)
            Init();
        vibrator.Call(vibrate, milliseconds);
    }

    /// <summary>
    /// Follows Android's vibrate(long[], int): repeat is an index into pattern to loop from, or -1
    /// for no repeat.
    /// </summary>
    public static void Vibrate(long[] pattern, int repeat)
    {
        if (!enabled())
            return;
        if (!inited)
            Init();
        vibrator.Call(vibrate, pattern, repeat);
    }

    public static void Cancel()
    {
        if (!enabled())
            return;
        if (!inited)
            Init();
        vibrator.Call("cancel");
    }
}

public class VibrationBehaviour : MonoBehaviour
{
    WaitForEndOfFrame wait;
    public List<int> countList = new List<int>();
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        wait = new WaitForEndOfFrame();
        StartCoroutine(Wait());
    }

    System.Collections.IEnumerator Wait()
    {
        while (true)
        {
            yield return wait;
            // i advances only when no entry is removed, since RemoveAt shifts the next entry into
            // slot i; for [1, 3] one frame removes the 1, vibrates, and leaves [2].
            for (int i = 0; i != countList.Count;)
            {
                countList[i]--;
                if (countList[i] == 0)
                {
                    countList.RemoveAt(i);
                    Vibration.Vibrate(15);
                    continue;
                }
                else
                {
                    i++;
                }
            }
        }
    }
}

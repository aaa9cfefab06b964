/*
 * A countdown component. Play records a start time and a duration. Update compares the wall clock
 * against them, raising onUpdate with the time left at most once per whole elapsed second, and
 * raising onFinish once with the end time before stopping.
 */
using UnityEngine;
using System;

public class MonoTimer:MonoBehaviour
{

    public event System.Action<TimeSpan> onUpdate;
    public event System.Action<DateTime> onFinish;

    /// <summary>
    /// 开始时间
    /// </summary>
    private DateTime startTime;
    /// <summary>
    /// 间隔时间
    /// </summary>
    private TimeSpan intervalTime;
    private long intervalTotalSeconds;
    private long cacheIntervalTotalSeconds;
    [SerializeField]
    private bool flag;
    public bool living { get { return flag; } }

    public void StartOnDisbaled(DateTime start,TimeSpan delay)
    {
        // Starts only when no countdown is running, so a running one keeps its start time and
        // duration.
        if(!flag)
            Play(start, delay);
    }

    public void Stop()
    {
        flag = false;
    }

    public void Play(DateTime start, TimeSpan delay)
    {
        startTime = start;
        intervalTime = delay;
        intervalTotalSeconds =(long) delay.TotalSeconds;
        cacheIntervalTotalSeconds = 0;
        flag = true;
        if (onUpdate != null)
            onUpdate(delay);
    }

    
	private void Update () {
        if (!flag)
            return;
        long totalSeconds = (long)(DateTime.Now - startTime).TotalSeconds;
        // Elapsed seconds are truncated, so 9.8 s of a 10 s delay counts as 9 and reports 1 s
        // left.
        if(totalSeconds>=intervalTotalSeconds)
        {
            flag = false;
            if (onFinish != null)
                onFinish(startTime + intervalTime);
        }
        else if(cacheIntervalTotalSeconds != totalSeconds)
        {
            if (onUpdate != null)
                onUpdate(TimeSpan.FromSeconds(intervalTotalSeconds - totalSeconds));
        }
        cacheIntervalTotalSeconds = totalSeconds;
    }
}

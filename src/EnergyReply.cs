using System;
using UnityEngine;

/// <summary>
/// Heart refill timer, added to the PlayerData object by Facade. While hearts are below 15 and the
/// unlimited-heart time has run out, one heart comes back every replyInterval seconds.
/// PlayerData.ReplyEnergyTime keeps the start of the running interval (whole seconds, DateTime ticks
/// / 10^7), so the refill goes on across restarts and counts the time the game was closed.
/// </summary>
public class EnergyReply : MonoBehaviour
{
    /// <summary>
    /// Seconds per heart.
    /// </summary>
    public float replyInterval = 300;

    private MonoTimer timer;
    private PlayerData playerData;

    /// <summary>
    /// Shows the saved hearts and resumes the saved interval. Hearts earned while the game was
    /// closed are added when the resumed interval ends, on the next frame.
    /// </summary>
    public void Init()
    {
        playerData = Facade.Instance.playerData;
        timer = gameObject.AddComponent<MonoTimer>();
        timer.onUpdate += remain => Facade.Instance.UpdateEnergyReplyTimeCountUI();
        timer.onFinish += OnReplyFinish;
        Facade.Instance.UpdateEnergyUIAndSetEnergyReply(playerData.Energy);
    }

    /// <summary>
    /// Energy drops from full: a new interval starts now.
    /// </summary>
    public void StartReply()
    {
        DateTime now = DateTime.Now;
        playerData.ReplyEnergyTime = (now.Ticks / TimeSpan.TicksPerSecond).ToString();
        timer.Play(now, TimeSpan.FromSeconds((int)replyInterval));
    }

    /// <summary>
    /// Energy was already below full: a running interval goes on, a stopped one resumes from its
    /// saved start.
    /// </summary>
    public void ContinueReply()
    {
        timer.StartOnDisbaled(IntervalStart, TimeSpan.FromSeconds((int)replyInterval));
    }

    public void StopReply()
    {
        timer.Stop();
    }

    /// <summary>
    /// Time left of the running interval as "mm:ss".
    /// </summary>
    public string GetRemainTime()
    {
        int remain = (int)replyInterval - (int)(DateTime.Now - IntervalStart).TotalSeconds;
        if (remain < 0)
        {
            remain = 0;
        }
        return (remain / 60).ToString("00") + ":" + (remain % 60).ToString("00");
    }

    private DateTime IntervalStart
    {
        get { return new DateTime(long.Parse(playerData.ReplyEnergyTime) * TimeSpan.TicksPerSecond); }
    }

    /// <summary>
    /// Adds one heart for every whole interval since the saved start (at least the one that just
    /// ended, at most up to 15) and moves the start on by those intervals. EnergyUP then continues
    /// the timer from the new start, or stops it at 15.
    /// </summary>
    private void OnReplyFinish(DateTime end)
    {
        long interval = (long)replyInterval;
        long start = long.Parse(playerData.ReplyEnergyTime);
        long count = (DateTime.Now.Ticks / TimeSpan.TicksPerSecond - start) / interval;
        if (count < 1)
        {
            count = 1;
        }
        playerData.ReplyEnergyTime = (start + count * interval).ToString();
        int missing = 15 - playerData.Energy;
        if (missing > 0)
        {
            Facade.Instance.EnergyUP((int)Math.Min(count, missing));
        }
    }

    /// <summary>
    /// Nothing else restarts the refill when an unlimited-heart or VIP period ends with hearts
    /// below 15, so it is resumed here.
    /// </summary>
    private void Update()
    {
        if (timer != null && !timer.living && playerData.Energy < 15 && Facade.Instance.HeartIsExpiration)
        {
            Facade.Instance.EnergyUP(0);
        }
    }
}

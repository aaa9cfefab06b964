// Stand-in for the phone's local-notification plugin (global LocalNotification): calls are written to the console log and the scheduled notifications are kept in a list.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    /// <summary>
    /// A scheduled notification: a tap on it hands eventId to the object named gameObjectName;
    /// repeat is zero for a one-off notification.
    /// </summary>
    public class Notification
    {
        public int id;
        public string gameObjectName;
        public string eventId;
        public string title;
        public string message;
        public DateTime time;
        public TimeSpan repeat;
    }

    /// <summary>
    /// The notifications waiting to be shown; a new one replaces the one with the same id.
    /// </summary>
    public static readonly List<Notification> Scheduled = new List<Notification>();

    static int nextId = 1;

    public static int SendNotification(string gameObjectName, string eventId, int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
        return SendNotification(gameObjectName, eventId, id, (long)delay.TotalMilliseconds, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
    }

    public static int SendNotification(string gameObjectName, string eventId, int id, long delayMs, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
        Schedule("SendNotification", gameObjectName, eventId, id, TimeSpan.FromMilliseconds(delayMs), TimeSpan.Zero, title, message, soundName);
        return id;
    }

    public static int SendRepeatingNotification(string gameObjectName, string eventId, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
        return SendRepeatingNotification(gameObjectName, eventId, nextId++, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
    }

    public static int SendRepeatingNotification(string gameObjectName, string eventId, int id, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default")
    {
        Schedule("SendRepeatingNotification", gameObjectName, eventId, id, delay, timeout, title, message, soundName);
        return id;
    }

    public static void CancelNotification(int id)
    {
        Debug.Log("[LocalNotification] CancelNotification id=" + id);
        Scheduled.RemoveAll(n => n.id == id);
    }

    /// <summary>
    /// Clears the notifications already shown; the scheduled ones stay.
    /// </summary>
    public static void ClearNotifications()
    {
        Debug.Log("[LocalNotification] ClearNotifications");
    }

    static void Schedule(string call, string gameObjectName, string eventId, int id, TimeSpan delay, TimeSpan repeat, string title, string message, string soundName)
    {
        Debug.Log("[LocalNotification] " + call + " id=" + id + " delay=" + delay + (repeat > TimeSpan.Zero ? " repeat=" + repeat : "") + " title=" + title + " message=" + message + " sound=" + soundName + " receiver=" + gameObjectName + " event=" + eventId);
        Scheduled.RemoveAll(n => n.id == id);
        Scheduled.Add(new Notification { id = id, gameObjectName = gameObjectName, eventId = eventId, title = title, message = message, time = DateTime.Now + delay, repeat = repeat });
    }
}

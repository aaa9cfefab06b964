using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global event bus. A handler is keyed by its owner (null for the global events, or a GameObject),
/// the event name and its delegate type, so ExecuteEvent reaches only the handlers registered with
/// the same type arguments. Every handler under one key is called, in the order registered.
/// Stays in the global namespace so that it wins over System.EventHandler.
/// </summary>
public static class EventHandler
{
    static readonly Dictionary<(GameObject, string, Type), Delegate> events = new Dictionary<(GameObject, string, Type), Delegate>();

    static void Add(GameObject owner, string eventName, Delegate handler)
    {
        var key = (owner, eventName, handler.GetType());
        events.TryGetValue(key, out var old);
        events[key] = Delegate.Combine(old, handler);
    }

    static void Remove(GameObject owner, string eventName, Delegate handler)
    {
        var key = (owner, eventName, handler.GetType());
        if (!events.TryGetValue(key, out var old))
            return;
        var left = Delegate.Remove(old, handler);
        if (left == null)
            events.Remove(key);
        else
            events[key] = left;
    }

    // The invocation list is fixed when it is read, so handlers added or removed during a call take
    // effect from the next call.
    static T Get<T>(GameObject owner, string eventName) where T : Delegate
    {
        return events.TryGetValue((owner, eventName, typeof(T)), out var d) ? (T)d : null;
    }

    public static void RegisterEvent(string eventName, Action handler) { Add(null, eventName, handler); }
    public static void RegisterEvent<T1>(string eventName, Action<T1> handler) { Add(null, eventName, handler); }
    public static void RegisterEvent<T1, T2>(string eventName, Action<T1, T2> handler) { Add(null, eventName, handler); }
    public static void RegisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> handler) { Add(null, eventName, handler); }
    public static void RegisterEvent<T1, T2, T3, T4>(string eventName, Action<T1, T2, T3, T4> handler) { Add(null, eventName, handler); }
    public static void RegisterEvent(GameObject owner, string eventName, Action handler) { Add(owner, eventName, handler); }

    public static void UnregisterEvent(string eventName, Action handler) { Remove(null, eventName, handler); }
    public static void UnregisterEvent<T1>(string eventName, Action<T1> handler) { Remove(null, eventName, handler); }
    public static void UnregisterEvent<T1, T2>(string eventName, Action<T1, T2> handler) { Remove(null, eventName, handler); }
    public static void UnregisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> handler) { Remove(null, eventName, handler); }
    public static void UnregisterEvent(GameObject owner, string eventName, Action handler) { Remove(owner, eventName, handler); }

    public static void ExecuteEvent(string eventName) { Get<Action>(null, eventName)?.Invoke(); }
    public static void ExecuteEvent<T1>(string eventName, T1 arg1) { Get<Action<T1>>(null, eventName)?.Invoke(arg1); }
    public static void ExecuteEvent<T1, T2>(string eventName, T1 arg1, T2 arg2) { Get<Action<T1, T2>>(null, eventName)?.Invoke(arg1, arg2); }
    public static void ExecuteEvent<T1, T2, T3>(string eventName, T1 arg1, T2 arg2, T3 arg3) { Get<Action<T1, T2, T3>>(null, eventName)?.Invoke(arg1, arg2, arg3); }
    public static void ExecuteEvent<T1, T2, T3, T4>(string eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4) { Get<Action<T1, T2, T3, T4>>(null, eventName)?.Invoke(arg1, arg2, arg3, arg4); }
    public static void ExecuteEvent(GameObject owner, string eventName) { Get<Action>(owner, eventName)?.Invoke(); }
}

/*
 * Handlers live in string-keyed tables of multicast delegates: a null owner uses the global table,
 * and each GameObject gets its own table, made on first use. Register calls Add, which combines
 * the handler into the entry under "name|delegate type". Unregister calls Remove, which takes the
 * handler out and drops the entry once it is empty. Execute reads the entry through Get and
 * invokes it if there is one. Because the key includes the delegate type, one name can hold
 * separate handler sets for different signatures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global event bus. A handler is keyed by its owner (none for the global events, or a GameObject),
/// the event name and its delegate type, so ExecuteEvent reaches only the handlers registered with
/// the same type arguments. Every handler under one key is called, in the order registered.
/// Stays in the global namespace so that it wins over System.EventHandler.
/// </summary>
public static class EventHandler
{
    private static Dictionary<string, Delegate> globalEvents = new Dictionary<string, Delegate>();
    /// <summary>
    /// Per-object tables, so events of the same name on different objects stay apart.
    /// </summary>
    private static Dictionary<GameObject, Dictionary<string, Delegate>> objectEvents = new Dictionary<GameObject, Dictionary<string, Delegate>>();

    private static Dictionary<string, Delegate> GetEvents(GameObject owner)
    {
        // The cast to object skips Unity's overloaded ==, so only a real null selects the global
        // table; a destroyed GameObject still reaches its own table.
        if ((object)owner == null)
        {
            return globalEvents;
        }
        Dictionary<string, Delegate> ownerEvents;
        if (!objectEvents.TryGetValue(owner, out ownerEvents))
        {
            ownerEvents = new Dictionary<string, Delegate>();
            objectEvents[owner] = ownerEvents;
        }
        return ownerEvents;
    }

    private static void Add(GameObject owner, string eventName, Delegate handler)
    {
        Dictionary<string, Delegate> events = GetEvents(owner);
        // Example: RegisterEvent<int>("Score", h) makes the key
        // "Score|System.Action`1[System.Int32]", which only ExecuteEvent<int> looks up.
        string key = eventName + "|" + handler.GetType();
        Delegate old;
        events.TryGetValue(key, out old);
        // When there is no old value, Combine returns the handler itself; registering the same
        // handler twice makes it run twice per call.
        events[key] = Delegate.Combine(old, handler);
    }

    private static void Remove(GameObject owner, string eventName, Delegate handler)
    {
        Dictionary<string, Delegate> events = GetEvents(owner);
        string key = eventName + "|" + handler.GetType();
        Delegate old;
        if (!events.TryGetValue(key, out old))
        {
            return;
        }
        // Delegate.Remove takes out the last occurrence of the handler and yields null once
        // nothing is left, so the key is then dropped; removing a handler that was never added
        // leaves the entry as it was.
        Delegate left = Delegate.Remove(old, handler);
        if (left == null)
        {
            events.Remove(key);
        }
        else
        {
            events[key] = left;
        }
    }

    // The invocation list is fixed when it is read, so handlers added or removed during a call take
    // effect from the next call.
    private static T Get<T>(GameObject owner, string eventName) where T : Delegate
    {
        Delegate handler;
        // typeof(T) must equal the registered delegate's runtime type; a missing key leaves
        // handler null, and the cast passes null through.
        GetEvents(owner).TryGetValue(eventName + "|" + typeof(T), out handler);
        return (T)handler;
    }

    public static void RegisterEvent(string eventName, Action handler)
    {
        Add(null, eventName, handler);
    }

    public static void RegisterEvent<T1>(string eventName, Action<T1> handler)
    {
        Add(null, eventName, handler);
    }

    public static void RegisterEvent<T1, T2>(string eventName, Action<T1, T2> handler)
    {
        Add(null, eventName, handler);
    }

    public static void RegisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> handler)
    {
        Add(null, eventName, handler);
    }

    public static void RegisterEvent<T1, T2, T3, T4>(string eventName, Action<T1, T2, T3, T4> handler)
    {
        Add(null, eventName, handler);
    }

    /// <summary>
    /// Owner events take only parameterless handlers; BeatPointGroup raises "SkinPerfect" this way
    /// on the skin object.
    /// </summary>
    public static void RegisterEvent(GameObject owner, string eventName, Action handler)
    {
        Add(owner, eventName, handler);
    }

    public static void UnregisterEvent(string eventName, Action handler)
    {
        Remove(null, eventName, handler);
    }

    public static void UnregisterEvent<T1>(string eventName, Action<T1> handler)
    {
        Remove(null, eventName, handler);
    }

    public static void UnregisterEvent<T1, T2>(string eventName, Action<T1, T2> handler)
    {
        Remove(null, eventName, handler);
    }

    public static void UnregisterEvent<T1, T2, T3>(string eventName, Action<T1, T2, T3> handler)
    {
        Remove(null, eventName, handler);
    }

    public static void UnregisterEvent(GameObject owner, string eventName, Action handler)
    {
        Remove(owner, eventName, handler);
    }

    public static void ExecuteEvent(string eventName)
    {
        Action handler = Get<Action>(null, eventName);
        // An event with no handlers under this name and type is not an error; the call does
        // nothing.
        if (handler != null)
        {
            handler();
        }
    }

    public static void ExecuteEvent<T1>(string eventName, T1 arg1)
    {
        Action<T1> handler = Get<Action<T1>>(null, eventName);
        if (handler != null)
        {
            handler(arg1);
        }
    }

    public static void ExecuteEvent<T1, T2>(string eventName, T1 arg1, T2 arg2)
    {
        Action<T1, T2> handler = Get<Action<T1, T2>>(null, eventName);
        if (handler != null)
        {
            handler(arg1, arg2);
        }
    }

    public static void ExecuteEvent<T1, T2, T3>(string eventName, T1 arg1, T2 arg2, T3 arg3)
    {
        Action<T1, T2, T3> handler = Get<Action<T1, T2, T3>>(null, eventName);
        if (handler != null)
        {
            handler(arg1, arg2, arg3);
        }
    }

    public static void ExecuteEvent<T1, T2, T3, T4>(string eventName, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        Action<T1, T2, T3, T4> handler = Get<Action<T1, T2, T3, T4>>(null, eventName);
        if (handler != null)
        {
            handler(arg1, arg2, arg3, arg4);
        }
    }

    public static void ExecuteEvent(GameObject owner, string eventName)
    {
        Action handler = Get<Action>(owner, eventName);
        if (handler != null)
        {
            handler();
        }
    }
}

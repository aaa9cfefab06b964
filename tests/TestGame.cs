using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>Each test plays a fresh launch, as a new process would: engine, game statics and data folder.</summary>
public static class TestGame
{
    /// <summary>A new data folder (the phone's storage) and a clean engine and game; returns the folder.</summary>
    public static string Fresh()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Restart();
        return folder;
    }

    static List<(FieldInfo field, object value)> initial;
    // collections that were empty at launch (their count is read then: the launch value is the same object)
    static HashSet<FieldInfo> emptyAtLaunch;

    [ModuleInitializer]
    internal static void TakeLaunchValues()
    {
        initial = new List<(FieldInfo, object)>();
        emptyAtLaunch = new HashSet<FieldInfo>();
        foreach (var type in typeof(Facade).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral) initial.Add((f, f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null)));
                if (f.GetValue(null) is ICollection c && c.Count == 0) emptyAtLaunch.Add(f);
            }
        }
    }

    /// <summary>Ends the running game and puts every static of the game back as it was at launch, keeping the data folder.</summary>
    public static void Restart()
    {
        EngineLoop.Reset();
        foreach (var (f, value) in initial)
        {
            // collections start again empty (or as launched), everything else takes its launch value
            if (value is Array a && f.IsInitOnly) Array.Copy(a, (Array)f.GetValue(null), a.Length);
            else if (value is Array b) f.SetValue(null, b.Clone());
            else if (value is ICollection c && emptyAtLaunch.Contains(f) && f.IsInitOnly) c.GetType().GetMethod("Clear")?.Invoke(c, null);
            else if (value is ICollection e && emptyAtLaunch.Contains(f)) f.SetValue(null, Activator.CreateInstance(e.GetType()));
            else if (!f.IsInitOnly) f.SetValue(null, value);
        }
    }

    /// <summary>Boots through the host, as `dotnet run --project host` does, and waits until the menu is up.</summary>
    public static void BootToMenu()
    {
        GameHost.Boot();
        GameHost.Execute("wait 10");
    }

    /// <summary>The player closes the game (its saved data changed as the time while closed would change it) and opens it again.</summary>
    public static void Relaunch(Action whileClosed = null)
    {
        GameHost.Execute("quit");
        Restart();
        whileClosed?.Invoke();
        BootToMenu();
    }

    /// <summary>A fresh install opened a second time: the first launch's guide is gone and the menu is up.</summary>
    public static void SecondLaunch()
    {
        Fresh();
        BootToMenu();
        Relaunch();
    }

    /// <summary>What the game and its stand-ins print while the action runs.</summary>
    public static string Logged(Action action)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    /// <summary>Runs frames until done (at most the given seconds of game time).</summary>
    public static void WaitUntil(Func<bool> done, float seconds = 40f)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) EngineLoop.Frame();
        Xunit.Assert.True(done());
    }
}

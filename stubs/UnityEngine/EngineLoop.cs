// The stand-in's frame loop (Unity's player loop), called by the host and by tests; object registry and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<(MonoBehaviour target, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        static bool s_FirstFrameDone;
        static bool s_QuitDone;

        public static bool QuitRequested { get; internal set; }

        // the labels OnGUI drew in the last frame (the immediate-mode GUI's screen), for the host's screen
        internal static readonly List<string> s_GuiLabels = new List<string>();
        public static string[] GuiLabels => s_GuiLabels.ToArray();

        // hooks for the rest of the stand-in (input of one frame, statics to clear)
        internal static event Action FrameEnded;
        internal static event Action Resetting;

        // One frame: Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene load.
        public static void Frame()
        {
            // A frame here runs no FixedUpdate, physics or rendering step, unlike Unity's player
            // loop.
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Started && Live(mb) && mb.m_Enabled)
                {
                    mb.m_Started = true;
                    Messages.Send(mb, "Start");
                }
            if (!s_FirstFrameDone)
            {
                s_FirstFrameDone = true;
                SendAll("OnApplicationFocus", true);
            }
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && Live(mb) && mb.m_Enabled) Messages.Send(mb, "Update");
            RunInvokes();
            Coroutines.Run(false);
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && Live(mb) && mb.m_Enabled) Messages.Send(mb, "LateUpdate");
            s_GuiLabels.Clear();
            // OnGUI is sent once a frame here, so each label is drawn once; Unity calls OnGUI at
            // least twice a frame, for the layout and repaint events, and again for each input
            // event.
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && Live(mb) && mb.m_Enabled) Messages.Send(mb, "OnGUI");
            Coroutines.Run(true);
            FrameEnded?.Invoke();
            ProcessDestroys();
            SceneManager.Process();
            if (QuitRequested && !s_QuitDone)
            {
                s_QuitDone = true;
                foreach (var mb in s_Behaviours.ToArray())
                    if (Live(mb)) Messages.Send(mb, "OnApplicationQuit");
                foreach (var go in s_Objects.ToArray())     // then every object goes (OnDisable, OnDestroy)
                    if (go.m_Transform.m_Parent == null) DestroyNow(go);
                PlayerPrefs.Save();
            }
            Time.Advance();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60f - 0.001f);
            for (int i = 0; i < frames; i++) Frame();
        }

        // For tests: everything goes without messages; scenes, time, prefs cache and engine statics start over.
        public static void Reset()
        {
            foreach (var go in s_Objects) MarkDestroyed(go);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_Invokes.Clear();
            s_GuiLabels.Clear();
            Coroutines.Clear();
            s_FirstFrameDone = false;
            s_QuitDone = false;
            QuitRequested = false;
            Time.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Application.targetFrameRate = -1;
            Resetting?.Invoke();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
        }

        // by reference: a destroyed Object equals null and so every other destroyed one
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        // a message of the application (focus, pause) to every script on an active object
        internal static void SendAll(string message, bool value)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (Live(mb)) Messages.Send(mb, message, value);
        }

        internal static bool Live(Component c) => !c.m_Destroyed && c.m_GameObject.activeInHierarchy;

        internal static void RegisterTree(GameObject go)
        {
            go.m_Registered = true;
            s_Objects.Add(go);
            foreach (var c in go.m_Components) RegisterComponent(c);
            foreach (var child in go.m_Transform.m_Children) RegisterTree(child.m_GameObject);
        }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
        }

        // Awake (once) and OnEnable for a component whose object is active
        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnabledSent && Live(mb))
            {
                mb.m_EnabledSent = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (!(c is MonoBehaviour mb) || !mb.m_EnabledSent) return;
            mb.m_EnabledSent = false;
            Messages.Send(mb, "OnDisable");
        }

        // the object (and those of its children that are active themselves) became active in the hierarchy
        internal static void Activated(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Destroyed && go.activeInHierarchy) Awaken(c);
            foreach (var child in go.m_Transform.m_Children.ToArray()) Activated(child.m_GameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            if (go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivated(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour) || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Awaken(b);
            else Disable(b);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time) =>
            s_Invokes.Add((mb, method, Time.time + time));

        static void RunInvokes()
        {
            for (int i = 0; i < s_Invokes.Count; i++)
            {
                var inv = s_Invokes[i];
                if (inv.target.m_Destroyed) { s_Invokes.RemoveAt(i--); continue; }
                if (Time.time < inv.time) continue;
                s_Invokes.RemoveAt(i--);
                Messages.Send(inv.target, inv.method);
            }
        }

        static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                var obj = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var parent = go.m_Transform.m_Parent;
                DisableTree(go);
                DestroyTree(go);
                if (parent != null) RemoveRef(parent.m_Children, go.m_Transform);
                return;
            }
            if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead."); return; }
                Disable(c);
                if (c is MonoBehaviour mb && mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                Forget(c);
                RemoveRef(c.m_GameObject.m_Components, c);
                return;
            }
            obj.m_Destroyed = true;
        }

        // OnDisable goes children first, OnDestroy parents first (as Unity does)
        static void DisableTree(GameObject go)
        {
            foreach (var child in go.m_Transform.m_Children.ToArray()) DisableTree(child.m_GameObject);
            foreach (var c in go.m_Components.ToArray()) Disable(c);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
            foreach (var child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            foreach (var c in go.m_Components) Forget(c);
            go.m_Destroyed = true;
            RemoveRef(s_Objects, go);
            RemoveRef(s_PendingDestroy, go);
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                RemoveRef(s_Behaviours, mb);
                Coroutines.StopAll(mb);
            }
            RemoveRef(s_PendingDestroy, c);
        }

        // root objects of a scene that is being unloaded
        internal static void DestroyScene(int handle)
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene == handle) DestroyNow(go);
        }
    }

    // Unity's messages: methods found by name on the script's class or its bases, private ones too.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name, int args)
        {
            if (s_Cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return s_Cache[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, args.Length == 0 ? null : args);
                // Any message whose method returns an IEnumerator becomes a coroutine here while
                // the object is active; Unity runs Start that way but reports an error for an
                // Update written as a coroutine.
                if (r is IEnumerator e && target.m_GameObject.activeInHierarchy) target.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }
    }
}

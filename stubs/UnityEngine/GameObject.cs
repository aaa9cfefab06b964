// Stand-in for UnityEngine.GameObject: components, active state, layer, tag, Find, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal int m_Layer;
        internal string m_Tag = "Untagged";
        internal int m_Scene;          // scene handle; counts for root objects
        internal bool m_Registered;    // part of a scene (not a Resources asset, not a clone in the making)
        internal bool m_AutoFill;      // came from a prefab (file or blank placeholder): missing parts fill in

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_Name = name;
            m_Transform = new Transform { m_GameObject = this };
            m_Components.Add(m_Transform);
            m_Scene = SceneManager.s_Active.handle;
            EngineLoop.RegisterTree(this);
        }

        // a bare object (no Transform, not in a scene): used by Instantiate and Resources
        internal GameObject(string name, bool bare) { m_Name = name; }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_Registered || m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        /// <summary>
        /// Any int is stored here; Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        public string tag { get => m_Tag; set => m_Tag = value; }
        /// <summary>
        /// Any string is accepted and compared here; Unity reports an error for a tag not defined
        /// in its tag manager.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (activeInHierarchy != was)
            {
                if (value) EngineLoop.Activated(this);
                else EngineLoop.Deactivated(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => AddComponent(type, false);

        internal Component AddComponent(Type type, bool fill)
        {
            if (type == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) m_Transform.ReplaceWith(new RectTransform());
                return m_Transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need, fill);
            var c = (Component)Serial.New(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (fill) Resources.FillBlank(c);
            if (m_Registered)
            {
                EngineLoop.RegisterComponent(c);
                if (activeInHierarchy) EngineLoop.Awaken(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T t) return t;
            // Unlike Unity, which returns null, an object that came from a prefab gets the missing
            // component added here.
            if (m_AutoFill && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
                return (T)(object)AddComponent(typeof(T), true);
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(m_Transform, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(m_Transform, includeInactive, list, false);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list, bool first)
        {
            var go = t.m_GameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components)
                if (c is T x) { list.Add(x); if (first) return; }
            foreach (var child in t.m_Children)
            {
                Collect(child, includeInactive, list, first);
                if (first && list.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.activeInHierarchy)
                    foreach (var c in t.m_GameObject.m_Components)
                        if (c is T x) return x;
            return default;
        }

        // the method on every script of the object (how the phone's native side calls the game: UnitySendMessage)
        public void SendMessage(string methodName, object value)
        {
            // With no receiver nothing happens here; Unity's default option logs a "has no
            // receiver" error.
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb) Messages.Send(mb, methodName, value);
        }

        // active objects only; a name with '/' is a path from a root object
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in EngineLoop.s_Objects)
            {
                if (!go.activeInHierarchy || go.m_Name != parts[0]) continue;
                if (parts.Length == 1) return go;
                if (name.StartsWith("/") && go.m_Transform.m_Parent != null) continue;
                var t = go.m_Transform.FindPath(parts[1], false);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in EngineLoop.s_Objects)
                if (go.activeInHierarchy && go.m_Tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}

// Stand-in for UnityEngine.Object: fake null, Instantiate (whole tree, serialized fields, references remapped),
// Destroy at the end of the frame, DestroyImmediate, DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        internal static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            Instantiate(original, parent, instantiateInWorldSpace, null, null);

        static T Instantiate<T>(T original, Transform parent, bool worldStays, Vector3? position = null, Quaternion? rotation = null) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Serial.New(original.GetType());
                Serial.CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
                copy.m_Name = original.m_Name + "(Clone)";
                return (T)copy;
            }
            GameObject src = original as GameObject ?? ((Component)(Object)original).m_GameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject go = CloneTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component) Serial.CopyFields(pair.Key, pair.Value, map, 0);
            go.m_Name = src.m_Name + "(Clone)";
            Transform t = go.m_Transform;
            if (worldStays)
            {
                t.m_LocalPosition = src.m_Transform.position;
                t.m_LocalRotation = src.m_Transform.rotation;
                t.m_LocalScale = src.m_Transform.lossyScale;
            }
            go.m_Scene = SceneManager.s_Active.handle;
            if (!IsNull(parent)) t.SetParentNoNotify(parent, worldStays);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            if (!go.m_Registered) EngineLoop.RegisterTree(go);     // a registered parent has registered it already
            if (go.activeInHierarchy) EngineLoop.Activated(go);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name, true)
            {
                m_ActiveSelf = src.m_ActiveSelf, m_Layer = src.m_Layer, m_Tag = src.m_Tag, m_AutoFill = src.m_AutoFill
            };
            map[src] = go;
            foreach (var c in src.m_Components)
            {
                var n = (Component)Serial.New(c.GetType());
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                if (c is Transform ct)
                {
                    var nt = (Transform)n;
                    go.m_Transform = nt;
                    nt.m_LocalPosition = ct.m_LocalPosition;
                    nt.m_LocalRotation = ct.m_LocalRotation;
                    nt.m_LocalScale = ct.m_LocalScale;
                }
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cg = CloneTree(child.m_GameObject, map);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (EngineLoop.s_PendingDestroy.FindIndex(x => ReferenceEquals(x, obj)) < 0) EngineLoop.s_PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (IsNull(go)) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_Scene = SceneManager.DontDestroyOnLoadHandle;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineLoop.s_Objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components)
                        if (c is T t) return t;
            return null;
        }

        // components on active objects, in the order the objects were made
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in EngineLoop.s_Objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components)
                        if (c is T t) list.Add(t);
            return list.ToArray();
        }
    }

    // Which fields Unity serializes (and so Instantiate copies), and the copying itself.
    internal static class Serial
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngine(Type t) => t.Assembly == s_Engine;

        static bool IsFramework(Type t) =>
            t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.") || t.Namespace.StartsWith("Microsoft"));

        // the engine's own bases whose state the cloner handles itself
        static bool IsCoreBase(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
            t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // engine types: every instance field; game types: public or [SerializeField] fields of serializable types
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsEngine(t) || IsSerialized(f)) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CanSerialize(f.FieldType);

        internal static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            if (IsFramework(t) || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (IsEngine(t)) return true;
            if (t.IsAbstract || t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsElement(Type t) => !t.IsArray && !IsList(t) && CanSerialize(t);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (IsList(t))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) n.Add(CopyValue(e, map, depth));
                return n;
            }
            if (depth < 10 && !IsFramework(t) && (IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false)))
            {
                var n = New(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}

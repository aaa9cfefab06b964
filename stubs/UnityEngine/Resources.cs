// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: assets from the Resources folder beside the
// game assembly, blank placeholders for everything that is not there.
//
// Files, by Resources path "<path>" (no extension, as in Unity):
//   <path>.txt/.xml/.json/.bytes/.csv  TextAsset (the file's text)
//   <path>.json                        a ScriptableObject (or other data asset), read as JsonUtility reads it
//   <path>.wav                         AudioClip; its length comes from the WAV header
//   <path>.prefab.json                 a prefab (format below)
// Anything else is a blank placeholder named after the path: a Sprite, Material, Font, ... with default state,
// an AudioClip of length 0, a ScriptableObject with default fields, a GameObject for a missing prefab.
//
// Prefab file format (.prefab.json): one GameObject, with its children in the same shape.
//   {
//     "name": "pfb_Example",            optional; the file name by default
//     "active": true,                   optional (true)
//     "layer": "LineStage",             optional; a layer name or number
//     "tag": "StageTransition",         optional
//     "components": [                   optional; every object has a RectTransform already
//       { "type": "BeatPoint",          class name: the game's, or a UnityEngine one (Image, EdgeCollider2D, ...)
//         "enabled": false,             optional, for Behaviours
//         "fields": {                   serialized fields, or any field or settable property, by name:
//           "score": 3,                   numbers, strings, booleans; enums as number or name
//           "offset": {"x": 1, "y": 2},   structs and [Serializable] classes as objects of their fields
//           "points": [ {"x": 0, "y": 0}, {"x": 1, "y": 0} ],   arrays and lists as JSON arrays
//           "closeButton": "#Panel/Close",  a reference into this prefab: "#" is the root, "#a/b" a path; the
//                                           field's type picks the GameObject, Transform or component there
//           "icon": "spr_star",             any other string in a reference field: Resources.Load(path)
//           "otherPanel": null,             stays null (a field the file names is not filled in)
//           "m_OnClick": [ { "target": "#Panel", "type": "SignInManager", "method": "Close", "arg": "1" } ] } }
//                                           a UnityEvent's calls set in the inspector: a public method of a
//                                           component (or "GameObject") in the prefab, with an optional argument
//                                           of its own ("#path" for an object argument)
//       { "type": "Transform", "fields": { "localPosition": {"x": 0, "y": 1, "z": 0} } }
//     ],
//     "children": [ { "name": "Panel", ... } ]
//   }
// A prefab (file or placeholder) fills in what it lacks: a component's serialized fields that are still empty and
// not named in the file get a blank child named after the field (with the field's component; not for
// [HideInInspector] references, which no prefab could have set), an empty array or list, a new UnityEvent or
// [Serializable] object, "" for strings; and in such a tree Transform.Find/GetChild and GetComponent<T>() make a
// blank child or add the component instead of giving null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        internal string m_Text = "";
        public string text => m_Text;
        public override string ToString() => m_Text;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };
        static int s_FillDepth;

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        internal static void Reset() => s_Cache.Clear();

        static Object Load(string path, Type type)
        {
            bool wantsPrefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            var key = (path, wantsPrefab || type == typeof(Object) ? typeof(GameObject) : type);
            if (!s_Cache.TryGetValue(key, out var asset) || Object.IsNull(asset))
            {
                asset = LoadAsset(path, type, wantsPrefab);
                if (asset == null) return null;
                s_Cache[key] = asset;
            }
            if (asset is GameObject go && type != typeof(GameObject) && type != typeof(Object))
                return GetOrAdd(go, type);
            return asset;
        }

        static string FileFor(string path, params string[] extensions)
        {
            foreach (var ext in extensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static string AssetName(string path) => path.Substring(path.LastIndexOf('/') + 1);

        static Object LoadAsset(string path, Type type, bool wantsPrefab)
        {
            string prefab = FileFor(path, ".prefab.json");
            if (prefab != null && (wantsPrefab || type == typeof(Object))) return LoadPrefab(prefab, AssetName(path));
            if (type == typeof(Object))
            {
                if (FileFor(path, ".wav") != null) type = typeof(AudioClip);
                else if (FileFor(path, s_TextExtensions) != null) type = typeof(TextAsset);
                else wantsPrefab = true;
            }
            if (wantsPrefab)
            {
                var go = BlankObject(AssetName(path));
                if (type != typeof(GameObject) && type != typeof(Object)) GetOrAdd(go, type);
                return go;
            }
            if (type == typeof(TextAsset))
            {
                string f = FileFor(path, s_TextExtensions);
                return f == null ? null : new TextAsset { m_Name = AssetName(path), m_Text = File.ReadAllText(f) };
            }
            if (type == typeof(AudioClip))
            {
                string f = FileFor(path, ".wav");
                return new AudioClip { m_Name = AssetName(path), m_Length = f == null ? 0f : WavLength(f) };
            }
            if (type.IsAbstract) return null;
            var obj = (Object)Serial.New(type);
            obj.m_Name = AssetName(path);
            string json = FileFor(path, ".json");
            if (json != null && !(obj is TextAsset))
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(json));
                JsonUtility.ReadInto(doc.RootElement, obj, (s, t) => Load(s, t));
            }
            // Unity sends OnEnable to a ScriptableObject when it loads
            if (obj is ScriptableObject)
                obj.GetType().GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(obj, null);
            return obj;
        }

        // seconds of sound: data chunk size / bytes per second (both from the header)
        static float WavLength(string file)
        {
            using var r = new BinaryReader(File.OpenRead(file));
            r.ReadBytes(12);                          // RIFF, size, WAVE
            int byteRate = 0;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                int size = r.ReadInt32();
                if (id == "fmt ")
                {
                    r.ReadBytes(8);                   // format, channels, sample rate
                    byteRate = r.ReadInt32();
                    r.ReadBytes(size - 12);
                }
                else if (id == "data") return byteRate == 0 ? 0f : (float)size / byteRate;
                else r.ReadBytes(size + (size & 1));
            }
            return 0f;
        }

        // a bare object of a prefab tree: RectTransform, fills in what it lacks
        static GameObject BlankObject(string name)
        {
            var go = new GameObject(name, true) { m_AutoFill = true };
            var rt = new RectTransform { m_GameObject = go };
            go.m_Transform = rt;
            go.m_Components.Add(rt);
            return go;
        }

        static Component GetOrAdd(GameObject go, Type type)
        {
            var c = go.GetComponent(type);
            if (c == null && !type.IsAbstract && !type.IsInterface) c = go.AddComponent(type, true);
            return c;
        }

        static GameObject LoadPrefab(string file, string assetName)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions
            {
                AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip
            });
            var pending = new List<(Component, JsonElement)>();
            var root = BuildPrefab(doc.RootElement, null, assetName, pending);
            Object Resolve(string s, Type t)
            {
                if (!s.StartsWith("#")) return Load(s, t);
                var target = s.Length == 1 ? root.m_Transform : root.m_Transform.FindPath(s.Substring(1), true);
                if (t == typeof(GameObject)) return target.m_GameObject;
                if (t == typeof(Transform)) return target;
                return GetOrAdd(target.m_GameObject, t);
            }
            foreach (var (c, fields) in pending) JsonUtility.ReadInto(fields, c, Resolve);
            foreach (var (c, fields) in pending)
            {
                var given = new HashSet<string>();
                if (fields.ValueKind == JsonValueKind.Object)
                    foreach (var p in fields.EnumerateObject()) given.Add(p.Name);
                FillBlank(c, given);
            }
            return root;
        }

        static GameObject BuildPrefab(JsonElement e, Transform parent, string defaultName, List<(Component, JsonElement)> pending)
        {
            var go = BlankObject(e.TryGetProperty("name", out var n) ? n.GetString() : defaultName);
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            if (e.TryGetProperty("active", out var a)) go.m_ActiveSelf = a.GetBoolean();
            if (e.TryGetProperty("tag", out var tag)) go.m_Tag = tag.GetString();
            if (e.TryGetProperty("layer", out var l))
                go.m_Layer = l.ValueKind == JsonValueKind.Number ? l.GetInt32() : LayerMask.NameToLayer(l.GetString());
            if (e.TryGetProperty("components", out var comps))
                foreach (var ce in comps.EnumerateArray())
                {
                    var type = FindType(ce.GetProperty("type").GetString());
                    var c = type == typeof(Transform) ? go.m_Transform : go.GetComponent(type) ?? go.AddComponent(type, false);
                    if (c is Behaviour b && ce.TryGetProperty("enabled", out var en)) b.m_Enabled = en.GetBoolean();
                    pending.Add((c, ce.TryGetProperty("fields", out var f) ? f : default));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var ch in children.EnumerateArray()) BuildPrefab(ch, go.m_Transform, "GameObject", pending);
            return go;
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out var found)) return found;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in Types(asm))
                    if ((t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t))
                        return s_Types[name] = t;
            throw new Exception("Prefab component type not found: " + name);
        }

        static Type[] Types(System.Reflection.Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException) { return new Type[0]; }
        }

        // Fills the empty serialized fields of a prefab's component (the game's own fields, not the engine's).
        // Fields a prefab file names (null included) stay as given; [HideInInspector] references stay null.
        internal static void FillBlank(Component c, HashSet<string> given = null)
        {
            if (Serial.IsEngine(c.GetType()) || s_FillDepth >= 4) return;
            s_FillDepth++;
            try { FillFields(c, c.m_GameObject, given); }
            finally { s_FillDepth--; }
        }

        static void FillFields(object target, GameObject owner, HashSet<string> given = null)
        {
            foreach (var f in Serial.Fields(target.GetType()))
            {
                if (Serial.IsEngine(f.DeclaringType) || (given != null && given.Contains(f.Name))) continue;
                if (typeof(Object).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(HideInInspector), true)) continue;
                object v = f.GetValue(target);
                if (v is Object o ? !Object.IsNull(o) : v != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) v = "";
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    if (t.IsAbstract || t.IsInterface) continue;
                    Transform child = null;
                    foreach (var ch in owner.m_Transform.m_Children)
                        if (ch.m_GameObject.m_Name == f.Name) { child = ch; break; }
                    child ??= Transform.BlankChild(owner.m_Transform, f.Name);
                    v = t == typeof(GameObject) ? child.m_GameObject : t == typeof(Transform) ? child : (object)GetOrAdd(child.m_GameObject, t);
                }
                else if (typeof(Object).IsAssignableFrom(t))
                {
                    if (t.IsAbstract) continue;
                    var asset = (Object)Serial.New(t);
                    asset.m_Name = f.Name;
                    v = asset;
                }
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (!t.IsValueType)
                {
                    v = Serial.New(t);
                    if (!Serial.IsList(t) && !Serial.IsEngine(t)) FillFields(v, owner);
                }
                else continue;
                f.SetValue(target, v);
            }
        }
    }
}

// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, local/world placement, UI sizes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }

        public Transform root
        {
            get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; }
        }

        public int childCount => m_Children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (IsNull(p)) p = null;
            bool was = m_GameObject.activeInHierarchy;
            SetParentNoNotify(p, worldPositionStays);
            bool now = m_GameObject.activeInHierarchy;
            if (was && !now) EngineLoop.Deactivated(m_GameObject);
            else if (!was && now) EngineLoop.Activated(m_GameObject);
        }

        internal void SetParentNoNotify(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_GameObject.m_Scene = root.m_GameObject.m_Scene;   // unparented, it stays in its scene
            if (m_Parent != null) EngineLoop.RemoveRef(m_Parent.m_Children, this);
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                if (p.m_GameObject.m_Registered && !m_GameObject.m_Registered) EngineLoop.RegisterTree(m_GameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform GetChild(int index)
        {
            // With m_AutoFill set, an index past the end makes blank RectTransform children named
            // Child0, Child1 and so on up to it, so GetChild(3) on an empty prefab object makes
            // four; Unity never creates children here and throws for any index past childCount.
            if (m_GameObject.m_AutoFill)
                while (m_Children.Count <= index) BlankChild(this, "Child" + m_Children.Count);
            if (index < 0 || index >= m_Children.Count) throw new System.Exception("Transform child out of bounds");
            return m_Children[index];
        }

        // direct children by name, segment by segment ("a/b"); inside a prefab tree a missing child is made blank
        public Transform Find(string n) => FindPath(n, true);

        internal Transform FindPath(string path, bool fill)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_Children)
                    if (c.m_GameObject.m_Name == part) { next = c; break; }
                if (next == null)
                {
                    if (!fill || !t.m_GameObject.m_AutoFill) return null;
                    next = BlankChild(t, part);
                }
                t = next;
            }
            return t;
        }

        internal static Transform BlankChild(Transform parent, string name)
        {
            var go = new GameObject(name, true) { m_AutoFill = true };
            var rt = new RectTransform { m_GameObject = go };
            go.m_Transform = rt;
            go.m_Components.Add(rt);
            rt.m_Parent = parent;
            parent.m_Children.Add(rt);
            if (parent.m_GameObject.m_Registered) EngineLoop.RegisterTree(go);
            return rt;
        }

        public void SetAsFirstSibling()
        {
            // A root object keeps its place in this stub, unlike Unity, which moves it to the
            // front of its scene's root objects.
            if (m_Parent == null) return;
            EngineLoop.RemoveRef(m_Parent.m_Children, this);
            m_Parent.m_Children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            // As above, a root object is not moved here, whereas Unity moves it to the end of its
            // scene's root objects.
            if (m_Parent == null) return;
            EngineLoop.RemoveRef(m_Parent.m_Children, this);
            m_Parent.m_Children.Add(this);
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
            set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
            set => m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * Norm(value) : Norm(value);
        }

        static Quaternion Norm(Quaternion q)
        {
            float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1E-6f ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = Norm(m_LocalRotation * q);
            else rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle) => m_LocalRotation = Norm(m_LocalRotation * Quaternion.AngleAxis(angle, axis));

        public Vector3 TransformPoint(Vector3 p)
        {
            var r = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent != null ? m_Parent.TransformPoint(r) : r;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        // AddComponent<RectTransform>() on a plain object: the RectTransform takes the Transform's place
        internal void ReplaceWith(Transform t)
        {
            var go = m_GameObject;
            t.m_GameObject = go;
            t.m_Parent = m_Parent;
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            t.m_Children.AddRange(m_Children);
            foreach (var c in m_Children) c.m_Parent = t;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            go.m_Components[go.m_Components.IndexOf(this)] = t;
            go.m_Transform = t;
            m_Destroyed = true;
        }
    }

    // Keeps its UI sizes; no layout pass. Sizes follow the anchors in the parent's rect; a root spans the screen.
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        Vector2 ParentSize()
        {
            if (m_Parent is RectTransform p) return p.Size();
            return new Vector2(Screen.width, Screen.height);
        }

        // a root RectTransform is a canvas: it spans the screen
        Vector2 Size()
        {
            if (!(m_Parent is RectTransform)) return new Vector2(Screen.width, Screen.height);
            var ps = ParentSize();
            return m_SizeDelta + Vector2.Scale(ps, m_AnchorMax - m_AnchorMin);
        }

        // where anchoredPosition (0,0) lies in the parent's local space
        Vector2 AnchorReference()
        {
            Vector2 ps = ParentSize(), pp = m_Parent is RectTransform p ? p.m_Pivot : new Vector2(0.5f, 0.5f);
            var lerp = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x,
                                   m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return Vector2.Scale(ps, lerp - pp);
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)m_LocalPosition - AnchorReference();
            set { var r = AnchorReference(); m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, m_LocalPosition.z); }
            set { anchoredPosition = value; m_LocalPosition.z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var d = value - offsetMin;
                m_SizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var d = value - offsetMax;
                m_SizeDelta += d;
                anchoredPosition += Vector2.Scale(d, m_Pivot);
            }
        }

        public Rect rect
        {
            get { var s = Size(); return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y); }
        }
    }
}

// Stand-in for Unity's 2D physics queries: ray and line casts against the real shapes of the
// edge and box colliders in the scene, with layer masks; trigger colliders are hit too (Unity's default).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // The outline in world space, as a chain of points (closed: first point repeated at the end).
        internal virtual Vector2[] WorldOutline() => new Vector2[0];
        /// <summary>
        /// The base collider has no outline and contains no point, so only box and edge colliders
        /// are ever hit here; Unity also hits circle, polygon and other collider shapes.
        /// </summary>
        internal virtual bool Contains(Vector2 p) => false;
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get => (Vector2[])m_Points.Clone();
            set => m_Points = value == null || value.Length < 2 ? m_Points : (Vector2[])value.Clone();
        }

        /// <summary>
        /// Points move only with the transform: Unity's offset and edgeRadius are absent, so an
        /// edge is always hit as a thin line.
        /// </summary>
        internal override Vector2[] WorldOutline() => Array.ConvertAll(m_Points, p => (Vector2)transform.TransformPoint(p));
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);
        [SerializeField] Vector2 m_Offset;

        public Vector2 size { get => m_Size; set => m_Size = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        internal override Vector2[] WorldOutline()
        {
            Vector2 h = m_Size * 0.5f;
            var local = new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y), new Vector2(-h.x, -h.y) };
            return Array.ConvertAll(local, p => (Vector2)transform.TransformPoint(p + m_Offset));
        }

        internal override bool Contains(Vector2 p)
        {
            Vector2 l = (Vector2)transform.InverseTransformPoint(p) - m_Offset;
            return Math.Abs(l.x) <= m_Size.x / 2 && Math.Abs(l.y) <= m_Size.y / 2;
        }
    }

    /// <summary>
    /// Unlike Unity's RaycastHit2D, no normal or fraction is recorded.
    /// </summary>
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;
        internal float m_Distance;

        public Collider2D collider => m_Collider;
        public Vector2 point { get => m_Point; set => m_Point = value; }
        public float distance => m_Distance;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);   // all but Ignore Raycast

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results,
            float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            float len = direction.magnitude;
            if (len == 0f) return 0;
            return Fill(Cast(origin, direction / len, distance, layerMask), results);
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = end - start;
            float len = d.magnitude;
            if (len == 0f) return 0;
            return Fill(Cast(start, d / len, len, layerMask), results);
        }

        static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // Nearest hit on each enabled collider of an active object in the mask, nearest first.
        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 dir, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (GameObject go in EngineLoop.s_Objects.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider2D col in go.GetComponents<Collider2D>())
                {
                    if (!col.enabled) continue;
                    float best = float.PositiveInfinity;
                    // Only box colliders can contain a point here, and there is no
                    // Physics2D.queriesStartInColliders switch to turn this off as in Unity.
                    if (col.Contains(origin)) best = 0f;   // queries start in colliders: hit at the origin
                    else
                    {
                        Vector2[] pts = col.WorldOutline();
                        for (int i = 0; i + 1 < pts.Length; i++)
                            if (SegmentHit(origin, dir, pts[i], pts[i + 1], out float t) && t <= maxDistance && t < best) best = t;
                    }
                    if (!float.IsPositiveInfinity(best))
                        hits.Add(new RaycastHit2D { m_Collider = col, m_Point = origin + dir * best, m_Distance = best });
                }
            }
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits;
        }

        // Ray origin + dir*t (t >= 0) against segment a-b; a ray parallel to the segment misses it (as in Box2D).
        static bool SegmentHit(Vector2 o, Vector2 dir, Vector2 a, Vector2 b, out float t)
        {
            t = 0f;
            Vector2 e = b - a;
            float den = Cross(dir, e);
            if (den == 0f) return false;
            Vector2 ao = a - o;
            t = Cross(ao, e) / den;
            float s = Cross(ao, dir) / den;
            return t >= 0f && s >= 0f && s <= 1f;
        }

        static float Cross(Vector2 p, Vector2 q) => p.x * q.y - p.y * q.x;
    }
}

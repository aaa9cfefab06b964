// Stand-in for Unity's rendering types (renderers, mesh, material, shader, sprite, TextMesh, font):
// there is no renderer, so each keeps the values set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        // No per-renderer material copies: material and sharedMaterial are the same slot.
        public Material material { get => m_Material; set => m_Material = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public bool receiveShadows { get => m_ReceiveShadows; set => m_ReceiveShadows = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>
        /// A plain renderer (mesh, line) is a zero-size box at the transform position here, while
        /// Unity's bounds enclose the drawn geometry.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // World-space box around a local rectangle of the given size centred on the transform.
        protected Bounds LocalRectBounds(Vector2 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? -size.y / 2 : size.y / 2, 0));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }

        /// <summary>
        /// Bounds follow size whatever the sprite; in Unity they come from the sprite, and size
        /// only counts in Sliced or Tiled draw mode.
        /// </summary>
        public override Bounds bounds => LocalRectBounds(m_Size);
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These arrays are stored and returned as they are, whereas Unity hands out copies and
        /// checks triangle indices against the vertex count.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        // Normals, tangents and bounds only matter to a renderer.
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        internal Shader() { }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text { get => m_Text; set => m_Text = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public enum FontStyle { Normal = 0, Bold = 1 }

    public struct CharacterInfo
    {
        public int advance { get; set; }
    }

    // No glyph data: a requested character is half the font size wide, a wide (CJK) one the full size.
    public class Font : Object
    {
        readonly HashSet<(char, int)> inTexture = new HashSet<(char, int)>();

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            // The style argument is ignored, here and in GetCharacterInfo, so bold and normal
            // glyphs share one entry.
            foreach (char c in characters) inTexture.Add((c, size));
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = default;
            if (!inTexture.Contains((ch, size))) return false;
            info.advance = ch >= '\u1100' && !char.IsSurrogate(ch) ? size : (size + 1) / 2;
            return true;
        }
    }
}

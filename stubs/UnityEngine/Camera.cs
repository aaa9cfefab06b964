// Stand-in for UnityEngine.Camera: an orthographic camera that keeps its settings; main = first enabled "MainCamera".
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] int m_CullingMask = -1;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }

        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.s_Objects)
                    if (go.m_Tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var c in go.m_Components)
                            if (c is Camera cam && cam.m_Enabled) return cam;
                return null;
            }
        }

        // orthographic projection onto the 1080x1920 screen (pixels from the bottom left)
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            // The whole screen serves as the viewport here, in both directions; Unity also applies
            // the camera's viewport rect.
            float h = Screen.height, w = Screen.width, unit = h / (2f * m_OrthographicSize);
            return new Vector3(w / 2f + local.x * unit, h / 2f + local.y * unit, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = Screen.height, w = Screen.width, unit = h / (2f * m_OrthographicSize);
            return transform.TransformPoint(new Vector3((s.x - w / 2f) / unit, (s.y - h / 2f) / unit, s.z));
        }
    }
}

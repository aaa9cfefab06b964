// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle): OnGUI runs once a frame, labels are
// kept for the host's screen, and no GUI event ever clicks a button.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, MiddleRight = 5 }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUILayoutOption { }

    public class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }

    public class GUILayout
    {
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => EngineLoop.s_GuiLabels.Add(text);
    }
}

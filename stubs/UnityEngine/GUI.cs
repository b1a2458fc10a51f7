// Stand-in for the Unity engine: the immediate-mode GUI. Styles hold their values; layout calls draw
// nothing, and the labels drawn in the last frame's OnGUI are kept in GUILayout.Labels.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState active = new GUIStyleState();
        public bool wordWrap;
        public float fixedWidth;
        public float fixedHeight;
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;

        internal GUILayoutOption(string kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

        static readonly List<string> labels = new List<string>();

        // Host/test: the labels drawn in the last frame.
        public static IList<string> Labels { get { return labels.AsReadOnly(); } }
        internal static void BeginFrame() { labels.Clear(); }

        public static void Label(string text, params GUILayoutOption[] options) { labels.Add(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { labels.Add(text); }
    }
}

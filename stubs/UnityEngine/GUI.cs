// Stand-in for Unity's engine (UnityEngine): GUI and GUILayout (immediate-mode GUI), answering Host's presses and typed fields and recording what was drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color contentColor { get; set; } = Color.white;
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }

        public static void Label(string text, params GUILayoutOption[] options) => Host.GuiLabel(text);

        // True once after Host.PressButton(text).
        public static bool Button(string text, params GUILayoutOption[] options) => Host.GuiButton(text);

        // What Host.Type gave this field (numbered in call order within the frame), once; else text.
        public static string TextField(string text, params GUILayoutOption[] options) => Host.GuiTextField(text);

        public static GUILayoutOption Width(float width) => new GUILayoutOption();
    }
}

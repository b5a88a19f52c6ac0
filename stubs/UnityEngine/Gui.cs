// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.dll). Nothing is drawn: each
// OnGUI pass is kept as text, one line a control, and clicks and typed text are given by the
// controls' text and names (Engine.Click, Engine.Type).
using System;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }
    public enum EventType { Repaint, KeyDown, Used }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
        internal GUIStyleState Copy() { return (GUIStyleState)MemberwiseClone(); }
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(),
            active = new GUIStyleState(), focused = new GUIStyleState(), onNormal = new GUIStyleState(),
            onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public RectOffset border, padding, margin;
        public bool wordWrap;

        public GUIStyle() { }

        // A copy of its own, so that changing it leaves the style it came from as it was.
        public GUIStyle(GUIStyle o)
        {
            normal = o.normal.Copy(); hover = o.hover.Copy(); active = o.active.Copy(); focused = o.focused.Copy();
            onNormal = o.onNormal.Copy(); onHover = o.onHover.Copy(); onActive = o.onActive.Copy(); onFocused = o.onFocused.Copy();
            fontSize = o.fontSize; fontStyle = o.fontStyle; alignment = o.alignment;
            border = o.border; padding = o.padding; margin = o.margin; wordWrap = o.wordWrap;
        }
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle(), box = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle();
    }

    public class GUIContent
    {
        public static GUIContent none = new GUIContent();
    }

    public class GUILayoutOption { }

    public class ExitGUIException : Exception { }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type;
        public KeyCode keyCode;
        public void Use() { type = EventType.Used; }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain string in this stub, where Unity's property reads and writes the system
        /// clipboard.
        /// </summary>
        public static string systemCopyBuffer = "";
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static GUISkin skin = new GUISkin();
        public static int depth;

        /// <summary>
        /// The rect and style are ignored: it is true only in the frame of an Engine.Click with
        /// this text, where Unity needs a mouse click inside the rect.
        /// </summary>
        public static bool Button(Rect r, string text, GUIStyle style) { return Engine.Button(text); }
        public static void Label(Rect r, string text, GUIStyle style) { Engine.Record("label", text); }
        public static void Box(Rect r, GUIContent content, GUIStyle style) { }
        /// <summary>
        /// It returns r unchanged and DragWindow is empty, so a window stays put, while Unity
        /// returns the rect moved by dragging.
        /// </summary>
        public static Rect Window(int id, Rect r, WindowFunction func, string title, GUIStyle style) { func(id); return r; }
        public static void DragWindow(Rect r) { }
        public static void SetNextControlName(string name) { Engine.nextName = name; }
        public static string GetNameOfFocusedControl() { return Engine.focus; }
        public static void FocusControl(string name) { Engine.focus = name; }
    }

    // Layout only places controls, and nothing is placed here, so the groups record nothing.
    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        /// <summary>
        /// This returns pos as given, where Unity returns the position the user scrolled to.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) { return pos; }
        public static void EndScrollView() { }
        public static void BeginArea(Rect r) { }
        public static void EndArea() { }
        public static void Space(float pixels) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) { Engine.Record("label", text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) { return Engine.Button(text); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] o) { return Engine.TextField(text); }
    }
}

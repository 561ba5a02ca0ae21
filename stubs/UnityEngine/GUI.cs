// Stand-in for IMGUI (GUI, GUILayout) and Gizmos: nothing is drawn; OnGUI texts are recorded per frame, buttons are clicked by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        public delegate void WindowFunction(int id);
        static List<string> drawing = new List<string>(), last = new List<string>();
        static HashSet<string> pendingClicks = new HashSet<string>(), clicks = new HashSet<string>();

        /// <summary>Every label, box, button, text field and window title drawn by OnGUI in the latest frame.</summary>
        public static IReadOnlyList<string> Record => last;
        /// <summary>The IMGUI button with this text returns true on the next frame.</summary>
        public static void ClickButton(string text) => pendingClicks.Add(text);
        internal static void NewFrame() { clicks = pendingClicks; pendingClicks = new HashSet<string>(); }
        internal static void BeginRecord() => drawing = new List<string>();
        internal static void EndRecord() => last = drawing;
        internal static void Reset() { drawing = new List<string>(); last = new List<string>(); pendingClicks.Clear(); clicks.Clear(); color = Color.white; enabled = true; }
        internal static void Add(string text) { if (!string.IsNullOrEmpty(text)) drawing.Add(text); }
        internal static bool Clicked(string text) { Add(text); return text != null && clicks.Contains(text); }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static void Label(Rect position, string text) => Add(text);
        public static void Box(Rect position, string text) => Add(text);
        public static bool Button(Rect position, string text) => Clicked(text);
        /// <summary>
        /// The text comes back unchanged because no typing reaches this stub; Unity returns the
        /// edited string.
        /// </summary>
        public static string TextField(Rect position, string text) { Add(text); return text; }
        public static bool Toggle(Rect position, bool value, string text) => Clicked(text) ? !value : value;
        /// <summary>
        /// The window function runs at once inside this call, and the rect comes back as given,
        /// whereas Unity returns it as moved by any drag.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { Add(text); func?.Invoke(id); return clientRect; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    public class GUILayout
    {
        static readonly GUILayoutOption option = new GUILayoutOption();
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Add(text);
        public static void Box(string text, params GUILayoutOption[] options) => GUI.Add(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Clicked(text);
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Add(text); return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Clicked(text) ? !value : value;
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// The position comes back as given, so scroll views never scroll; Unity returns the new
        /// scroll position.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) => option;
        public static GUILayoutOption Height(float height) => option;
        public static GUILayoutOption MinWidth(float minWidth) => option;
        public static GUILayoutOption MaxWidth(float maxWidth) => option;
        public static GUILayoutOption MinHeight(float minHeight) => option;
        public static GUILayoutOption MaxHeight(float maxHeight) => option;
        public static GUILayoutOption ExpandWidth(bool expand) => option;
        public static GUILayoutOption ExpandHeight(bool expand) => option;
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

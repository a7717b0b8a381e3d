// Stand-in of the Unity engine (UnityEngine): immediate-mode GUI recorded as text. Each control
// drawn in a frame is written to GUI.drawn, numbered by kind; input to the controls is set by the
// host for the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor = Color.white;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), onHover = new GUIStyleState();
		public RectOffset margin = new RectOffset(), padding = new RectOffset(), border = new RectOffset();
		public Vector2 contentOffset;

		public GUIStyle() { }

		/// <summary>
		/// Copies only these fields, so border, contentOffset, the hover and onHover states and the
		/// background textures stay at their defaults. Unity's copy constructor copies every
		/// setting of the other style.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			normal.textColor = other.normal.textColor;
		}

		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
	}

	public class GUISkin : Object
	{
		Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
		public GUIStyle button { get { return GetStyle("button"); } }
		public GUIStyle label { get { return GetStyle("label"); } }
		public GUIStyle box { get { return GetStyle("box"); } }
		public GUIStyle window { get { return GetStyle("window"); } }
		public GUIStyle toggle { get { return GetStyle("toggle"); } }

		// Any name gives a plain style of that name.
		public GUIStyle GetStyle(string styleName)
		{
			// Unity warns and returns its error style for a name the skin lacks. This stub instead
			// creates and keeps a new style under the lowercased name, so a mistyped name goes
			// unnoticed.
			string key = styleName.ToLowerInvariant();
			GUIStyle s;
			if (!styles.TryGetValue(key, out s)) { s = new GUIStyle(); s.name = styleName; styles[key] = s; }
			return s;
		}
	}

	public class GUIContent
	{
		public string text = string.Empty;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUILayoutOption { }

	public static class GUIUtility
	{
		public static int hotControl;
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin = new GUISkin();
		public static Color contentColor = Color.white;
		public static Color color = Color.white;
		/// <summary>
		/// No control here reads enabled, color or contentColor, so a button still reports a click
		/// while enabled is false, which a disabled control in Unity does not.
		/// </summary>
		public static bool enabled = true;

		// The controls drawn in the last frame, as text.
		public static List<string> drawn = new List<string>();
		static Dictionary<string, int> counts = new Dictionary<string, int>();
		static Dictionary<string, int> seen = new Dictionary<string, int>();

		// Input for the next frame, set by the host.
		static string clickText;
		static int clickOccurrence;
		static Dictionary<int, string> fieldInput = new Dictionary<int, string>();
		static HashSet<int> toggleInput = new HashSet<int>();
		static Dictionary<int, int> gridInput = new Dictionary<int, int>();
		static Dictionary<int, float> sliderInput = new Dictionary<int, float>();

		public static void Click(string text, int occurrence) { clickText = text; clickOccurrence = occurrence; }
		public static void Type(int field, string text) { fieldInput[field] = text; }
		public static void Toggle(int toggle) { toggleInput.Add(toggle); }
		public static void Pick(int grid, int item) { gridInput[grid] = item; }
		public static void Slide(int slider, float value) { sliderInput[slider] = value; }

		internal static void BeginFrame() { drawn.Clear(); counts.Clear(); seen.Clear(); }

		internal static void EndFrame()
		{
			clickText = null;
			fieldInput.Clear(); toggleInput.Clear(); gridInput.Clear(); sliderInput.Clear();
		}

		internal static int Next(string kind)
		{
			int n;
			counts.TryGetValue(kind, out n);
			counts[kind] = n + 1;
			return n;
		}

		internal static void Record(string line) { drawn.Add(line); }

		internal static bool DoButton(string text)
		{
			int n = Next("button");
			Record("button#" + n + " [" + text + "]");
			if (clickText == null || text != clickText) return false;
			int k;
			seen.TryGetValue(text, out k);
			seen[text] = k + 1;
			return k + 1 == clickOccurrence;
		}

		internal static string DoField(string kind, string text)
		{
			int n = Next("field");
			string input;
			if (fieldInput.TryGetValue(n, out input)) text = input;
			Record(kind + "#" + n + " \"" + text + "\"");
			return text;
		}

		internal static bool DoToggle(bool value, string text)
		{
			int n = Next("toggle");
			if (toggleInput.Contains(n)) value = !value;
			Record("toggle#" + n + " [" + (value ? "x" : " ") + "] " + text);
			return value;
		}

		internal static int DoGrid(int selected, GUIContent[] items)
		{
			int n = Next("grid");
			int pick;
			if (gridInput.TryGetValue(n, out pick)) selected = pick;
			string[] texts = new string[items.Length];
			for (int i = 0; i < items.Length; i++) texts[i] = i + ":" + items[i].text;
			Record("grid#" + n + " {" + string.Join(", ", texts) + "} selected " + selected);
			return selected;
		}

		internal static float DoSlider(float value, float min, float max)
		{
			int n = Next("slider");
			float input;
			if (sliderInput.TryGetValue(n, out input)) value = Mathf.Clamp(input, min, max);
			Record("slider#" + n + " " + Mathf.Fmt(value) + " (" + Mathf.Fmt(min) + ".." + Mathf.Fmt(max) + ")");
			return value;
		}


		/// <summary>
		/// The window function runs at once, inside the caller's pass, and the rect comes back
		/// unchanged. Unity draws windows after the rest of the GUI and returns the position the
		/// user may have dragged it to.
		/// </summary>
		public static Rect Window(int id, Rect rect, WindowFunction func, string title, GUIStyle style)
		{
			Record("window \"" + title + "\"");
			func(id);
			Record("end window");
			return rect;
		}

		public static Rect Window(int id, Rect rect, WindowFunction func, string title) { return Window(id, rect, func, title, skin.window); }
		public static void Label(Rect r, string text) { Record("label \"" + text + "\""); }
		public static void Label(Rect r, string text, GUIStyle style) { Label(r, text); }
		public static bool Button(Rect r, string text) { return DoButton(text); }
		public static bool Button(Rect r, string text, GUIStyle style) { return DoButton(text); }
		public static float HorizontalSlider(Rect r, float value, float min, float max) { return DoSlider(value, min, max); }
	}

	public static class GUILayout
	{
		/// <summary>
		/// These options carry no value and every control ignores them, unlike Unity, where they
		/// size the laid-out control.
		/// </summary>
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool e) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] o) { GUI.Record("label \"" + text + "\""); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) { Label(text); }
		public static void Box(string text, params GUILayoutOption[] o) { GUI.Record("box \"" + text + "\""); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] o) { Box(text); }
		public static void Box(Texture t, GUIStyle style, params GUILayoutOption[] o) { Box(t == null ? string.Empty : "<image " + t.width + "x" + t.height + ">"); }

		public static bool Button(string text, params GUILayoutOption[] o) { return GUI.DoButton(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) { return GUI.DoButton(text); }
		public static bool Button(GUIContent c, params GUILayoutOption[] o) { return GUI.DoButton(c.text); }
		public static bool Button(GUIContent c, GUIStyle style, params GUILayoutOption[] o) { return GUI.DoButton(c.text); }

		public static string TextField(string text, params GUILayoutOption[] o) { return GUI.DoField("field", text); }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] o) { return GUI.DoField("field", text); }
		public static string TextArea(string text, params GUILayoutOption[] o) { return GUI.DoField("area", text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] o) { return GUI.DoToggle(value, text); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] o) { return GUI.DoToggle(value, text); }
		public static int SelectionGrid(int selected, GUIContent[] items, int columns, GUIStyle style, params GUILayoutOption[] o) { return GUI.DoGrid(selected, items); }
		public static int SelectionGrid(int selected, GUIContent[] items, int columns, params GUILayoutOption[] o) { return GUI.DoGrid(selected, items); }
		public static float HorizontalSlider(float value, float min, float max, params GUILayoutOption[] o) { return GUI.DoSlider(value, min, max); }

		/// <summary>
		/// Layout groups, areas and spacing do nothing and record nothing, so drawn lists controls
		/// flat in call order with no nesting, whereas Unity arranges controls by these groups.
		/// </summary>
		public static void BeginHorizontal(params GUILayoutOption[] o) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] o) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] o) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] o) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect r) { }
		public static void BeginArea(Rect r, string text) { }
		public static void BeginArea(Rect r, string text, GUIStyle style) { }
		public static void EndArea() { }
		/// <summary>
		/// The scroll position is returned as given, whereas Unity returns it moved by the user's
		/// scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) { return pos; }
		public static Vector2 BeginScrollView(Vector2 pos, GUIStyle style, params GUILayoutOption[] o) { return pos; }
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
	}
}

// Stand-in for the Unity engine's immediate-mode GUI: what OnGUI draws in a frame is recorded as
// "the screen"; GUI.Button returns true once when the host has clicked a button with that text
// (or texture name). Gizmos draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIStyle
	{
		public Font font;
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle(), button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle();
	}

	public static class GUI
	{
		private static List<string> drawing = new List<string>();
		private static List<string> shown = new List<string>();
		private static string click;
		private static string nextName = "";
		private static readonly Dictionary<string, string> typed = new Dictionary<string, string>();
		private static readonly GUISkin defaultSkin = new GUISkin();
		private static GUISkin current = defaultSkin;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color backgroundColor = Color.white, color = Color.white, contentColor = Color.white;

		public static GUISkin skin { get { return current; } set { current = value ?? defaultSkin; } }

		// Host side: click the button with this text on the next frame; what the last frame showed.
		public static void Click(string text) { click = text; }
		public static bool ClickPending { get { return click != null; } }
		public static void CancelClick() { click = null; }
		public static void Type(string field, string text) { typed[field] = text; }
		public static List<string> Screen { get { return new List<string>(shown); } }

		internal static void BeginFrame() { drawing = new List<string>(); matrix = Matrix4x4.identity; }
		internal static void EndFrame() { shown = drawing; }
		internal static void Reset() { drawing.Clear(); shown.Clear(); click = null; typed.Clear(); current = defaultSkin; }

		private static string Name(Texture t) { return t == null ? "(no image)" : t.name; }
		private static bool Pressed(string text)
		{
			if (click == null || click != text) return false;
			click = null;
			return true;
		}

		public static bool Button(Rect r, string text) { drawing.Add("[" + text + "]"); return Pressed(text); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, text); }
		public static bool Button(Rect r, Texture image) { drawing.Add("[image " + Name(image) + "]"); return Pressed(Name(image)); }
		public static void Label(Rect r, string text) { drawing.Add(text); }
		public static void Label(Rect r, string text, GUIStyle style) { Label(r, text); }
		public static void Box(Rect r, string text) { drawing.Add("| " + text.Replace("\n", "\n| ")); }
		public static void SetNextControlName(string name) { nextName = name; }
		// A text field takes what the host typed into the field of that name.
		public static string TextField(Rect r, string text)
		{
			string name = nextName, input;
			nextName = "";
			if (typed.TryGetValue(name, out input)) { typed.Remove(name); text = input; }
			drawing.Add("[" + name + ": " + text + "]");
			return text;
		}
		public static string PasswordField(Rect r, string text, char mask)
		{
			string name = nextName, input;
			nextName = "";
			if (typed.TryGetValue(name, out input)) { typed.Remove(name); text = input; }
			drawing.Add("[" + name + ": " + new string(mask, text.Length) + "]");
			return text;
		}
		public static void DrawTexture(Rect r, Texture image) { drawing.Add("(image " + Name(image) + ")"); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 a, Vector3 b) { }
	}
}

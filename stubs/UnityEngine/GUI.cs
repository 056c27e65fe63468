// Stand-in for the Unity 4 engine's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIStyleState, GUIContent,
// RectOffset). Nothing is drawn: each frame's boxes, labels and buttons are recorded for the host to show,
// and GUI.Button answers true when the host's click falls in its rect.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public struct Drawn
		{
			public string kind, text;
			public Rect rect;
		}

		static List<Drawn> drawing = new List<Drawn>();
		static Vector2? click, pendingClick;

		public static GUISkin skin { get; private set; } = new GUISkin();

		/// <summary>What OnGUI drew in the last frame.</summary>
		public static List<Drawn> drawn { get; private set; } = new List<Drawn>();

		/// <summary>The host's click, in GUI coordinates (top-left origin), answered in the next OnGUI pass.</summary>
		public static void Click(Vector2 point) { pendingClick = point; }

		internal static void Reset()
		{
			skin = new GUISkin();
			drawn = new List<Drawn>();
			drawing.Clear();
			click = pendingClick = null;
		}

		internal static void BeginFrame()
		{
			drawing = new List<Drawn>();
			click = pendingClick;
			pendingClick = null;
		}

		internal static void EndFrame()
		{
			drawn = drawing;
			click = null;
		}

		static void Record(string kind, Rect rect, string text) { drawing.Add(new Drawn { kind = kind, rect = rect, text = text }); }

		public static void Box(Rect position, GUIContent content, GUIStyle style) { Record("box", position, content.text); }

		public static void Box(Rect position, string text, GUIStyle style) { Record("box", position, text); }

		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Record("button", position, text);
			return click.HasValue && position.Contains(click.Value);
		}
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public RectOffset padding = new RectOffset(0, 0, 0, 0);
		public bool wordWrap;
	}

	public sealed class GUIStyleState
	{
		public Color textColor;
		public Texture2D background;
	}

	public sealed class GUIContent
	{
		public string text = string.Empty;

		public static GUIContent none { get { return new GUIContent(); } }
	}

	public sealed class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}
}

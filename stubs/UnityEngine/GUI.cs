// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn; each OnGUI pass keeps what
// it would have drawn (rect, text, texture) in GUI.drawn, so that the host can read it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { Repaint, keyDown }

	public class Event
	{
		public static Event current;
		public EventType type;
		public KeyCode keyCode;
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string styleName) => customStyles.FirstOrDefault(s => s.name == styleName) ?? new GUIStyle();
	}

	public static class GUI
	{
		public struct Drawn
		{
			public Rect rect;
			public string text;
			public Texture texture;
		}

		/// <summary>What the last OnGUI pass drew.</summary>
		public static readonly List<Drawn> drawn = new List<Drawn>();
		public static GUISkin skin = new GUISkin();
		public static void Label(Rect position, string text, GUIStyle style = null) => drawn.Add(new Drawn { rect = position, text = text });
		public static void DrawTexture(Rect position, Texture image) => drawn.Add(new Drawn { rect = position, texture = image });
	}

	public static class GUILayout
	{
		static Rect area;
		public static void BeginArea(Rect screenRect, GUIStyle style) => area = screenRect;
		public static void EndArea() { }
		public static void Label(string text, GUIStyle style = null) => GUI.Label(area, text, style);
	}
}

// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUIStyle, GUISkin); taps hit controls, drawn texts are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public Font font;
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle textField = new GUIStyle();
	}

	public class GUI
	{
		static GUISkin s_Skin;
		static bool s_Used;
		static bool s_HasFocus, s_FocusDrawn;
		static Rect s_Focus;

		// For the Player: the texts of the labels, buttons and text fields drawn in this frame.
		public static List<string> FrameTexts = new List<string>();

		// For the Player: when set, replaces the text of the focused text field (the first one drawn if none
		// was tapped) on the next OnGUI, then clears.
		public static string TypedText;

		public static GUISkin skin
		{
			get { return s_Skin ?? (s_Skin = new GUISkin { name = "GameSkin" }); }
			set { s_Skin = value; }
		}

		internal static void BeginFrame()
		{
			FrameTexts.Clear();
			s_Used = false;
			// A focused field that was not drawn in the last frame has gone.
			s_HasFocus &= s_FocusDrawn;
			s_FocusDrawn = false;
		}

		// A touch that begins (or a mouse press) inside the rect this frame; GUI y runs top-down.
		static bool Pressed(Rect position)
		{
			if (s_Used)
				return false;
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if (t.phase == TouchPhase.Began && position.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
					return s_Used = true;
			}
			Vector3 m = Input.mousePosition;
			if (Input.GetMouseButtonDown(0) && position.Contains(new Vector2(m.x, Screen.height - m.y)))
				return s_Used = true;
			return false;
		}

		public static void Label(Rect position, string text) { FrameTexts.Add(text); }

		public static bool Button(Rect position, string text)
		{
			FrameTexts.Add(text);
			return Pressed(position);
		}

		public static string TextField(Rect position, string text) { return TextField(position, text, -1); }

		public static string TextField(Rect position, string text, int maxLength)
		{
			if (Pressed(position))
			{
				s_Focus = position;
				s_HasFocus = true;
			}
			if (TypedText != null && (!s_HasFocus || s_Focus == position))
			{
				text = maxLength >= 0 && TypedText.Length > maxLength ? TypedText.Substring(0, maxLength) : TypedText;
				TypedText = null;
				s_Focus = position;
				s_HasFocus = true;
			}
			s_FocusDrawn |= s_HasFocus && s_Focus == position;
			FrameTexts.Add(text);
			return text;
		}
	}
}

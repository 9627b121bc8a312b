// Stand-in for the Unity engine: Input (touches, keys, buttons, axes, mouse), Touch, TouchPhase, KeyCode, AndroidInput.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		internal int m_FingerId, m_TapCount;
		internal Vector2 m_Position, m_DeltaPosition;
		internal float m_TimeDelta;
		internal TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_DeltaPosition; } }
		public float deltaTime { get { return m_TimeDelta; } }
		public int tapCount { get { return m_TapCount; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	/// <summary>
	/// Only a subset of Unity's KeyCode members is declared here.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
		JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}

	public sealed class Input
	{
		static readonly List<Touch> s_Touches = new List<Touch>();
		// Keys by their Unity name ("escape", "joystick button 0"); buttons as "#" + name.
		static readonly HashSet<string> s_Held = new HashSet<string>(), s_Down = new HashSet<string>(),
			s_Up = new HashSet<string>(), s_ReleaseAtEnd = new HashSet<string>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3 s_MousePosition;
		static bool s_MouseHeld, s_MouseDown, s_MouseUp;

		public static int touchCount { get { return s_Touches.Count; } }

		public static Touch[] touches { get { return s_Touches.ToArray(); } }

		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		/// <summary>
		/// Only button 0 can report a press in this stub, whereas Unity also reports buttons 1 and
		/// 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(KeyName(key)); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(KeyName(key)); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(KeyName(key)); }
		/// <summary>
		/// An unknown key name just gives false in this stub, whereas Unity throws an
		/// ArgumentException.
		/// </summary>
		public static bool GetKey(string name) { return s_Held.Contains(name); }
		public static bool GetKeyDown(string name) { return s_Down.Contains(name); }
		public static bool GetKeyUp(string name) { return s_Up.Contains(name); }

		/// <summary>
		/// A button that was never set gives false in this stub, whereas Unity throws an
		/// ArgumentException for a button that is not set up in its input manager.
		/// </summary>
		public static bool GetButton(string buttonName) { return s_Held.Contains("#" + buttonName); }
		public static bool GetButtonDown(string buttonName) { return s_Down.Contains("#" + buttonName); }
		public static bool GetButtonUp(string buttonName) { return s_Up.Contains("#" + buttonName); }

		public static float GetAxis(string axisName)
		{
			float v;
			// An axis that was never set gives 0 in this stub, whereas Unity throws an
			// ArgumentException for an axis that is not set up in its input manager.
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// Unity's key names: "escape", "left shift", "up", "joystick button 0", "a", "0", "mouse 0".
		internal static string KeyName(KeyCode key)
		{
			string s = key.ToString();
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
				return s.Substring(5);
			if (key >= KeyCode.UpArrow && key <= KeyCode.LeftArrow)
				return s.Substring(0, s.Length - 5).ToLowerInvariant();
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0 && (char.IsUpper(s[i]) || (char.IsDigit(s[i]) && !char.IsDigit(s[i - 1]))))
					b.Append(' ');
				b.Append(char.ToLowerInvariant(s[i]));
			}
			return b.ToString();
		}

		// For the Player and tests: a key pressed this frame, released at the end of it.
		public static void PressKey(KeyCode key) { Press(KeyName(key)); }

		// A key held down (true) until released (false).
		public static void SetKey(KeyCode key, bool held) { Hold(KeyName(key), held); }

		public static void PressButton(string buttonName) { Press("#" + buttonName); }

		public static void SetButton(string buttonName, bool held) { Hold("#" + buttonName, held); }

		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		public static void SetMouse(Vector3 position, bool down)
		{
			s_MousePosition = position;
			s_MouseDown = down && !s_MouseHeld;
			s_MouseUp = !down && s_MouseHeld;
			s_MouseHeld = down;
		}

		// Adds or updates the touch of that finger; Ended/Canceled touches go after the frame.
		public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
		{
			int i = s_Touches.FindIndex(t => t.m_FingerId == fingerId);
			Touch touch = i >= 0 ? s_Touches[i] : new Touch { m_FingerId = fingerId, m_Position = position, m_TapCount = 1 };
			touch.m_DeltaPosition = position - touch.m_Position;
			touch.m_TimeDelta = i >= 0 ? Time.deltaTime : 0f;
			touch.m_Position = position;
			touch.m_Phase = phase;
			if (i >= 0)
				s_Touches[i] = touch;
			else
				s_Touches.Add(touch);
		}

		static void Press(string name)
		{
			s_Down.Add(name);
			s_Held.Add(name);
			s_ReleaseAtEnd.Add(name);
		}

		static void Hold(string name, bool held)
		{
			if (held && s_Held.Add(name))
				s_Down.Add(name);
			else if (!held && s_Held.Remove(name))
				s_Up.Add(name);
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			foreach (string name in s_ReleaseAtEnd)
				if (s_Held.Remove(name))
					s_Up.Add(name);
			s_ReleaseAtEnd.Clear();
			s_MouseDown = s_MouseUp = false;
			s_Touches.RemoveAll(t => t.m_Phase == TouchPhase.Ended || t.m_Phase == TouchPhase.Canceled);
			for (int i = 0; i < s_Touches.Count; i++)
			{
				Touch t = s_Touches[i];
				t.m_Phase = TouchPhase.Stationary;
				t.m_DeltaPosition = Vector2.zero;
				s_Touches[i] = t;
			}
		}

		// Tests: no touch, key, axis or mouse state left.
		internal static void Reset()
		{
			s_Touches.Clear();
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_ReleaseAtEnd.Clear();
			s_Axes.Clear();
			s_MousePosition = Vector3.zero;
			s_MouseHeld = s_MouseDown = s_MouseUp = false;
		}
	}

	// No secondary touchpad on this device.
	public sealed class AndroidInput
	{
		public static bool secondaryTouchEnabled { get { return false; } }
		public static int touchCountSecondary { get { return 0; } }
		public static int secondaryTouchWidth { get { return 0; } }
		public static int secondaryTouchHeight { get { return 0; } }

		public static Touch GetSecondaryTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
	}
}

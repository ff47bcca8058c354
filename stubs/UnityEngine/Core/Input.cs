// Stand-in for UnityEngine.Input, Touch, TouchPhase and TouchScreenKeyboard (never shown). The host sets
// the mouse and touches between frames; each frame sees a fixed snapshot. Down/Up are true for exactly the
// one frame after the change; a touch not updated goes Stationary; an Ended/Canceled touch is seen for one
// frame, then removed. On Android/iPhone the first touch also moves the mouse and its left button.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		internal static Vector3 s_MousePosition;
		static readonly bool[] s_Held = new bool[3], s_PendingDown = new bool[3], s_PendingUp = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
		static List<Touch> s_Touches = new List<Touch>();
		static readonly List<Touch> s_Updates = new List<Touch>();

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && (s_Held[button] || s_Down[button]); }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_Down[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_Up[button]; }

		// Fire1 = left button, Fire2 = right, Fire3 = middle.
		static int Button(string name) { return name == "Fire1" ? 0 : name == "Fire2" ? 1 : name == "Fire3" ? 2 : -1; }
		public static bool GetButton(string buttonName) { return GetMouseButton(Button(buttonName)); }
		public static bool GetButtonDown(string buttonName) { return GetMouseButtonDown(Button(buttonName)); }

		public static Touch[] touches { get { return s_Touches.ToArray(); } }

		internal static void SetMouseButton(int b, bool down)
		{
			if (b < 0 || b > 2 || s_Held[b] == down) return;
			s_Held[b] = down;
			if (down) s_PendingDown[b] = true; else s_PendingUp[b] = true;
		}

		internal static void SetTouch(int fingerId, TouchPhase phase, Vector2 pos)
		{
			var n = new Touch { fingerId = fingerId, phase = phase, position = pos };
			int i = s_Updates.FindIndex(t => t.fingerId == fingerId);
			if (i < 0) { s_Updates.Add(n); return; }
			// A finger that began since the last frame still begins in it, wherever it moved to.
			if (s_Updates[i].phase == TouchPhase.Began && (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)) n.phase = TouchPhase.Began;
			s_Updates[i] = n;
		}

		internal static void NextFrame()
		{
			for (int b = 0; b < 3; b++)
			{
				s_Down[b] = s_PendingDown[b]; s_Up[b] = s_PendingUp[b];
				s_PendingDown[b] = s_PendingUp[b] = false;
			}
			var next = new List<Touch>();
			foreach (Touch t in s_Touches)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled || s_Updates.Exists(u => u.fingerId == t.fingerId)) continue;
				Touch s = t;
				s.phase = TouchPhase.Stationary;
				next.Add(s);
			}
			foreach (Touch u in s_Updates)
			{
				int i = next.FindIndex(t => t.fingerId == u.fingerId);
				if (i >= 0) next[i] = u; else next.Add(u);
			}
			s_Updates.Clear();
			s_Touches = next;
			// On a touch device the mouse follows the first touch (Unity's simulateMouseWithTouches).
			RuntimePlatform p = Application.platform;
			if (next.Count == 0 || (p != RuntimePlatform.Android && p != RuntimePlatform.IPhonePlayer)) return;
			s_MousePosition = next[0].position;
			if (next[0].phase == TouchPhase.Began) s_Down[0] = s_Held[0] = true;
			else if (next[0].phase == TouchPhase.Ended || next[0].phase == TouchPhase.Canceled) { s_Up[0] = true; s_Held[0] = false; }
		}
	}

	public sealed class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
	}
}

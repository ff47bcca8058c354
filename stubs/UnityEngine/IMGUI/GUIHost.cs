// Engine stand-in: the host's IMGUI part of EngineHost (the OnGUI passes of a frame, queued button clicks and typed text).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<string> s_GuiClicks = new List<string>();
		static readonly List<KeyValuePair<Vector2, string>> s_GuiTexts = new List<KeyValuePair<Vector2, string>>();
		static bool s_QueuePass;
		static Vector2 s_LastGuiMouse;

		// The next GUI/GUILayout button with this label reports a click, once.
		public static void QueueGuiClick(string label) { s_GuiClicks.Add(label ?? ""); }
		// The next GUI/GUILayout text field whose rect holds (x, y) (IMGUI coordinates: origin top left) returns text, once.
		public static void QueueGuiText(float x, float y, string text) { s_GuiTexts.Add(new KeyValuePair<Vector2, string>(new Vector2(x, y), text ?? "")); }

		internal static bool TakeGuiClick(string label)
		{
			return s_QueuePass && s_GuiClicks.Remove(label ?? "");
		}
		internal static bool TakeGuiText(Rect screenRect, Rect clip, out string text)
		{
			text = null;
			if (!s_QueuePass) return false;
			int i = s_GuiTexts.FindIndex(p => screenRect.Contains(p.Key) && clip.Contains(p.Key));
			if (i < 0) return false;
			text = s_GuiTexts[i].Value;
			s_GuiTexts.RemoveAt(i);
			return true;
		}

		// Start of one behaviour's OnGUI call (core may call it before each one; otherwise the state
		// is reset once per pass): GUI.enabled/color, control id counters, the implicit layout group.
		internal static void BeginOnGUI()
		{
			GUI.ResetState();
			GUIUtility.ResetIDs();
			GUILayoutUtility.BeginOnGUI();
		}

		// One frame of OnGUI: Layout, then the mouse events of this frame (down, drag, up, from Input),
		// a synthetic mouse-up for queued clicks/text when there was none and no button is held, then Repaint.
		internal static void RunGUIPasses(Action callAllOnGUI)
		{
			Vector3 m = Input.mousePosition;
			Vector2 mouse = new Vector2(m.x, Screen.height - m.y), delta = mouse - s_LastGuiMouse;
			s_LastGuiMouse = mouse;
			bool held = false, upPass = false;
			Pass(new Event(EventType.Layout, mouse), callAllOnGUI);
			GUILayoutUtility.EndLayoutPass();
			for (int b = 0; b < 3; b++)
			{
				if (Input.GetMouseButtonDown(b)) Pass(new Event(EventType.MouseDown, mouse), callAllOnGUI);
				held |= Input.GetMouseButton(b);
			}
			for (int b = 0; b < 3; b++)
				if (Input.GetMouseButton(b) && !Input.GetMouseButtonDown(b) && delta != Vector2.zero)
				{
					Pass(new Event(EventType.MouseDrag, mouse), callAllOnGUI);
					break;
				}
			for (int b = 0; b < 3; b++)
				if (Input.GetMouseButtonUp(b)) { Pass(new Event(EventType.MouseUp, mouse), callAllOnGUI); upPass = true; }
			if (!upPass && !held && (s_GuiClicks.Count > 0 || s_GuiTexts.Count > 0))
				Pass(new Event(EventType.MouseUp, new Vector2(-1e6f, -1e6f)), callAllOnGUI);
			Pass(new Event(EventType.Repaint, mouse), callAllOnGUI);
			Event.current = null;
		}

		static void Pass(Event e, Action callAllOnGUI)
		{
			Event.current = e;
			s_QueuePass = e.type == EventType.MouseUp;
			GUILayoutUtility.BeginPass(e.type == EventType.Layout);
			BeginOnGUI();
			try { callAllOnGUI(); }
			finally
			{
				s_QueuePass = false;
				// A released mouse leaves no control hot (one released outside its control keeps it otherwise).
				if (e.rawType == EventType.MouseUp) GUIUtility.hotControl = 0;
				GUI.ResetState();
			}
		}
	}
}

// Engine stand-in: the host's IMGUI part of EngineHost (the OnGUI passes of a frame, queued button clicks and typed text).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<string> s_GuiClicks = new List<string>();
		static readonly List<KeyValuePair<Vector2, string>> s_GuiTexts = new List<KeyValuePair<Vector2, string>>();
		static bool s_QueuePass;
		static Vector2 s_LastGuiMouse;

		// The next GUI/GUILayout button (or toggle) with this label reports a click, once.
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

		// What the inspector's wiring of an event does (Unity's editor-only UnityEventTools): call
		// target.methodName with the event's own arguments, or with no argument, or with this fixed
		// argument (int, float, string, bool or Object). Instantiate copies it with the target remapped.
		public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName, object argument = null)
		{
			PersistentCall c = new PersistentCall { target = target, methodName = methodName };
			if (argument == null) c.mode = PersistentListenerMode.EventDefined;
			else if (argument is int) { c.mode = PersistentListenerMode.Int; c.intArgument = (int)argument; }
			else if (argument is float) { c.mode = PersistentListenerMode.Float; c.floatArgument = (float)argument; }
			else if (argument is string) { c.mode = PersistentListenerMode.String; c.stringArgument = (string)argument; }
			else if (argument is bool) { c.mode = PersistentListenerMode.Bool; c.boolArgument = (bool)argument; }
			else { c.mode = PersistentListenerMode.Object; c.objectArgument = (Object)argument; }
			if (argument == null && target != null && !HasMethodFor(unityEvent, target, methodName)) c.mode = PersistentListenerMode.Void;
			unityEvent.AddPersistentCall(c);
		}
		static bool HasMethodFor(UnityEventBase ev, Object target, string name)
		{
			Type[] args = ev.GetType().BaseType.IsGenericType ? ev.GetType().BaseType.GetGenericArguments() : ev.GetType().IsGenericType ? ev.GetType().GetGenericArguments() : Type.EmptyTypes;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
				if (t.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, args, null) != null)
					return true;
			return false;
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
			Pass(new Event(EventType.Layout, mouse, 0, Vector2.zero), callAllOnGUI);
			GUILayoutUtility.EndLayoutPass();
			for (int b = 0; b < 3; b++)
			{
				if (Input.GetMouseButtonDown(b)) Pass(new Event(EventType.MouseDown, mouse, b, Vector2.zero), callAllOnGUI);
				held |= Input.GetMouseButton(b);
			}
			for (int b = 0; b < 3; b++)
				if (Input.GetMouseButton(b) && !Input.GetMouseButtonDown(b) && delta != Vector2.zero)
				{
					Pass(new Event(EventType.MouseDrag, mouse, b, delta), callAllOnGUI);
					break;
				}
			for (int b = 0; b < 3; b++)
				if (Input.GetMouseButtonUp(b)) { Pass(new Event(EventType.MouseUp, mouse, b, Vector2.zero), callAllOnGUI); upPass = true; }
			if (!upPass && !held && (s_GuiClicks.Count > 0 || s_GuiTexts.Count > 0))
				Pass(new Event(EventType.MouseUp, new Vector2(-1e6f, -1e6f), 0, Vector2.zero), callAllOnGUI);
			Pass(new Event(EventType.Repaint, mouse, 0, Vector2.zero), callAllOnGUI);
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

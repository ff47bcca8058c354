// Engine stand-in: UnityEngine IMGUI (GUI, GUIUtility, Event, GUIContent, GUIStyle, GUISkin): real events and hot controls, no drawing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Routes IMGUI mouse events to controls by id without drawing anything. GUIUtility hashes each
	/// control's hint and use count into an id, and Event.GetTypeForControl hides mouse and key
	/// events from controls that are not hot or focused. Buttons and text fields also take clicks
	/// and text queued through EngineHost, and PushClip and PopClip keep the group offset and clip
	/// rect. EventType here lacks Unity's ScrollWheel and drag-and-drop types.
	/// </summary>
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Ignore = 11, Used = 12
	}
	public enum FocusType { Keyboard, Passive }
	/// <summary>
	/// Only MiddleCenter is defined here, while Unity's TextAnchor has nine anchors, from UpperLeft
	/// to LowerRight.
	/// </summary>
	public enum TextAnchor { MiddleCenter }

	public sealed class Event
	{
		public static Event current { get; set; }
		EventType m_RawType;
		internal Vector2 rawMouse; // screen point, IMGUI orientation (origin top left)
		internal Event(EventType t, Vector2 mouse) { type = m_RawType = t; rawMouse = mouse; }
		public EventType type { get; set; }
		public EventType rawType { get { return m_RawType; } }
		// In the current group's coordinates, as Unity gives it inside BeginGroup/BeginArea/scroll views.
		public Vector2 mousePosition { get { return rawMouse - GUI.s_Offset; } set { rawMouse = value + GUI.s_Offset; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public void Use() { type = EventType.Used; }
		// While a control is hot, mouse events are only for it (and key events for the keyboard control).
		public EventType GetTypeForControl(int controlID)
		{
			if (GUIUtility.hotControl == 0) return type;
			if (isMouse) return GUI.enabled && GUIUtility.hotControl == controlID ? type : EventType.Ignore;
			if (isKey) return GUI.enabled && GUIUtility.keyboardControl == controlID ? type : EventType.Ignore;
			return type;
		}
	}

	public class GUIUtility
	{
		static readonly Dictionary<int, int> s_HintUses = new Dictionary<int, int>();
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
		// Ids come from the hint and how many times the hint was used so far in this OnGUI call, so
		// a control keeps its id from frame to frame (GoodButton passes its rect's hash as the hint).
		public static int GetControlID(int hint, FocusType focus)
		{
			int n;
			s_HintUses.TryGetValue(hint, out n);
			s_HintUses[hint] = n + 1;
			int id = unchecked(hint * 486187739 + n * 16777619 + 7) & 0x7fffffff;
			return id == 0 ? 1 : id;
		}
		public static int GetControlID(int hint, FocusType focus, Rect position) { return GetControlID(hint, focus); }
		internal static void ResetIDs() { s_HintUses.Clear(); }
	}

	public class GUI
	{
		const int k_Button = 0x42544e, k_Text = 0x545846, k_Slider = 0x534c44;
		static GUISkin s_Skin, s_Default;
		static readonly List<KeyValuePair<Vector2, Rect>> s_Clips = new List<KeyValuePair<Vector2, Rect>>();
		internal static Vector2 s_Offset;
		internal static Rect s_ClipRect = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);

		public static GUISkin skin
		{
			get { return !ReferenceEquals(s_Skin, null) ? s_Skin : (s_Default ?? (s_Default = new GUISkin())); }
			set { s_Skin = value; }
		}
		public static bool enabled { get; set; }
		static GUI() { ResetState(); }

		// Start of an OnGUI call: the per-script state Unity resets.
		internal static void ResetState()
		{
			enabled = true;
			s_Clips.Clear(); s_Offset = Vector2.zero; s_ClipRect = new Rect(-1e7f, -1e7f, 2e7f, 2e7f);
		}
		internal static void PushClip(Rect position, Vector2 scroll)
		{
			s_Clips.Add(new KeyValuePair<Vector2, Rect>(s_Offset, s_ClipRect));
			Rect a = ToScreen(position);
			s_ClipRect = Rect.MinMaxRect(Mathf.Max(a.xMin, s_ClipRect.xMin), Mathf.Max(a.yMin, s_ClipRect.yMin), Mathf.Min(a.xMax, s_ClipRect.xMax), Mathf.Min(a.yMax, s_ClipRect.yMax));
			s_Offset = a.position - scroll;
		}
		internal static void PopClip()
		{
			if (s_Clips.Count == 0) return;
			s_Offset = s_Clips[s_Clips.Count - 1].Key; s_ClipRect = s_Clips[s_Clips.Count - 1].Value;
			s_Clips.RemoveAt(s_Clips.Count - 1);
		}
		internal static Rect ToScreen(Rect r) { return new Rect(r.x + s_Offset.x, r.y + s_Offset.y, r.width, r.height); }
		static bool Hit(Rect r, Event e) { return ToScreen(r).Contains(e.rawMouse) && s_ClipRect.Contains(e.rawMouse); }

		/// <summary>
		/// Empty here, while Unity draws the box with the skin's box style.
		/// </summary>
		public static void Box(Rect position, string text) { }

		// True on the mouse-up inside the rect after the mouse went down inside it (the control was
		// hot in between), or once for a click the host queued for this label.
		internal static bool DoButton(Rect r, GUIContent content)
		{
			int id = GUIUtility.GetControlID(k_Button ^ r.GetHashCode(), FocusType.Passive);
			Event e = Event.current;
			if (e == null) return false;
			if (enabled && EngineHost.TakeGuiClick(content == null ? "" : content.text)) return true;
			switch (e.GetTypeForControl(id))
			{
				case EventType.MouseDown: if (enabled && Hit(r, e)) { GUIUtility.hotControl = id; e.Use(); } break;
				case EventType.MouseDrag: if (GUIUtility.hotControl == id) e.Use(); break;
				case EventType.MouseUp:
					if (GUIUtility.hotControl != id) break;
					GUIUtility.hotControl = 0; e.Use();
					return Hit(r, e);
			}
			return false;
		}

		public static string TextField(Rect position, string text, GUIStyle style) { return DoTextField(position, text, -1); }
		// No keyboard in the stand-in: the field takes focus on a click, and returns the text the host
		// queued for a point inside it.
		internal static string DoTextField(Rect r, string text, int maxLength)
		{
			int id = GUIUtility.GetControlID(k_Text ^ r.GetHashCode(), FocusType.Keyboard);
			Event e = Event.current;
			string typed;
			if (e == null) return text;
			if (enabled && EngineHost.TakeGuiText(ToScreen(r), s_ClipRect, out typed))
			{
				return maxLength >= 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
			}
			switch (e.GetTypeForControl(id))
			{
				case EventType.MouseDown: if (enabled && Hit(r, e)) { GUIUtility.hotControl = GUIUtility.keyboardControl = id; e.Use(); } break;
				case EventType.MouseUp: if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); } break;
			}
			return text;
		}

		internal static float DoSlider(Rect r, float value, float left, float right)
		{
			int id = GUIUtility.GetControlID(k_Slider ^ r.GetHashCode(), FocusType.Passive);
			Event e = Event.current;
			if (e == null) return value;
			EventType t = e.GetTypeForControl(id);
			if (t == EventType.MouseDown && enabled && Hit(r, e)) GUIUtility.hotControl = id;
			else if (t == EventType.MouseUp && GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
			if ((t == EventType.MouseDown || t == EventType.MouseDrag) && GUIUtility.hotControl == id)
			{
				value = Mathf.Lerp(left, right, Mathf.Clamp01((e.mousePosition.x - r.x) / r.width));
				e.Use();
			}
			return value;
		}
	}

	[Serializable]
	public class GUIContent
	{
		[SerializeField] string m_Text = "";
		public GUIContent(string text) { this.text = text; }
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	[Serializable]
	public sealed class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public sealed class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public float fixedWidth;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			foreach (FieldInfo f in typeof(GUIStyle).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object v = f.GetValue(other);
				GUIStyleState s = v as GUIStyleState;
				if (s != null) v = new GUIStyleState { background = s.background, textColor = s.textColor };
				f.SetValue(this, v);
			}
		}
		internal GUIStyle(string name) { this.name = name; }
		public static GUIStyle none { get { return new GUIStyle(); } }

		/// <summary>
		/// Empty here, while Unity renders the style's background and content.
		/// </summary>
		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
		// No glyph metrics: 7 px a character, 20 px high (the stand-in's line height).
		public Vector2 CalcSize(GUIContent content)
		{
			string t = content == null ? "" : content.text;
			return new Vector2(fixedWidth > 0f ? fixedWidth : 7f * t.Length, 20f);
		}
	}

	[Serializable]
	public sealed class GUISettings
	{
		public Color cursorColor = Color.white, selectionColor = new Color(0.5f, 0.5f, 1f, 1f);
	}

	[Serializable]
	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle("box"), button = new GUIStyle("button"), toggle = new GUIStyle("toggle"),
			label = new GUIStyle("label"), textField = new GUIStyle("textfield"), textArea = new GUIStyle("textarea"),
			window = new GUIStyle("window"), horizontalSlider = new GUIStyle("horizontalslider"),
			horizontalSliderThumb = new GUIStyle("horizontalsliderthumb"), verticalSlider = new GUIStyle("verticalslider"),
			verticalSliderThumb = new GUIStyle("verticalsliderthumb"), horizontalScrollbar = new GUIStyle("horizontalscrollbar"),
			horizontalScrollbarThumb = new GUIStyle("horizontalscrollbarthumb"), horizontalScrollbarLeftButton = new GUIStyle("horizontalscrollbarleftbutton"),
			horizontalScrollbarRightButton = new GUIStyle("horizontalscrollbarrightbutton"), verticalScrollbar = new GUIStyle("verticalscrollbar"),
			verticalScrollbarThumb = new GUIStyle("verticalscrollbarthumb"), verticalScrollbarUpButton = new GUIStyle("verticalscrollbarupbutton"),
			verticalScrollbarDownButton = new GUIStyle("verticalscrollbardownbutton"), scrollView = new GUIStyle("scrollview");
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUISettings settings = new GUISettings();

		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb,
				verticalSlider, verticalSliderThumb, horizontalScrollbar, horizontalScrollbarThumb, horizontalScrollbarLeftButton,
				horizontalScrollbarRightButton, verticalScrollbar, verticalScrollbarThumb, verticalScrollbarUpButton, verticalScrollbarDownButton, scrollView })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}
	}
}

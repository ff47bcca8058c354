// Engine stand-in: UnityEngine IMGUI (GUI, GUIUtility, Event, GUIContent, GUIStyle, GUISkin): real events and hot controls, no drawing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7,
		Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
		DragExited = 15, ContextClick = 16
	}
	public enum FocusType { Native, Keyboard, Passive }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextClipping { Overflow, Clip }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

	public sealed class Event
	{
		public static Event current { get; set; }
		EventType m_RawType;
		internal Vector2 rawMouse; // screen point, IMGUI orientation (origin top left)
		public Event() { }
		public Event(Event other) { type = m_RawType = other.type; rawMouse = other.rawMouse; delta = other.delta; button = other.button; clickCount = other.clickCount; character = other.character; }
		internal Event(EventType t, Vector2 mouse, int button, Vector2 delta)
		{
			type = m_RawType = t; rawMouse = mouse; this.button = button; this.delta = delta;
			clickCount = t == EventType.MouseDown || t == EventType.MouseUp ? 1 : 0;
		}
		public EventType type { get; set; }
		public EventType rawType { get { return m_RawType; } }
		// In the current group's coordinates, as Unity gives it inside BeginGroup/BeginArea/scroll views.
		public Vector2 mousePosition { get { return rawMouse - GUI.s_Offset; } set { rawMouse = value + GUI.s_Offset; } }
		public Vector2 delta { get; set; }
		public int button { get; set; }
		public int clickCount { get; set; }
		public char character { get; set; }
		public string commandName { get; set; }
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
		public override string ToString() { return "Event:" + type; }
	}

	public class GUIUtility
	{
		static readonly Dictionary<int, int> s_HintUses = new Dictionary<int, int>();
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
		// Ids come from the hint and how many times the hint was used so far in this OnGUI call, so
		// a control keeps its id from frame to frame (GoodButton passes its rect's hash as the hint).
		public static int GetControlID(FocusType focus) { return GetControlID(0, focus); }
		public static int GetControlID(int hint, FocusType focus)
		{
			int n;
			s_HintUses.TryGetValue(hint, out n);
			s_HintUses[hint] = n + 1;
			int id = unchecked(hint * 486187739 + n * 16777619 + 7) & 0x7fffffff;
			return id == 0 ? 1 : id;
		}
		public static int GetControlID(int hint, FocusType focus, Rect position) { return GetControlID(hint, focus); }
		public static int GetControlID(GUIContent contents, FocusType focus) { return GetControlID(contents == null ? 0 : (contents.text ?? "").GetHashCode(), focus); }
		public static int GetControlID(GUIContent contents, FocusType focus, Rect position) { return GetControlID(contents, focus); }
		public static Vector2 GUIToScreenPoint(Vector2 guiPoint) { return guiPoint + GUI.s_Offset; }
		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return screenPoint - GUI.s_Offset; }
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
		public static bool changed { get; set; }
		public static Color color { get; set; }
		public static Color backgroundColor { get; set; }
		public static Color contentColor { get; set; }
		public static int depth { get; set; }
		public static string tooltip { get; set; }
		static GUI() { ResetState(); }

		// Start of an OnGUI call: the per-script state Unity resets.
		internal static void ResetState()
		{
			enabled = true; changed = false; color = backgroundColor = contentColor = Color.white; depth = 0;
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

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, Texture image, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, Texture image) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, Texture image, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }

		public static bool Button(Rect position, string text) { return DoButton(position, new GUIContent(text)); }
		public static bool Button(Rect position, Texture image) { return DoButton(position, new GUIContent(image)); }
		public static bool Button(Rect position, GUIContent content) { return DoButton(position, content); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, new GUIContent(text)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return DoButton(position, new GUIContent(image)); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(position, content); }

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

		public static bool Toggle(Rect position, bool value, string text) { return DoToggle(position, value, new GUIContent(text)); }
		public static bool Toggle(Rect position, bool value, Texture image) { return DoToggle(position, value, new GUIContent(image)); }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return DoToggle(position, value, content); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return DoToggle(position, value, new GUIContent(text)); }
		public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) { return DoToggle(position, value, new GUIContent(image)); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return DoToggle(position, value, content); }
		internal static bool DoToggle(Rect r, bool value, GUIContent content)
		{
			if (!DoButton(r, content)) return value;
			changed = true;
			return !value;
		}

		public static string TextField(Rect position, string text) { return DoTextField(position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength) { return DoTextField(position, text, maxLength); }
		public static string TextField(Rect position, string text, GUIStyle style) { return DoTextField(position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return DoTextField(position, text, maxLength); }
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
				changed = true;
				return maxLength >= 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
			}
			switch (e.GetTypeForControl(id))
			{
				case EventType.MouseDown: if (enabled && Hit(r, e)) { GUIUtility.hotControl = GUIUtility.keyboardControl = id; e.Use(); } break;
				case EventType.MouseUp: if (GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); } break;
			}
			return text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return DoSlider(position, value, leftValue, rightValue); }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) { return DoSlider(position, value, leftValue, rightValue); }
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
				changed = true; e.Use();
			}
			return value;
		}

		public static void BeginGroup(Rect position) { PushClip(position, Vector2.zero); }
		public static void BeginGroup(Rect position, GUIStyle style) { PushClip(position, Vector2.zero); }
		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) { PushClip(position, Vector2.zero); }
		public static void EndGroup() { PopClip(); }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { PushClip(position, scrollPosition); return scrollPosition; }
		public static void EndScrollView() { PopClip(); }
	}

	[Serializable]
	public class GUIContent
	{
		[SerializeField] string m_Text = "", m_Tooltip = "";
		[SerializeField] Texture m_Image;
		public static GUIContent none = new GUIContent("");
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { m_Image = image; }
		public GUIContent(string text, Texture image) { this.text = text; m_Image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text; m_Image = image; this.tooltip = tooltip; }
		public GUIContent(GUIContent src) { m_Text = src.m_Text; m_Image = src.m_Image; m_Tooltip = src.m_Tooltip; }
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Texture image { get { return m_Image; } set { m_Image = value; } }
		public string tooltip { get { return m_Tooltip; } set { m_Tooltip = value ?? ""; } }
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
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
			onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth, fixedHeight;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			foreach (FieldInfo f in typeof(GUIStyle).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object v = f.GetValue(other);
				GUIStyleState s = v as GUIStyleState;
				RectOffset o = v as RectOffset;
				if (s != null) v = new GUIStyleState { background = s.background, textColor = s.textColor };
				else if (o != null) v = new RectOffset(o.left, o.right, o.top, o.bottom);
				f.SetValue(this, v);
			}
		}
		internal GUIStyle(string name) { this.name = name; }
		public static GUIStyle none { get { return new GUIStyle(); } }
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
		public float lineHeight { get { return fontSize > 0 ? fontSize * 1.2f : 16f; } }

		public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
		public void Draw(Rect position, GUIContent content, int controlID) { }
		public void Draw(Rect position, GUIContent content, int controlID, bool on) { }
		// No glyph metrics: 7 px a character plus the padding, 20 px high (the stand-in's line height).
		public Vector2 CalcSize(GUIContent content)
		{
			string t = content == null ? "" : content.text;
			Texture img = content == null ? null : content.image;
			float w = 7f * t.Length + padding.horizontal + (img != null ? img.width : 0);
			float h = Mathf.Max(20f, img != null ? img.height + padding.vertical : 0f);
			return new Vector2(fixedWidth > 0f ? fixedWidth : w, fixedHeight > 0f ? fixedHeight : h);
		}
		public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
		public override string ToString() { return "GUIStyle '" + name + "'"; }
	}

	[Serializable]
	public sealed class GUISettings
	{
		public bool doubleClickSelectsWord = true, tripleClickSelectsLine = true;
		public Color cursorColor = Color.white, selectionColor = new Color(0.5f, 0.5f, 1f, 1f);
		public float cursorFlashSpeed = -1f;
	}

	[Serializable]
	public sealed class GUISkin : ScriptableObject
	{
		public Font font;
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
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null) return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}
}

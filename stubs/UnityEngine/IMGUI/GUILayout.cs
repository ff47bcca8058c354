// Engine stand-in: UnityEngine GUILayout, GUILayoutOption, GUILayoutUtility: a two-pass layout (measured in the Layout event, then reused) like Unity's.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A two-pass layout. During the Layout event, each root area or implicit group records a tree
	/// of entries and groups. EndLayoutPass measures that tree and arranges its rects. Later passes
	/// walk the same tree by cursor and hand back the stored rects. An entry whose type no longer
	/// matches is replaced by a fresh one with an empty rect.
	/// </summary>
	public sealed class GUILayoutOption
	{
		/// <summary>
		/// Only fixed width and height exist here, while Unity's options also set minimum, maximum
		/// and expand sizes.
		/// </summary>
		internal enum Type { fixedWidth, fixedHeight }
		internal readonly Type type;
		internal readonly float value;
		internal GUILayoutOption(Type type, float value) { this.type = type; this.value = value; }
	}

	// Each group stacks its entries without gaps (controls are 20 px high unless a Height option says
	// otherwise); stretching entries share the space the others leave.
	public class GUILayoutUtility
	{
		internal class Entry
		{
			public float w, h;
			public bool sw, sh;
			public Rect rect;
			public void Apply(GUILayoutOption[] options)
			{
				if (options == null) return;
				foreach (GUILayoutOption o in options)
					switch (o.type)
					{
						case GUILayoutOption.Type.fixedWidth: w = o.value; sw = false; break;
						case GUILayoutOption.Type.fixedHeight: h = o.value; sh = false; break;
					}
			}
		}
		internal sealed class Group : Entry
		{
			public bool horizontal, scroll, area;
			public float cw, ch;
			public int cursor;
			public GUILayoutOption[] options;
			public readonly List<Entry> items = new List<Entry>();
		}

		static readonly List<Group> s_Roots = new List<Group>();
		static readonly Stack<Group> s_Stack = new Stack<Group>();
		static Group s_Implicit;
		static int s_NextRoot;
		static bool s_Layout;
		static Rect s_LastRect;

		internal static void BeginPass(bool layout) { s_Layout = layout; s_NextRoot = 0; if (layout) s_Roots.Clear(); BeginOnGUI(); }
		internal static void BeginOnGUI() { s_Stack.Clear(); s_Implicit = null; }
		internal static void EndLayoutPass()
		{
			foreach (Group g in s_Roots)
			{
				Measure(g);
				if (g.area) Arrange(g, new Rect(0f, 0f, g.rect.width, g.rect.height));
				else Arrange(g, new Rect(0f, 0f, Mathf.Min(Screen.width, g.w), Mathf.Min(Screen.height, g.h)));
			}
		}

		static Group NextRoot(bool area, Rect rect)
		{
			Group g;
			if (s_Layout) { g = new Group { area = area, rect = rect }; s_Roots.Add(g); }
			else g = s_NextRoot < s_Roots.Count && s_Roots[s_NextRoot].area == area ? s_Roots[s_NextRoot++] : new Group { area = area };
			g.cursor = 0;
			return g;
		}
		static Group Current
		{
			get
			{
				if (s_Stack.Count > 0) return s_Stack.Peek();
				return s_Implicit ?? (s_Implicit = NextRoot(false, new Rect()));
			}
		}
		static Entry Next(Entry fresh)
		{
			Group g = Current;
			if (s_Layout) { g.items.Add(fresh); return fresh; }
			Entry e = g.cursor < g.items.Count ? g.items[g.cursor] : null;
			g.cursor++;
			return e != null && e.GetType() == fresh.GetType() ? e : fresh;
		}

		internal static void BeginArea(Rect screenRect)
		{
			GUI.PushClip(screenRect, Vector2.zero);
			s_Stack.Push(NextRoot(true, screenRect));
		}
		internal static void EndArea() { if (s_Stack.Count > 0) s_Stack.Pop(); GUI.PopClip(); }
		internal static Group BeginGroup(bool horizontal, bool scroll, GUILayoutOption[] options)
		{
			Group g = (Group)Next(new Group { horizontal = horizontal, scroll = scroll, options = options });
			g.cursor = 0;
			s_Stack.Push(g);
			return g;
		}
		internal static void EndGroup() { if (s_Stack.Count > 0) s_Stack.Pop(); }

		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			Vector2 size = (style ?? GUIStyle.none).CalcSize(content);
			return GetRect(size.x, size.y, style, options);
		}
		public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options)
		{
			Entry e = new Entry { w = width, h = height, sw = style == null || style.fixedWidth == 0f };
			e.Apply(options);
			e = Next(e);
			return s_LastRect = s_Layout ? new Rect(0f, 0f, 1f, 1f) : e.rect;
		}
		public static Rect GetLastRect() { return s_LastRect; }

		// Natural sizes bottom-up: a group is as big as its entries and stretches if one of them does.
		static void Measure(Group g)
		{
			float w = 0f, h = 0f;
			bool sw = false, sh = false;
			foreach (Entry e in g.items)
			{
				Group c = e as Group;
				if (c != null) Measure(c);
				if (g.horizontal) { w += e.w; h = Mathf.Max(h, e.h); } else { w = Mathf.Max(w, e.w); h += e.h; }
				sw |= e.sw; sh |= e.sh;
			}
			g.cw = w; g.ch = h;
			if (g.area) return;
			g.w = w; g.h = h; g.sw = sw || g.scroll; g.sh = sh || g.scroll;
			g.Apply(g.options);
		}
		// Rects top-down, in the coordinates of the enclosing area (a scroll view's own content space).
		static void Arrange(Group g, Rect r)
		{
			g.rect = r;
			if (g.scroll) r = new Rect(0f, 0f, Mathf.Max(r.width, g.horizontal ? g.cw : 0f), Mathf.Max(r.height, g.horizontal ? 0f : g.ch));
			float along = g.horizontal ? r.width : r.height, fixedSum = 0f;
			int stretching = 0;
			foreach (Entry e in g.items)
				if (g.horizontal ? e.sw : e.sh) stretching++; else fixedSum += g.horizontal ? e.w : e.h;
			float share = stretching > 0 ? Mathf.Max(0f, (along - fixedSum) / stretching) : 0f;
			float pos = g.horizontal ? r.x : r.y;
			foreach (Entry e in g.items)
			{
				float a = (g.horizontal ? e.sw : e.sh) ? share : (g.horizontal ? e.w : e.h);
				float c = g.horizontal ? (e.sh ? r.height : e.h) : (e.sw ? r.width : e.w);
				Rect er = g.horizontal ? new Rect(pos, r.y, a, c) : new Rect(r.x, pos, c, a);
				Group cg = e as Group;
				if (cg != null) Arrange(cg, er); else e.rect = er;
				pos += a;
			}
		}
		internal static Vector2 ClampScroll(Group g, Vector2 pos)
		{
			if (s_Layout) return pos;
			return new Vector2(Mathf.Clamp(pos.x, 0f, Mathf.Max(0f, g.cw - g.rect.width)), Mathf.Clamp(pos.y, 0f, Mathf.Max(0f, g.ch - g.rect.height)));
		}
	}

	public class GUILayout
	{
		static GUIContent C(string text) { return new GUIContent(text); }
		static Rect R(GUIContent content, GUIStyle style, GUILayoutOption[] options) { return GUILayoutUtility.GetRect(content, style, options); }

		/// <summary>
		/// Only reserves the rect, while Unity also draws the box.
		/// </summary>
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { R(C(text), style, options); }

		public static bool Button(string text, params GUILayoutOption[] options) { return Button(C(text), GUI.skin.button, options); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(C(text), style, options); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(R(content, style, options), content); }

		public static string TextField(string text, params GUILayoutOption[] options) { return TextField(text, -1, GUI.skin.textField, options); }
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoTextField(R(C(text), style, options), text, maxLength); }

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{ return HorizontalSlider(value, leftValue, rightValue, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, options); }
		/// <summary>
		/// The thumb style is ignored, and the bar is 100 by 20 unless options say otherwise. Unity
		/// sizes and draws the thumb from that style.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
		{ return GUI.DoSlider(GUILayoutUtility.GetRect(100f, 20f, slider, options), value, leftValue, rightValue); }

		public static void BeginArea(Rect screenRect) { GUILayoutUtility.BeginArea(screenRect); }
		public static void EndArea() { GUILayoutUtility.EndArea(); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(true, false, options); }
		public static void EndHorizontal() { GUILayoutUtility.EndGroup(); }
		public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, false, options); }
		public static void EndVertical() { GUILayoutUtility.EndGroup(); }

		// A scroll view: a vertical group shown through its rect, offset by the (clamped) position.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return DoScrollView(scrollPosition, options); }
		/// <summary>
		/// The scrollbar styles are ignored. No scrollbars are drawn or take room, unlike Unity's
		/// scroll view.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return DoScrollView(scrollPosition, options); }
		static Vector2 DoScrollView(Vector2 pos, GUILayoutOption[] options)
		{
			GUILayoutUtility.Group g = GUILayoutUtility.BeginGroup(false, true, options);
			pos = GUILayoutUtility.ClampScroll(g, pos);
			GUI.PushClip(g.rect, pos);
			return pos;
		}
		public static void EndScrollView() { GUILayoutUtility.EndGroup(); GUI.PopClip(); }

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height); }
	}
}

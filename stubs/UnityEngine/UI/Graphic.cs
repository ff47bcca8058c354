// Engine stand-in: uGUI graphics (Canvas, Graphic, Image, RawImage, Text with a simple best fit, Shadow); nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] RenderMode m_RenderMode;
		[SerializeField] Camera m_Camera;
		[SerializeField] float m_ScaleFactor = 1f, m_PlaneDistance = 100f;
		public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
		public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }
		public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
	}

	// Filled by the owning Text on demand (the stand-in does no glyph layout).
	public sealed class TextGenerator
	{
		internal Func<int> bestFit;
		public TextGenerator() { }
		public int fontSizeUsedForBestFit { get { return bestFit != null ? bestFit() : 0; } }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		// The nearest Canvas on this object or above it (as uGUI 4.6 caches it).
		public Canvas canvas { get { return FindCanvas(transform); } }
		internal static Canvas FindCanvas(Transform t)
		{
			for (; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null) return c; }
			return null;
		}
		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		/// <summary>
		/// These three do nothing here, while in uGUI they queue the graphic for a layout, vertex
		/// or material rebuild, so changing color, sprite or text starts no rebuild in this stub.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
	}

	public class RawImage : Graphic { }

	public class Text : Graphic
	{
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14, m_MinSize = 10, m_MaxSize = 40;
		[SerializeField] bool m_BestFit;
		[SerializeField] TextAnchor m_Alignment;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] string m_Text = "";
		[NonSerialized] TextGenerator m_Generator;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public TextGenerator cachedTextGenerator { get { return m_Generator ?? (m_Generator = new TextGenerator { bestFit = BestFitSize }); } }

		// Best fit: the largest size in [min, max] at which the text, wrapped at half an em per
		// character and 1.2 em per line, fits the rect (the stand-in has no glyph metrics).
		int BestFitSize()
		{
			if (!m_BestFit) return m_FontSize;
			Rect r = rectTransform != null ? rectTransform.rect : new Rect();
			string[] lines = m_Text.Split('\n');
			for (int size = m_MaxSize; size > m_MinSize; size--)
			{
				int perLine = Mathf.Max(1, (int)(r.width / (0.5f * size))), count = 0;
				foreach (string l in lines) count += Mathf.Max(1, (l.Length + perLine - 1) / perLine);
				if (count * size * 1.2f * m_LineSpacing <= r.height) return size;
			}
			return m_MinSize;
		}
	}

	public class Shadow : UIBehaviour
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour { }
}

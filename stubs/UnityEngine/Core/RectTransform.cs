// Stand-in for UnityEngine.RectTransform: anchors, sizeDelta and offsets (over a pivot and anchored position), with
// rect and local position computed from the parent's rect as Unity does. A root Canvas's RectTransform
// is driven by the screen: rect (-w/2,-h/2,w,h) over Canvas.scaleFactor, scaled by it. Screen Space
// Overlay puts it at the screen centre (world units = pixels), Screen Space Camera at planeDistance in
// front of its camera, scaled to the camera's view.

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(.5f, .5f), m_AnchorMax = new Vector2(.5f, .5f), m_Pivot = new Vector2(.5f, .5f);
		internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100);

		internal RectTransform() { }

		public Vector2 anchorMin { get { Sync(); return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { Sync(); return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 sizeDelta { get { Sync(); return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 offsetMin
		{
			get { Sync(); return new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y); }
			set
			{
				Vector2 d = value - offsetMin;
				m_SizeDelta -= d;
				m_AnchoredPosition += new Vector2(d.x * (1 - m_Pivot.x), d.y * (1 - m_Pivot.y));
			}
		}
		public Vector2 offsetMax
		{
			get { Sync(); return new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1 - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1 - m_Pivot.y)); }
			set
			{
				Vector2 d = value - offsetMax;
				m_SizeDelta += d;
				m_AnchoredPosition += new Vector2(d.x * m_Pivot.x, d.y * m_Pivot.y);
			}
		}

		Rect ParentRect { get { var p = m_Parent as RectTransform; return p is null ? new Rect(0, 0, 0, 0) : p.rect; } }
		public Rect rect
		{
			get
			{
				Sync();
				Rect pr = ParentRect;
				float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}
		// Where the pivot sits in the parent's space when anchoredPosition is zero.
		Vector2 AnchorReference()
		{
			Rect pr = ParentRect;
			return new Vector2(pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
				pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
		}
		internal override Vector3 GetLocalPosition()
		{
			Sync();
			Vector2 r = AnchorReference();
			return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_LocalPosition.z);
		}
		internal override void SetLocalPosition(Vector3 v)
		{
			Sync();
			Vector2 r = AnchorReference();
			m_AnchoredPosition = new Vector2(v.x - r.x, v.y - r.y);
			m_LocalPosition.z = v.z;
		}

		// A root canvas (no RectTransform parent, a Canvas not in World Space) takes the screen's size.
		internal override void Sync()
		{
			if (m_Parent is RectTransform || m_GameObject == null) return;
			Canvas c = m_GameObject.GetComponent<Canvas>();
			if (c is null || c.renderMode == RenderMode.WorldSpace) return;
			float w = Screen.width, h = Screen.height, k = c.scaleFactor > 0 ? c.scaleFactor : 1, s = k;
			m_AnchorMin = m_AnchorMax = Vector2.zero;
			m_Pivot = new Vector2(.5f, .5f);
			m_SizeDelta = new Vector2(w / k, h / k);
			Vector3 pos = new Vector3(w / 2, h / 2, 0);
			Quaternion rot = Quaternion.identity;
			Camera cam = c.renderMode == RenderMode.ScreenSpaceCamera ? c.worldCamera : null;
			if (cam != null)
			{
				float d = c.planeDistance;
				Transform ct = cam.transform;
				pos = ct.position + ct.forward * d;
				rot = ct.rotation;
				s = k * (cam.orthographic ? 2 * cam.orthographicSize : 2 * d * Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2)) / h;
			}
			Vector3 scale = new Vector3(s, s, s);
			if (!(m_Parent is null))
			{
				Vector3 l = m_Parent.lossyScale;
				pos = m_Parent.InverseTransformPoint(pos);
				rot = Quaternion.Inverse(m_Parent.rotation) * rot;
				scale = new Vector3(l.x == 0 ? 0 : s / l.x, l.y == 0 ? 0 : s / l.y, l.z == 0 ? 0 : s / l.z);
			}
			m_AnchoredPosition = new Vector2(pos.x, pos.y);
			m_LocalPosition.z = pos.z;
			m_LocalRotation = rot;
			m_LocalScale = scale;
		}
	}
}

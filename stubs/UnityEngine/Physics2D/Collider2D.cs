// Engine stand-in: UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D and PolygonCollider2D (no simulation; real shapes for OverlapPoint and bounds).
using System;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		// A collider added to an object with a sprite fits itself to the sprite, as in Unity.
		internal override void OnAddComponent()
		{
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			Sprite s = sr != null ? sr.sprite : null;
			if (s != null) offset = s.bounds.center;
			FitTo(s);
		}
		internal abstract void FitTo(Sprite sprite);
		internal abstract bool ContainsWorld(Vector2 p);
		// World-space box around the shape.
		public abstract Bounds bounds { get; }

		internal Vector2 ToLocal(Vector2 p)
		{
			Vector3 l = transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z));
			return new Vector2(l.x, l.y) - offset;
		}

		// A disabled collider, or one on an inactive object, is not in the physics world: nothing overlaps it.
		internal bool InWorld { get { return enabled && gameObject.activeInHierarchy; } }
		public bool OverlapPoint(Vector2 point) { return InWorld && ContainsWorld(point); }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 center { get { return offset; } set { offset = value; } }

		internal override void FitTo(Sprite s) { size = s != null ? (Vector2)s.bounds.size : Vector2.one; }
		internal override bool ContainsWorld(Vector2 p)
		{
			Vector2 d = ToLocal(p);
			return Mathf.Abs(d.x) <= Mathf.Abs(size.x) * 0.5f && Mathf.Abs(d.y) <= Mathf.Abs(size.y) * 0.5f;
		}
		public override Bounds bounds { get { return Renderer.TransformBounds(new Bounds(offset, size), transform.localToWorldMatrix); } }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override void FitTo(Sprite s) { radius = s != null ? Mathf.Max(s.bounds.extents.x, s.bounds.extents.y) : 0.5f; }

		// A circle stays a circle under any scale: its radius grows with the larger of the x and y scales.
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal override bool ContainsWorld(Vector2 p) { return (p - (Vector2)transform.TransformPoint(offset)).magnitude <= WorldRadius; }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.one * 2 * WorldRadius); } }
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		// Replaced whole on every change, never edited in place, so clones may share it.
		Vector2[][] m_Paths = new Vector2[0][];

		public int pathCount
		{
			get { return m_Paths.Length; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value");
				Vector2[][] p = new Vector2[value][];
				for (int i = 0; i < value; i++) p[i] = i < m_Paths.Length ? m_Paths[i] : new Vector2[0];
				m_Paths = p;
			}
		}
		public Vector2[] GetPath(int index) { return (Vector2[])m_Paths[index].Clone(); }
		public void SetPath(int index, Vector2[] points)
		{
			if (index < 0 || index >= m_Paths.Length) throw new ArgumentOutOfRangeException("index", "Path " + index + " does not exist.");
			Vector2[][] p = (Vector2[][])m_Paths.Clone();
			p[index] = (Vector2[])points.Clone();
			m_Paths = p;
		}

		// Unity's default shape: the sprite's outline (here its rectangle), or a pentagon.
		internal override void FitTo(Sprite s)
		{
			Vector2[] p;
			if (s != null)
			{
				Vector3 e = s.bounds.extents;
				p = new[] { new Vector2(-e.x, -e.y), new Vector2(e.x, -e.y), new Vector2(e.x, e.y), new Vector2(-e.x, e.y) };
			}
			else
			{
				p = new Vector2[5];
				for (int i = 0; i < 5; i++) p[i] = new Vector2(-Mathf.Sin(i * 2 * Mathf.PI / 5), Mathf.Cos(i * 2 * Mathf.PI / 5)) * 0.5f;
			}
			m_Paths = new[] { p };
		}

		// Even-odd rule over every path: disjoint paths are separate shapes, a path inside another is a hole.
		internal override bool ContainsWorld(Vector2 world)
		{
			Vector2 p = ToLocal(world);
			bool inside = false;
			foreach (Vector2[] path in m_Paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
				{
					Vector2 a = path[i], b = path[j];
					if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
				}
			return inside;
		}
		public override Bounds bounds
		{
			get
			{
				Vector2[] all = m_Paths.SelectMany(path => path).ToArray();
				Bounds b = new Bounds(all.Length > 0 ? all[0] + offset : offset, Vector3.zero);
				foreach (Vector2 p in all) b.Encapsulate(p + offset);
				return Renderer.TransformBounds(b, transform.localToWorldMatrix);
			}
		}
	}
}

// Stand-in for UnityEngine.Transform: parent/children and Unity's TRS math (local = T * R * S).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		// RectTransform computes its local position from anchors; a root canvas is driven by the screen.
		internal virtual void Sync() { }
		internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
		internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

		public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
		public Quaternion localRotation { get { Sync(); return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { Sync(); return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent is null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent is null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		// Unity's lossy scale: the diagonal of inverse(world rotation) * world rotation-scale matrix.
		public Vector3 lossyScale
		{
			get
			{
				if (m_Parent is null) return localScale;
				Quaternion r = rotation;
				return new Vector3(Vector3.Dot(TransformVector(Vector3.right), r * Vector3.right),
					Vector3.Dot(TransformVector(Vector3.up), r * Vector3.up), Vector3.Dot(TransformVector(Vector3.forward), r * Vector3.forward));
			}
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = localPosition + localRotation * Mul(localScale, position);
			return m_Parent is null ? v : m_Parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 v = m_Parent is null ? position : m_Parent.InverseTransformPoint(position);
			return Div(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
		}
		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = localRotation * Mul(localScale, vector);
			return m_Parent is null ? v : m_Parent.TransformVector(v);
		}

		static Matrix4x4 Columns(Vector3 x, Vector3 y, Vector3 z, Vector3 t)
		{
			var m = new Matrix4x4();
			m.m00 = x.x; m.m10 = x.y; m.m20 = x.z;
			m.m01 = y.x; m.m11 = y.y; m.m21 = y.z;
			m.m02 = z.x; m.m12 = z.y; m.m22 = z.z;
			m.m03 = t.x; m.m13 = t.y; m.m23 = t.z; m.m33 = 1;
			return m;
		}
		public Matrix4x4 localToWorldMatrix { get { return Columns(TransformVector(Vector3.right), TransformVector(Vector3.up), TransformVector(Vector3.forward), position); } }

		// ---- hierarchy
		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent is null ? m_Parent is null : ReferenceEquals(parent, m_Parent)) return;
			for (Transform p = parent; !(p is null); p = p.m_Parent)
				if (ReferenceEquals(p, this)) { Debug.LogError("SetParent: '" + name + "' would become its own ancestor"); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (!(m_Parent is null)) m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if (!(parent is null))
			{
				parent.m_Children.Add(this);
				bool asset = parent.m_GameObject.m_Asset;
				if (asset != m_GameObject.m_Asset) foreach (GameObject g in EngineHost.Subtree(m_GameObject)) g.m_Asset = asset;
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = parent is null ? scale : Div(scale, parent.lossyScale);
			}
			EngineHost.RefreshTree(m_GameObject);
		}
		public Transform root { get { Transform t = this; while (!(t.m_Parent is null)) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// An index outside 0..childCount-1 throws ArgumentOutOfRangeException from the list here,
		/// whereas Unity throws a UnityException saying the transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }
		/// <summary>
		/// The children are copied first, so reparenting or destroying children during a foreach
		/// still visits every one of them; Unity's enumerator reads the live child list by index
		/// and can skip some.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		// AddComponent of a UI component (or RectTransform) swaps this plain Transform for a RectTransform.
		internal void ReplaceWithRectTransform()
		{
			var rt = new RectTransform { m_GameObject = m_GameObject, m_Parent = m_Parent, m_LocalRotation = m_LocalRotation, m_LocalScale = m_LocalScale };
			rt.localPosition = m_LocalPosition;
			if (!(m_Parent is null)) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rt;
			foreach (Transform c in m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
			m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = rt;
			m_GameObject.m_Transform = rt;
			m_Children.Clear();
			m_Parent = null;
			m_Destroyed = true;
		}
	}
}

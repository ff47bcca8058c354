// Engine stand-in: UnityEngine.Mesh and CombineInstance (real vertex/index data; arrays copied in and out as Unity does).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		int[][] m_SubMeshes = { new int[0] }; // every array here is replaced whole, never edited in place
		Bounds m_Bounds;

		internal Mesh Copy()
		{
			return new Mesh { m_Vertices = m_Vertices, m_Normals = m_Normals, m_UV = m_UV, m_SubMeshes = m_SubMeshes, m_Bounds = m_Bounds, name = name };
		}

		public Bounds bounds { get { return m_Bounds; } }

		// Resizing the vertex array resizes every other non-empty vertex channel too.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				// Unity logs an error when a new vertex array is smaller than the triangles need;
				// this stub makes no such check and keeps triangles whose indices point past the
				// end.
				Vector3[] v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				if (v.Length != m_Vertices.Length)
				{
					if (m_Normals.Length > 0) Array.Resize(ref m_Normals, v.Length);
					if (m_UV.Length > 0) Array.Resize(ref m_UV, v.Length);
				}
				m_Vertices = v;
				RecalculateBounds();
			}
		}

		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { SetChannel(ref m_UV, value, "uv"); } }

		void SetChannel<T>(ref T[] channel, T[] value, string what)
		{
			if (value == null || value.Length == 0) { channel = new T[0]; return; }
			if (value.Length != m_Vertices.Length)
			{
				Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return;
			}
			channel = (T[])value.Clone();
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Length; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value");
				int[][] s = new int[value][];
				for (int i = 0; i < value; i++) s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0];
				m_SubMeshes = s;
			}
		}

		// All submeshes' triangles; assigning makes it a single submesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in m_SubMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				if (!CheckIndices(value)) return;
				m_SubMeshes = new[] { (int[])value.Clone() };
				RecalculateBounds();
			}
		}

		public int[] GetTriangles(int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Length) { Debug.LogError("Failed getting triangles. Submesh index is out of bounds."); return new int[0]; }
			return (int[])m_SubMeshes[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Length) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
			if (!CheckIndices(triangles)) return;
			int[][] s = (int[][])m_SubMeshes.Clone();
			s[submesh] = (int[])triangles.Clone();
			m_SubMeshes = s;
			RecalculateBounds();
		}

		bool CheckIndices(int[] t)
		{
			if (t == null) throw new ArgumentNullException("triangles");
			bool ok = t.Length % 3 == 0;
			foreach (int i in t) if (i < 0 || i >= m_Vertices.Length) ok = false;
			if (!ok) Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
			return ok;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			m_Bounds = b;
		}

		// Area-weighted vertex normals from every submesh's triangles.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (int[] t in m_SubMeshes)
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
					n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// Only positions, normals, one UV channel and triangle submeshes are combined here,
			// because this stub stores no other channels; Unity also carries tangents, colours and
			// further UV channels.
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			bool anyNormals = false, anyUV = false;
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				anyNormals |= ci.mesh.m_Normals.Length > 0;
				anyUV |= ci.mesh.m_UV.Length > 0;
			}
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) { Debug.LogError("Combine mesh instance is null."); continue; }
				if (ci.subMeshIndex < 0 || ci.subMeshIndex >= m.subMeshCount) { Debug.LogError("Submesh index is invalid."); continue; }
				int baseIndex = verts.Count;
				for (int i = 0; i < m.m_Vertices.Length; i++)
				{
					verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.m_Vertices[i]) : m.m_Vertices[i]);
					if (anyNormals)
					{
						Vector3 nn = i < m.m_Normals.Length ? m.m_Normals[i] : Vector3.zero;
						norms.Add(useMatrices ? ci.transform.MultiplyVector(nn).normalized : nn);
					}
					if (anyUV) uvs.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
				}
				int[] src = m.m_SubMeshes[ci.subMeshIndex], dst = new int[src.Length];
				for (int i = 0; i < src.Length; i++) dst[i] = src[i] + baseIndex;
				if (mergeSubMeshes) merged.AddRange(dst); else subs.Add(dst);
			}
			if (mergeSubMeshes) subs.Add(merged.ToArray());
			m_Vertices = verts.ToArray();
			m_Normals = norms.ToArray();
			m_UV = uvs.ToArray();
			m_SubMeshes = subs.Count > 0 ? subs.ToArray() : new[] { new int[0] };
			RecalculateBounds();
		}
	}
}

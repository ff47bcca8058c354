// Engine stand-in: UnityEngine.Renderer, SpriteRenderer, MeshRenderer and MeshFilter (nothing drawn; bounds are real).
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		[System.NonSerialized] bool m_MaterialIsInstance;
		public int sortingOrder;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_MaterialIsInstance = false; } }
		// The first read makes this renderer its own copy of the shared material, as Unity does.
		public Material material
		{
			get
			{
				if (!m_MaterialIsInstance)
				{
					m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material(Shader.Find("Diffuse"));
					m_MaterialIsInstance = true;
				}
				return m_Material;
			}
		}

		// Bounds of what is drawn, in local space; false when there is nothing.
		internal virtual bool GetLocalBounds(out Bounds local) { local = new Bounds(); return false; }

		// World-space box around the local bounds carried through the transform.
		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!GetLocalBounds(out local)) return new Bounds(transform.position, Vector3.zero);
				return TransformBounds(local, transform.localToWorldMatrix);
			}
		}

		internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
		{
			Vector3 min = local.min, max = local.max;
			Bounds b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
			return b;
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override bool GetLocalBounds(out Bounds local)
		{
			local = sprite != null ? sprite.bounds : new Bounds();
			return sprite != null;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override bool GetLocalBounds(out Bounds local)
		{
			MeshFilter f = GetComponent<MeshFilter>();
			Mesh m = f != null ? f.sharedMesh : null;
			local = m != null ? m.bounds : new Bounds();
			return m != null;
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[System.NonSerialized] bool m_MeshIsInstance;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_MeshIsInstance = false; } }
		// The first read gives this filter its own copy of the shared mesh, as Unity does (a new one if there
		// is none); assigning one makes it this filter's.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) { m_Mesh = new Mesh(); m_MeshIsInstance = true; }
				else if (!m_MeshIsInstance)
				{
					Mesh copy = m_Mesh.Copy();
					copy.name = m_Mesh.name + " Instance";
					m_Mesh = copy;
					m_MeshIsInstance = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_MeshIsInstance = true; }
		}
	}
}

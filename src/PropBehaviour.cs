using UnityEngine;
using Poly2Tri;

// A static shape of a level. Its outline (submesh 0 of its mesh, as a polygon set) is built in
// Start, once whoever made the prop has given it its mesh; the cogs' overlap tests read it.
public class PropBehaviour : MonoBehaviour {
	[HideInInspector]
	public PolygonSet polySet;

	void Start() {
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		polySet = PoligonBuilder.Mesh2PolySet(new Mesh {
			vertices = mesh.vertices,
			triangles = mesh.GetTriangles(0),
			uv = mesh.uv
		});
	}

	void OnEnable() {
		SceneManager.Register(this);
	}

	void OnDisable() {
		SceneManager.UnRegister(this);
	}

	// Sends every live prop back through the pool, so a level loaded next starts without them.
	public static void RecycleAllProps() {
		foreach(PropBehaviour prop in FindObjectsOfType<PropBehaviour>())
			ObjectPoolManager.DestroyPooled(prop.gameObject);
	}
}

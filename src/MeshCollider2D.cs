/*
 * Rebuilds the PolygonCollider2D paths from the outline of the MeshFilter's shared mesh, using the
 * Poly2Tri polygon set that PoligonBuilder.Mesh2PolySet returns. The rebuild runs in Reset, in
 * Awake, and on any later public call after the mesh changes. Each polygon becomes one path,
 * followed by one path for each of its holes.
 */
using UnityEngine;
using Poly2Tri;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(PolygonCollider2D))]
public class MeshCollider2D : MonoBehaviour 
{

    Mesh myMesh;
    PolygonCollider2D myColider;
	
    void Reset()
    {
        BuildMyPolygonCollider();
    }
	
    void Awake()
    {
        BuildMyPolygonCollider();
    }

    public void BuildMyPolygonCollider()
    {
        myMesh = GetComponent<MeshFilter>().sharedMesh;
        myColider = GetComponent<PolygonCollider2D>();
        PolygonSet ps = PoligonBuilder.Mesh2PolySet(myMesh);
        Vector2[] vertices;
        int k;
        int pathIndex = 0;
        // Zeroing the count drops all old paths, and each path then raises the count by one before
        // SetPath, so pathIndex always names the newest slot.
        myColider.pathCount = 0;
        foreach (var p in ps.Polygons)
        {
            vertices = new Vector2[p.Points.Count];
            if (vertices.Length > 0)
            {
                // The first point is read directly, and each later point is the Next of the point
                // before it, so the ring is walked in link order.
                vertices[0] = MyPolyUtils.ToVector2(p.Points[0]);
                for (k = 1; k < vertices.Length; k++)
                {
                    vertices[k] = MyPolyUtils.ToVector2(((PolygonPoint)p.Points[k-1]).Next);
                }
            }
            myColider.pathCount ++;
            myColider.SetPath(pathIndex++,  vertices);

            // A null Holes list is skipped, and each hole is added as its own path after its
            // polygon.
            if (p.Holes != null)
            {
                foreach (var h in p.Holes)
                {
                    vertices = new Vector2[h.Points.Count];
                    if (vertices.Length > 0)
                    {
                        vertices[0] = MyPolyUtils.ToVector2(h.Points[0]);
                        for (k = 1; k < vertices.Length; k++)
                        {
                            vertices[k] = MyPolyUtils.ToVector2(((PolygonPoint)h.Points[k - 1]).Next);
                        }
                    }
                    myColider.pathCount++;
                    myColider.SetPath(pathIndex++, vertices);
                }
            }
            
        }
    }
}

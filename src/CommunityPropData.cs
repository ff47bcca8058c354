using UnityEngine;
using Poly2Tri;

// A prop of a CommunityLevel: its outline as a polygon set and its placement (rotation is the z
// angle in degrees).
public class CommunityPropData {
	public PolygonSet pSet;
	public Vector3 position;
	public Vector3 scale;
	public float rotation;
}

/*
 * Lets a user click out a 2D outline and its holes in the main orthographic camera view,
 * triangulates them with Poly2Tri into the mesh of the `result` MeshFilter, and offers IMGUI
 * buttons that turn a mesh back into a PolygonSet, build offset contour bands, append a set as a
 * submesh or push boundary vertices sideways. Update appends each click to pointList or to the
 * last list in holePoints, depending on currentMode, and rebuilds the mesh through
 * MakeNewMeshBasedObject and BuildMesh once that list has three points. Mesh2PolySet is the main
 * reverse path: it keeps edges used by a single triangle, chains them into closed polylines,
 * re-traces them where polylines cross, and nests the loops into outlines with holes using a
 * ray-cast containment test. The polySet field carries the converted set between GUI buttons and
 * gizmo drawing, and Start must run first because it creates the lists and the set the other
 * callbacks read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Poly2Tri;
using System.Linq;

public class PoligonBuilder : MonoBehaviour {

    /// <summary>
    /// Distance below which two vertices count as the same point in the loop clean-up of
    /// Mesh2PolySet.
    /// </summary>
    public static float minNonZeroDelta = 0.01f;

	/// <summary>
	/// Edge clicks extend the outer outline and Hole clicks extend the last hole.
	/// </summary>
	enum Mode
	{
		Edge,
		Hole
	}

	/// <summary>
	/// Starts as Edge, the enum's default value.
	/// </summary>
	Mode currentMode;

	/// <summary>
	/// Outer outline vertices in click order, all at z = 0.
	/// </summary>
	List<Vector3> pointList;
	Vector3 temp_V3;

	Polygon polygon;
	/// <summary>
	/// Scratch list reused by BuildMesh for the outline and then for each hole.
	/// </summary>
	List<PolygonPoint> _pPoints;
	/// <summary>
	/// One point list per hole; clicks in Hole mode go to the last one.
	/// </summary>
	List<List<Vector3>> holePoints;

	public MeshFilter result;

	/// <summary>
	/// Loop counters shared by the instance methods, so each loop sets them before use.
	/// </summary>
	int i,j;

	// Use this for initialization
	void Start () {
		pointList = new List<Vector3>();
		holePoints = new List<List<Vector3>>();

		debugPoints1 = new List<Vector3>();
		debugPoints2 = new List<Vector3>();
		debugPoints3 = new List<Vector3>();
		debugPoints4 = new List<Vector3>();

		intersectionDebugIndex = -1;

		polySet = new PolygonSet();
		polyIndex = 0;

		// 1/50 of orthographicSize is the same size used for gizmo spheres and for the sideways
		// shift in FattenMesh.
		contourWidth = Camera.main.orthographicSize/50;
	}
	
	// Update is called once per frame
	void Update () {

		// hotControl is 0 only when no IMGUI control is being pressed, so clicks on the buttons do
		// not add points.
		if(Input.GetButtonDown("Fire1") && GUIUtility.hotControl == 0)
		{
			temp_V3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Flattened onto the z = 0 plane used by all geometry here.
			temp_V3.z = 0;
			if(currentMode == Mode.Edge)
			{
				pointList.Add(temp_V3);
				// Together the checks mean three or more points.
				if(pointList.Count > 1 && pointList.Count > 2)
				{
					MakeNewMeshBasedObject();
				}
			}
			else
			{
				// Hole mode always has a list here because the only switch into it, the Add new
				// Hole button, adds one in the same step.
				holePoints[holePoints.Count-1].Add(temp_V3);
				if(holePoints[holePoints.Count-1].Count > 1 && holePoints[holePoints.Count-1].Count > 2)
				{
					MakeNewMeshBasedObject();
				}
			}
		}
	}

	void OnGUI()
	{
		// Each press opens a new empty hole; the mode only returns to Edge when Undo empties the
		// holes.
		if(GUILayout.Button("Add new Hole"))
		{
			currentMode = Mode.Hole;
			holePoints.Add(new List<Vector3>());
		}

		if(GUILayout.Button("Mesh To PolySet"))
		{
			System.DateTime before = System.DateTime.Now;
			polySet = Mesh2PolySet(result.mesh);
			System.TimeSpan diff = System.DateTime.Now-before;
			Debug.Log("Mesh2PolySet took "+diff.TotalSeconds +" seconds to run");
		}
		if(GUILayout.Button("Undo"))
		{
			Undo();
		}
		if(GUILayout.Button ("Reshape"))
		{
			result.mesh = FattenMesh(result.mesh);
		}
		// Advances both debug indices with wrap-around; the count checks keep the modulo from
		// dividing by zero.
		if(GUILayout.Button ("Next Intersection"))
		{
			if(debugPoints3.Count > 0)
			{
				intersectionDebugIndex = (intersectionDebugIndex+1)%debugPoints3.Count;
			}
			if(debugPoints4.Count > 0)
			{
				points4Index = (points4Index+1) % debugPoints4.Count;
			}
		}
		if(GUILayout.Button ("PolySet to Mesh"))
		{
			System.DateTime before = System.DateTime.Now;
			result.mesh = PolySetToMesh(polySet);

			System.TimeSpan diff = System.DateTime.Now-before;
			Debug.Log("PolySetToMesh took "+diff.TotalSeconds +" seconds to run");
		}
		if(GUILayout.Button("Showing mesh polygon: "+(polyIndex < polySet.Polygons.Count() ? polyIndex.ToString() : "All")))
		{
			// polyIndex cycles through Count+1 values, the extra one meaning the whole set.
			// Example: with 2 polygons it runs 0, 1, 2 (All), 0.
			polyIndex = (polyIndex+1) % (polySet.Polygons.Count()+1);
			if(polySet != null)
			{
				if(polyIndex < polySet.Polygons.Count())
				{
					// A single polygon is wrapped in its own PolygonSet so PolySetToMesh
					// triangulates it alone.
					result.mesh = PolySetToMesh(new PolygonSet(polySet.Polygons.ElementAt(polyIndex)));
				}
				else
				{
					result.mesh = PolySetToMesh(polySet);
				}
			}
		}

		// The slider tops out at orthographicSize/20, 2.5 times the starting width set in Start.
		contourWidth = GUILayout.HorizontalSlider(contourWidth, 0, Camera.main.orthographicSize/20);

		if(GUILayout.Button("Mesh To Contour PolySet"))
		{
			// polySet is rebuilt from the current mesh before the timer starts, so the logged time
			// covers GetContour only.
			polySet = Mesh2PolySet(result.mesh);
			System.DateTime before = System.DateTime.Now;
			polySet = GetContour(polySet, contourWidth);
			System.TimeSpan diff = System.DateTime.Now-before;
			Debug.Log("GetContour took "+diff.TotalSeconds +" seconds to run");
		}

		if(GUILayout.Button ("PolySet to Submesh"))
		{
			System.DateTime before = System.DateTime.Now;
			AddPolySetAsSubmesh(result.mesh, polySet);
			
			System.TimeSpan diff = System.DateTime.Now-before;
			Debug.Log("AddPolySetAsSubmesh took "+diff.TotalSeconds +" seconds to run");
		}

		if(GUILayout.Button (((showpolySetwithGizmos)?"Hide":"Show") +" PolySet"))
		{
			showpolySetwithGizmos = !showpolySetwithGizmos;
		}
	}

	/// <summary>
	/// Triangulates pSet and appends its triangles to mesh as a new last submesh. Each triangle
	/// corner is read in order 2,1,0, reversing its point order, and reuses any existing vertex
	/// within 0.001 in x and y, including vertices added earlier in this call; an unmatched corner
	/// becomes a new vertex whose UV equals its x and y.
	/// </summary>
	public static void AddPolySetAsSubmesh(Mesh mesh, PolygonSet pSet)
	{
		P2T.Triangulate(pSet);
		List<Vector3> vertices = new List<Vector3>(mesh.vertices);
		List<Vector2> uvs = new List<Vector2>(mesh.uv);
		List<int> triangles = new List<int>();
		foreach(Polygon p in pSet.Polygons)
		{
			foreach(DelaunayTriangle t in p.Triangles)
			{
				for(int i=2; i >=0; i--)
				{
					Vector2 newPoint = t.Points[i].ToVector2();
					// The Vector2 cast drops z, so vertices at different depths with the same x
					// and y merge.
					int oldIndex = vertices.FindIndex(v=>((Vector2)v-newPoint).magnitude < 0.001f);
					if(oldIndex >= 0)
					{
						triangles.Add(oldIndex);
					}
					else
					{
						vertices.Add(newPoint);
						uvs.Add(newPoint);
						triangles.Add(vertices.Count-1);
					}
				}
			}
		}
		// Vertices and UVs are assigned before SetTriangles because the new indices point into the
		// grown vertex array.
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		// The new triangles go into the submesh slot just added at the end.
		mesh.subMeshCount ++;
		mesh.SetTriangles(triangles.ToArray(), mesh.subMeshCount-1);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// A selected debug intersection is drawn instead of the outline: debugPoints1 and
		// debugPoints2 hold segment ends at indices 2k and 2k+1 for intersection k in
		// debugPoints3.
		if(debugPoints3 != null && debugPoints3.Count > 0 && intersectionDebugIndex >= 0 &&
		   debugPoints1 != null && debugPoints2 != null)
		{
			Gizmos.DrawLine(debugPoints1[intersectionDebugIndex*2],
			                debugPoints2[intersectionDebugIndex*2]);
			Gizmos.DrawLine(debugPoints1[intersectionDebugIndex*2+1],
			                debugPoints2[intersectionDebugIndex*2+1]);
			Gizmos.DrawSphere(debugPoints3[intersectionDebugIndex], Camera.main.orthographicSize/50);
		}
		else if(pointList != null)
		{
			if(pointList.Count == 1)
			{
				Gizmos.DrawSphere(pointList[0], Camera.main.orthographicSize/50);
			}
			else
			{
				// Drawn as an open chain; the edge from the last point back to the first is not
				// drawn.
				for(i = 0; i<pointList.Count-1; i++)
				{
					Gizmos.DrawLine(pointList[i], pointList[i+1]);
				}
			}

			if(holePoints != null)
			{
				foreach(List<Vector3> hole in holePoints)
				{
					if(hole.Count == 1)
					{
						Gizmos.DrawSphere(hole[0], Camera.main.orthographicSize/50);
					}
					else
					{
						for(i = 0; i<hole.Count-1; i++)
						{
							Gizmos.DrawLine(hole[i], hole[i+1]);
						}
					}
				}
			}
		}
		if(debugPoints4 != null && debugPoints4.Count > 0)
		{
			Gizmos.DrawSphere(debugPoints4[points4Index], Camera.main.orthographicSize/50);
		}

		if(showpolySetwithGizmos)
		{
			// Each point draws to both neighbours, so every outline edge is drawn twice.
			foreach(Polygon pol in polySet.Polygons)
			{
				foreach(PolygonPoint point in pol.Points)
				{
					Gizmos.DrawLine(point.ToVector2(), point.Next.ToVector2());
					Gizmos.DrawLine(point.ToVector2(), point.Previous.ToVector2());
				}
				if(pol.Holes != null)
				{
					foreach(Polygon hole in pol.Holes)
					{
						// Holes are walked through Previous links from their first point until it
						// comes round again.
						PolygonPoint p = (PolygonPoint)hole.Points[0];
						PolygonPoint start = p;
						Gizmos.DrawLine(p.ToVector2(), p.Previous.ToVector2());
						while(p.Previous != start)
						{
							p = p.Previous;
							Gizmos.DrawLine(p.ToVector2(), p.Previous.ToVector2());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns pointList into a ring of PolygonPoints, adds each hole with more than two points as a
	/// Poly2Tri hole, triangulates, and packs the triangles into a new mesh. Each point is stored
	/// once via List.Contains and IndexOf and corners are read in order 2,1,0. Example: a first
	/// triangle with points A,B,C stores C,B,A as vertices 0,1,2 with indices [0,1,2].
	/// </summary>
	Mesh BuildMesh()
	{
		Mesh result = new Mesh();
		_pPoints = new List<PolygonPoint>();
		for(i = 0; i<pointList.Count; i++)
		{
			_pPoints.Add(((Vector2)pointList[i]).ToPolygonPointPoint());
		}
		for(i = 0; i<pointList.Count; i++)
		{
			// Links wrap around: for three points, point 0's Previous is point 2 and point 2's
			// Next is point 0.
			_pPoints[i].Next = _pPoints[(i+1)%pointList.Count];
			_pPoints[i].Previous = ((i>0) ? _pPoints[i-1] : _pPoints[pointList.Count-1]);
		}
		polygon = new Polygon(_pPoints);

		foreach(List<Vector3> hole in holePoints)
		{
			if(hole.Count >2)
			{
				_pPoints = new List<PolygonPoint>();
				for(i = 0; i<hole.Count; i++)
				{
					_pPoints.Add(((Vector2)(hole[i])).ToPolygonPointPoint());
				}
				for(i = 0; i<hole.Count; i++)
				{
					_pPoints[i].Next = _pPoints[(i+1)%hole.Count];
					_pPoints[i].Previous = ((i>0) ? _pPoints[i-1] : _pPoints[hole.Count-1]);
				}
				polygon.AddHole(new Polygon(_pPoints));
			}
		}
		
		P2T.Triangulate(polygon);
		List<TriangulationPoint> points = new List<TriangulationPoint>();
		int[] triangles = new int[polygon.Triangles.Count*3];
		for(i = 0; i < polygon.Triangles.Count; i++)
		{
			if(!points.Contains(polygon.Triangles[i].Points[2]))
			{
				points.Add(polygon.Triangles[i].Points[2]);
			}
			if(!points.Contains(polygon.Triangles[i].Points[1]))
			{
				points.Add(polygon.Triangles[i].Points[1]);
			}
			if(!points.Contains(polygon.Triangles[i].Points[0]))
			{
				points.Add(polygon.Triangles[i].Points[0]);
			}

			triangles[i*3] = points.IndexOf(polygon.Triangles[i].Points[2]);
			triangles[i*3+1] = points.IndexOf(polygon.Triangles[i].Points[1]);
			triangles[i*3+2] = points.IndexOf(polygon.Triangles[i].Points[0]);
		}

		Vector3[] vertices = new Vector3[points.Count];
		Vector2[] uvs = new Vector2[points.Count];
		for(i = 0; i < points.Count; i++)
		{
			vertices[i] = points[i].ToVector2();
			uvs[i] = vertices[i];
		}

		result.vertices = vertices;
		result.uv = uvs;
		result.triangles = triangles;
		result.RecalculateNormals();

		return result;
	}

	/// <summary>
	/// Hole clicks come through here too, so no mesh is built until the outline itself has three
	/// points.
	/// </summary>
	void MakeNewMeshBasedObject()
	{
		if(pointList.Count > 2)
		{
			result.mesh = BuildMesh();
		}

	}

	/// <summary>
	/// Removes the last clicked point from the list being edited and asks for a rebuild when more
	/// than one point remains there; MakeNewMeshBasedObject still needs three outline points.
	/// </summary>
	public void Undo()
	{
		bool makeMesh = false;
		switch(currentMode)
		{
			case Mode.Edge:
				if(pointList.Count>0)
				{
					pointList.RemoveAt(pointList.Count-1);
					if(pointList.Count>1)
					{
						makeMesh = true;
					}
				}
				break;
			case Mode.Hole:
				if(holePoints[holePoints.Count-1].Count>0)
				{
					holePoints[holePoints.Count-1].RemoveAt(holePoints[holePoints.Count-1].Count-1);
					if(holePoints[holePoints.Count-1].Count>1)
					{
						makeMesh = true;
					}
				}
				else if (holePoints.Count>1)
				{
					holePoints.RemoveAt(holePoints.Count-1);
					Undo();
				}
				else
				{
					// Only an empty hole list is left: the mode returns to Edge, that empty list
					// stays, and the undo repeats on the outline.
					currentMode = Mode.Edge;
					Undo();
				}
				break;
		}
		if(makeMesh)
		{
			MakeNewMeshBasedObject();
		}
	}

	/// <summary>
	/// Shifts mesh boundary vertices by orthographicSize/50. Boundary edges are found as in
	/// Mesh2PolySet; for each one, its end vertex is moved to where this edge's shifted line meets
	/// the shifted line of the boundary edge starting at that vertex. Triangles and UVs are copied
	/// unchanged, so interior vertices stay put.
	/// </summary>
	Mesh FattenMesh(Mesh inputMesh)
	{
		Mesh result = new Mesh();

		int[] triangles = inputMesh.triangles;
		Vector2[] uvs = inputMesh.uv;
		Vector3[] vertices = inputMesh.vertices;
		Vector3[] newVertices = (Vector3[])inputMesh.vertices.Clone();

		Pair currentPair = Pair.zero;
		Pair inversePair = Pair.zero;

		List<Pair> edges = new List<Pair>();
		List<Pair> repeatedEdges = new List<Pair>();

		// An edge already seen in either direction is shared by two triangles and goes to
		// repeatedEdges; only first occurrences stay in edges.
		for(i=0; i < triangles.Length; i += 3)
		{
			for(j=0; j<3; j++)
			{
				currentPair = new Pair(triangles[i+j], triangles[i+((j+1)%3)]);
				if(edges.Contains(currentPair))
				{
					if(!repeatedEdges.Contains(currentPair))
					{
						repeatedEdges.Add(currentPair);
					}
				}
				else
				{
					inversePair = currentPair.Inverse();
					if(edges.Contains(inversePair))
					{
						if(!repeatedEdges.Contains(inversePair))
						{
							repeatedEdges.Add(inversePair);
						}
					}
					else
					{
						edges.Add(currentPair);
					}
				}
			}
		}
		foreach(Pair p in repeatedEdges)
		{
			if(edges.Contains(p))
			{
				edges.Remove(p);
			}
			else
			{
				edges.Remove(p.Inverse());
			}
		}

		Vector3 EdgeVector, perpendicular, nextEdgeVector, nextPerpendicular;
		foreach(Pair p in edges)
		{
			EdgeVector = vertices[p.y]-vertices[p.x];

			// (-y, x) turns the edge direction a quarter turn to the left.
			perpendicular.x = -EdgeVector.y;
			perpendicular.y = EdgeVector.x;
			perpendicular.z = 0;
			perpendicular.Normalize();
			perpendicular *= Camera.main.orthographicSize/50;

			// The next boundary edge is the one starting at this edge's end; if several start
			// there, Find takes the first in list order.
			currentPair = edges.Find(x => x.x == p.y);
			nextEdgeVector = vertices[currentPair.y]-vertices[currentPair.x];
			nextPerpendicular.x = -nextEdgeVector.y;
			nextPerpendicular.y = nextEdgeVector.x;
			nextPerpendicular.z = 0;
			nextPerpendicular = nextPerpendicular.normalized*Camera.main.orthographicSize/50;

			Debug.Log(nextPerpendicular.z*1000);

			Debug.Log ("Before times 1000: "+ newVertices[p.y]*1000);
			Vector3 intersection;
			Math3D.LineLineIntersection(out intersection, vertices[p.x]+perpendicular, EdgeVector.normalized,
			                                              vertices[currentPair.y]+nextPerpendicular, nextEdgeVector.normalized );
			newVertices[p.y] = intersection;
			Debug.Log ("After times 1000: "+ intersection*1000);
		}
		result.vertices = newVertices;
		result.uv = uvs;
		result.triangles = triangles;
		result.RecalculateNormals();
		
		return result;
	}

	/// <summary>
	/// Rebuilds polygon outlines from a triangle mesh. Boundary edges are found, chained into
	/// closed polylines, and crossings between different polylines are recorded per edge; a tracing
	/// pass then walks each polyline from an edge starting outside the mesh and turns onto the
	/// crossing edge at each recorded crossing, adding crossing points as new vertices. The traced
	/// loops lose tiny and collinear edges and are sorted into a containment tree that becomes
	/// polygons with holes.
	/// </summary>
	public static PolygonSet Mesh2PolySet(Mesh inputMesh)
	{
		PolygonSet result = new PolygonSet();

		int i, j;
		int[] triangles = inputMesh.triangles;
		List<Vector3> vertices = new List<Vector3>(inputMesh.vertices);

		Pair currentPair = Pair.zero;
		Pair inversePair = Pair.zero;

		List<Pair> edges = new List<Pair>();
		List<Pair> repeatedEdges = new List<Pair>();

		// Each triangle adds its directed edges a→b, b→c, c→a. Example: triangles (0,1,2) and
		// (2,1,3) both hold the edge between 1 and 2, so (1,2) ends in repeatedEdges.
		for(i=0; i < triangles.Length; i += 3)
		{
			for(j=0; j<3; j++)
			{
				currentPair = new Pair(triangles[i+j], triangles[i+((j+1)%3)]);
				if(edges.Contains(currentPair))
				{
					if(!repeatedEdges.Contains(currentPair))
					{
						repeatedEdges.Add(currentPair);
					}
				}
				else
				{
					inversePair = currentPair.Inverse();
					if(edges.Contains(inversePair))
					{
						if(!repeatedEdges.Contains(inversePair))
						{
							repeatedEdges.Add(inversePair);
						}
					}
					else
					{
						edges.Add(currentPair);
					}
				}
			}
		}

		// Removing every shared edge leaves the edges used by one triangle, each oriented as in
		// its triangle.
		foreach(Pair p in repeatedEdges)
		{
			if(edges.Contains(p))
			{
				edges.Remove(p);
			}
			else
			{
				edges.Remove(p.Inverse());
			}
		}
		
		// Kept for the tracing step, since edges is emptied while chaining.
		List<Pair> originalEdges = new List<Pair>(edges);
		if(debugMeshToPoli)
		{
			Debug.Log("We've found "+edges.Count+" edge lines");
			string buildCompletePolylines = "";
			foreach(Pair p in edges)
			{
				buildCompletePolylines += (" "+p);
			}
			Debug.Log("and they are: "+buildCompletePolylines);
		}
		List<List<Pair>> polyLines = new List<List<Pair>>();
		List<Pair> currentPolyLine;
		// A new polyline opens with the first remaining edge when there is none yet or the last
		// one has closed (first start equals last end); otherwise the edge starting at the current
		// end is appended. Example: edges (0,1),(2,0),(1,2) give one polyline (0,1),(1,2),(2,0).
		while(edges.Count>0)
		{
			if(polyLines.Count == 0 || polyLines[polyLines.Count-1][0].x == polyLines[polyLines.Count-1][polyLines[polyLines.Count-1].Count-1].y)
			{
				currentPolyLine = new List<Pair>();
				polyLines.Add(currentPolyLine);
				currentPolyLine.Add(edges[0]);
				edges.RemoveAt(0);
			}
			else
			{
				currentPolyLine = polyLines[polyLines.Count-1];
				int nextIndex = edges.FindIndex(t=>t.x == currentPolyLine[currentPolyLine.Count-1].y);
				if(nextIndex == -1)
				{
					Debug.LogError("Could not find edge stating with point "+currentPolyLine[currentPolyLine.Count-1].y);
				}
				currentPolyLine.Add(edges[nextIndex]);
				edges.RemoveAt(nextIndex);
			}
		}

		if(debugMeshToPoli)
		{
			for(i = 0; i<polyLines.Count; i++)
			{
				string buildString = "original polyLines["+i+"] =";
				foreach(Pair p in polyLines[i])
				{
					buildString += " "+ p;
				}
				Debug.Log(buildString);
			}
		}

		// For each crossed edge, the other edges it crosses and the distances from its own start,
		// both in ascending distance order so the tracer can step along the edge.
		Dictionary<Pair, List<Pair>> allIntersectedEdges = new Dictionary<Pair, List<Pair>>();
		Dictionary<Pair, List<float>> allIntectersectedDistances = new Dictionary<Pair, List<float>>();
		Vector3 intersection;
		List<List<Pair>> newPolyLines = new List<List<Pair>>(polyLines);
		// Each polyline is taken off the front and tested only against those still queued, so each
		// pair of different polylines is compared once and edges of one polyline are never tested
		// against each other.
		while(newPolyLines.Count>0)
		{
			currentPolyLine = newPolyLines[0];
			newPolyLines.RemoveAt(0);
			for(i = 0 ; i<currentPolyLine.Count; i++)
			{
				currentPair = currentPolyLine[i];

				for(j = 0; j<newPolyLines.Count; j++)
				{
					List<Pair> otherPolyLine = newPolyLines[j];

					foreach(Pair otherPair in otherPolyLine)
					{
						if(SegmentSegmentIntersection(out intersection, vertices[currentPair.x], vertices[currentPair.y],
						                              vertices[otherPair.x], vertices[otherPair.y]))
						{
							float distance = (intersection - vertices[currentPair.x]).magnitude;


							if(!allIntersectedEdges.ContainsKey(currentPair))
							{
								allIntersectedEdges.Add(currentPair, new List<Pair>());
								allIntersectedEdges[currentPair].Add(otherPair);

								allIntectersectedDistances.Add(currentPair, new List<float>());
								allIntectersectedDistances[currentPair].Add(distance);
							}
							else
							{
								// Insertion keeps the order: the new entry goes before the first
								// distance not smaller than it. Example: [0.5, 2.0] and 1.2 give l
								// = 1 and [0.5, 1.2, 2.0].
								int l;
								for(l = 0; l<allIntectersectedDistances[currentPair].Count; l++)
								{
									if(distance<=allIntectersectedDistances[currentPair][l])
									{
										break;
									}
								}
								allIntersectedEdges[currentPair].Insert(l, otherPair);
								allIntectersectedDistances[currentPair].Insert(l, distance);
							}

							// The same crossing is recorded on the other edge, measured from that
							// edge's own start.
							distance = (intersection-vertices[otherPair.x]).magnitude;

							if(!allIntersectedEdges.ContainsKey(otherPair))
							{
								allIntersectedEdges.Add(otherPair, new List<Pair>());
								allIntersectedEdges[otherPair].Add(currentPair);

								allIntectersectedDistances.Add(otherPair, new List<float>());
								allIntectersectedDistances[otherPair].Add(distance);
							}
							else
							{
								int l;
								for(l = 0; l<allIntectersectedDistances[otherPair].Count; l++)
								{
									if(distance<=allIntectersectedDistances[otherPair][l])
									{
										break;
									}
								}
								allIntersectedEdges[otherPair].Insert(l, currentPair);
								allIntectersectedDistances[otherPair].Insert(l, distance);
							}
						}
					}
				}
			}
			if(debugMeshToPoli)
			{
				foreach(Pair p in allIntersectedEdges.Keys)
				{
					string log = "Edge "+p+" intersects edges:";
					foreach(Pair i2 in allIntersectedEdges[p])
					{
						log+=" "+i2;
					}
					Debug.Log(log);
				}
			}
		}
		
		// edgesAlreadyDone holds, per crossed edge, the index of the last crossing used on it (-1
		// before any), and edgesBypassedIntersection collects walked edges so they are not picked
		// again as starts.
		List<int> polyLinesIndex = new List<int>();
		Dictionary<Pair,int> edgesAlreadyDone = new Dictionary<Pair, int>();
		List<Pair> edgesBypassedIntersection = new List<Pair>();
		List<Pair> edgesStartingOutside = null;
		foreach(Pair p in allIntersectedEdges.Keys)
		{
			edgesAlreadyDone.Add(p, -1);
		}
		for(i = 0; i<polyLines.Count; i++)
		{
			polyLinesIndex.Add(i);
		}
		List<List<Pair>> completeList = new List<List<Pair>>();
		while(polyLinesIndex.Count > 0)
		{
			currentPolyLine = polyLines[polyLinesIndex[0]];
			
			// Start candidates are built once per polyline: edges not yet walked whose start
			// vertex is not inside any triangle of the mesh.
			if(edgesStartingOutside == null)
			{
				edgesStartingOutside = new List<Pair>();
				for(i = 0; i<currentPolyLine.Count; i++)
				{
					if(!edgesBypassedIntersection.Contains(currentPolyLine[i]) &&
					   !PointIsInterior(triangles, vertices, currentPolyLine[i].x))
					{
						edgesStartingOutside.Add(currentPolyLine[i]);
					}
				}
			}
			else
			{
				// On later passes over the same polyline, candidates whose start already begins an
				// edge of a finished loop are dropped, so each new loop starts on untraced
				// outline.
				foreach(List<Pair> newCompletePolyLine in completeList)
				{
					for(j = edgesStartingOutside.Count -1; j >=0; j--)
					{
						if(newCompletePolyLine.Find(p=>p.x == edgesStartingOutside[j].x) != null)
						{
							edgesStartingOutside.RemoveAt(j);
						}
					}
				}
			}

			// With no candidates left the polyline is done; null makes the next one build its own
			// list.
			if(edgesStartingOutside.Count == 0)
			{
				edgesStartingOutside = null;
				polyLinesIndex.RemoveAt(0);
				continue;
			}

			// From the first candidate, i advances to the first edge that has crossings. A walk
			// from edge 0 that meets none keeps the polyline whole; its index stays queued and the
			// candidate filter removes it next pass.
			i = currentPolyLine.IndexOf(edgesStartingOutside[0]);
			j=i;
			for(;i<currentPolyLine.Count && !allIntersectedEdges.ContainsKey(currentPolyLine[i]); i++)
			{}
			if(j == 0 && i == currentPolyLine.Count)
			{
				completeList.Add(currentPolyLine);
				continue;
			}

			// The uncrossed run before the first crossed edge is copied, then that edge is cut at
			// its nearest crossing, which is appended to vertices.
			List<Pair> newPolyLine = currentPolyLine.GetRange(j,i-j);


			currentPair = currentPolyLine[i];
			int intersectionIndex = 0;
			edgesAlreadyDone[currentPair] = intersectionIndex;
			Pair otherPair = allIntersectedEdges[currentPair][intersectionIndex];
			edgesAlreadyDone[otherPair] = allIntersectedEdges[otherPair].IndexOf(currentPair);

			// The point is rebuilt from the stored distance along the edge. Example: edge (0,0) to
			// (4,0) with distance 1.5 gives (1.5,0).
			intersection = vertices[currentPair.x]+(vertices[currentPair.y]-vertices[currentPair.x]).normalized*
						   allIntectersectedDistances[currentPair][intersectionIndex];
			vertices.Add(intersection);
	

			currentPair = new Pair(currentPair.x, vertices.Count-1);
			newPolyLine.Add(currentPair);

			// Walks until the loop ends on its first vertex. An original boundary edge starting at
			// the current end is followed along its polyline; if there is none, the end is a new
			// crossing vertex and the walk goes on along the edge it crossed into.
			while(newPolyLine[0].x != newPolyLine[newPolyLine.Count-1].y)
			{
				currentPair = originalEdges.Find(e=>e.x == newPolyLine[newPolyLine.Count-1].y);
				if(currentPair == null)
				{
					currentPair = otherPair;
					// edgesAlreadyDone gives the index of the crossing just used on otherPair, so
					// +1 is the next crossing further along it.
					intersectionIndex = edgesAlreadyDone[currentPair]+1;


					// No further crossing: the walk runs to otherPair's end vertex, or, when
					// already within minNonZeroDelta of it, redirects the last edge there instead
					// of adding a near-zero edge.
					if(intersectionIndex >= allIntersectedEdges[currentPair].Count)
					{
						Vector3 gapToPolyLineEnd = vertices[newPolyLine[newPolyLine.Count-1].y]-vertices[currentPair.y];
						if(gapToPolyLineEnd.magnitude > minNonZeroDelta)
						{
							currentPair = new Pair(newPolyLine[newPolyLine.Count-1].y, currentPair.y);
							newPolyLine.Add(currentPair);
						}
						else
						{
							newPolyLine[newPolyLine.Count-1] = new Pair(newPolyLine[newPolyLine.Count-1].x, currentPair.y);
						}
					}
					else
					{
						// Turns onto the next crossing edge, marks the crossing as used on both
						// edges and adds its point as a vertex.
						edgesAlreadyDone[currentPair] = intersectionIndex;
						otherPair = allIntersectedEdges[currentPair][intersectionIndex];
						edgesAlreadyDone[otherPair] = allIntersectedEdges[otherPair].IndexOf(currentPair);
						
						intersection = vertices[currentPair.x]+(vertices[currentPair.y]-vertices[currentPair.x]).normalized*
							allIntectersectedDistances[currentPair][intersectionIndex];
						vertices.Add(intersection);
						
						currentPair = new Pair(newPolyLine[newPolyLine.Count-1].y, vertices.Count-1);
						newPolyLine.Add(currentPair);
					}
				}
				else
				{
					// Follows the owning polyline from this edge, stopping before an edge with
					// crossings, before an edge starting at the loop's first vertex, or at the
					// polyline's end; passed edges are marked as walked.
					List<Pair> pathToFollow = polyLines.Find(pL => pL.Contains(currentPair));
					int startIndex;
					for(j = (startIndex = pathToFollow.IndexOf(currentPair));
					    j<pathToFollow.Count && !allIntersectedEdges.ContainsKey(pathToFollow[j]) &&
					    pathToFollow[j].x != newPolyLine[0].x; j++)
					{
						edgesBypassedIntersection.Add(pathToFollow[j]);
					}

					// If the reached edge itself has crossings it is cut at its nearest one;
					// otherwise the uncrossed run found above is appended.
					if(allIntersectedEdges.ContainsKey(currentPair))
					{
						edgesBypassedIntersection.Add(currentPair);

						intersectionIndex = 0;
						edgesAlreadyDone[currentPair] = intersectionIndex;
						otherPair = allIntersectedEdges[currentPair][intersectionIndex];
						edgesAlreadyDone[otherPair] = allIntersectedEdges[otherPair].IndexOf(currentPair);

						intersection = vertices[currentPair.x]+(vertices[currentPair.y]-vertices[currentPair.x]).normalized*
							allIntectersectedDistances[currentPair][intersectionIndex];
						vertices.Add(intersection);


						currentPair = new Pair(newPolyLine[newPolyLine.Count-1].y, vertices.Count-1);
						newPolyLine.Add(currentPair);
					}
					else
					{
						newPolyLine.AddRange(pathToFollow.GetRange(startIndex, j-startIndex));
					}
				}
			}

			// An edge shorter than minNonZeroDelta is removed and the next edge (wrapping to the
			// first) is stretched back to its start, repeating until none is short. Example:
			// (3,9),(9,4) with 3 and 9 almost coincident becomes (3,4).
			bool retry = true;
			while(retry)
			{
				retry = false;
				for(i= newPolyLine.Count-1; i>=0; i--)
				{
					if((vertices[newPolyLine[i].x]-vertices[newPolyLine[i].y]).magnitude < minNonZeroDelta)
					{
						newPolyLine[(i+1)%newPolyLine.Count] = new Pair(newPolyLine[i].x, newPolyLine[(i+1)%newPolyLine.Count].y);
						newPolyLine.RemoveAt(i);
						retry = true;
					}
				}
			}

			// An edge whose ends PointsAreColinear reports as in line with the previous edge's
			// start is merged into it: (a,b),(b,c) becomes (a,c). The loop stops at index 1, so
			// the joint between the last and first edges is not merged.
			retry = true;
			while(retry)
			{
				retry = false;
				for(i= newPolyLine.Count-1; i>=1; i--)
				{
					if(Math3D.PointsAreColinear(vertices[newPolyLine[i].x],vertices[newPolyLine[i].y], vertices[newPolyLine[i-1].x]))
					{
						newPolyLine[i-1] = new Pair(newPolyLine[i-1].x, newPolyLine[i].y);
						newPolyLine.RemoveAt(i);
						retry = true;
					}
				}
			}
			completeList.Add(newPolyLine);
		}

		polyLines = completeList;

		if(debugMeshToPoli)
		{
			for(i = 0; i<polyLines.Count; i++)
			{
				string buildString = "polyLines["+i+"] =";
				foreach(Pair p in polyLines[i])
				{
					buildString += " "+ p;
				}
				Debug.Log(buildString);
			}
		}

		// For each loop, the deepest existing container whose loop holds the new loop's first
		// vertex becomes its parent, and containers at that level lying inside the new loop move
		// under it. Depth 0 are outlines, depth 1 their holes, depth 2 islands in holes, and so
		// on.
		List<PolyLineContainer> upperContainers = new List<PolyLineContainer>();
		for(i = 0; i<polyLines.Count; i++)
		{
			PolyLineContainer newContainer = new PolyLineContainer(i);
			if(upperContainers.Count == 0)
			{
				upperContainers.Add(newContainer);
			}
			else
			{
				PolyLineContainer parentContainer = FindDirectPLCParent(vertices, polyLines, upperContainers, i);
				if(parentContainer == null)
				{
					if(debugMeshToPoli)
					{
						Debug.Log("Found no parents for line "+i+" yet");
					}
					PopulateChildren(vertices, polyLines, upperContainers, newContainer);
					if(debugMeshToPoli)
					{
						Debug.Log("Found "+newContainer.subContainers.Count+" children for line "+i+" so far");
					}
					upperContainers.Add(newContainer);
				}
				else
				{
					if(debugMeshToPoli)
					{
						Debug.Log("Line "+i+" is child of line "+parentContainer.polyLineId);
					}
					PopulateChildren(vertices, polyLines, parentContainer.subContainers, newContainer);
					if(debugMeshToPoli)
					{
						Debug.Log("Found "+newContainer.subContainers.Count+" children for line "+i+" so far");
					}
					parentContainer.subContainers.Add(newContainer);
				}
			}
		}
		foreach(PolyLineContainer pLC in upperContainers)
		{
			Populate_Polys_Recursive(vertices, polyLines, result, pLC);
		}
		if(result.Polygons.Any() && result.Polygons.ElementAt(0).Holes != null)
		{
			Debug.Log("Polygon 0 has "+result.Polygons.ElementAt(0).Holes.Count + " holes");
		}
		return result;
	}

	/// <summary>
	/// Adds pLC's polygon with its direct children as holes, then recurses into grandchildren,
	/// skipping the hole level.
	/// </summary>
	static void Populate_Polys_Recursive(List<Vector3> verts, List<List<Pair>> pLines, PolygonSet pSet, PolyLineContainer pLC)
	{
		pSet.Add(CreatePoly(verts, pLines, pLC));
		foreach(PolyLineContainer subC in pLC.subContainers)
		{
			foreach(PolyLineContainer subsubC in subC.subContainers)
			{
				Populate_Polys_Recursive(verts, pLines, pSet, subsubC);
			}
		}
	}

	/// <summary>
	/// Joins each pair's text with a leading space; an empty polyline gives an empty string.
	/// </summary>
	static string PolyLineToString(List<Pair> pLine)
	{
		string s = string.Empty;
		foreach(Pair p in pLine)
		{
			s += " "+ p;
		}
		return s;
	}

	/// <summary>
	/// Node of the containment tree: polyLineId indexes the traced polylines and subContainers
	/// holds loops lying directly inside.
	/// </summary>
	public class PolyLineContainer
	{
		public int polyLineId;
		public List<PolyLineContainer> subContainers;

		public PolyLineContainer(int polyLineId)
		{
			subContainers = new List<PolyLineContainer>();
			this.polyLineId = polyLineId;
		}
	}

	/// <summary>
	/// Builds a ring from the start vertex of each loop edge, dropping z, and adds each direct
	/// child loop as a hole built the same way.
	/// </summary>
	static Polygon CreatePoly(List<Vector3> verts, List<List<Pair>> pLines, PolyLineContainer pLC)
	{
		Polygon returnV;
		List<PolygonPoint> polyPoints = new List<PolygonPoint>();

		for(int i = 0; i<pLines[pLC.polyLineId].Count; i++)
		{
			Pair currentPair = pLines[pLC.polyLineId][i];
			polyPoints.Add(((Vector2)verts[currentPair.x]).ToPolygonPointPoint());
		}
		for(int i = 0; i < pLines[pLC.polyLineId].Count; i++)
		{
			polyPoints[i].Next = polyPoints[(i+1)%pLines[pLC.polyLineId].Count];
			polyPoints[i].Previous = ((i == 0) ? polyPoints[pLines[pLC.polyLineId].Count-1] : polyPoints[i-1]);
		}

		returnV = new Polygon(polyPoints);

		foreach(PolyLineContainer pSubLC in pLC.subContainers)
		{
			polyPoints = new List<PolygonPoint>();
			for(int i = 0; i<pLines[pSubLC.polyLineId].Count; i++)
			{
				Pair currentPair = pLines[pSubLC.polyLineId][i];
				polyPoints.Add(((Vector2)verts[currentPair.x]).ToPolygonPointPoint());
			}
			for(int i = 0; i < pLines[pSubLC.polyLineId].Count; i++)
			{
				polyPoints[i].Next = polyPoints[(i+1)%pLines[pSubLC.polyLineId].Count];
				polyPoints[i].Previous = ((i == 0) ? polyPoints[pLines[pSubLC.polyLineId].Count-1] : polyPoints[i-1]);
			}
			returnV.AddHole(new Polygon(polyPoints));
		}

		return returnV;
	}

	/// <summary>
	/// Returns the deepest container, searching downward from candidates, whose loop contains the
	/// first vertex of loop polyLineIndex, or null. Only that one vertex is tested and the first
	/// matching candidate at each level wins.
	/// </summary>
	static PolyLineContainer FindDirectPLCParent(List<Vector3> verts, List<List<Pair>> pLines, List<PolyLineContainer>candidates, int polyLineIndex)
	{
		PolyLineContainer returnPLC;
		foreach(PolyLineContainer container in candidates)
		{
			if(PointIsInsidePolyLine(verts, pLines[container.polyLineId], pLines[polyLineIndex][0].x))
			{
				returnPLC = FindDirectPLCParent(verts, pLines, container.subContainers, polyLineIndex);
				return (returnPLC != null) ? returnPLC : container;
			}
		}
		return null;
	}

	/// <summary>
	/// Walking backwards keeps RemoveAt from skipping the next candidate.
	/// </summary>
	static void PopulateChildren(List<Vector3> verts, List<List<Pair>> pLines, List<PolyLineContainer>candidates, PolyLineContainer parent)
	{
		for(int i = candidates.Count-1; i>=0; i--)
		{
			PolyLineContainer container = candidates[i];
			if(PointIsInsidePolyLine(verts, pLines[parent.polyLineId], pLines[container.polyLineId][0].x))
			{
				parent.subContainers.Add(container);
				candidates.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Even-odd test: a horizontal ray toward +x, ending 10% of the loop's width past its right
	/// bound, is tested against every edge and an odd crossing count means inside. Example: a point
	/// in a square's middle crosses only the right edge, count 1, so true.
	/// </summary>
	static bool PointIsInsidePolyLine(List<Vector3> verts, IList<Pair> polyLine, int pointIndex)
	{
		int RayIntersections = 0;
		Rect bounds = PolyLineBoundingRect(verts, polyLine);
		float rayLenght = bounds.xMax + bounds.width*.1f;
		float rayLenghtFromPoint = rayLenght - verts[pointIndex].x;
		if(!bounds.Contains(verts[pointIndex]))
		{
			return false;
		}
		Vector2 lower;
		Vector2 upper;
		Vector3 intersection;
		string s = "PointIsInsidePolyLine: Polyline points:";
		foreach(Pair pair in polyLine)
		{
			s+=" "+ verts[pair.x];
			if(verts[pair.x].y<verts[pair.y].y)
			{
				lower = verts[pair.x];
				upper = verts[pair.y];
			}
			else
			{
				lower = verts[pair.y];
				upper = verts[pair.x];
			}
			// Only edges whose y range strictly contains the point's y are tested, so horizontal
			// edges are skipped and a vertex at exactly the ray's height is counted by neither
			// edge meeting it.
			if(lower.y < verts[pointIndex].y)
			{
				if(verts[pointIndex].y < upper.y)
				{
					// A PointOnWhichSideOfLineSegment result of 0 is taken here as the
					// intersection lying between a segment's ends, on the edge and on the ray.
					if(Math3D.LineLineIntersection( out intersection,  lower, (upper-lower).normalized, verts[pointIndex], Vector2.right) &&
					   Math3D.PointOnWhichSideOfLineSegment(lower, upper, intersection) == 0 &&
					   Math3D.PointOnWhichSideOfLineSegment(verts[pointIndex], (Vector2)verts[pointIndex] + Vector2.right * rayLenghtFromPoint, intersection) == 0)
					{
						RayIntersections ++;
					}
				}
			}
		}
		if(RayIntersections%2 > 0)
		{
			return true;
		}
		return false;
	}

	public static PolygonSet GetContour(PolygonSet pSet, float width)
	{
		PolygonSet returnValue = new PolygonSet();
		foreach(Polygon p in pSet.Polygons)
		{
			foreach(Polygon p2 in GetContour(p, width).Polygons)
			{
				returnValue.Add(p2);
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Builds a band of the given width around pol: each outline point is moved by getOuterPoint,
	/// the moved points are linked into a ring, and corners that flip during the move are merged.
	/// The set holds that ring with pol as its hole, plus, for each hole of pol, a polygon with the
	/// hole as outline and its moved ring as hole.
	/// </summary>
	static PolygonSet GetContour(Polygon pol, float width)
	{
		PolygonSet returnPSet = new PolygonSet();
		
		List<PolygonPoint> newPoints = new List<PolygonPoint>();
		foreach(TriangulationPoint p in pol.Points)
		{
			newPoints.Add(getOuterPoint((PolygonPoint)p, width));
		}
		
		Dictionary<PolygonPoint, Pair> outgoingEdges = new Dictionary<PolygonPoint, Pair>(); //dictionary with points from outer polygon and the
		// indexes of the inner polygon's edge that leaves their point (pair. x to pair. y)
		Dictionary<PolygonPoint, Pair> incomingEdges = new Dictionary<PolygonPoint, Pair>(); // dictionary with points from outer polygon and the
		//indexes of the inner polygon's edge that arrives at their point (pair. x to pair. y)
		
		
		for(int i = 0; i<newPoints.Count; i++)
		{
			newPoints[i].Previous = ((i==0)?newPoints[newPoints.Count-1] : newPoints[i-1]);
			newPoints[i].Next = newPoints[(i+1)%newPoints.Count];
			
			// Pol.Points indices of the original edges leaving and entering point i, so merged
			// points still know their original edge directions.
			outgoingEdges.Add(newPoints[i], new Pair(i, pol.Points.IndexOf (((PolygonPoint)pol.Points[i]).Next) ));
			incomingEdges.Add(newPoints[i], new Pair(pol.Points.IndexOf (((PolygonPoint)pol.Points[i]).Previous), i));
		}	
		//removing new spikes
		bool needsOptimization = true;
		// dot1 compares the directions to a moved point's neighbours, dot2 the directions of its
		// original edges. If the original corner is not near a right angle (|dot2| > 0.001) and
		// the signs differ, the move flipped the corner, so this point and the next are replaced
		// by one; the scan restarts after each merge.
		while(needsOptimization)
		{
			needsOptimization = false;
			for(int i = 0; i<newPoints.Count; i++)
			{
				Vector2 vec1 = newPoints[i].Previous.ToVector2() - newPoints[i].ToVector2();
				Vector2 vec2 = newPoints[i].Next.ToVector2() - newPoints[i].ToVector2();
				Vector2 vec3 = pol.Points[incomingEdges[newPoints[i]].x].ToVector2() -
					pol.Points[incomingEdges[newPoints[i]].y].ToVector2();
				Vector2 vec4 = pol.Points[outgoingEdges[newPoints[i]].y].ToVector2() -
					pol.Points[outgoingEdges[newPoints[i]].x].ToVector2();
				
				float dot1 = Vector2.Dot(vec1.normalized, vec2.normalized);
				float dot2 = Vector2.Dot(vec3.normalized, vec4.normalized);
				
				if(Mathf.Abs(dot2) > 0.001f && Mathf.Sign(dot2) != Mathf.Sign(dot1))
				{
					// The merged point is where the shifted line of i's original incoming edge
					// meets that of the next point's original outgoing edge.
					PolygonPoint newPoint = GetOuterPoint(pol.Points[incomingEdges[newPoints[i]].x].ToVector2(),
					                                      pol.Points[incomingEdges[newPoints[i]].y].ToVector2() -
					                                      pol.Points[incomingEdges[newPoints[i]].x].ToVector2(),
					                                      pol.Points[outgoingEdges[newPoints[i].Next].y].ToVector2(),
					                                      pol.Points[outgoingEdges[newPoints[i].Next].y].ToVector2() -
					                                      pol.Points[outgoingEdges[newPoints[i].Next].x].ToVector2(),
					                                      width).ToPolygonPointPoint();
					
					// Splices the new point between i's Previous and the Next of i's Next; the old
					// points keep their own links, which the removals below use.
					newPoint.Previous = newPoints[i].Previous;
					newPoint.Previous.Next = newPoint;
					newPoint.Next = newPoints[i].Next.Next;
					newPoint.Next.Previous = newPoint;
					
					// Inherits i's incoming edge and the next point's outgoing edge for later
					// checks.
					outgoingEdges.Add(newPoint, outgoingEdges[newPoints[i].Next]);
					incomingEdges.Add (newPoint, incomingEdges[newPoints[i]]);
					
					
					// Inserting at i moves the old point to i+1; it and its Next are then removed
					// from both maps and the list.
					newPoints.Insert(i, newPoint);
					
					newPoint = newPoints[i+1];
					outgoingEdges.Remove(newPoint.Next);
					outgoingEdges.Remove(newPoint);

					incomingEdges.Remove(newPoint.Next);
					incomingEdges.Remove(newPoint);

					newPoints.Remove(newPoint.Next);
					newPoints.Remove(newPoint);
					
					needsOptimization = true;
					break;
				}
			}
		}
		
		// pol as the hole makes the band between the ring and pol the area to triangulate; pol's
		// point objects are reused.
		Polygon returnP = new Polygon(newPoints);
		returnP.AddHole(pol);
		returnPSet.Add(returnP);
		if(pol.Holes != null)
		{
			// Hole bands swap roles: the hole's points are the outline and its moved ring the
			// hole.
			foreach(Polygon hole in pol.Holes)
			{
				newPoints = new List<PolygonPoint>();
				foreach(TriangulationPoint p in hole.Points)
				{
					newPoints.Add((PolygonPoint)p);
				}
				returnP = new Polygon(newPoints);
				
				newPoints = new List<PolygonPoint>();
				
				foreach(TriangulationPoint p in hole.Points)
				{
					newPoints.Add(getOuterPoint((PolygonPoint)p, width));
				}
				for(int i = 0; i<newPoints.Count; i++)
				{
					newPoints[i].Previous = ((i==0)?newPoints[newPoints.Count-1] : newPoints[i-1]);
					newPoints[i].Next = newPoints[(i+1)%newPoints.Count];
				}
				returnP.AddHole(new Polygon(newPoints));
				returnPSet.Add(returnP);
			}
		}
		return returnPSet;
	}

	/// <summary>
	/// Shifts the lines prev→p and p→next by dist along each one's left-hand normal (-y, x) and
	/// returns where they meet. Example: prev (0,0), p (1,0), next (1,1) give lines y = d and x = 1
	/// - d, meeting at (1 - d, d).
	/// </summary>
	static PolygonPoint getOuterPoint(PolygonPoint p, float dist)
	{
		Vector3 middle = p.ToVector2();
		Vector3 prev = p.Previous.ToVector2();
		Vector3 next = p.Next.ToVector2();
		
		Vector3 edgeVector = middle - prev;
		Vector3 perpendicular;
		perpendicular.x = -edgeVector.y;
		perpendicular.y = edgeVector.x;
		
		perpendicular.z = 0;
		perpendicular.Normalize();
		perpendicular *= dist;
		
		Vector3 edgeVector2 = next - middle;
		Vector3 perpendicular2;
		perpendicular2.x = -edgeVector2.y;
		perpendicular2.y = edgeVector2.x;
		
		perpendicular2.z = 0;
		perpendicular2.Normalize();
		perpendicular2 *= dist;
		
		Vector3 iPoint1, iPoint2;
		bool linesMeet = Math3D.ClosestPointsOnTwoLines(out iPoint1, out iPoint2, 
		                                  prev + perpendicular, edgeVector.normalized,
		                                  next + perpendicular2, edgeVector2.normalized);
		// Collinear neighbours make the shifted lines parallel; the case is logged and both lines
		// are drawn for 120 seconds.
		if(!linesMeet)
		{
			Debug.Log("got paralel lines when trying to get outer point of "+p.ToVector2()+". previous = "+prev+", next = "+next);
			Debug.DrawLine(prev+perpendicular, prev+perpendicular+edgeVector*4, Color.white, 120);
			Debug.DrawLine(next+perpendicular2, next+perpendicular2-edgeVector2*4, Color.white, 120);
		}
		return new PolygonPoint(iPoint1.x, iPoint1.y);
	}

	/// <summary>
	/// Like the two-argument version, but the incoming edge is taken bypassPrevious points back
	/// along Previous links; with 0 both give the same point.
	/// </summary>
	static PolygonPoint getOuterPoint(PolygonPoint p, float dist, int bypassPrevious)
	{
		PolygonPoint currentP = p;
		for(int i = 0; i<bypassPrevious; i++)
		{
			currentP = currentP.Previous;
		}

		Vector3 middle = currentP.ToVector2();
		Vector3 prev = currentP.Previous.ToVector2();
		
		Vector3 edgeVector = middle - prev;
		Vector3 perpendicular;
		perpendicular.x = -edgeVector.y;
		perpendicular.y = edgeVector.x;
		
		perpendicular.z = 0;
		perpendicular.Normalize();
		perpendicular *= dist;

		middle = p.ToVector2();
		Vector3 next = p.Next.ToVector2();
		
		Vector3 edgeVector2 = next - middle;
		Vector3 perpendicular2;
		perpendicular2.x = -edgeVector2.y;
		perpendicular2.y = edgeVector2.x;


		perpendicular2.z = 0;
		perpendicular2.Normalize();
		perpendicular2 *= dist;
		
		Vector3 iPoint1, iPoint2;
		bool linesMeet = Math3D.ClosestPointsOnTwoLines(out iPoint1, out iPoint2, 
		                                              prev + perpendicular, edgeVector.normalized,
		                                              next + perpendicular2, edgeVector2.normalized);
		if(!linesMeet)
		{
			Debug.Log("got paralel lines when trying to get outer point of "+p.ToVector2()+" while also bypassing "
			          +bypassPrevious+" incoming edges");
		}
		return new PolygonPoint(iPoint1.x, iPoint1.y);
	}

	/// <summary>
	/// Shifts each line by dist along its left-hand normal from its given point and returns the
	/// point on the incoming line closest to the outgoing line, which in the plane is their
	/// crossing.
	/// </summary>
	static Vector2 GetOuterPoint(Vector2 incomingPoint, Vector2 incomingVector, Vector2 outgoingPoint, Vector2 outgoingVector, float dist)
	{
		Vector2 offsetVectorIncoming;
		offsetVectorIncoming.x = -incomingVector.y;
		offsetVectorIncoming.y = incomingVector.x;
		offsetVectorIncoming.Normalize();
		offsetVectorIncoming *= dist;
		
		Vector2 offsetVectorOutgoing;
		offsetVectorOutgoing.x = -outgoingVector.y;
		offsetVectorOutgoing.y = outgoingVector.x;
		offsetVectorOutgoing.Normalize();
		offsetVectorOutgoing *= dist;
		
		Vector3 intersection1;
		Vector3 intersection2;

		if(!Math3D.ClosestPointsOnTwoLines(out intersection1, out intersection2, 
		                            incomingPoint+offsetVectorIncoming, incomingVector.normalized,
		                            outgoingPoint+offsetVectorOutgoing, outgoingVector.normalized))
		{
			Debug.LogError("GetOuterPoint got paralel lines as input: they are"+100*incomingVector.normalized+ " and "+100*outgoingVector.normalized);
		}
		
		return intersection1;
	}

	/// <summary>
	/// Grows a Rect, which starts at zero size at the origin, to cover each edge's start vertex.
	/// </summary>
	static Rect PolyLineBoundingRect(List<Vector3> verts, IList<Pair> polyLine)
	{
		Rect result = new Rect();
		foreach(Pair p in polyLine)
		{
			if(verts[p.x].x < result.xMin)
			{
				result.xMin = verts[p.x].x;
			}
			else if(verts[p.x].x > result.xMax)
			{
				result.xMax = verts[p.x].x;
			}
			if(verts[p.x].y < result.yMin)
			{
				result.yMin = verts[p.x].y;
			}
			else if(verts[p.x].y > result.yMax)
			{
				result.yMax = verts[p.x].y;
			}
		}
		return result;
	}

	public static bool SegmentSegmentIntersection(out Vector3 intersection, Vector3 line1Point1, Vector3 line1Point2, Vector3 line2Point1, Vector3 line2Point2)
	{
		Vector3 p2;
		return Math3D.ClosestPointsOnTwoLines(out intersection, out p2, line1Point1, (line1Point2 - line1Point1).normalized,
		                                       line2Point1, (line2Point2 - line2Point1).normalized) && Math3D.PointOnWhichSideOfLineSegment(line1Point1, line1Point2, intersection) == 0 &&
			Math3D.PointOnWhichSideOfLineSegment(line2Point1, line2Point2,intersection) == 0;
	}

	/// <summary>
	/// Triangulates the set and packs all triangles into one mesh, sharing a vertex when
	/// List.IndexOf finds the same point; corners are read in order 2,1,0 and UVs equal x and y.
	/// </summary>
	public static Mesh PolySetToMesh(PolygonSet pSet)
	{
		P2T.Triangulate(pSet);
		
		Mesh result = new Mesh();
		List<TriangulationPoint> points = new List<TriangulationPoint>();
		List<int> triangles = new List<int>();
		foreach(Polygon p in pSet.Polygons)
		{
			foreach(DelaunayTriangle t in p.Triangles)
			{
				for(int i=2; i >=0; i--)
				{
					int id = points.IndexOf(t.Points[i]);
					if(id < 0)
					{
						points.Add(t.Points[i]);
						id = points.Count-1;
					}
					triangles.Add(id);
				}
			}
		}
		
		Vector3[] vertices = new Vector3[points.Count];
		Vector2[] uvs = new Vector2[points.Count];
		for(int i = 0; i<points.Count; i++)
		{
			vertices[i] = new Vector3((float)points[i].X, (float)points[i].Y, 0);
			uvs[i] = vertices[i];
		}
		
		result.vertices = vertices;
		result.uv = uvs;
		result.triangles = triangles.ToArray();
		result.RecalculateNormals();
		return result;
	}

	/// <summary>
	/// Drops each triangle whose corners all lie inside another triangle; vertices and UVs are
	/// kept. Walking down from the last triangle means removing triangle i never moves one still to
	/// be visited.
	/// </summary>
	static Mesh OptimizeMesh(Mesh inputMesh)
	{
		Debug.Log(inputMesh.GetTriangles(0).Length);
		Mesh optimizedMesh = new Mesh();
		List<Vector3> vertices = new List<Vector3>(inputMesh.vertices);
		List<Vector2> uvs = new List<Vector2>(inputMesh.uv);
		List<int> triangles = new List<int>(inputMesh.triangles);
		
		for(int i = triangles.Count/3-1; i>= 0; i--)
		{
			List<Vector3>triangleA = new List<Vector3>();
			triangleA.Add (vertices[triangles[i*3]]);
			triangleA.Add (vertices[triangles[i*3+1]]);
			triangleA.Add (vertices[triangles[i*3+2]]);
			
			for(int j = triangles.Count/3 -1; j >=0; j--)
			{
				if(j == i)
				{
					continue;
				}
				List<Vector3> triangleB = new List<Vector3>();
				triangleB.Add(vertices[triangles[j*3]]);
				triangleB.Add(vertices[triangles[j*3+1]]);
				triangleB.Add(vertices[triangles[j*3+2]]);
				
				if(TriangleAIsInsideTriangleB(triangleA, triangleB))
				{
					triangles.RemoveRange(i*3,3);
					break;
				}
			}
		}
		
		optimizedMesh.vertices = vertices.ToArray();
		optimizedMesh.uv = uvs.ToArray();
		optimizedMesh.triangles = triangles.ToArray();
		optimizedMesh.RecalculateNormals();
		
		return optimizedMesh;
	}

	/// <summary>
	/// True when the vertex lies inside a triangle with no corner at that position, marking
	/// boundary vertices covered by other mesh parts; Unity's Vector3 equality tolerates tiny
	/// differences. A length not divisible by three logs an error and gives false.
	/// </summary>
	static bool PointIsInterior(int[] triangles, List<Vector3> vertices, int pointIndex)
	{
		if(triangles.Length%3 != 0)
		{
			Debug.LogError("PoligonBuilder::PointIsInterior method received a triangle array that has an invalid length (not multiple of 3)");
			return false;
		}

		for(int i = 0; i<triangles.Length; i+=3)
		{
			if(vertices[pointIndex] != vertices[triangles[i]] && vertices[pointIndex] != vertices[triangles[i+1]] &&
			   vertices[pointIndex] != vertices[triangles[i+2]] &&
			   Math3D.PointIsInsideTriangle(vertices[pointIndex], vertices[triangles[i]], vertices[triangles[i+1]], vertices[triangles[i+2]]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Any positive SignedDotProduct for a corner of A against an edge of B means outside, so
	/// corners on an edge (value 0) count as inside; a zero-length edge in B gives false.
	/// </summary>
	static bool TriangleAIsInsideTriangleB(IList<Vector3> triangleA, IList<Vector3> triangleB)
	{
		foreach(Vector3 aPoint in triangleA)
		{
			for(int i = 0; i<3; i++)
			{
				Vector3 point1 = triangleB[i];
				Vector3 point2 = triangleB[(i+1)%3];
				if(point1 == point2)
				{
					return false;
				}

				float dotProduct = Math3D.SignedDotProduct(point2-point1, aPoint-point1, Vector3.forward);

				if(dotProduct > 0)
				{
					return false;
				}
			}
		}
		return true;
	}

	//variables for debug GUI

	static List<Vector3> debugPoints1;
	/// <summary>
	/// Segment ends matching the starts in debugPoints1; OnDrawGizmos reads entries 2k and 2k+1 for
	/// intersection k of debugPoints3.
	/// </summary>
	static List<Vector3> debugPoints2;
	static List<Vector3> debugPoints3;
	static List<Vector3> debugPoints4;
	static int points4Index = 0;

	/// <summary>
	/// -1 means no debug intersection selected.
	/// </summary>
	static int intersectionDebugIndex;
	/// <summary>
	/// Working set shared by the GUI buttons and the gizmo drawing.
	/// </summary>
	PolygonSet polySet;
	int polyIndex;

	float contourWidth;

	/// <summary>
	/// Toggled by the Show/Hide PolySet button; when set, OnDrawGizmos draws polySet.
	/// </summary>
	[HideInInspector]
	bool showpolySetwithGizmos = false;

	/// <summary>
	/// Turns on the detailed logging inside Mesh2PolySet.
	/// </summary>
	public static bool debugMeshToPoli = false;

}

/*
 * Objective pieces, a round or a square type, are dragged in build mode, saved to and loaded from
 * a byte stream, and tested for overlap against other level pieces. Update moves the piece only
 * while it is the move tool's brush in the anchoring phase, then pushes the new position to its
 * attached beams. SerializeMe and Deserialize share one fixed record layout. Each overlap test
 * branches on the piece's own type and then the other piece's type, using half the renderer's
 * bounds width as the circle radius and the renderer's bounds corners as the rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectiveCog : CogBehaviour //cant put forts on this class
{
	/// <summary>
	/// Scratch vector and loop counter shared by Update, OverlapsObjective and IntersectsSegment so
	/// they need not be allocated per call.
	/// </summary>
	private Vector3 temp_v3;
	private int i;

	void OnEnable () 
	{
		SceneManager.Register(this);
	}

	void OnDisable()
	{
		// Always removes the last beam; the loop ends only if destroying a beam also removes it
		// from connectedBeams.
		while(connectedBeams.Count > 0)
		{	
			ObjectPoolManager.DestroyPooled(connectedBeams[connectedBeams.Count - 1].gameObject);
		}
		SceneManager.UnRegister(this); 
	}
	// Update is called once per frame
	void Update () 
	{
		if(SceneManager.BuildMode && SceneManager.SelectedTool == ToolType.Move && SceneManager.Instance.toolBrush == gameObject)
		{
			if(SceneManager.Instance.MoveStep == MovePhase.Anchoring)
			{
				temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				temp_v3.z = 0;
				// A mouse position outside the start zone bounds is ignored, so the piece stays at
				// its last valid position.
				if(aGUI.GetHierachyBounds(SceneManager.Instance.startZone.boundsHolder).Contains(temp_v3))//keep center within zone for fort moving
				{
					transform.position = temp_v3;
					//push update onto all connected beams
					foreach(HingeBehaviour connectedBeam in connectedBeams.FindAll(x => SceneManager.Instance.hingesToMove[x] != BeamState.FullyConnected))
					{
						if(!SceneManager.Instance.updatedBeamsThisFrame.Contains(connectedBeam))
							connectedBeam.UpdateAnchors();
					}
					foreach(HingeBehaviour connectedBeam in connectedBeams.FindAll(x => SceneManager.Instance.hingesToMove[x] == BeamState.FullyConnected))
					{
						if(!SceneManager.Instance.updatedBeamsThisFrame.Contains(connectedBeam))
							connectedBeam.UpdateAnchors();;

					}
				}
			}
		}
	}
	/// <summary>
	/// Record is 17 bytes: one type byte, then position x, position y, scale x and scale y as
	/// four-byte floats.
	/// </summary>
	public void SerializeMe(ref System.IO.MemoryStream stream)
	{
		stream.WriteByte((byte)type);
		byte[] b;
		b = System.BitConverter.GetBytes(transform.position.x);
		stream.Write(b,0,b.Length);
		b = System.BitConverter.GetBytes(transform.position.y);
		stream.Write(b,0,b.Length);
		b = System.BitConverter.GetBytes(transform.localScale.x);
		stream.Write(b,0,b.Length);
		b = System.BitConverter.GetBytes(transform.localScale.y);
		stream.Write(b,0,b.Length);
	}

	public static ObjectiveCog Deserialize(ref System.IO.MemoryStream stream)
	{
		// The type byte indexes SceneManager.ToolPrefabs, so it must match the order of that
		// array.
		ToolType t = (ToolType)stream.ReadByte();
		byte[] floatBuffer = new byte[4];
		stream.Read(floatBuffer,0,4);
		float x = System.BitConverter.ToSingle(floatBuffer,0);
		stream.Read(floatBuffer,0,4);
		float y = System.BitConverter.ToSingle(floatBuffer,0);
		// The object is created before the scale floats are read; z is fixed at 0 for position and
		// 1 for scale.
		GameObject g = ObjectPoolManager.CreatePooled(SceneManager.ToolPrefabs[(int)t],new Vector3(x,y,0),Quaternion.identity);
		stream.Read(floatBuffer,0,4);
		x = System.BitConverter.ToSingle(floatBuffer,0);
		stream.Read(floatBuffer,0,4);
		y = System.BitConverter.ToSingle(floatBuffer,0);
		g.transform.localScale = new Vector3(x,y,1);
		return g.GetComponent<ObjectiveCog>();
	}

	public override bool OverlapsBeam(HingeBehaviour beam)
	{
		return beam.OverlapsObjective(this);
	}
	public override bool OverlapsWheel(WheelBehaviour wheel)
	{
		return wheel.OverlapsObjective(this);
	}
	public override bool OverlapsObjective(ObjectiveCog oC)
	{
		switch(type)
		{
		case ToolType.ObjectiveWheel:
		{
			switch(oC.type)
			{
			case ToolType.ObjectiveWheel:
			{//just a circle check
					if(oC == this)
						return false;
					// Centres must be closer than the sum of radii: widths 2 and 4 give radii 1
					// and 2, so centres 2.5 apart overlap and 3 apart do not.
					return (oC.transform.position - transform.position).magnitude < (renderer.bounds.size.x + oC.renderer.bounds.size.x)/2;
			}
			case ToolType.ObjectiveRect:
			{
					// A wheel centre inside the rectangle's collider counts as overlap even when
					// no edge is near.
					if(oC.collider2D.OverlapPoint(transform.position))
						return true;
					// Corners are added in perimeter order, so each corner i and corner (i+1)%4
					// form an edge, with i = 3 wrapping back to corner 0.
					List<Vector3> corners = new List<Vector3>();//rect corners
					corners.Add(oC.renderer.bounds.min);
					temp_v3 = oC.renderer.bounds.min; temp_v3.y = oC.renderer.bounds.max.y;
					corners.Add(temp_v3);
					corners.Add(oC.renderer.bounds.max);
					temp_v3 = oC.renderer.bounds.max; temp_v3.y = oC.renderer.bounds.min.y;
					corners.Add(temp_v3);
					float sRadius = (renderer.bounds.size.x)/2;
					for(i = 0;i < 4;i++)
					{
						if((corners[i] - transform.position).magnitude < sRadius)
							return true;
						if(Math3D.PointToSegmentDistance(transform.position,corners[i],corners[(i+1)%4]) < sRadius)
							return true;
					}
					return false;
			}
			default:
				return false;
			}
		}
		case ToolType.ObjectiveRect:
		{
			switch(oC.type)
			{
			case ToolType.ObjectiveWheel://to make it one call up the correct chain
					// Delegates to the wheel's case so the wheel-versus-rectangle logic exists
					// once.
					return oC.OverlapsObjective(this);
			case ToolType.ObjectiveRect:
			{	//should just test the in-range after finding the in-bounds but it handles resizing
					Vector3 oSize = (renderer.bounds.size + oC.renderer.bounds.size)/2;
					Vector2 displacement = transform.position - oC.transform.position;displacement.x = System.Math.Abs(displacement.x);displacement.y = System.Math.Abs(displacement.y);
					// Each axis offset is compared with the two half sizes on that axis: for widths 2
					// and 4, offsets (2.5, 0.5) overlap and (3.5, 0.5) do not. A piece never overlaps itself.
					return (oC != this && System.Math.Abs(displacement.x) < oSize.x && System.Math.Abs(displacement.y) < oSize.y);
			}
			default:
				return false;
			}
		}
		default:
			return false;
		}
	}
	public override bool OverlapsProp(PropBehaviour prop)
	{
		// A centre inside the prop's collider is an overlap before any edge is checked.
		if(prop.collider2D.OverlapPoint((transform.position)))
			return true;
		switch(type)
		{
		case ToolType.ObjectiveWheel:
		{
			float sRadius = (renderer.bounds.size).x/2;
				Vector3 lP,cP;
			// Each vertex is paired with p.Next, so every edge of the outline and of each hole is
			// tested in world space after TransformPoint.
			foreach(Poly2Tri.Polygon poly in prop.polySet.Polygons)
			{
				//main polygon
				foreach(Poly2Tri.PolygonPoint p in poly.Points)
				{
					lP = prop.transform.TransformPoint(p.ToVector2());
					cP = prop.transform.TransformPoint(p.Next.ToVector2());
					if(Math3D.PointToSegmentDistance(transform.position,lP,cP) < sRadius)
						return true;
				}
				//holes
				if(poly.Holes != null)
				{
					foreach(Poly2Tri.Polygon hole in poly.Holes)
					{	foreach(Poly2Tri.PolygonPoint p in hole.Points)
						{
							lP = prop.transform.TransformPoint(p.ToVector2());
							cP = prop.transform.TransformPoint(p.Next.ToVector2());
							if(Math3D.PointToSegmentDistance(transform.position,lP,cP) < sRadius)
								return true;
						}
					}
				}
			}
			return false;
		}
		case ToolType.ObjectiveRect:
		{
			Vector3 lP,cP;
			foreach(Poly2Tri.Polygon poly in prop.polySet.Polygons)
			{
				//main polygon
				foreach(Poly2Tri.PolygonPoint p in poly.Points)
				{
					lP = prop.transform.TransformPoint(p.ToVector2());
					cP = prop.transform.TransformPoint(p.Next.ToVector2());
					// Square pieces test each prop edge for crossing their own four edges through
					// IntersectsSegment.
					if(IntersectsSegment(lP,cP))
						return true;
				}
				//holes
				if(poly.Holes != null)
				{
					foreach(Poly2Tri.Polygon hole in poly.Holes)
					{	foreach(Poly2Tri.PolygonPoint p in hole.Points)
						{
							lP = prop.transform.TransformPoint(p.ToVector2());
							cP = prop.transform.TransformPoint(p.Next.ToVector2());
							if(IntersectsSegment(lP,cP))
								return true;
						}
					}
				}
			}
			return false;
		}
			default:
			return false;
		}
	}
	/// <summary>
	/// Returns true when a world-space segment comes within the radius of a round piece, or crosses
	/// an edge of a square piece's bounds.
	/// </summary>
	private bool IntersectsSegment(Vector3 pointA, Vector3 pointB)
	{
		switch(type)
		{
		case ToolType.ObjectiveWheel:
		{
			float sRadius = (renderer.bounds.size).x/2;
			if(Math3D.PointToSegmentDistance(transform.position,pointA,pointB) < sRadius)
				return true;
			return false;
		}
		case ToolType.ObjectiveRect:
		{
			List<Vector3> corners = new List<Vector3>();//rect corners
			corners.Add(renderer.bounds.min);
			temp_v3 = renderer.bounds.min; temp_v3.y = renderer.bounds.max.y;
			corners.Add(temp_v3);
			corners.Add(renderer.bounds.max);
			temp_v3 = renderer.bounds.max; temp_v3.y = renderer.bounds.min.y;
			corners.Add(temp_v3);
			for(i = 0;i < 4;i++)
			{
				if(Math3D.AreLineSegmentsCrossing(pointA,pointB,corners[i],corners[(i+1)%4]))
					return true;
			}
			return false;
		}
		default:
			return false;
		}
	}

}

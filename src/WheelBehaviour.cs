using UnityEngine;
using System.Collections.Generic;

// A wheel of one of the three kinds (type Wheel1 to Wheel3). Like ObjectiveCog's round piece it
// registers with SceneManager while enabled, takes its beams down when disabled, is saved as a
// type byte and a position, and tests overlaps as a circle as wide as its renderer.
public class WheelBehaviour : CogBehaviour {
	// The child holding the background sprite that does not turn with the wheel.
	public WhellBackgroundBehaviour bkgndBehave;

	private Vector3 temp_v3;

	void Awake() {
		connectedBeams = new List<HingeBehaviour>();
		if(anchors == null)
			anchors = new List<Collider2D>();
	}

	void OnEnable() {
		SceneManager.Register(this);
	}

	void OnDisable() {
		// Each beam is dropped from the list before it goes, so the loop ends whatever the beam's
		// own OnDisable does.
		while(connectedBeams.Count > 0) {
			HingeBehaviour beam = connectedBeams[connectedBeams.Count - 1];
			connectedBeams.RemoveAt(connectedBeams.Count - 1);
			ObjectPoolManager.DestroyPooled(beam.gameObject);
		}
		SceneManager.UnRegister(this);
	}

	// While this wheel is the tool brush it follows the pointer inside the start zone: as a new
	// wheel, and in the move tool's anchoring phase, where its beams follow it.
	void Update() {
		if(!SceneManager.BuildMode || SceneManager.Instance.toolBrush != gameObject)
			return;
		bool placing = SceneManager.SelectedTool == ToolType.Wheel1 || SceneManager.SelectedTool == ToolType.Wheel2 || SceneManager.SelectedTool == ToolType.Wheel3;
		bool moving = SceneManager.SelectedTool == ToolType.Move && SceneManager.Instance.MoveStep == MovePhase.Anchoring;
		if(!placing && !moving)
			return;
		temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		temp_v3.z = 0;
		if(!aGUI.GetHierachyBounds(SceneManager.Instance.startZone.boundsHolder).Contains(temp_v3))
			return;
		transform.position = temp_v3;
		if(moving) {
			foreach(HingeBehaviour connectedBeam in connectedBeams.FindAll(x => SceneManager.Instance.hingesToMove[x] != BeamState.FullyConnected)) {
				if(!SceneManager.Instance.updatedBeamsThisFrame.Contains(connectedBeam))
					connectedBeam.UpdateAnchors();
			}
			foreach(HingeBehaviour connectedBeam in connectedBeams.FindAll(x => SceneManager.Instance.hingesToMove[x] == BeamState.FullyConnected)) {
				if(!SceneManager.Instance.updatedBeamsThisFrame.Contains(connectedBeam))
					connectedBeam.UpdateAnchors();
			}
		}
	}

	// Record of 9 bytes: the type byte, then position x and y as four-byte floats.
	public void SerializeMe(ref System.IO.MemoryStream stream) {
		stream.WriteByte((byte)type);
		byte[] b = System.BitConverter.GetBytes(transform.position.x);
		stream.Write(b, 0, b.Length);
		b = System.BitConverter.GetBytes(transform.position.y);
		stream.Write(b, 0, b.Length);
	}

	public static WheelBehaviour Deserialize(ref System.IO.MemoryStream stream) {
		ToolType t = (ToolType)stream.ReadByte();
		byte[] floatBuffer = new byte[4];
		stream.Read(floatBuffer, 0, 4);
		float x = System.BitConverter.ToSingle(floatBuffer, 0);
		stream.Read(floatBuffer, 0, 4);
		float y = System.BitConverter.ToSingle(floatBuffer, 0);
		GameObject g = ObjectPoolManager.CreatePooled(SceneManager.ToolPrefabs[(int)t], new Vector3(x, y, 0), Quaternion.identity);
		return g.GetComponent<WheelBehaviour>();
	}

	float Radius {
		get { return renderer.bounds.size.x / 2; }
	}

	public override bool OverlapsWheel(WheelBehaviour wheel) {
		if(wheel == this)
			return false;
		return (wheel.transform.position - transform.position).magnitude < Radius + wheel.Radius;
	}

	public override bool OverlapsObjective(ObjectiveCog oC) {
		switch(oC.type) {
			case ToolType.ObjectiveWheel:
				return (oC.transform.position - transform.position).magnitude < Radius + oC.renderer.bounds.size.x / 2;
			case ToolType.ObjectiveRect:
				if(oC.collider2D.OverlapPoint(transform.position))
					return true;
				Bounds b = oC.renderer.bounds;
				Vector3[] corners = { b.min, new Vector3(b.min.x, b.max.y, b.min.z), b.max, new Vector3(b.max.x, b.min.y, b.max.z) };
				for(int i = 0; i < 4; i++) {
					if((corners[i] - transform.position).magnitude < Radius)
						return true;
					if(Math3D.PointToSegmentDistance(transform.position, corners[i], corners[(i + 1) % 4]) < Radius)
						return true;
				}
				return false;
			default:
				return false;
		}
	}

	public override bool OverlapsBeam(HingeBehaviour beam) {
		return beam.OverlapsWheel(this);
	}

	public override bool OverlapsProp(PropBehaviour prop) {
		if(prop.collider2D.OverlapPoint(transform.position))
			return true;
		foreach(Poly2Tri.Polygon poly in prop.polySet.Polygons) {
			if(EdgesWithinRadius(prop, poly))
				return true;
			if(poly.Holes != null)
				foreach(Poly2Tri.Polygon hole in poly.Holes)
					if(EdgesWithinRadius(prop, hole))
						return true;
		}
		return false;
	}

	bool EdgesWithinRadius(PropBehaviour prop, Poly2Tri.Polygon ring) {
		foreach(Poly2Tri.PolygonPoint p in ring.Points) {
			Vector3 lP = prop.transform.TransformPoint(p.ToVector2());
			Vector3 cP = prop.transform.TransformPoint(p.Next.ToVector2());
			if(Math3D.PointToSegmentDistance(transform.position, lP, cP) < Radius)
				return true;
		}
		return false;
	}
}

/*
 * Keeps a two-ended beam joined by two 2D hinge joints to the cogs or fixed world points it spans,
 * stretching and rotating its transform so its anchor children sit on those points.
 * ConnectLeftHinge and ConnectRightHinge attach an end, pick the sprite, realign the beam, push
 * the change on to beams being moved with it, and step the ConnectionState through New,
 * LeftConnected, RightConnected and FullyConnected. The ConnectionState setter turns colliders and
 * joints on or off as the beam enters or leaves FullyConnected. Each attached cog keeps this beam
 * in its connectedBeams list, so every connect and disconnect must update that list too. Update
 * drives the build-mode preview and anchor dragging, SerializeMe and Deserialize write and read
 * the beam's two ends, and the Overlaps methods test placement against wheels, objectives, other
 * beams and props.
 */
using UnityEngine;
using System.Collections.Generic;

public class HingeBehaviour : CogBehaviour {
	public HingeJoint2D leftHinge;
	public HingeJoint2D rightHinge;
	public Transform leftAnchor;
	public Transform rightAnchor;
	public SpriteRenderer spriteHolder;
	/// <summary>
	/// Backing field for ConnectionState; writing it directly skips the collider and joint
	/// switching done in the setter.
	/// </summary>
	[SerializeField] private BeamState connectionState;
	public BeamState ConnectionState{
		get {
			return connectionState;
		}
		set {
			// Acts only on a real change, so setting the same state twice does not toggle
			// colliders again.
			if(connectionState != value)
			{
				// Entering FullyConnected turns on the child colliders and this beam's own
				// collider, and turns on each joint only if that end has a body, so an end pinned
				// to a world point stays unjointed.
				if(value == BeamState.FullyConnected)
				{
					for(i = 0;i < transform.childCount;i++)
					{
						Collider2D childCollider = transform.GetChild(i).GetComponent<Collider2D>();
						if(childCollider != null)
							childCollider.enabled = true;
					}
					
					collider2D.enabled = true;
					leftHinge.enabled = leftHinge.connectedBody != null;
					rightHinge.enabled = rightHinge.connectedBody != null;
				}
				else {
					// Leaving FullyConnected turns the child colliders off again; the beam's own
					// collider is left as it is.
					if(connectionState == BeamState.FullyConnected)
					{
						for(i = 0;i < transform.childCount;i++)
						{
							Collider2D childCollider = transform.GetChild(i).GetComponent<Collider2D>();
							if(childCollider != null)
								childCollider.enabled = false;
						}
						
						leftHinge.enabled = leftHinge.connectedBody != null;
						rightHinge.enabled = rightHinge.connectedBody != null;
					}
				}
				
				connectionState = value;
			}
		}
	}
	/// <summary>
	/// Shared loop counter used by the ConnectionState setter.
	/// </summary>
	private int i;
	/// <summary>
	/// Scratch vector reused for scale and mouse-position math.
	/// </summary>
	private Vector3 temp_v3;
	
	/// <summary>
	/// Copies the anchor children's local positions into the joints so each joint pivots exactly
	/// where its anchor child sits.
	/// </summary>
	void Awake(){
		leftHinge.anchor = leftAnchor.localPosition;
		rightHinge.anchor = rightAnchor.localPosition;
	}
	
	void OnDisable(){
		// Walks backwards because a destroyed pooled beam runs its own OnDisable, which removes it
		// from this list through the Remove calls below and would shift later indices in a forward
		// loop.
		for(int i = connectedBeams.Count - 1;i >= 0;i--)
		{
			if(connectedBeams[i].gameObject.activeInHierarchy)
			{
				ObjectPoolManager.DestroyPooled(connectedBeams[i].gameObject);
			}
		}
		
		// Takes this beam off the connectedBeams lists of the cogs it was attached to, so they no
		// longer cascade updates into a pooled object.
		if(leftHinge.connectedBody != null)	leftHinge.connectedBody.GetComponent<CogBehaviour>().connectedBeams.Remove(this);
		if(rightHinge.connectedBody != null)rightHinge.connectedBody.GetComponent<CogBehaviour>().connectedBeams.Remove(this);
		
		leftHinge.connectedBody = rightHinge.connectedBody = null;
		// Resetting the state before clearing the joints lets a pooled beam start fresh in New the
		// next time it is used.
		ConnectionState = BeamState.New;
		leftHinge.enabled = rightHinge.enabled = false;
		collider2D.enabled = false;
		// Puts the beam back into trigger mode for its next placement.
		collider2D.isTrigger = true;
		
		
		SceneManager.UnRegister(this);
	}
	
	private BeamState tempBeamState;
		
	void Update(){
		if(SceneManager.BuildMode)
		{            
			//Hinge behaviour depends on whether we're in build mode and what tool we have selected as well as our connection state
			if( SceneManager.SelectedTool == ToolType.SolidBeam || 
			    SceneManager.SelectedTool == ToolType.WaterBeam
			  )
			{
				//The only behaviour we handle here is anchor adjustment for 1 unconnected hinge
				if(ConnectionState == BeamState.LeftConnected)
				{
					// Mouse position in world space, flattened onto the 2D plane.
					Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					mousePos.z = 0;
					//If this is going to be a valid hinge to add, lets show the preview
					if(aGUI.GetHierachyBounds(SceneManager.Instance.startZone.boundsHolder).Contains(mousePos))
					{
						// With a body the stored anchor is local to that body and is turned into
						// world space; with no body the anchor already is a world point.
						Vector3 basePoint = leftHinge.connectedBody != null ? leftHinge.connectedBody.transform.TransformPoint(leftHinge.connectedAnchor) : (Vector3)leftHinge.connectedAnchor;
						Vector3 relPosition = mousePos - basePoint;
						float relAngle = Mathf.Atan2(relPosition.y, relPosition.x) * Mathf.Rad2Deg;
						transform.rotation = Quaternion.Euler(0,0,relAngle);
						temp_v3 = transform.localScale;
						// Stretches the beam so the anchor spacing equals the distance to the
						// mouse; for example anchors 2 units apart locally and a mouse 6 units
						// away give an x scale of 3.
						temp_v3.x = relPosition.magnitude / (leftAnchor.localPosition - rightAnchor.localPosition).magnitude;
						transform.localScale = temp_v3;
						// Places the pivot along the beam direction at the left anchor's scaled
						// local distance, so when the left anchor lies on the local negative x
						// axis it lands on the base point.
						transform.position = basePoint + (relPosition.normalized * leftAnchor.localPosition.magnitude * transform.localScale.x);
					}
				}
			}
			else if(SceneManager.SelectedTool == ToolType.Move && SceneManager.Instance.MoveStep == MovePhase.Anchoring)
			{
				//We only care about checking out our anchors if we're being affected by a moving operation OR
				//	if this hinge was just added, which allows it to set it's own anchor so perhaps that and above
				//  should be the same check
				if(SceneManager.Instance.toolBrush.transform.root.gameObject == gameObject || SceneManager.Instance.hingesToMove.ContainsKey(this)){
					// Mouse position in world space for dragging an anchor.
					temp_v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					temp_v3.z = 0;
					if(aGUI.GetHierachyBounds(SceneManager.Instance.startZone.boundsHolder).Contains(temp_v3) && SceneManager.Instance.toolBrush != null && SceneManager.Instance.toolBrush.transform.root.gameObject == gameObject)
					{
						// The tool brush is the anchor child being dragged; anything other than
						// the right anchor moves the left end.
						if(SceneManager.Instance.toolBrush == rightAnchor.gameObject)
						{
							rightHinge.connectedAnchor = temp_v3;
						}
						else {
							leftHinge.connectedAnchor = temp_v3;
						}
						// Realigns this beam and, while Move is selected, any linked beams being
						// moved.
						UpdateAnchors();
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// Attaches the left end to a body at a body-local anchor, or with a null body pins it to a
	/// world point and turns the left joint off.
	/// </summary>
	public void ConnectLeftHinge(Rigidbody2D body, Vector2 anchor,ToolType targetType){
		
		leftHinge.connectedBody = body;
		leftHinge.connectedAnchor = anchor;
		if(body!=null)
		{
			// Registers this beam with the cog only once so a repeated connect does not add
			// duplicates.
			if(!leftHinge.connectedBody.GetComponent<CogBehaviour>().connectedBeams.Contains(this))leftHinge.connectedBody.GetComponent<CogBehaviour>().connectedBeams.Add(this);
			WheelBehaviour leftWheel = leftHinge.connectedBody.GetComponent<WheelBehaviour>();
			if(leftWheel != null)
			{
				switch(type)
				{
					case ToolType.WaterBeam:
						// Picks the odd-numbered water sprite for the wheel's type; for a type
						// value of 2 the index is 2 * 2 + 1 = 5.
						GetComponent<HingeBehaviour>().spriteHolder.sprite = SceneManager.Theme.waterBeamSprites[(int)leftWheel.type * 2 + 1];
						break;
					case ToolType.SolidBeam:
						GetComponent<HingeBehaviour>().spriteHolder.sprite = SceneManager.Theme.solidBeamSprite;
						break;
				}
			}
		}else{
			leftHinge.enabled = false;
		}
		
		// Realigns only if the right end is already attached; a beam with just a left end keeps
		// its shape until the right end arrives or Update previews it.
		if(ConnectionState == BeamState.FullyConnected || ConnectionState == BeamState.RightConnected)
		{
			Vector3 rightBase = rightHinge.connectedBody != null ? rightHinge.connectedBody.transform.TransformPoint(rightHinge.connectedAnchor) : (Vector3)rightHinge.connectedAnchor;
			Vector3 leftBase = leftHinge.connectedBody != null ? leftHinge.connectedBody.transform.TransformPoint(leftHinge.connectedAnchor) : (Vector3)leftHinge.connectedAnchor;
			Vector3 relPosition = rightBase - leftBase;
			float relAngle = Mathf.Atan2(relPosition.y, relPosition.x) * Mathf.Rad2Deg;
			
			transform.rotation = Quaternion.Euler(0,0,relAngle);
			temp_v3 = transform.localScale;
			temp_v3.x = relPosition.magnitude / (leftAnchor.localPosition - rightAnchor.localPosition).magnitude;
			transform.localScale = temp_v3;
			transform.position = leftBase + (relPosition.normalized * leftAnchor.localPosition.magnitude * transform.localScale.x);
		}
		
		// For beams being moved that hang off this beam, reconnects whichever of their ends is
		// attached to this beam's body so they follow its new pose; the dictionary value keeps a
		// side marked as the other one from being reconnected here.
		foreach(HingeBehaviour connectedHinge in connectedBeams){
			if(SceneManager.Instance.hingesToMove.ContainsKey(connectedHinge) && connectedHinge.ConnectionState == BeamState.FullyConnected)
			{
				if(SceneManager.Instance.hingesToMove[connectedHinge] != BeamState.RightConnected && connectedHinge.leftHinge.connectedBody == rigidbody2D)
				{
					connectedHinge.ConnectLeftHinge(rigidbody2D,connectedHinge.leftHinge.connectedAnchor,type);
				}
				else if(SceneManager.Instance.hingesToMove[connectedHinge] != BeamState.LeftConnected && connectedHinge.rightHinge.connectedBody == rigidbody2D)
				{
					connectedHinge.ConnectRightHinge(rigidbody2D,connectedHinge.rightHinge.connectedAnchor,type);
				}
			}
		}
		
		//left connected should only == true if both were false before
		switch(ConnectionState)
		{
			case BeamState.New:
				ConnectionState = BeamState.LeftConnected;
				break;
			case BeamState.RightConnected:
			case BeamState.FullyConnected:
				ConnectionState = BeamState.FullyConnected;
				break;
		}
		if(SceneManager.Settings.SoundEnabled)AudioSource.PlayClipAtPoint(SceneManager.Theme.hingeConnectSound,Vector2.zero);
	}
	
	/// <summary>
	/// Attaches the right end and always realigns the beam; for water beams between two wheels it
	/// may swap the ends first and picks a sprite from both wheels' types.
	/// </summary>
	public void ConnectRightHinge(Rigidbody2D body, Vector2 anchor,ToolType targetType){
		//make changes to the sprite if we're a water beam
		if(type == ToolType.WaterBeam && body != null && leftHinge.connectedBody != null)
		{
			WheelBehaviour leftWheel = leftHinge.connectedBody.GetComponent<WheelBehaviour>();
			WheelBehaviour rightWheel = body.GetComponent<WheelBehaviour>();
			//if our left wheel is redder than our right,
			//	put the connections on the right couplers, and do a null check to see whether they're wheels at all
			//  at the same time
			if(rightWheel != null && leftWheel != null && leftWheel.type > rightWheel.type)
			{
				Rigidbody2D tempBody = leftHinge.connectedBody;
				Vector2 tempAnchor = leftHinge.connectedAnchor;
				ToolType tempType = leftWheel.type;
				
				// Drops the old left wheel's link first, since that wheel is about to become the
				// right end and is registered again at the end of this method.
				leftWheel.connectedBeams.Remove(this);
				
				ConnectLeftHinge(body,anchor,targetType);
				leftWheel = rightWheel;
				body = tempBody;
				anchor = tempAnchor;
				targetType = tempType;
				// After the swap, rightWheel is the old left wheel, so the comparison below sees
				// the lower type on the left.
				rightWheel = body.GetComponent<WheelBehaviour>();
			}

			//there's a left wheel at least, grab the initial secret code
			if(leftWheel != null){
				switch(type)
				{
					case ToolType.WaterBeam:
						//This block does 2 things:
						//	1. compare wheel types to see if they're connected to 'equal' wheels (or something in between)
						bool[] digits = new bool[3];
						// digits[0] holds when there is no right wheel or both wheels share a
						// type.
						digits[0] = rightWheel == null || leftWheel.type == rightWheel.type;
						//	2. Determine what to display on the sprite editor
						if(digits[0])
						{
							//same colors, no middle section, and lighting depends on whether we're red or blue
							digits[1] = ((int)leftWheel.type) % 2 > 0;
							// For equal types the low two bits of the type value pick the sprite:
							// a type value of 3 gives digits true, true, true and a code of 7.
							digits[2] = ((int)leftWheel.type) / 2 > 0;
						}
						else {
							//if we're not equal,
							//the difference is greater than 0 (red > blue)
							digits[1] = ((int)rightWheel.type - (int)leftWheel.type - 1) > 0;
							// For different types, digits[1] holds when the types differ by more
							// than one and digits[2] when the left type is above zero: left 1 and
							// right 3 give false, true, true and a code of 6.
							digits[2] = ((int)leftWheel.type) > 0;
						}
						int finalCode = 0;
						for(int i = 0; i < 3; i++)
						{
							if(digits[i])
							{
								// Packs digits[0] into bit 0, digits[1] into bit 1 and digits[2]
								// into bit 2, giving a sprite index from 0 to 7.
								finalCode += 1 << i;
							}
						}
						spriteHolder.sprite = SceneManager.Theme.waterBeamSprites[finalCode];
						break;
					case ToolType.SolidBeam:
						spriteHolder.sprite = SceneManager.Theme.solidBeamSprite;
						break;
				}
			}
		}
		//move on to setting the connection details for the hinge
		rightHinge.connectedBody = body;
		rightHinge.connectedAnchor = anchor;
		
		// Both ends are now known, so the beam is stretched and rotated between their world points
		// as in Update's preview.
		Vector3 rightBase = rightHinge.connectedBody != null ? rightHinge.connectedBody.transform.TransformPoint(rightHinge.connectedAnchor) : (Vector3)rightHinge.connectedAnchor;
		Vector3 leftBase = leftHinge.connectedBody != null ? leftHinge.connectedBody.transform.TransformPoint(leftHinge.connectedAnchor) : (Vector3)leftHinge.connectedAnchor;
		Vector3 relPosition = rightBase - leftBase;
		float relAngle = Mathf.Atan2(relPosition.y, relPosition.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(0,0,relAngle);
		temp_v3 = transform.localScale;
		temp_v3.x = relPosition.magnitude / (leftAnchor.localPosition - rightAnchor.localPosition).magnitude;
		transform.localScale = temp_v3;
		transform.position = leftBase + (relPosition.normalized * leftAnchor.localPosition.magnitude * transform.localScale.x);

		// Same cascade as in ConnectLeftHinge, so beams being moved follow this beam.
		foreach(HingeBehaviour connectedHinge in connectedBeams){
			if(SceneManager.Instance.hingesToMove.ContainsKey(connectedHinge) && connectedHinge.ConnectionState == BeamState.FullyConnected)
			{
				if(SceneManager.Instance.hingesToMove[connectedHinge] != BeamState.RightConnected && connectedHinge.leftHinge.connectedBody == rigidbody2D)
				{
					connectedHinge.ConnectLeftHinge(rigidbody2D,connectedHinge.leftHinge.connectedAnchor,type);
				}
				else if(SceneManager.Instance.hingesToMove[connectedHinge] != BeamState.LeftConnected && connectedHinge.rightHinge.connectedBody == rigidbody2D)
				{
					connectedHinge.ConnectRightHinge(rigidbody2D,connectedHinge.rightHinge.connectedAnchor,type);
				}
			}
		}
		
		//right connected should only == true if both were false before
		switch(ConnectionState)
		{
			case BeamState.LeftConnected:
				ConnectionState = BeamState.FullyConnected;
				break;
			case BeamState.New:
				ConnectionState = BeamState.RightConnected;
				break;
		}
		
		// Registers with the body only while the right joint is enabled, which the setter does
		// when the beam becomes FullyConnected with a right body.
		if(rightHinge.enabled)if(!body.GetComponent<CogBehaviour>().connectedBeams.Contains(this))body.GetComponent<CogBehaviour>().connectedBeams.Add(this);
		if(SceneManager.Settings.SoundEnabled)AudioSource.PlayClipAtPoint(SceneManager.Theme.hingeConnectSound,Vector2.zero);
	}
	
	public void DisconnectFrom(Rigidbody2D body){
		// The right end is tried first, so if both ends sit on the same body only the right one is
		// detached.
		if(rightHinge.connectedBody == body)
		{
			DisconnectRightHinge();
		}
		else if(leftHinge.connectedBody == body)
		{
			DisconnectLeftHinge();
		}
	}
	
	public void DisconnectRightHinge(){
		if(rightHinge.connectedBody != null)
		{
			rightHinge.connectedBody.GetComponent<CogBehaviour>().connectedBeams.Remove(this);
			// Converts the body-local anchor to a world point before dropping the body, so the
			// free end stays where it was.
			rightHinge.connectedAnchor = rightHinge.connectedBody.transform.TransformPoint(rightHinge.connectedAnchor);
			rightHinge.connectedBody = null;
		}
		//right connected should only == true if both were false before
		switch(ConnectionState)
		{
			case BeamState.RightConnected:
				ConnectionState = BeamState.New;
				break;
				
			case BeamState.FullyConnected:
				ConnectionState = BeamState.LeftConnected;
				break;
		}
	}
	
	public void DisconnectLeftHinge(){
		if(leftHinge.connectedBody != null)
		{
			leftHinge.connectedBody.GetComponent<CogBehaviour>().connectedBeams.Remove(this);
			// Same world-point conversion as the right side, so the beam does not jump when its
			// left body goes.
			leftHinge.connectedAnchor = leftHinge.connectedBody.transform.TransformPoint(leftHinge.connectedAnchor);
			leftHinge.connectedBody = null;
		}
		
		// FullyConnected falls back to RightConnected and LeftConnected to New.
		switch(ConnectionState)
		{
			case BeamState.LeftConnected:
				ConnectionState = BeamState.New;
				break;
				
			case BeamState.FullyConnected:
				ConnectionState = BeamState.RightConnected;
				break;
		}
	}
	
	public void OnEnable(){
		SceneManager.Register(this);
		// A fresh list on each enable, so a pooled beam brings no old links with it.
		connectedBeams = new List<HingeBehaviour>();
	}
	
	/// <summary>
	/// Writes 19 bytes: type, left cog index, left x and y floats, right cog index, right x and y
	/// floats.
	/// </summary>
	public void SerializeMe(ref System.IO.MemoryStream stream){
		stream.WriteByte((byte)this.type);
		if(leftHinge.connectedBody != null)
		{
			// The cog index is stored as one byte; 255 is written when the end has no body.
			stream.WriteByte((byte)SceneManager.Cogs.IndexOf(leftHinge.connectedBody.GetComponent<CogBehaviour>()));
		}
		else {
			stream.WriteByte((byte)255);
		}
		
		byte[] floatBytes;
		// Points are saved in world space whether or not a body is attached.
		Vector2 leftConnectionPoint = leftHinge.connectedBody == null ? leftHinge.connectedAnchor : (Vector2)leftHinge.connectedBody.transform.TransformPoint(leftHinge.connectedAnchor);
		
		floatBytes = System.BitConverter.GetBytes(leftConnectionPoint.x);
		stream.Write(floatBytes,0,floatBytes.Length);
		floatBytes = System.BitConverter.GetBytes(leftConnectionPoint.y);
		stream.Write(floatBytes,0,floatBytes.Length);
		
		if(rightHinge.connectedBody != null)
		{
			stream.WriteByte((byte)SceneManager.Cogs.IndexOf(rightHinge.connectedBody.GetComponent<CogBehaviour>()));
		}
		else {
			stream.WriteByte((byte)255);
		}
		
		Vector2 rightConnectionPoint = rightHinge.connectedBody == null ? rightHinge.connectedAnchor : (Vector2)rightHinge.connectedBody.transform.TransformPoint(rightHinge.connectedAnchor);
		
		floatBytes = System.BitConverter.GetBytes(rightConnectionPoint.x);
		stream.Write(floatBytes,0,floatBytes.Length);
		floatBytes = System.BitConverter.GetBytes(rightConnectionPoint.y);
		stream.Write(floatBytes,0,floatBytes.Length);
	}
	
	/// <summary>
	/// Reads the layout written by SerializeMe in the same order, spawns a pooled beam of the
	/// stored type, and returns the cog IDs in BeamData for the caller to resolve into bodies.
	/// </summary>
	public static BeamData Deserialize(ref System.IO.MemoryStream stream){
		byte[] floatBuffer = new byte[4];
		GameObject newHinge;
		HingeBehaviour hinge;
		
		BeamData result = new BeamData();
		
		// The ID is taken from the Cogs count read before the new beam is created.
		result.myCogId = SceneManager.Cogs.Count;
		
		newHinge = ObjectPoolManager.CreatePooled(SceneManager.ToolPrefabs[stream.ReadByte()],Vector3.zero,Quaternion.identity);
		hinge = newHinge.GetComponent<HingeBehaviour>();
		
		result.type = hinge.type;
		
		result.leftConnectedCogID = (byte)stream.ReadByte();
		stream.Read(floatBuffer,0,4);
		result.leftConnectedAnchor.x = System.BitConverter.ToSingle(floatBuffer,0);
		stream.Read(floatBuffer,0,4);
		result.leftConnectedAnchor.y = System.BitConverter.ToSingle(floatBuffer,0);
		// Connecting with null bodies pins both ends to their saved world points and steps the
		// state New to LeftConnected to FullyConnected; the setter then leaves both joints off
		// since neither end has a body.
		hinge.ConnectLeftHinge(null,result.leftConnectedAnchor,ToolType.None);

		result.rightConnectedCogID = (byte)stream.ReadByte();
		stream.Read(floatBuffer,0,4);
		result.rightConnectedAnchor.x = System.BitConverter.ToSingle(floatBuffer,0);
		stream.Read(floatBuffer,0,4);
		result.rightConnectedAnchor.y = System.BitConverter.ToSingle(floatBuffer,0);
		hinge.ConnectRightHinge(null,result.rightConnectedAnchor,ToolType.None);
		
		return result;
	}
	
	/// <summary>
	/// Water beams and wheels attached to either end never count as overlaps.
	/// </summary>
	public override bool OverlapsWheel (WheelBehaviour wheel){
		if(type == ToolType.WaterBeam)return false;
		//lets start leftHinge
		if(wheel.rigidbody2D == leftHinge.connectedBody || wheel.rigidbody2D == rightHinge.connectedBody) return false;
		// Half the renderer width is used as the wheel radius.
		float wheelRadius = wheel.renderer.bounds.size.x / 2;
		Vector3 wheelPosition = wheel.transform.position;
		// Beam thickness comes from the prefab's sprite height for this tool type.
		float lineThickness = SceneManager.Instance.toolPrefabs[(int)type].GetComponent<HingeBehaviour>().spriteHolder.renderer.bounds.size.y;
		Vector3 projected = Math3D.ProjectPointOnLine(leftAnchor.position,(rightAnchor.position - leftAnchor.position).normalized,wheelPosition);
		// Overlap distance is radius plus half the thickness; a radius of 1 and a thickness of 0.2
		// give 1.1.
		if((projected - wheelPosition).magnitude < wheelRadius + lineThickness/2)
		{
			// Side 0 means the projection falls within the segment; sides 1 and 2 mean it lies
			// past an end, so the distance to that end's anchor is tested instead.
			switch(Math3D.PointOnWhichSideOfLineSegment(leftAnchor.position, rightAnchor.position, projected)){
				case 0:
					//its on the line, return true
					return true;
				case 1:
					//point lies off the left side of the line segment, check point leftHinge's distance from that point
					if((wheelPosition - leftAnchor.position).magnitude < wheelRadius + lineThickness/2)
						return true;
					break;
				case 2:
					//point lies off the right side of the line segment, check point rightHinge's distance from that point
					if((wheelPosition - rightAnchor.position).magnitude < wheelRadius + lineThickness/2)
						return true;
					break;
			}
		}
		
		return false;
	}
	
	public override bool OverlapsObjective(ObjectiveCog oC) {
		if(type == ToolType.WaterBeam)return false;

		if(oC.rigidbody2D == leftHinge.connectedBody || oC.rigidbody2D == rightHinge.connectedBody) return false;
		switch(oC.type)
		{
		// Same test as OverlapsWheel, applied to a round objective.
		case ToolType.ObjectiveWheel:
			float wheelRadius = oC.renderer.bounds.size.x / 2;
			Vector3 wheelPosition = oC.transform.position;
			float lineThickness = SceneManager.Instance.toolPrefabs[(int)type].GetComponent<HingeBehaviour>().spriteHolder.renderer.bounds.size.y;

			Vector3 projected = Math3D.ProjectPointOnLine(leftAnchor.position,(rightAnchor.position - leftAnchor.position).normalized,wheelPosition);
			if((projected - wheelPosition).magnitude < wheelRadius + lineThickness/2)
			{
				switch(Math3D.PointOnWhichSideOfLineSegment(leftAnchor.position, rightAnchor.position, projected)){
				case 0:
					//its on the line, return true
					return true;
				case 1:
					//point lies off the left side of the line segment, check point leftHinge's distance from that point
					if((wheelPosition - leftAnchor.position).magnitude < wheelRadius + lineThickness/2)
						return true;
					break;
				case 2:
					//point lies off the right side of the line segment, check point rightHinge's distance from that point
					if((wheelPosition - rightAnchor.position).magnitude < wheelRadius + lineThickness/2)
						return true;
					break;
				}
			}

			return false;
		case ToolType.ObjectiveRect:

			//Determine the dimension of the rectangle
			List<Vector2> rectanglePointList = new List<Vector2>();
			// Corners are added in order bottom-left, top-left, top-right, bottom-right, so corner
			// i to corner (i + 1) % 4 walks the four edges of the box.
			rectanglePointList.Add(oC.renderer.bounds.min);//bottom-left
			temp_v3 = oC.renderer.bounds.min;
			temp_v3.y = oC.renderer.bounds.max.y;
			rectanglePointList.Add(temp_v3);//top-left
			rectanglePointList.Add(oC.renderer.bounds.max);//top-right
			temp_v3 = oC.renderer.bounds.max;
			temp_v3.y = oC.renderer.bounds.min.y;
			rectanglePointList.Add(temp_v3);//bottom-right


			for(int i=0;i<4;i++)
			{
				//Check to see if the beam center crosses the rectangle edge
				if(Math3D.AreLineSegmentsCrossing(leftAnchor.position,rightAnchor.position,rectanglePointList[i],rectanglePointList[(i+1)%4]))
				{
					return true;
				}
			}

			//Check to see if the beam width overlaps the rectangle edges
			float beamWidth = SceneManager.Instance.toolPrefabs[(int)type].GetComponent<HingeBehaviour>().spriteHolder.renderer.bounds.size.y;

			for(int i=0;i<4;i++)
			{
				// Only the two beam ends are tested against the edges at half the beam width.
				if(Math3D.PointToSegmentDistance(leftAnchor.position, rectanglePointList[i], rectanglePointList[(i+1)%4]) < beamWidth/2)
				{
					return true;
				}
				if(Math3D.PointToSegmentDistance(rightAnchor.position, rectanglePointList[i], rectanglePointList[(i+1)%4]) < beamWidth/2)
				{
					return true;
				}
			}

		return false;
		default:
			return false;
		}
		
		
	}
	
	/// <summary>
	/// Water beams never overlap, and neither do beams that share a joint with each other either
	/// way.
	/// </summary>
	public override bool OverlapsBeam(HingeBehaviour otherBeam){
		if(type == ToolType.WaterBeam || otherBeam.type == ToolType.WaterBeam){
			return false;
		}
		if(otherBeam.rigidbody2D == leftHinge.connectedBody || otherBeam.rigidbody2D == rightHinge.connectedBody ||
			rigidbody2D == otherBeam.leftHinge.connectedBody || rigidbody2D == otherBeam.rightHinge.connectedBody){
			return false;
		}
		
		// Beams found in either side's anchor dependency lists are skipped as well.
		if(BuildAnchorPointDependencyList(leftAnchor.position).Contains(otherBeam) ||
			BuildAnchorPointDependencyList(rightAnchor.position).Contains(otherBeam)){
			return false;
		}
		
		if(otherBeam.BuildAnchorPointDependencyList(otherBeam.leftAnchor.position).Contains(this) ||
			otherBeam.BuildAnchorPointDependencyList(otherBeam.rightAnchor.position).Contains(this)){
			return false;
		}

		Vector3 closestPoint1, closestPoint2;
		float lineThickness = SceneManager.Instance.toolPrefabs[(int)type].GetComponent<HingeBehaviour>().spriteHolder.renderer.bounds.size.y;
		
		// Finds the closest points on the two infinite lines through the beams; a false return
		// skips the test and counts as no overlap.
		if(Math3D.ClosestPointsOnTwoLines(out closestPoint1, out closestPoint2,
									leftAnchor.position,(rightAnchor.position - leftAnchor.position).normalized,
									otherBeam.leftAnchor.position,(otherBeam.rightAnchor.position - otherBeam.leftAnchor.position).normalized))
		{
			// The closest point is placed relative to this segment and then to the other one;
			// where it falls past an end, that end must be within one full line thickness of it.
			switch(Math3D.PointOnWhichSideOfLineSegment(leftAnchor.position,rightAnchor.position, closestPoint1)){
				case 0:
					//crossed at our first line; now what?
					switch(Math3D.PointOnWhichSideOfLineSegment(otherBeam.leftAnchor.position,otherBeam.rightAnchor.position, closestPoint1)){
						case 0:
							return true;
						case 1:
							if((otherBeam.leftAnchor.position - closestPoint1).magnitude < lineThickness)
								return true;
							break;
						case 2:
							if((otherBeam.rightAnchor.position - closestPoint1).magnitude < lineThickness)
								return true;
							break;
					}
					break;
				case 1:
					switch(Math3D.PointOnWhichSideOfLineSegment(otherBeam.leftAnchor.position, otherBeam.rightAnchor.position, closestPoint1)){
						case 0:
							if((leftAnchor.position - closestPoint1).magnitude < lineThickness)
								return true;
							break;
						case 1:
						case 2:break;
					}
					break;
				case 2:
					switch(Math3D.PointOnWhichSideOfLineSegment(otherBeam.leftAnchor.position, otherBeam.rightAnchor.position, closestPoint1)){
						case 0:
							if((rightAnchor.position - closestPoint1).magnitude < lineThickness)
								return true;
							break;
						case 1:
						case 2:break;
					}
					break;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Collects into result every cog that shares the given point, given in this beam's local
	/// space, following the chain through connected beams and this beam's own bodies; result also
	/// acts as the visited set that stops loops.
	/// </summary>
	public void _GetAllBeamsAnchoredOnMyPoint(Vector3 localAnchor,List<CogBehaviour> result){
		bool log = true;
		// A null list is logged and nothing is collected.
		if(result == null){ Debug.LogError("GetAllBeamsAnchoredOnMyPoint received a list parameter that was null");return;}

		
		if(!result.Contains(this)){
			if(log)Debug.Log("Adding " + name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
			result.Add(this);
		}		
		
		float distVal;
		
		foreach(HingeBehaviour hinge in connectedBeams)
		{
			// For a beam hanging off this one, its end attached to this body must lie within 0.01
			// world units of the point to count.
			if(hinge.leftHinge.connectedBody == rigidbody2D)
			{
				distVal = (hinge.leftAnchor.position - transform.TransformPoint(localAnchor)).magnitude;
				if(distVal < .01f && !result.Contains(hinge)){
					if(log)Debug.Log("Adding " + hinge.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
					
					result.Add(hinge);
					// The same list is passed on so the search continues from the matched beam's
					// end.
					hinge.GetAllBeamsAnchoredOnMyPoint(hinge.leftAnchor.localPosition,result);
				}
			}
			else if(hinge.rightHinge.connectedBody == rigidbody2D){
				distVal = (hinge.rightAnchor.position - transform.TransformPoint(localAnchor)).magnitude;
				if(distVal < .01f && !result.Contains(hinge)){
					if(log)Debug.Log("Adding " + hinge.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
					result.Add(hinge);
					hinge.GetAllBeamsAnchoredOnMyPoint(hinge.rightAnchor.localPosition,result);
				}
			}
		}

		//then check this hierachy
		if(leftHinge.connectedBody != null){
			// If the point is the left anchor, the cog on that end is added and the search
			// continues from its connected anchor.
			distVal = (localAnchor - leftAnchor.transform.localPosition).magnitude;
			if(distVal < .01f){
				CogBehaviour beamtoaddtoresult = leftHinge.connectedBody.GetComponent<CogBehaviour>();
				if(!result.Contains(beamtoaddtoresult)){
					if(log)Debug.Log("Adding " + beamtoaddtoresult.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
				
					result.Add(beamtoaddtoresult);
					beamtoaddtoresult.GetAllBeamsAnchoredOnMyPoint(leftHinge.connectedAnchor,result);
				}
				// Returns after the left match, so the right end is not also checked for the same
				// point.
				return;
				
			}
		}
		if(rightHinge.connectedBody != null){
			distVal = (localAnchor - rightAnchor.transform.localPosition).magnitude;
			if(distVal < .01f){
				CogBehaviour beamtoaddtoresult = rightHinge.connectedBody.GetComponent<CogBehaviour>();
				if(!result.Contains(beamtoaddtoresult)){
					if(log)Debug.Log("Adding " + beamtoaddtoresult.name + " to result arg of GetAllBeamsAnchoredOnMyPoint");
					result.Add(beamtoaddtoresult);
					beamtoaddtoresult.GetAllBeamsAnchoredOnMyPoint(rightHinge.connectedAnchor,result);
				}
			}
		}
	}
	
	public override bool OverlapsProp(PropBehaviour prop){
		for(int i = 0; i < transform.childCount;i++)
		{
			// Any child of this beam, such as an anchor, inside the prop's collider is an overlap.
			if(prop.collider2D.OverlapPoint(transform.GetChild(i).position))return true;
		}
		
		Vector2 currentPoint, nextPoint;
		// Half of the prefab sprite's height is taken as the beam's half thickness.
		float halfLineThickness = SceneManager.ToolPrefabs[(int)type].GetComponent<HingeBehaviour>().spriteHolder.renderer.bounds.size.y / 2;
		
		foreach(Poly2Tri.Polygon pol in prop.polySet.Polygons){
		
				foreach(Poly2Tri.PolygonPoint point in pol.Points)
				{
					// Each polygon edge runs from a point to its Next, turned into world space
					// through the prop's transform.
					currentPoint = (Vector2)prop.transform.TransformPoint(MyPolyUtils.ToVector2(point));
					nextPoint = (Vector2)prop.transform.TransformPoint(MyPolyUtils.ToVector2(point.Next));

					if(Math3D.AreLineSegmentsCrossing(currentPoint,
					                               nextPoint,
					                               leftAnchor.transform.position,
					                               rightAnchor.transform.position))
					{
						return true;
					}
					// A vertex closer to the beam segment than half its thickness also counts.
					if(	Math3D.PointToSegmentDistance(currentPoint,
					                               leftAnchor.transform.position,
					                               rightAnchor.transform.position) < halfLineThickness ||
					    Math3D.PointToSegmentDistance(currentPoint,
					                               leftAnchor.transform.position,
					                               rightAnchor.transform.position) < halfLineThickness)
					{
						return true;
					}
						
					
				}
				
				// Holes are tested with the same edge and vertex checks, since their edges are
				// also boundaries of the prop.
				if(pol.Holes != null)
				foreach(Poly2Tri.Polygon hole in pol.Holes)
				{
					foreach(Poly2Tri.PolygonPoint point in hole.Points)
					{
					currentPoint = (Vector2)prop.transform.TransformPoint(MyPolyUtils.ToVector2(point));
					nextPoint = (Vector2)prop.transform.TransformPoint(MyPolyUtils.ToVector2(point.Next));
					
					if(Math3D.AreLineSegmentsCrossing(currentPoint,
					                                  nextPoint,
					                                  leftAnchor.transform.position,
					                                  rightAnchor.transform.position)){
						return true;
					}
					if(	Math3D.PointToSegmentDistance(currentPoint,
					                               leftAnchor.transform.position,
					                               rightAnchor.transform.position) < halfLineThickness ||
					    Math3D.PointToSegmentDistance(currentPoint,
					                               leftAnchor.transform.position,
					                               rightAnchor.transform.position) < halfLineThickness)
					{
						return true;
					}
						
					
				}
					
			}
				
				
		}
		
		
		return false;
	}
	
	/// <summary>
	/// Stretches and rotates the beam between its two current end points, whether body-attached or
	/// fixed world points.
	/// </summary>
	public void UpdateAnchors(){
		Vector3 leftAnchorVector = leftHinge.connectedBody == null ? (Vector3)leftHinge.connectedAnchor : leftHinge.connectedBody.transform.TransformPoint(leftHinge.connectedAnchor);
		Vector3 rightAnchorVector = rightHinge.connectedBody == null ? (Vector3)rightHinge.connectedAnchor : rightHinge.connectedBody.transform.TransformPoint(rightHinge.connectedAnchor);

		Vector3 relativeVector = rightAnchorVector - leftAnchorVector;
		
		float relativeAngle = Mathf.Atan2(relativeVector.y,relativeVector.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler(0,0,relativeAngle);
		temp_v3 = transform.localScale;
		temp_v3.x = relativeVector.magnitude / (leftAnchor.localPosition - rightAnchor.localPosition).magnitude;
		
		transform.localScale = temp_v3;
		
		transform.position = leftAnchorVector + relativeVector.normalized * transform.localScale.x * leftAnchor.localPosition.magnitude;
		
		// Marks this beam as done for the frame so the cascade below does not update it again.
		SceneManager.Instance.updatedBeamsThisFrame.Add(this);
		if(SceneManager.SelectedTool == ToolType.Move)
		{
			// While moving, pushes the update on to linked beams being moved that have not been
			// updated yet, each of which repeats this cascade.
			foreach(HingeBehaviour connectedHinge in connectedBeams){
				if(SceneManager.Instance.hingesToMove.ContainsKey(connectedHinge) && !SceneManager.Instance.updatedBeamsThisFrame.Contains(connectedHinge))
				{
					connectedHinge.UpdateAnchors();
				}
			}
		}
	}
}

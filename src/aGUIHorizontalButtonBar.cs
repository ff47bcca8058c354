/*
 * Lets the user drag this object horizontally in the world seen by GUICam. A press inside the
 * object's hierarchy bounds arms a drag, and movement begins only after the pointer travels more
 * than a tenth of the screen width horizontally. Releasing the button ends both states. While
 * moving, OnGUI makes the area over viewPortRect the hot control, keeping other immediate-mode GUI
 * from reacting to the drag.
 */
using UnityEngine;

public class aGUIHorizontalButtonBar : MonoBehaviour {

	public Camera GUICam;
	public Rect viewPortRect;
	
	public bool moveStarted;
	public bool mouseDragStarted;
	private Vector3 mouseWorldPos;
	private Vector3 pannelStartPos;
	
	private Vector2 dragStart;
	
	private Vector2 currentMousePos;
	
	private Vector2 auxV2;
	private Vector3 auxV3;
	
	// Use this for initialization
	void Awake () {
		moveStarted = false;
		mouseDragStarted = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(mouseDragStarted) {
			if(Input.GetMouseButtonUp(0)) {
				//stop tracking this mess
				mouseDragStarted = false;
				moveStarted = false;
			}
			else {
				
				currentMousePos = Input.mousePosition;
				
				if(! moveStarted) {
					
					// On a 1920-wide screen, the pointer must move more than 192 pixels first.
					if(Mathf.Abs((currentMousePos - dragStart).x)  > Screen.width/10f) {
						moveStarted = true;
						// TryMoveBar adds the whole offset from dragStart to this base, so the bar
						// catches up with the distance already dragged.
						pannelStartPos = transform.position;
					}
				}
				else
					TryMoveBar();
			}
		}
		else if(Input.GetMouseButtonDown(0)) {
			mouseWorldPos = GUICam.ScreenToWorldPoint(Input.mousePosition);
			mouseWorldPos.z = 0;
			
			Bounds bounds =aGUI.GetHierachyBounds(gameObject);
			
			if(bounds.Contains(mouseWorldPos)) {
				mouseDragStarted = true;
				dragStart = Input.mousePosition;
				
				
			}	
		}
	}
	
	void OnGUI() {
		DrawMyBox(ViewPortToGUIRect(viewPortRect));
	}
	
	Rect ViewPortToGUIRect(Rect viewPortRect) {
		// Viewport y grows upward while GUI y grows downward, hence 1 minus yMax.
		return new Rect(viewPortRect.xMin* Screen.width, Screen.height*(1 -  viewPortRect.yMax), Screen.width*viewPortRect.width, Screen.height*viewPortRect.height);
	}
	
	void TryMoveBar() {
		
		auxV3 = pannelStartPos;
		
		// The pixel offset as a fraction of screen width, times the camera's visible world width.
		auxV3.x += ((currentMousePos- dragStart).x/(float) Screen.width) * GUICam.orthographicSize * GUICam.aspect * 2f;  
		
		transform.position = auxV3;
	}
	
	public void DrawMyBox(Rect zone) {
		GUILayout.BeginArea(zone);
		GUILayout.Box(string.Empty, new GUIStyle(), GUILayout.Height(zone.height));
		Rect area =  GUILayoutUtility.GetLastRect();
		
		int controlID = GUIUtility.GetControlID(0, FocusType.Passive, area);
		if(moveStarted) {
		    switch(Event.current.GetTypeForControl(controlID)) {
		        case EventType.MouseDown:
					GUIUtility.hotControl = controlID;
					Event.current.Use();
		            break;
		        case EventType.MouseUp:
		                GUIUtility.hotControl = 0;
		                Event.current.Use();
		            break;
			}
		}
		
		GUILayout.EndArea();
	}
}

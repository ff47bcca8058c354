using UnityEngine;

// Camera control on the main camera: one finger drags the view, two fingers pinch to zoom about
// their midpoint. Activate adds it to the main camera if needed and enables it; DeActivate
// disables it.
public class TouchCamControlls : MonoBehaviour {
	private static TouchCamControlls active;

	private Vector2 lastPanPosition;
	private float lastSpan;
	private int lastTouchCount;

	public static void Activate() {
		if(active == null) {
			if(Camera.main == null)
				return;
			active = Camera.main.GetComponent<TouchCamControlls>();
			if(active == null)
				active = Camera.main.gameObject.AddComponent<TouchCamControlls>();
		}
		active.enabled = true;
	}

	public static void DeActivate() {
		if(active != null)
			active.enabled = false;
	}

	void OnEnable() {
		lastTouchCount = 0;
	}

	void Update() {
		Touch[] touches = Input.touches;
		Camera cam = GetComponent<Camera>();
		if(cam == null || GUIUtility.hotControl != 0) {
			lastTouchCount = 0;
			return;
		}
		if(touches.Length == 1) {
			// The world point first touched stays under the finger.
			if(lastTouchCount == 1 && touches[0].phase != TouchPhase.Began) {
				Vector3 shift = cam.ScreenToWorldPoint(lastPanPosition) - cam.ScreenToWorldPoint(touches[0].position);
				shift.z = 0;
				transform.position += shift;
			}
			lastPanPosition = touches[0].position;
		}
		else if(touches.Length >= 2) {
			Vector2 middle = (touches[0].position + touches[1].position) / 2;
			float span = (touches[0].position - touches[1].position).magnitude;
			if(lastTouchCount >= 2 && lastSpan > 0 && span > 0) {
				Vector3 before = cam.ScreenToWorldPoint(middle);
				cam.orthographicSize *= lastSpan / span;
				Vector3 shift = before - cam.ScreenToWorldPoint(middle);
				shift.z = 0;
				transform.position += shift;
			}
			lastSpan = span;
		}
		lastTouchCount = touches.Length;
		// A touch that ended is still listed this frame; none is left to follow after it.
		foreach(Touch t in touches)
			if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				lastTouchCount = 0;
	}
}

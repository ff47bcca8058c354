using UnityEngine;

// Keeps a wheel's background sprite from turning with the wheel: after each frame's movement it
// gets back the world rotation it woke with.
public class WhellBackgroundBehaviour : MonoBehaviour {
	private Quaternion fixedRotation;

	void Awake() {
		fixedRotation = transform.rotation;
	}

	void LateUpdate() {
		if(transform.rotation != fixedRotation)
			transform.rotation = fixedRotation;
	}
}

/*
 * Keeps the anchor's shape under a stretched parent: local x becomes local y divided by the
 * parent's x/y scale ratio.
 */
using UnityEngine;

public class BeamAnchorBehaviour : MonoBehaviour {

	private float aspect;
	private Vector3 newScale;
	void Update () {
		if (transform.parent.lossyScale.x > 0) {
			aspect = transform.parent.lossyScale.x / transform.parent.lossyScale.y;
			newScale = transform.localScale;
			newScale.x = newScale.y / aspect;
			transform.localScale = newScale;
		}
	}
}

/*
 * Spawns marker prefabs as children of this object along the upper half of a unit circle, in one
 * of two ways.
 */
using UnityEngine;
using System.Linq;

public class DrawPoints : MonoBehaviour {

	public Transform pointPrefab;
	public bool useBadQuation = false;

	float radius = 1;

	// Use this for initialization
	void Start () {
		if (useBadQuation) {

			// The 1.0001 bound lets the last step reach x of 1 despite float drift; Max keeps Sqrt
			// off small negatives.
			for (float x = -1; x <= 1.0001f; x += .1f) {
				float y = Mathf.Sqrt (Mathf.Max (radius * radius - x * x, 0));
				Transform point = (Transform)Instantiate (pointPrefab, new Vector3 (x, y, 0), pointPrefab.rotation);
				point.parent = this.transform;
			}
		} else {
			// Twenty steps of 360/38 degrees run from 0 to exactly 180, turning -right through up
			// to +right.
			float step = 360.0f / 38;

			for (int i = 0; i < 20; i++) {
				Vector3 dir = Quaternion.AngleAxis(step * i, Vector3.back) * -Vector3.right;
				Transform point = (Transform)Instantiate (pointPrefab, dir, pointPrefab.rotation);
				point.parent = this.transform;
			}
				
		}
	}
}

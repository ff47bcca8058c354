/*
 * Spins an object around Z in steps: its rotation updates only when elapsed time crosses a
 * multiple of updateTick.
 */
using UnityEngine;

public class PermaSpinElment : MonoBehaviour {

	public bool clockWise;

	private float cyclePrgress;
	public float cycleTime = 2;
	public float updateTick = 0.1f;

	// Update is called once per frame
	void Update () {
		if(cycleTime != updateTick) {
			if(gameObject.activeInHierarchy && Mathf.Floor(cyclePrgress / updateTick) < Mathf.Floor((cyclePrgress + Time.deltaTime) / updateTick)) {
				// The angle is 360 times the fraction of the cycle, negated for clockwise. With
				// cycleTime 2 and tick 0.1, this gives about 20 steps of 18 degrees each.
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(0, 360, cyclePrgress / cycleTime) * (clockWise? -1 : 1)));
			}
			
			cyclePrgress = (cyclePrgress + Time.deltaTime) % cycleTime;
		}
	}
}

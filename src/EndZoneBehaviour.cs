using UnityEngine;

// The level's goal area. Its trigger collider is fitted to the area it shows, through its current
// position and scale.
public class EndZoneBehaviour : MonoBehaviour {
	public void InitCollider() {
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		if(box == null)
			box = gameObject.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		if(renderer == null)
			return;
		// Per axis, as the zone is never turned (a level stores only its position and its x and y
		// scale, so z may be 0).
		Bounds shown = renderer.bounds;
		Vector3 scale = transform.lossyScale;
		if(scale.x == 0 || scale.y == 0)
			return;
		Vector3 offset = shown.center - transform.position;
		box.size = new Vector2(shown.size.x / Mathf.Abs(scale.x), shown.size.y / Mathf.Abs(scale.y));
		box.center = new Vector2(offset.x / scale.x, offset.y / scale.y);
	}
}

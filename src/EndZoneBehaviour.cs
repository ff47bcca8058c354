using UnityEngine;

// The level's goal area. Its trigger collider is fitted to the area it shows, through its current
// position and scale. An objective that enters it while playing wins the level.
public class EndZoneBehaviour : MonoBehaviour {
	public void InitCollider() {
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		if(box == null)
			box = gameObject.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		// Per axis, as the zone is never turned (a level stores only its position and its x and y
		// scale, so z may be 0).
		Bounds shown = renderer.bounds;
		Vector3 scale = transform.lossyScale;
		Vector3 offset = shown.center - transform.position;
		box.size = new Vector2(shown.size.x / Mathf.Abs(scale.x), shown.size.y / Mathf.Abs(scale.y));
		box.center = new Vector2(offset.x / scale.x, offset.y / scale.y);
	}

	// A campaign level opens the next one (the maximum never falls, nor passes the last level); every
	// level type shows the progress screen.
	void OnTriggerEnter2D(Collider2D other) {
		if(SceneManager.BuildMode || other.GetComponent<ObjectiveCog>() == null)
			return;
		if(SceneManager.LevelType == LevelTypeValue.Campaign)
			SceneManager.MaxAvailableLevel = Mathf.Max(SceneManager.MaxAvailableLevel, Mathf.Min(SceneManager.CurrentLevelID + 1, SceneManager.Instance.levels.Length - 1));
		SceneManager.CurrentMenu = GameMenus.Progress;
	}
}

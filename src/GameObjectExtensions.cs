using UnityEngine;

public static class GameObjectExtensions {
	// The first child of the object's transform, or null when it has none.
	public static GameObject FirstChild(this GameObject gameObject) {
		return gameObject.transform.childCount > 0 ? gameObject.transform.GetChild(0).gameObject : null;
	}
}

using UnityEngine;
using System.Collections.Generic;

// Reuses game objects instead of destroying and instantiating them again. An object made by
// CreatePooled remembers its prefab; DestroyPooled deactivates it at once (its OnDisable runs
// before the call returns) and keeps it for the next CreatePooled of that prefab. An object the
// pool did not make is deactivated and destroyed.
public static class ObjectPoolManager {
	static Dictionary<GameObject, List<GameObject>> idleByPrefab = new Dictionary<GameObject, List<GameObject>>();
	static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation) {
		List<GameObject> idle;
		if(idleByPrefab.TryGetValue(prefab, out idle)) {
			while(idle.Count > 0) {
				GameObject reused = idle[idle.Count - 1];
				idle.RemoveAt(idle.Count - 1);
				if(reused == null) { // destroyed with its scene or its parent
					prefabOf.Remove(reused);
					continue;
				}
				reused.transform.position = position;
				reused.transform.rotation = rotation;
				reused.SetActive(true);
				return reused;
			}
		}
		GameObject created = Object.Instantiate(prefab, position, rotation) as GameObject;
		prefabOf[created] = prefab;
		return created;
	}

	public static void DestroyPooled(GameObject gameObject) {
		GameObject prefab;
		if(!prefabOf.TryGetValue(gameObject, out prefab)) {
			gameObject.SetActive(false);
			Object.Destroy(gameObject);
			return;
		}
		List<GameObject> idle;
		if(!idleByPrefab.TryGetValue(prefab, out idle))
			idleByPrefab[prefab] = idle = new List<GameObject>();
		idle.Add(gameObject);
		gameObject.SetActive(false);
	}
}

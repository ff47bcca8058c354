/*
 * Spawns a prop brush for the mesh whose name matches this button's meshName.
 */
using UnityEngine;
using UnityEngine.UI;

public class LE_ShapeButtonBehaviour : MonoBehaviour {
	public Image image;

	[HideInInspector]
	public string meshName;

	public void SpawnProp() {
		// FindIndex gives -1 when no mesh matches; that value is passed on unchanged.
		int shapeIndex = LevelEditorManager.Instance.shapeMeshes.FindIndex(x => x.name == meshName);

		LevelEditorManager.Instance.NewPropBrush(shapeIndex);
	}
}

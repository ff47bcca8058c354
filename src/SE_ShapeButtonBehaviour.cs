/*
 * Spawns a new brush stroke in the shape editor using this button's mesh name.
 */
using UnityEngine;
using UnityEngine.UI;

public class SE_ShapeButtonBehaviour : MonoBehaviour {

	public Image image;

	[HideInInspector]
	public string meshName;

	public void SpawnShape() {
		ShapeEditorManager.Instance.NewBrushStroke(meshName);
	}
}

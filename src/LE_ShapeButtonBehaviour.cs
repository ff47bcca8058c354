using UnityEngine;
using UnityEngine.UI;

public class LE_ShapeButtonBehaviour : MonoBehaviour {
	public Image image;

	[HideInInspector]
	public string meshName;

	public void SpawnProp() {
		int propInt = LevelEditorManager.Instance.shapeMeshes.FindIndex(x => x.name == meshName);

		LevelEditorManager.Instance.NewPropBrush(propInt);
	}
}

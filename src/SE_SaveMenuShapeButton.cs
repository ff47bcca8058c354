/*
 * Keeps a save-menu shape toggle tied to the nearest ancestor ToggleGroup. When the toggle turns
 * on, it copies its label into the save menu's name fields and records itself as the selected
 * shape.
 */
using UnityEngine;
using UnityEngine.UI;

public class SE_SaveMenuShapeButton : MonoBehaviour {

	public Toggle myToggle;
	public Text buttonText;
	public Image buttonImage;

	[HideInInspector]
	public int buildingBlockID;

	private ToggleGroup group;
	private bool oldToggleStatus;

	// Use this for initialization
	void Start () {
		AssignToggleGroup();
	}

	void AssignToggleGroup() {
		Transform tempParent;
		for (tempParent = transform.parent; tempParent != null; tempParent = tempParent.parent){
			group = tempParent.GetComponent<ToggleGroup>();
			if (group != null) {
				myToggle.group = group;
				break;
			}
		} 
	}
	
	public	void OnToggleStatusChanged () {
		// Comparing with the last seen state means repeated callbacks with an unchanged value do
		// nothing. Turning off only updates the stored state.
		if(myToggle.isOn != oldToggleStatus) {
			if(myToggle.isOn) {
				SE_SaveMenuManager.Instance.shapeNameText.text = buttonText.text;
				SE_SaveMenuManager.Instance.shapeNameText.GetComponent<InputField>().text = buttonText.text;
				SE_SaveMenuManager.selectedShape = this;
			}
			oldToggleStatus = myToggle.isOn;
		}
	}

}

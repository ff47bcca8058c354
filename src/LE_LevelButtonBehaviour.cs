/*
 * Lets a level button in the save menu report itself when chosen: the button joins the nearest
 * ToggleGroup among its ancestors, and switching it on fills the save menu's name field and marks
 * it as the selected level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LE_LevelButtonBehaviour : MonoBehaviour {

	public Toggle myToggle;
	public Text levelText;
	public Image levelGraphic;
	private ToggleGroup group;

	private bool oldToggleStatus;

	void Start () {
		AssignToggleGroup();
	}

	/// <summary>
	/// Walks up the parents and stops at the first ToggleGroup found; if none is found, the toggle
	/// stays ungrouped.
	/// </summary>
	void AssignToggleGroup () {
		Transform parent = transform.parent;

		while(parent != null) {
			group = parent.GetComponent<ToggleGroup>();

			if(group != null) {
				myToggle.group = group;
				break;
			}

			parent = parent.parent;
		}
	}

	public void OnToggleStatusChanged () {
		if(myToggle.isOn != oldToggleStatus) {
			if(myToggle.isOn == true) {
				LE_SaveMenuManager.Instance.levelNameText.GetComponent<InputField>().text = levelText.text;
				LE_SaveMenuManager.selectedLevel = this;
			}

			oldToggleStatus = myToggle.isOn;
		}
	}
}

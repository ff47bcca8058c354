/*
 * Drives a level-selection panel of six slots that shows levels starting at a base number.
 * Unlocked slots show level numbers, and slots past the highest available level show a door. In
 * OnGUI, a clicked slot loads its campaign level, and the panel buttons page by three or switch
 * menus.
 */
using UnityEngine;

public class LevelGUIManager : MonoBehaviour
{
	public GameObject[] buttonDoors;

	private int pannelBaseLevelNumber;
	/// <summary>
	/// Shared loop index: both loops in each method continue from where the first one stopped.
	/// </summary>
	int i;

	private aGUIPannel pannel;

	void Awake () {
		pannel = GetComponent<aGUIPannel>();
	}

	/// <summary>
	/// Setting a new value redraws the slots; setting the same value does nothing.
	/// </summary>
	public int PannelBaseLevelNumber {
		get { return pannelBaseLevelNumber; }
		set {
			if(pannelBaseLevelNumber != value) {
				pannelBaseLevelNumber = value;
				this.UpdatePannel();
			}
		}
	}

	public void UpdatePannel () {
		// For example, with base 3 and highest level 5, slots 0 to 2 show 4, 5 and 6 and slots 3
		// to 5 show doors. Child 0 marks the current campaign level.
		for(i = 0; i <= Mathf.Min( 5, SceneManager.MaxAvailableLevel - pannelBaseLevelNumber); i++) {
			buttonDoors[i].transform.parent.GetComponent<TextMesh>().text = (PannelBaseLevelNumber + i + 1).ToString ();
			buttonDoors[i].transform.parent.GetChild(0).gameObject.SetActive(SceneManager.LevelType == LevelTypeValue.Campaign && SceneManager.CurrentLevelID == PannelBaseLevelNumber + i);
			buttonDoors[i].SetActive (false);
		}
		for(; i < 6; i++) {
			buttonDoors[i].SetActive (true);
		}

	}

	void OnGUI () {
		if(SceneManager.CurrentMenu == GameMenus.LevelSelection) {
			for(i = 0; i <= Mathf.Min( 5, SceneManager.MaxAvailableLevel - pannelBaseLevelNumber); i++) {
				if(aGUI.BoundsBasedButton(pannel.GUICam, buttonDoors[i].transform.parent.parent.renderer.bounds)) {
					SceneManager.CurrentMenu = GameMenus.None;

					// Clicking the level already loaded in campaign mode only closes the menu; any
					// other level resets the contraption and loads.
					if(SceneManager.LevelType != LevelTypeValue.Campaign || SceneManager.CurrentLevelID != PannelBaseLevelNumber + i) {
						SceneManager.Instance.ResetContraption();

						SceneManager.BuildMode = true;
						SceneManager.LevelType = LevelTypeValue.Campaign;
						SceneManager.CurrentLevelID = PannelBaseLevelNumber + i;

						SceneManager.Instance.levels[PannelBaseLevelNumber + i].LoadIntoScene();
					}
				}
			}

			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[0].renderer.bounds)) {
				SceneManager.CurrentMenu = GameMenus.Main;
			}

			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[1].renderer.bounds)) {
				// Paging back is clamped at 0.
				if(PannelBaseLevelNumber >= 3) {
					PannelBaseLevelNumber -= 3;
				}
				else {
					PannelBaseLevelNumber = 0;
				}
			}

			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[2].renderer.bounds)) {
				PannelBaseLevelNumber += 3;
			}

			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[3].renderer.bounds)) {
				SceneManager.CurrentMenu = GameMenus.Community;
			}
		}
	}
}

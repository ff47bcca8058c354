/*
 * Runs the in-game options slide menu. While the panel is active, its four areas close the menu,
 * toggle music, toggle sound, or open level selection. Child 0 of each toggle area shows the
 * current setting. Menu-change events slide the panel in, with the indicators synced, or out.
 */
using UnityEngine;

public class OptionsSideMenu : MonoBehaviour {
	
	private aGUIPannel pannel;
	private aGUIInGameSlideMenu slideInBehaviour;

	void Awake (){
		slideInBehaviour = GetComponent<aGUIInGameSlideMenu>();
		Everyplay.Initialize();
        SceneManager.menuChangeProcessor += HandleMenuChange;
    }
    void OnDestroy() {
        SceneManager.menuChangeProcessor -= HandleMenuChange;
    }
	
	void Start () {
		// The panel is taken from the slide component in Start, after all Awake calls have run.
		pannel = slideInBehaviour.pannel;
	}

	void OnGUI () {
		if(pannel.pannelActive) {
			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[0].renderer.bounds)) {
				SceneManager.CurrentMenu = GameMenus.None;
			}
			
			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[1].renderer.bounds)) {
				SceneManager.Settings.MusicEnabled = !SceneManager.Settings.MusicEnabled;
				pannel.interactiveAreas[1].transform.GetChild (0).gameObject.SetActive (SceneManager.Settings.MusicEnabled);
			}
			
			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[2].renderer.bounds)) {
				SceneManager.Settings.SoundEnabled = !SceneManager.Settings.SoundEnabled;
				pannel.interactiveAreas[2].transform.GetChild (0).gameObject.SetActive (SceneManager.Settings.SoundEnabled);
			}
			
			if(aGUI.BoundsBasedButton(pannel.GUICam, pannel.interactiveAreas[3].renderer.bounds)) {
				SceneManager.CurrentMenu = GameMenus.LevelSelection;
			}
		}
	}

    private void HandleMenuChange(GameMenus oldMenu, GameMenus newMenu) {
        // Entering the options menu refreshes both indicators before sliding in; leaving it slides
        // out.
        if(newMenu == GameMenus.OptionsSlide) {
            this.pannel.interactiveAreas[1].transform.GetChild(0).gameObject.SetActive(SceneManager.Settings.MusicEnabled);
            this.pannel.interactiveAreas[2].transform.GetChild(0).gameObject.SetActive(SceneManager.Settings.SoundEnabled);

            slideInBehaviour.SlideIn();
        }
        else if(oldMenu == GameMenus.OptionsSlide) {
            slideInBehaviour.SlideOut();
        }
    }
}

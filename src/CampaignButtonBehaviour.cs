using UnityEngine;
using UnityEngine.UI;

// A level button of the Th4 campaign menu. It registers with Th4_UIManager (whose Awake has run by
// then) and can be used only up to SceneManager.MaxAvailableLevel. Its click (PlayLevel) plays
// that campaign level as LevelGUIManager's doors do.
public class CampaignButtonBehaviour : MonoBehaviour {
	public int levelID;
	public Text buttonText;
	public Animator animator;

	void Start() {
		Th4_UIManager.RegisterLevelButton(this);
		// Th4_UIManager repaints only the newest level's button; a maximum restored at start may
		// pass several at once.
		SceneManager.onMaxAvailableLevelUpdate += UpdateButton;
		UpdateButton();
	}

	void OnDestroy() {
		SceneManager.onMaxAvailableLevelUpdate -= UpdateButton;
	}

	public void UpdateButton() {
		Button button = GetComponent<Button>();
		if(button != null)
			button.interactable = levelID <= SceneManager.MaxAvailableLevel;
	}

	public void PlayLevel() {
		if(levelID > SceneManager.MaxAvailableLevel)
			return;
		SceneManager.CurrentMenu = GameMenus.None;
		if(SceneManager.LevelType != LevelTypeValue.Campaign || SceneManager.CurrentLevelID != levelID) {
			SceneManager.Instance.ResetContraption();
			SceneManager.BuildMode = true;
			SceneManager.LevelType = LevelTypeValue.Campaign;
			SceneManager.CurrentLevelID = levelID;
			SceneManager.Instance.levels[levelID].LoadIntoScene();
		}
	}
}

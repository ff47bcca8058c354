/*
 * Builds the editor's in-game toolbar and keeps its mode toggles in step with the level editor. On
 * wake it makes one shape button for each saved thumbnail file, chains the buttons side by side,
 * and widens the scroll area to fit them. It then subscribes to the editor's events. Editor events
 * set the toggles from code, and the toggle handlers write the user's choice back to the editor.
 * Each handler compares against a stored previous value, so a repeated notification with an
 * unchanged value does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LE_InGameGUIManager : MonoBehaviour {
	public RawImage firstShapeGraphic;

	public RectTransform lastObjectiveAnchor;
	public GameObject shapeButtonPrefab;
	public RectTransform scrollingArea;

	public Toggle multiSelectToggle;
	public Toggle moveModeToggle;
	public Toggle cameraModeToggle;

	private string shapeThmbnailFolder;
	private Transform currentAnchorPoint;

	/// <summary>
	/// Last seen toggle states, one per handler, so each handler acts only on a real change.
	/// </summary>
	private bool oldMoveToggleStatus;
	private bool oldCameraToggleStatus;
	private bool oldMSToggleStatus;

	/// <summary>
	/// The group shared by the move and camera toggles, kept so it can be put back after being
	/// detached briefly.
	/// </summary>
	private ToggleGroup moveCamGroup;

	private Canvas myCanvas;

	void Awake() {
		shapeThmbnailFolder = Application.persistentDataPath + "/MyShapesThumbnails";
		if(System.IO.Directory.Exists(shapeThmbnailFolder)) {
			string[] files = System.IO.Directory.GetFiles(shapeThmbnailFolder);
			// Each new button is parented under the previous anchor, and its child 0 becomes the
			// next anchor, so the buttons form a chain.
			currentAnchorPoint = lastObjectiveAnchor;
			for(int i = 0; i < files.Length; i++) {
				currentAnchorPoint = CreateShapeButton(currentAnchorPoint, files[i]).GetChild(0);
			}
			CustomUIConstraint.ApplyAllCustomConstraints(false);
			// Width is the larger of the viewport width and the distance from the area's left edge
			// to the right edge of the last button, in local units. For example, with scale 1,
			// area x 0, last anchor x 900 and width 100, the result is max(800, 1000) = 1000.
			scrollingArea.sizeDelta = new Vector2(Mathf.Max(((RectTransform)scrollingArea.parent).rect.size.x, ((currentAnchorPoint.position.x + ((RectTransform)currentAnchorPoint).rect.width * scrollingArea.lossyScale.x) - scrollingArea.position.x) / scrollingArea.lossyScale.x),
			                                      scrollingArea.sizeDelta.y);
		}
		myCanvas = GetComponent<Canvas>();
		moveCamGroup = moveModeToggle.group;
		// Every handler added here is removed in OnDestroy, so the static events hold no reference
		// to a destroyed manager.
		LevelEditorManager.onEditModeChanged += EditModeChanged;
		LevelEditorManager.onWaitingForSelectionChanged += WaitingForSelectionChanged;
		LevelEditorManager.onMultiSelectChanged += OnMultiSelectChanged;
		LevelEditorManager.onGUIModeChange += ParseGUIModeChange;
	}

	void OnDestroy() {
		LevelEditorManager.onEditModeChanged -= EditModeChanged;
		LevelEditorManager.onWaitingForSelectionChanged -= WaitingForSelectionChanged;
		LevelEditorManager.onMultiSelectChanged -= OnMultiSelectChanged;
		LevelEditorManager.onGUIModeChange -= ParseGUIModeChange;
	}

	/// <summary>
	/// Leaving selection mode while editing elements turns move mode back on; any other case clears
	/// the move toggle.
	/// </summary>
	public void WaitingForSelectionChanged (bool enteredSelectionMode) {
		if(!enteredSelectionMode && LevelEditorManager.Mode == LevelEditorManager.EditMode.Elements) {
			moveModeToggle.isOn = true;
		}
		else {
			// Detaching the toggle first stops the group from forcing it back on, which lets both
			// mode toggles be off at once.
			moveModeToggle.group = null;
			moveModeToggle.isOn = false;
			moveModeToggle.group = moveCamGroup;
		}
	}

	/// <summary>
	/// Camera mode lights the camera toggle. Other modes light the move toggle, unless a selection
	/// touch is pending, in which case the camera toggle is cleared.
	/// </summary>
	public void EditModeChanged (LevelEditorManager.EditMode newMode) {
		if(newMode == LevelEditorManager.EditMode.Camera) {
			cameraModeToggle.isOn = true;
		}
		else {
			if(!LevelEditorManager.Instance.waitingForSelectionTouch) {
				moveModeToggle.isOn = true;
			}
			else {
				cameraModeToggle.group = null;
				cameraModeToggle.isOn = false;
				cameraModeToggle.group = moveCamGroup;
			}
		}
	}

	/// <summary>
	/// Loads a thumbnail image into a button under the given parent and returns the button's
	/// transform for chaining.
	/// </summary>
	public Transform CreateShapeButton(Transform parent, string shapeFilePath) {
		byte[] buffer;

		using(System.IO.FileStream fs = new System.IO.FileStream(shapeFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
			buffer = new byte[fs.Length + 1];
			fs.Read(buffer, 0, (int)fs.Length);
		}

		// LoadImage replaces the 256x256 placeholder size with the image's own size.
		Texture2D data = new Texture2D(256, 256);
		data.LoadImage(buffer);

		GameObject newButton = Instantiate(shapeButtonPrefab) as GameObject;
		// The scale and position are copied from the parent before reparenting, and the offsets
		// are then restored from the prefab so the button keeps its designed layout.
		newButton.transform.localScale = parent.lossyScale;
		newButton.transform.position = parent.position;
		newButton.transform.parent = parent;
		((RectTransform)newButton.transform).offsetMin = ((RectTransform)shapeButtonPrefab.transform).offsetMin;
		((RectTransform)newButton.transform).offsetMax = ((RectTransform)shapeButtonPrefab.transform).offsetMax;

		LE_ShapeButtonBehaviour shapeButtonScript = newButton.GetComponent<LE_ShapeButtonBehaviour>();
		shapeButtonScript.image.sprite = Sprite.Create(data, new Rect(0, 0, data.width, data.height), Vector2.zero);
		// The mesh name is the path with the folder and one separator removed, so "<folder>/Cube"
		// gives "Cube".
		shapeButtonScript.meshName = shapeFilePath.Substring(shapeThmbnailFolder.Length + 1);

		return newButton.transform;
	}

	public void OnMultiSelectChanged (bool newValue) {
		multiSelectToggle.isOn = newValue;
	}

	/// <summary>
	/// Switching move mode on clears any pending selection touch, selects element editing and turns
	/// multi-select off. Switching it off changes nothing.
	/// </summary>
	public void MoveModeValueChanged () {
		if(moveModeToggle.isOn != oldMoveToggleStatus) {
			if(moveModeToggle.isOn) {
				LevelEditorManager.Instance.waitingForSelectionTouch = false;
				LevelEditorManager.Mode = LevelEditorManager.EditMode.Elements;
				LevelEditorManager.Instance.MultiSelectEnabled = false;
			}
			else {
			}

			oldMoveToggleStatus = moveModeToggle.isOn;
		}
	}

	public void OnCameraToggleChange () {
		if(cameraModeToggle.isOn != oldCameraToggleStatus) {
			if(cameraModeToggle.isOn) {
				LevelEditorManager.Mode = LevelEditorManager.EditMode.Camera;
			}

			oldCameraToggleStatus = cameraModeToggle.isOn;
		}
	}

	/// <summary>
	/// Turning multi-select on in element mode also makes the editor wait for a selection touch.
	/// </summary>
	public void OnMultiSelectToggleChange () {
		if(multiSelectToggle.isOn != oldMSToggleStatus) {
			if(multiSelectToggle.isOn) {
				LevelEditorManager.Instance.MultiSelectEnabled = true;

				if(LevelEditorManager.Mode == LevelEditorManager.EditMode.Elements) {
					LevelEditorManager.WaitingForSelectionTouch = true;
				}
			}
			else {
				LevelEditorManager.Instance.MultiSelectEnabled = false;
			}

			oldMSToggleStatus = multiSelectToggle.isOn;
		}
	}

	/// <summary>
	/// The canvas hides when the editor reports its current GUI as InGame, and shows only when the
	/// new mode is InGame.
	/// </summary>
	public void ParseGUIModeChange (LevelEditorManager.GUIMode newMode) {
		if(LevelEditorManager.Instance.CurrentGUI == LevelEditorManager.GUIMode.InGame) {
			myCanvas.enabled = false;
		}
		else if(newMode == LevelEditorManager.GUIMode.InGame) {
			myCanvas.enabled = true;
		}
	}
}

/*
 * Runs the save and load screen. While the SaveLoad GUI is shown, it lists the editor's personal
 * level names as pooled buttons spread across three columns. Each button shows a thumbnail read
 * from disk once and cached by level name. Save, load and delete act through the level editor.
 * Saving drops the cached thumbnail and deleting drops its cache entry, so the next rebuild reads
 * a fresh thumbnail.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LE_SaveMenuManager : MonoBehaviour {
	/// <summary>
	/// Set by whichever level button was last switched on; cleared on delete and when the menu is
	/// destroyed.
	/// </summary>
	public static LE_LevelButtonBehaviour selectedLevel;

	public RectTransform[] columnStartingAnchors;

	public GameObject levelButtonPrefab;
	public Text levelNameText;

	public RectTransform scrollingArea;

	private static LE_SaveMenuManager m_instance;
	public static LE_SaveMenuManager Instance {
		get { return m_instance; }
	}

	private Canvas myCanvas;

	private List<LE_LevelButtonBehaviour> levelButtons;
	/// <summary>
	/// Working copy of the column anchors, one per column, each pointing at the spot where that
	/// column's next button goes.
	/// </summary>
	private RectTransform[] columnAnchors;

	private Dictionary<string, Texture2D> levelThumbnails;

	private GameObject newButton;
	private LE_LevelButtonBehaviour newBehave;
	private RectTransform newRTrans;

	private RectTransform prefabRTrans;


	void Awake () {
		myCanvas = GetComponent<Canvas>();
		LevelEditorManager.onGUIModeChange += ParseGUIModeChange;

		// Cloned so the starting anchors stay untouched for measuring the scroll height.
		columnAnchors = columnStartingAnchors.Clone() as RectTransform[];
		levelButtons = new List<LE_LevelButtonBehaviour>();
		prefabRTrans = levelButtonPrefab.transform as RectTransform;

		levelThumbnails = new Dictionary<string, Texture2D>();

		myCanvas.enabled = false;
		m_instance = this;
	}

	void OnDestroy () {
		LevelEditorManager.onGUIModeChange -= ParseGUIModeChange;
		selectedLevel = null;
	}

	public void ParseGUIModeChange (LevelEditorManager.GUIMode newMode) {
		if(LevelEditorManager.Instance.CurrentGUI == LevelEditorManager.GUIMode.SaveLoad) {
			myCanvas.enabled = false;
		}
		else if(newMode == LevelEditorManager.GUIMode.SaveLoad) {
			UpdateLevelButtons();
			myCanvas.enabled = true;
		}
	}

	/// <summary>
	/// Works in three phases: reuse existing buttons, add buttons for extra names, then remove
	/// surplus buttons from the end. Buttons go round-robin into the three columns by index modulo
	/// 3.
	/// </summary>
	void UpdateLevelButtons () {
		int toUpdate = Mathf.Min(LevelEditorManager.Instance.personalLevelNames.Count, levelButtons.Count);
		int i = 0;
		string levelName;
		Texture2D levelThumbnail;

		for( ; i < toUpdate; i++) {
			levelName = LevelEditorManager.Instance.personalLevelNames[i];

			// A reused button is refreshed only when its name differs or its thumbnail is not
			// cached.
			if(levelButtons[i].levelText.text != levelName || !levelThumbnails.ContainsKey(levelName)) {
				levelButtons[i].levelText.text = levelName;

				levelThumbnail = FetchLevelThumbnailTexture(levelName);
				if(levelThumbnail != null) {
					levelButtons[i].levelGraphic.sprite = Sprite.Create(levelThumbnail, new Rect(0, 0, levelThumbnail.width, levelThumbnail.height), 0.5f * Vector2.one);
					levelButtons[i].levelGraphic.color = Color.white;
				}
				else {
					levelButtons[i].levelGraphic.sprite = null;
					levelButtons[i].levelGraphic.color = Color.clear;
				}
			}
		}

		for( ; i < LevelEditorManager.Instance.personalLevelNames.Count; i++) {
			levelName = LevelEditorManager.Instance.personalLevelNames[i];

			newButton = ObjectPoolManager.CreatePooled(levelButtonPrefab, columnAnchors[i % 3].TransformPoint(levelButtonPrefab.transform.position), Quaternion.identity);
			newRTrans = (newButton.transform as RectTransform);
			newButton.transform.parent = columnAnchors[i % 3];
			newButton.transform.localScale = Vector3.one;
			newRTrans.offsetMin = prefabRTrans.offsetMin;
			newRTrans.offsetMax = prefabRTrans.offsetMax;

			newBehave = newButton.GetComponent<LE_LevelButtonBehaviour>();
			newBehave.levelText.text = levelName;

			levelThumbnail = FetchLevelThumbnailTexture(levelName);
			if(levelThumbnail != null) {
				newBehave.levelGraphic.sprite = Sprite.Create(levelThumbnail, new Rect(0, 0, levelThumbnail.width, levelThumbnail.height), 0.5f * Vector2.one);
				newBehave.levelGraphic.color = Color.white;
			}
			else {
				newBehave.levelGraphic.sprite = null;
				newBehave.levelGraphic.color = Color.clear;
			}

			levelButtons.Add(newBehave);
			// The new button's child 0 becomes the anchor for the next button in the same column.
			columnAnchors[i % 3] = newButton.transform.GetChild(0).transform as RectTransform;
		}

		CustomUIConstraint.ApplyAllCustomConstraints(true);

		// Removing from the end walks each column's anchor back up two parents, from the button's
		// child to the button to the previous anchor. With 7 names and 9 buttons, indices 8 and 7
		// are removed from columns 2 and 1.
		for(int j = levelButtons.Count - 1; j >= i; j--) {
			columnAnchors[j % 3] = columnAnchors[j % 3].parent.parent as RectTransform;

			levelButtons[j].transform.parent = null;
			ObjectPoolManager.DestroyPooled(levelButtons[j].gameObject);
			levelButtons.RemoveAt(j);
		}

		// Height follows column 0 only: the drop from the first anchor to the current one plus 10%
		// of one row. For example, with scale 1, start y 500, current y 100 and row height 80, the
		// result is max(viewport, 488).
		scrollingArea.sizeDelta = Vector2.up * Mathf.Max(((RectTransform)scrollingArea.parent).rect.size.y, ((columnStartingAnchors[0].position.y + columnAnchors[0].rect.height * scrollingArea.lossyScale.y * 1.1f) - columnAnchors[0].position.y) / scrollingArea.lossyScale.y);
	}

	/// <summary>
	/// Drops any cached thumbnail first so a rewritten thumbnail is read again.
	/// </summary>
	public void SaveLevel() {
		if(levelThumbnails.ContainsKey(levelNameText.text)) {
			levelThumbnails.Remove(levelNameText.text);
		}

		LevelEditorManager.Instance.SaveLevelAs(levelNameText.text);
		LevelEditorManager.Instance.CurrentGUI = LevelEditorManager.GUIMode.InGame;
	}

	public void LoadLevel() {
		if(selectedLevel == null) {
			return;
		}

		// The level file is found by the selected button's text inside the level folder.
		using(System.IO.FileStream fs = System.IO.File.Open(SceneManager.levelFolder + "/" + selectedLevel.levelText.text, System.IO.FileMode.Open)) {
			CommunityLevel level = fs.ReadComunityLevel();
			
			level.LoadIntoScene();
		}

		LevelEditorManager.Instance.CurrentGUI = LevelEditorManager.GUIMode.InGame;
		LevelEditorManager.Instance.MultiSelectEnabled = false;
		LevelEditorManager.Brush = SceneManager.Instance.startZone.gameObject;
	}

	public void DeleteLevel() {
		if(selectedLevel != null) {
			levelThumbnails.Remove(selectedLevel.levelText.text);
			LevelEditorManager.Instance.DeleteLevel(selectedLevel.levelText.text);
			selectedLevel.myToggle.isOn = false;
			selectedLevel = null;
			UpdateLevelButtons();
		}
	}

	/// <summary>
	/// Reads from the cache; on a miss it loads from disk, and only a successful load is cached.
	/// </summary>
	Texture2D FetchLevelThumbnailTexture(string levelName) {
		return (levelThumbnails.ContainsKey(levelName)? levelThumbnails[levelName] : LoadLevelThumbnail(levelName));
	}

	Texture2D LoadLevelThumbnail(string levelName){
		byte[] buffer;
		string path = SceneManager.levelThumbnailFolder + "/" + levelName;
		Texture2D data = null;
		
		if(System.IO.File.Exists(path)) {
			using(System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
				buffer = new byte[fs.Length + 1];
				fs.Read(buffer, 0, (int)fs.Length);
			}

			data = new Texture2D(256, 256);
			data.LoadImage(buffer);
			levelThumbnails.Add(levelName, data);
		}
		else {
			Debug.LogWarning("Couldn't find file " + path);
		}
		
		return data;
	}
}

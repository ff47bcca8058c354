using UnityEngine;
using UnityEngine.EventSystems;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Poly2Tri;

// The level editor (scene 1). It offers the shapes saved by the shape editor as props, moves the
// level's elements (props, objectives, start and end zone) and saves, lists and deletes the
// player's levels. Editing input follows ShapeEditorManager's: in Elements mode a drag anywhere
// moves the Brush by the pointer's travel (every selected element when MultiSelectEnabled), and
// while WaitingForSelectionTouch a touch first picks the element under it. Camera mode hands
// input to TouchCamControlls.
public class LevelEditorManager : MonoBehaviour {
	public enum EditMode { Elements, Camera }
	public enum GUIMode { InGame, SaveLoad }

	public static System.Action<EditMode> onEditModeChanged;
	public static System.Action<bool> onWaitingForSelectionChanged;
	public static System.Action<bool> onMultiSelectChanged;
	// Raised before CurrentGUI changes, so handlers can compare the old mode with the new one.
	public static System.Action<GUIMode> onGUIModeChange;

	// What the level's thumbnail camera renders; read into each saved level's thumbnail.
	public RenderTexture thumbnailTexture;

	// The shapes saved in persistentDataPath/MyShapes, each named by its file.
	[HideInInspector] public List<Mesh> shapeMeshes;
	// The levels saved in SceneManager.levelFolder, by file name.
	[HideInInspector] public List<string> personalLevelNames;
	[HideInInspector] public bool waitingForSelectionTouch;

	private static LevelEditorManager instance;
	private List<string> shapeFiles;
	private EditMode mode;
	private GUIMode currentGUI;
	private bool multiSelectEnabled;
	private GameObject brush;
	private List<GameObject> selection = new List<GameObject>();
	private bool startedMove;
	private Vector3 inputStartPos;
	private List<GameObject> moving = new List<GameObject>();
	private List<Vector3> movingStart = new List<Vector3>();

	public static LevelEditorManager Instance {
		get {
			if(instance == null)
				instance = FindObjectOfType<LevelEditorManager>();
			return instance;
		}
	}

	// The element being edited. Without multi-select it is the whole selection; with it, it joins
	// the selection.
	public static GameObject Brush {
		get { return Instance.brush; }
		set {
			Instance.brush = value;
			if(!Instance.multiSelectEnabled)
				Instance.selection.Clear();
			if(value != null && !Instance.selection.Contains(value))
				Instance.selection.Add(value);
		}
	}

	public static EditMode Mode {
		get { return Instance.mode; }
		set {
			if(value != Instance.mode) {
				Instance.mode = value;
				Instance.startedMove = false;
				Instance.ApplyCameraControl();
				if(onEditModeChanged != null) onEditModeChanged(value);
			}
		}
	}

	public static bool WaitingForSelectionTouch {
		get { return Instance.waitingForSelectionTouch; }
		set {
			if(value != Instance.waitingForSelectionTouch) {
				Instance.waitingForSelectionTouch = value;
				if(onWaitingForSelectionChanged != null) onWaitingForSelectionChanged(value);
			}
		}
	}

	// Turning it off leaves only the Brush selected and ends any wait for a selection touch.
	public bool MultiSelectEnabled {
		get { return multiSelectEnabled; }
		set {
			if(value != multiSelectEnabled) {
				multiSelectEnabled = value;
				if(!value) {
					selection.Clear();
					if(brush != null)
						selection.Add(brush);
				}
				if(onMultiSelectChanged != null) onMultiSelectChanged(value);
				if(!value)
					WaitingForSelectionTouch = false;
			}
		}
	}

	public GUIMode CurrentGUI {
		get { return currentGUI; }
		set {
			if(value != currentGUI) {
				startedMove = false;
				if(value == GUIMode.SaveLoad)
					RefreshLevelNames();
				if(onGUIModeChange != null) onGUIModeChange(value);
				currentGUI = value;
			}
		}
	}

	// The buttons of the editor's GUI, in the form the shape editor's and the menus' take.
	public void OpenSavePannel() {
		CurrentGUI = GUIMode.SaveLoad;
	}

	public void CloseSaveMenu() {
		CurrentGUI = GUIMode.InGame;
	}

	// Loads a scene by its build index (0 the game, 2 the shape editor).
	public void LoadScene(int sceneID) {
		Application.LoadLevel(sceneID);
	}

	void Awake() {
		instance = this;
		LoadShapes();
	}

	void Start() {
		RefreshLevelNames();
		SceneManager.CurrentMenu = GameMenus.MenuLevelEditor;
		ApplyCameraControl();
	}

	void OnDestroy() {
		if(instance == this)
			instance = null;
	}

	void Update() {
		if(currentGUI != GUIMode.InGame || mode != EditMode.Elements) {
			startedMove = false;
			return;
		}
		if(GUIUtility.hotControl != 0)
			return;
		if(EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(Input.touches.Length > 0 ? 0 : -1))
			return;

		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer) {
			if(Input.GetMouseButtonDown(0))
				BeginMove(Input.mousePosition);
			if(startedMove)
				DragTo(Input.mousePosition);
			if(Input.GetMouseButtonUp(0))
				startedMove = false;
		}
		else if(Input.touches.Length > 0) {
			Touch touch = Input.touches[0];
			switch(touch.phase) {
				case TouchPhase.Began:
					BeginMove(touch.position);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					if(startedMove)
						DragTo(touch.position);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					if(startedMove)
						DragTo(touch.position);
					startedMove = false;
					break;
			}
		}
	}

	void BeginMove(Vector3 screenPosition) {
		inputStartPos = Camera.main.ScreenToWorldPoint(screenPosition);
		inputStartPos.z = 0;
		if(waitingForSelectionTouch) {
			GameObject picked = ElementAt(inputStartPos);
			if(picked != null)
				Brush = picked;
		}
		moving.Clear();
		movingStart.Clear();
		foreach(GameObject element in multiSelectEnabled ? selection : new List<GameObject> { brush }) {
			if(element != null) {
				moving.Add(element);
				movingStart.Add(element.transform.position);
			}
		}
		startedMove = moving.Count > 0;
	}

	void DragTo(Vector3 screenPosition) {
		Vector3 travel = Camera.main.ScreenToWorldPoint(screenPosition) - inputStartPos;
		travel.z = 0;
		for(int i = 0; i < moving.Count; i++) {
			if(moving[i] != null && moving[i].transform.position != movingStart[i] + travel)
				moving[i].transform.position = movingStart[i] + travel;
		}
	}

	// The level element under a world point: objectives first, then props, the end zone and the
	// start zone, which lie under the others.
	GameObject ElementAt(Vector3 point) {
		foreach(ObjectiveCog objective in SceneManager.Objectives)
			if(objective.collider2D != null && objective.collider2D.OverlapPoint(point))
				return objective.gameObject;
		foreach(PropBehaviour prop in SceneManager.Props)
			if(prop.collider2D != null && prop.collider2D.OverlapPoint(point))
				return prop.gameObject;
		EndZoneBehaviour endZone = FindObjectOfType<EndZoneBehaviour>();
		if(endZone != null && Covers(aGUI.GetHierachyBounds(endZone.gameObject), point))
			return endZone.gameObject;
		StartZoneBehaviour startZone = SceneManager.Instance.startZone;
		if(startZone != null && Covers(aGUI.GetHierachyBounds(startZone.boundsHolder), point))
			return startZone.gameObject;
		return null;
	}

	static bool Covers(Bounds bounds, Vector3 point) {
		point.z = bounds.center.z;
		return bounds.Contains(point);
	}

	void ApplyCameraControl() {
		if(mode == EditMode.Camera)
			TouchCamControlls.Activate();
		else
			TouchCamControlls.DeActivate();
	}

	// Shapes are read as ShapeEditorManager.InitShapes reads them.
	void LoadShapes() {
		shapeMeshes = new List<Mesh>();
		shapeFiles = new List<string>();
		string shapeFolder = Application.persistentDataPath + "/MyShapes";
		if(!Directory.Exists(shapeFolder))
			return;
		foreach(string file in Directory.GetFiles(shapeFolder)) {
			using(FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read)) {
				Mesh mesh = PoligonBuilder.PolySetToMesh(fs.ReadPolygonSet());
				mesh.name = file.Substring(shapeFolder.Length + 1);
				shapeMeshes.Add(mesh);
				shapeFiles.Add(file);
			}
		}
	}

	void RefreshLevelNames() {
		string folder = SceneManager.levelFolder;
		personalLevelNames = Directory.GetFiles(folder).Select(f => f.Substring(folder.Length + 1)).OrderBy(n => n, System.StringComparer.Ordinal).ToList();
	}

	// A prop of that shape in the middle of the view, built as CommunityLevel.LoadIntoScene builds
	// one, becomes the Brush.
	public void NewPropBrush(int shapeIndex) {
		if(shapeIndex < 0 || shapeIndex >= shapeMeshes.Count)
			return;
		PolygonSet pSet;
		using(FileStream fs = new FileStream(shapeFiles[shapeIndex], FileMode.Open, FileAccess.Read))
			pSet = fs.ReadPolygonSet();
		Vector3 position = Camera.main.transform.position;
		position.z = -1.0f;
		GameObject newProp = Instantiate(SceneManager.Theme.propPrefab, position, Quaternion.identity) as GameObject;
		Mesh mesh = PoligonBuilder.PolySetToMesh(pSet);
		newProp.GetComponent<MeshFilter>().mesh = mesh;
		PoligonBuilder.AddPolySetAsSubmesh(mesh, PoligonBuilder.GetContour(pSet, 0.08f));
		newProp.AddComponent<MeshCollider2D>();
		Brush = newProp;
	}

	// Writes the scene's level to levelFolder/levelName and its thumbnail to
	// levelThumbnailFolder/levelName, as every level list shows one.
	public void SaveLevelAs(string levelName) {
		levelName = Path.GetFileName(levelName);   // a name, not a path: it stays in the level folders
		if(string.IsNullOrEmpty(levelName)) {
			Debug.LogWarning("A level needs a name to be saved");
			return;
		}
		CommunityLevel level = CommunityLevel.CreateFromScene();
		using(FileStream fs = new FileStream(SceneManager.levelFolder + "/" + levelName, FileMode.Create, FileAccess.Write))
			level.WriteToStream(fs);
		File.WriteAllBytes(SceneManager.levelThumbnailFolder + "/" + levelName, CaptureThumbnail());
		RefreshLevelNames();
	}

	byte[] CaptureThumbnail() {
		Texture2D shot = new Texture2D(thumbnailTexture.width, thumbnailTexture.height);
		RenderTexture previousTexture = RenderTexture.active;
		RenderTexture.active = thumbnailTexture;
		shot.ReadPixels(new Rect(0, 0, shot.width, shot.height), 0, 0);
		shot.Apply();
		RenderTexture.active = previousTexture;
		byte[] jpg = shot.EncodeToJPG();
		Destroy(shot);
		return jpg;
	}

	public void DeleteLevel(string levelName) {
		if(File.Exists(SceneManager.levelFolder + "/" + levelName))
			File.Delete(SceneManager.levelFolder + "/" + levelName);
		if(File.Exists(SceneManager.levelThumbnailFolder + "/" + levelName))
			File.Delete(SceneManager.levelThumbnailFolder + "/" + levelName);
		RefreshLevelNames();
	}
}

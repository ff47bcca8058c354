/*
 * Runs a 2D contraption builder as a scene-wide singleton: it keeps the lists of registered beams,
 * wheels, objectives and props, turns touch or mouse input into placing, deleting and moving
 * parts, and switches between build mode (no gravity, last snapshot restored) and run mode
 * (gravity on, auto-stop check). Static properties wrap instance fields and raise static delegates
 * when a value changes. Before each edit, SaveContraption writes the scene into a byte stream, and
 * that stream is pushed onto the undo stack only if the edit holds; LoadContraption rebuilds the
 * scene from such a stream. Input handling sets inputPos and haveActionableInput, then Update asks
 * GetColliderAtPos for a target and hands it to the handler for the selected tool. Scratch fields
 * such as temp_HB, body, anchor and i are shared by several methods.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// Receives the menu being left and the menu being entered; CurrentMenu invokes it before it stores
/// the new value.
/// </summary>
public delegate void MenuChangedDelegate (GameMenus prev, GameMenus next);

/// <summary>
/// Makes Unity add an AudioSource whenever this component is added to an object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SceneManager : MonoBehaviour {
	public const string communityBaseURL = "https://levels.example/mobile_contraption";
		
	/// <summary>
	/// Set in Awake, or found lazily by Instance. MaxAvailableLevel, BuildMode, ToolPrefabs, the
	/// Theme setter and some Register overloads read this field directly, so they need Awake or an
	/// Instance lookup to have run first.
	/// </summary>
	static SceneManager instance;
	/// <summary>
	/// Created in Awake; the BuildMode setter and LoadContraption read its recording and sound
	/// flags.
	/// </summary>
	public static GameSettings Settings;
	/// <summary>
	/// Called with the old and the new level type before the field changes, so handlers can still
	/// read the old value through LevelType.
	/// </summary>
	public static System.Action<LevelTypeValue, LevelTypeValue> levelTypeChangeHandlers;
	public static System.Action<ToolType> selectedToolChangedHandlers;
	public static System.Action<bool> buildModeChangeHandler;
	/// <summary>
	/// Receives true when the redo stack is cleared or about to become empty, and false when a step
	/// is pushed onto it.
	/// </summary>
	public static RedoStackUpdated redoUpdateHandler;
	public static System.Action onMaxAvailableLevelUpdate;
	/// <summary>
	/// Called with the previous and the new level index before currentLevel is updated.
	/// </summary>
	public static System.Action<int, int> onCurrentLevelChange;
	public static MenuChangedDelegate menuChangeProcessor;
	/// <summary>
	/// Awake fills these with paths under persistentDataPath only while they are still empty, so a
	/// value assigned before Awake is kept.
	/// </summary>
	public static string levelFolder = string.Empty;
	public static string levelThumbnailFolder = string.Empty;

	/// <summary>
	/// -1 stands for no level chosen yet, so the first assignment of any valid index counts as a
	/// change.
	/// </summary>
	int currentLevel = -1;
	/// <summary>
	/// For official levels an out-of-range index is ignored completely, with no event and no
	/// change; with 10 levels, setting 10 returns at once. An in-range index forces build mode,
	/// clears the contraption, loads that level's layout, raises the event and only then stores the
	/// index. Other level types skip both the range check and the loading.
	/// </summary>
	public static int CurrentLevelID {
		get { return Instance.currentLevel; }
		set {
			if(value != Instance.currentLevel) {
				if(LevelType == LevelTypeValue.Official) {
					if(value < 0 || value >= Instance.levels.Length) return;
					BuildMode = true;
					Instance.ResetContraption();
					Instance.levels[value].LoadIntoScene();
				}
				if(onCurrentLevelChange != null) onCurrentLevelChange(Instance.currentLevel, value);
				Instance.currentLevel = value;
			}
		}
	}
	
	public Texture2D deleteTexture;
	public Texture2D moveTexture;
	/// <summary>
	/// Indexed by (int)ToolType. ApplyTheme treats entries 0 to 2 as the wheel prefabs, and several
	/// methods size their searches from the Wheel1 prefab's bounds.
	/// </summary>
	public GameObject[] toolPrefabs;
	/// <summary>
	/// The object currently held: a newly spawned wheel or beam while placing it, or during Move
	/// either the grabbed anchor child of a beam or the whole wheel or objective. It is null when
	/// nothing is held.
	/// </summary>
	[HideInInspector] public GameObject toolBrush;
	ToolType selectedTool;
	List<HingeBehaviour> hinges;
	List<WheelBehaviour> wheels;
	List<ObjectiveCog> objectives;
	/// <summary>
	/// Rebuilt by SaveContraption and LoadContraption in the order objectives, wheels, then beams,
	/// so a part's index in this list is the id that saved beam data uses to name connected parts.
	/// </summary>
	List<CogBehaviour> cogs;
	List<PropBehaviour> props;
	/// <summary>
	/// The latest snapshot. SaveContraption replaces it with a fresh stream, and the undo stack
	/// keeps that same stream object.
	/// </summary>
	public MemoryStream stream;
	
	/// <summary>
	/// Set when finger 0 begins a touch and cleared when it ends, so end and move phases are
	/// ignored unless a matching touch began.
	/// </summary>
	[HideInInspector] public bool touchBegan;
	/// <summary>
	/// Set by the input processors and consumed once by Update, which clears it after acting.
	/// </summary>
	bool haveActionableInput;
	Vector3 inputPos;
	/// <summary>
	/// oldPos and oldAnchor record where a grabbed beam end was and which body held it, so a failed
	/// drop or a tool switch can put it back.
	/// </summary>
	Vector3 oldPos;
	Rigidbody2D oldAnchor;
	Vector3 temp_v3;
	/// <summary>
	/// Beams affected by the current move, each mapped to which end travels with the moved piece;
	/// FullyConnected means both ends travel.
	/// </summary>
	public Dictionary<HingeBehaviour, BeamState> hingesToMove;
	[SerializeField] ThemeContainer theme;
	HingeBehaviour temp_HB;
	CogBehaviour temp_CB;
	ToolType targetType;
	Vector2 anchor;
	Rigidbody2D body;
	/// <summary>
	/// Visited set for the recursive walks. SaveContraption and PickupCogToBeMoved reset it before
	/// a walk, and the walks need it to be non-null.
	/// </summary>
	static List<CogBehaviour> cogsCovered;
	public GameObject backgroundZone;
	public GameObject selectionHint;
	public LevelContainer[] levels;
	/// <summary>
	/// Secondary camera giving a close-up view around the finger while placing or moving; it keeps
	/// its own z whenever it is repositioned.
	/// </summary>
	public Camera fingerCam ;
	/// <summary>
	/// Raises onMaxAvailableLevelUpdate only when the value actually changes.
	/// </summary>
	public static int MaxAvailableLevel {
		get { return instance.maxAvailableLevel; }
		set {
			if(value != instance.maxAvailableLevel) {
				instance.maxAvailableLevel = value;
				if(onMaxAvailableLevelUpdate != null) onMaxAvailableLevelUpdate();
			}
		}
	}
	public static CommunityLevel CLevel {
		get { return Instance.cLevel; }
		set {
			Instance.cLevel = value;
		}
	}
	/// <summary>
	/// Handlers get the old and the new type before the field is overwritten; assigning the current
	/// value does nothing.
	/// </summary>
	public static LevelTypeValue LevelType {
		get { return Instance.levelType; }
		set {
			if(value != Instance.levelType) {
				if(levelTypeChangeHandlers != null) levelTypeChangeHandlers(Instance.levelType, value);
				Instance.levelType = value;
			}
		}
	}
	/// <summary>
	/// Falls back to FindObjectOfType and returns null when the scene has no manager, which the
	/// list getters below check for.
	/// </summary>
	public static SceneManager Instance {
		get {
			if(instance == null)
				instance = FindObjectOfType<SceneManager>();
			return instance;
		}
	}
	
	/// <summary>
	/// Entering build mode stops recording, shows a house ad, clears every part, turns gravity off,
	/// reloads the saved snapshot and fits the camera to the start zone. Leaving it snapshots the
	/// layout, selects the camera tool, makes colliders solid, turns gravity on and starts the
	/// auto-stop check. Subscribers are notified last, after all of this.
	/// </summary>
	public static bool BuildMode {
		get { return instance.buildMode; }
		set {
			if(instance.buildMode != value) {
				instance.buildMode = value;
				
				if(value) {
					if(Settings.RecordingEnabled) Everyplay.StopRecording();
					if(AdManager.instance != null) AdManager.instance.PlayAd((int)AdManager.HouseAdType.Evplay);
					// Parts must be cleared before LoadContraption, because loading reads
					// Objectives[i] and wheels[i] from index 0 and expects only the newly created
					// parts in those lists.
					Instance.ClearCogs();
					Physics2D.gravity = Vector2.zero;
					Instance.LoadContraption();
					
					Vector3 newPosition = Instance.startZone.transform.position;
					newPosition.z = Camera.main.transform.position.z;
					Camera.main.transform.position = newPosition;
					// If the start zone is wider than the screen's aspect, it is sized by its
					// height, otherwise by its width divided by aspect. For a 20 by 10 zone on a
					// 1.5 aspect screen, the ratio 2 exceeds 1.5, so orthographicSize becomes 10
					// and the view is 20 units tall and 30 wide.
					if(Instance.startZone.boundsHolder.renderer.bounds.size.x / Instance.startZone.boundsHolder.renderer.bounds.size.y >Camera.main.aspect)
						Camera.main.orthographicSize = Instance.startZone.boundsHolder.renderer.bounds.size.y;
					else 
						Camera.main.orthographicSize = Instance.startZone.boundsHolder.renderer.bounds.size.x/Camera.main.aspect;
				}
				else {
					// The pre-simulation layout is saved here so that returning to build mode can
					// restore it after physics has moved everything.
					Instance.SaveContraption();
					SelectedTool = ToolType.CameraOps;
					if(Settings.RecordingEnabled) Everyplay.StartRecording();
					
					// Beams become solid and wheel colliders are switched on so that parts collide
					// with each other during the run.
					foreach(var h in Beams) {
						h.collider2D.isTrigger = false;
					}
					
					foreach(var w in Wheels) {
						w.collider2D.enabled = true;
					}
					
					Physics2D.gravity = Vector2.up * -9.8f;
					
					// Polls every few seconds and returns to build mode once nothing is still
					// moving inside the play area.
					Instance.StartCoroutine(Instance.CheckIfAutoStopRequired());
				}
				
				if(buildModeChangeHandler != null) buildModeChangeHandler(value);
			}
		}
	}
	/// <summary>
	/// Leaving the level editor turns camera touch controls off; entering it turns them on only if
	/// the camera tool is selected. previousMenu is never overwritten with Empty, so it keeps the
	/// last real menu.
	/// </summary>
	public static GameMenus CurrentMenu {
		get { return Instance.currentMenu; }
		set {
			if(value != Instance.currentMenu) {
				Debug.Log("Changing menu from "+Instance.currentMenu+" to "+value);
				switch(Instance.currentMenu) {
					case GameMenus.MenuLevelEditor: TouchCamControlls.DeActivate(); break;
				}
				switch(value) {
					case GameMenus.MenuLevelEditor: if(SelectedTool == ToolType.CameraOps) TouchCamControlls.Activate(); break;
				}
				if(menuChangeProcessor != null) menuChangeProcessor(Instance.currentMenu, value);
				if(Instance.currentMenu != GameMenus.Empty) Instance.previousMenu = Instance.currentMenu;
				Instance.currentMenu = value;
			}
		}
	}
	/// <summary>
	/// Null or unchanged themes are ignored. For each beam prefab the new sprite is set, a
	/// temporary copy is spawned, its collider is replaced with a fresh BoxCollider2D so Unity
	/// sizes it to the new sprite, and that size and center are copied back onto the prefab's
	/// collider before the copy is destroyed.
	/// </summary>
	public static ThemeContainer Theme {
		get { return Instance.theme; }
		set {
			// The comparison reads the static field directly, unlike the getter, so Instance must
			// already have resolved it.
			if(value != instance.theme && value != null) {
				instance.theme = value;
				
				ToolPrefabs[(int)ToolType.WaterBeam].GetComponent<SpriteRenderer>().sprite = value.waterBeamSprites[0];
				GameObject temp = Object.Instantiate(ToolPrefabs[(int)ToolType.WaterBeam]) as GameObject;
				BoxCollider2D normalScaleCollider = temp.GetComponent<BoxCollider2D>();
				DestroyImmediate(normalScaleCollider);
				normalScaleCollider = ToolPrefabs[(int)ToolType.WaterBeam].GetComponent<BoxCollider2D>();
				BoxCollider2D newCollider = temp.AddComponent<BoxCollider2D>();
				normalScaleCollider.center = newCollider.center;
				normalScaleCollider.size = newCollider.size;
				DestroyImmediate(temp);
				
				ToolPrefabs[(int)ToolType.SolidBeam].GetComponent<SpriteRenderer>().sprite = value.solidBeamSprite;
				temp = Object.Instantiate(ToolPrefabs[(int)ToolType.SolidBeam]) as GameObject;
				normalScaleCollider = temp.GetComponent<BoxCollider2D>();
				DestroyImmediate(normalScaleCollider);
				normalScaleCollider = ToolPrefabs[(int)ToolType.SolidBeam].GetComponent<BoxCollider2D>();
				newCollider = temp.AddComponent<BoxCollider2D>();
				normalScaleCollider.center = newCollider.center;
				normalScaleCollider.size = newCollider.size;
				DestroyImmediate(temp);
			}
		}
	}
	public static GameObject[] ToolPrefabs {
		get { return instance.toolPrefabs; }
	}
	/// <summary>
	/// These list getters return null rather than failing when no manager exists, which lets
	/// UnRegister calls during teardown check Instance first.
	/// </summary>
	public static List<WheelBehaviour> Wheels {
		get { return Instance == null ? null : Instance.wheels; }
	}
	public static List<HingeBehaviour> Beams {
		get { return Instance == null ? null : Instance.hinges; }
	}
	public static List<ObjectiveCog> Objectives {
		get { return Instance == null ? null : Instance.objectives; }
	}
	public static List<CogBehaviour> Cogs {
		get { return Instance == null ? null : Instance.cogs; }
	}
	public static List<PropBehaviour> Props {
		get { return Instance == null ? null : Instance.props; }
	}
	
	/// <summary>
	/// Runs in two steps: the outgoing tool is shut down, then the incoming tool is set up, and
	/// subscribers hear of the change last. Assigning the current tool does nothing.
	/// </summary>
	public static ToolType SelectedTool {
		get { return Instance.selectedTool; }
		set {
			if(Instance.selectedTool != value) {
				// Reset whatever processing a tool should be told to stop
				switch(Instance.selectedTool) {
					case ToolType.Move:
						switch(Instance.MoveStep) {
							case CogBehaviour.MovePhase.Selected:
								// A parent means the brush is a beam's anchor child rather than a
								// whole wheel or objective, so the beam end is reconnected to
								// oldAnchor. When oldAnchor exists, the saved world position is
								// converted into its local space; otherwise the world position is
								// used with no body.
								if(Instance.toolBrush.transform.parent != null) {
									Instance.temp_HB = Instance.toolBrush.transform.root.GetComponent<HingeBehaviour>();
									if(Instance.toolBrush == Instance.temp_HB.leftAnchor.gameObject) {
										Instance.temp_HB.ConnectLeftHinge(Instance.oldAnchor, Instance.oldAnchor == null ? (Vector2)Instance.oldPos : (Vector2) Instance.oldAnchor.transform.InverseTransformPoint(Instance.oldPos), Instance.oldAnchor == null ? ToolType.None : Instance.oldAnchor.GetComponent<CogBehaviour>().type);
									} else {
										Instance.temp_HB.ConnectRightHinge(Instance.oldAnchor, Instance.oldAnchor == null ? (Vector2)Instance.oldPos : (Vector2) Instance.oldAnchor.transform.InverseTransformPoint(Instance.oldPos), Instance.oldAnchor == null ? ToolType.None : Instance.oldAnchor.GetComponent<CogBehaviour>().type);
									}
								}
							break;
						}
						// Setting Prelude clears hingesToMove and re-enables the held object's
						// root collider before the brush is dropped.
						Instance.MoveStep = CogBehaviour.MovePhase.Prelude;
						Instance.toolBrush = null;
					break;
					case ToolType.CameraOps:
					TouchCamControlls.DeActivate();
					break;
					default:
					if(Instance.toolBrush != null)
					{
						ObjectPoolManager.DestroyPooled(Instance.toolBrush);
						Instance.toolBrush = null;
					}
					// Forgets a first beam tap still waiting for its second, so the next beam
					// starts afresh.
					Instance.beamLeftAnchorSet = false;
					break;
				}
				
				// Initialize whatever processing a tool should start
				switch(value) {
					case ToolType.Move:
					Instance.MoveStep = CogBehaviour.MovePhase.Prelude;
					break;
					case ToolType.CameraOps:
					TouchCamControlls.Activate();
					break;
				}
				
				Instance.selectedTool = value;
				if(selectedToolChangedHandlers != null) selectedToolChangedHandlers(value);
			}
		}
	}
	/// <summary>
	/// State machine for the Move tool, moving from Prelude to Selecting to Selected to Anchoring
	/// and back to Prelude. Each phase applies its side effects before the value is stored, and
	/// then moveStateProcessors is invoked with no null check, so it must have a subscriber before
	/// the first change.
	/// </summary>
	public CogBehaviour.MovePhase MoveStep {
		get { return moveStep; }
		set {
			if(moveStep != value) {
				switch(value) {
					case CogBehaviour.MovePhase.Prelude: // wait for toggle touch
					// Prelude discards the previous move's beam bookkeeping and re-enables the
					// held piece's collider, which was switched off at pickup.
					hingesToMove.Clear();
					if(toolBrush != null) {
						(toolBrush.transform.root).collider2D.enabled = true;
					}
					toolBrush = null;
					fingerCam.enabled = false;
					break;
					case CogBehaviour.MovePhase.Selecting: // wait for selection touch
					// Selecting moves the close-up camera to the touch point while keeping the
					// camera's own z.
					temp_v3 = inputPos;
					temp_v3.z = fingerCam.transform.position.z;
					fingerCam.transform.position = temp_v3;
					fingerCam.enabled = true;
					break;
					case CogBehaviour.MovePhase.Selected: // wait for relocating touch
					// Selected records the held piece's current position; PickupCogToBeMoved
					// assigns toolBrush before setting this phase, so the right object is read.
					oldPos = toolBrush.transform.position;
					break;
					case CogBehaviour.MovePhase.Anchoring: // wait for reanchoring touch
					// Anchoring parents the close-up camera to the held piece and zeroes its local
					// x and y, so the camera tracks the piece wherever it goes.
					fingerCam.transform.parent = toolBrush.transform;
					temp_v3 = fingerCam.transform.localPosition;
					temp_v3.x = temp_v3.y = 0;
					fingerCam.transform.localPosition = temp_v3;
					fingerCam.enabled = true;
					break;
				}
				moveStep = value;
				moveStateProcessors(moveStep);
			}
		}
	}
	[HideInInspector] CogBehaviour.MovePhase moveStep;
	LevelTypeValue levelType;
	CommunityLevel cLevel;
	[HideInInspector] public string cLevelName;
	int maxAvailableLevel;
	/// <summary>
	/// Loop counter shared by SaveContraption, GetNearbyAnchors, GetColliderAtPos and the move
	/// handling in Update.
	/// </summary>
	int i;
	/// <summary>
	/// Emptied in LateUpdate, so it only holds the beams touched during the current frame.
	/// </summary>
	[HideInInspector] public List<HingeBehaviour> updatedBeamsThisFrame;
	[HideInInspector] public StartZoneBehaviour startZone;
	public MovePhaseProcessor moveStateProcessors;
	/// <summary>
	/// Keeps the resolution drop to a single time, however often low-frame-rate events arrive.
	/// </summary>
	bool workingAtHalfRes = false;
	/// <summary>
	/// Each entry is a full snapshot stream; undo and redo swap whole layouts rather than
	/// individual edits.
	/// </summary>
	[HideInInspector] public Stack<MemoryStream> undoStack;
	[HideInInspector] public Stack<MemoryStream> redoStack;
	/// <summary>
	/// Screen position and camera size captured when the right button goes down; held-button zoom
	/// is computed relative to them.
	/// </summary>
	Vector2 dragStart;
	float originalCamSize;
	bool buildMode;
	Vector2 pinchOrigin;
	
	// under toolSwitch
	[HideInInspector] public Rigidbody2D beamLeftBody;
	/// <summary>
	/// The first tap of a two-tap beam placement is stored here until the second tap supplies the
	/// right end.
	/// </summary>
	[HideInInspector] public Vector2 beamLeftAnchor;
	ToolType beamLeftTType;
	[HideInInspector] public bool beamLeftAnchorSet;
	
	public GameMenus currentMenu;
	/// <summary>
	/// Last non-Empty menu shown before the current one.
	/// </summary>
	public GameMenus previousMenu;
	
	void Awake() {
		// first things first, set the application framerate
		Application.targetFrameRate = 60;
		// Unsubscribed again in OnDestroy.
		FrameCounter.AferageFrameRateTooLow += TooManyFrameRateDrops;
		if(levelFolder == string.Empty)
			levelFolder = Application.persistentDataPath + "/Clevels";
		if(levelThumbnailFolder == string.Empty)
			levelThumbnailFolder = Application.persistentDataPath + "/LevelThumbnails";
		// CreateDirectory does nothing when the folder already exists, so these run safely on
		// every launch.
		Directory.CreateDirectory(levelFolder);
		Directory.CreateDirectory(levelThumbnailFolder);
		
		// Now we can initialize class members
		instance = this;
		// The field is set directly so the BuildMode setter's side effects, such as loading a
		// snapshot, do not run during startup.
		buildMode = true;
		Physics2D.gravity = Vector2.zero;
		
		// Initialize List Members
		wheels = new List<WheelBehaviour>();
		hinges = new List<HingeBehaviour>();
		objectives = new List<ObjectiveCog>();
		cogs = new List<CogBehaviour>();
		props = new List<PropBehaviour>();
		hingesToMove = new Dictionary<HingeBehaviour, BeamState>();
		
		// The instance field must be assigned before the calls below, because ApplyTheme,
		// SelectedTool and ToolPrefabs reach this object through static accessors.
		startZone = FindObjectOfType<StartZoneBehaviour>();
		ApplyTheme();
		CameraMaxZoomOut();
		SelectedTool = ToolType.CameraOps;
		// The close-up camera's half-height is set to the height of one small wheel, giving a
		// fixed magnification.
		fingerCam.orthographicSize = ToolPrefabs[(int)ToolType.Wheel1].renderer.bounds.size.y;
		updatedBeamsThisFrame = new List<HingeBehaviour>();
		touchBegan = false;
		undoStack = new Stack<MemoryStream>();
		redoStack = new Stack<MemoryStream>();
		aPopupNotification.Init(theme.font, theme.notificationWaitingCustomization);
		Settings = new GameSettings();
		// only certificates that the machine trusts are accepted, the php server's included
		ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain , sslPolicyErrors) =>
			sslPolicyErrors == SslPolicyErrors.None;
	}
	
	void Start () {
		// The main menu opens only when this is the first scene in the build.
		if( Application.loadedLevel == 0 )
			CurrentMenu = GameMenus.Main;
	}
	void OnDestroy() {
		FrameCounter.AferageFrameRateTooLow -= TooManyFrameRateDrops;
	}
	void Update() {
		// In run mode only the camera tool gets input, and even then nothing is acted on because
		// the handlers below also require build mode.
		if(!BuildMode && SelectedTool != ToolType.CameraOps) return;
		// Input is ignored while an IMGUI control holds hot control or the pointer is over a UI
		// element; -1 selects the mouse pointer and 0 the first touch.
		if( UnityEngine.GUIUtility.hotControl!=0 || EventSystem.current.IsPointerOverGameObject(Input.touches.Length > 0 ? 0 : -1) ) return;
		if(
					Application.platform == RuntimePlatform.OSXEditor
			|| Application.platform == RuntimePlatform.OSXPlayer
			|| Application.platform == RuntimePlatform.WindowsEditor
			|| Application.platform == RuntimePlatform.WindowsPlayer)
			ProcessMouseAndKeyboardInput();
		else
			ProcessTouches();
		// The collider under the input point is resolved once, then handed to the handler for the
		// selected tool.
		if(haveActionableInput && BuildMode) {
			Collider2D targetCollider = GetColliderAtPos(inputPos);
			switch (SelectedTool) {
				case ToolType.Wheel1:
				case ToolType.Wheel2:
				case ToolType.Wheel3:
					CreateWheelAndAnchorCollider(targetCollider);
					break;
				case ToolType.WaterBeam:
				case ToolType.SolidBeam:
					TryAnchorNewBeamOnCollider(targetCollider);
					break;
				case ToolType.Delete:
					// Only objects whose root is a part can be deleted, and GetColliderAtPos
					// already filters out objectives for this tool. A snapshot is taken and pushed
					// before destruction, so a single undo restores the deleted part.
					if(targetCollider != null && targetCollider.transform.root.GetComponent<CogBehaviour>() != null) {
						SaveContraption();
						undoStack.Push(stream);
						ClearRedo();
						ObjectPoolManager.DestroyPooled(targetCollider.transform.root.gameObject);
					}
					break;
				// Move handles three cases: a first tap on a part with nothing held picks it up, a
				// tap on nothing with nothing held resets to Prelude, and any other tap drops the
				// held piece at the target.
				case ToolType.Move:
					if(targetCollider != null) {
						CogBehaviour cBeingMoved = targetCollider.transform.root.GetComponent<CogBehaviour>();
						
						// The snapshot taken here becomes the undo step at the push below, and
						// only if the drop succeeds.
						if(hingesToMove.Count == 0 && toolBrush == null) { //new beam selected for move
							SaveContraption();
							if(cBeingMoved != null) PickupCogToBeMoved(cBeingMoved);
							haveActionableInput = false;
							break;
						}
					}
					else if(toolBrush == null) {
						MoveStep = CogBehaviour.MovePhase.Prelude;
						haveActionableInput = false;
						break;
					}
					// The close-up camera is detached before the drop so it does not move along
					// with the piece.
					fingerCam.transform.parent = null;
					fingerCam.enabled = false;
					
					temp_CB = toolBrush.transform.root.GetComponent<CogBehaviour>();
					List<CogBehaviour> cogBeingMovedAlreadyBeamConnectedWith = new List<CogBehaviour>();
					bool overlappingOtherCogs = false;
					// A wheel or objective may only snap onto a free beam end; any other target
					// becomes null, which means placement in empty space.
					if(temp_CB.GetType() != typeof(HingeBehaviour)) targetCollider = ConvertToBeamEndpoint(targetCollider);
					// Parts already attached at the target point are collected so the overlap test
					// below does not count them as collisions.
					if(targetCollider != null) targetCollider.transform.root.GetComponent<CogBehaviour>().GetAllBeamsAnchoredOnMyPoint(targetCollider.transform.parent == null? Vector3.zero : targetCollider.transform.localPosition, cogBeingMovedAlreadyBeamConnectedWith);
					// The dropped piece is tested first, then every other beam carried along by
					// the move, stopping at the first overlap found.
					overlappingOtherCogs = temp_CB.OverlapsAnything(true, cogBeingMovedAlreadyBeamConnectedWith);
					if(!overlappingOtherCogs)
						foreach(var h in hingesToMove.Keys) // Not checking collision constrained for each beam if we're about to tell you off
							if(h.gameObject != toolBrush.transform.root.gameObject)
							if(h.OverlapsAnything(true, cogBeingMovedAlreadyBeamConnectedWith)) {
								overlappingOtherCogs = true;
								break;
							}
					
					// On overlap the piece goes back: with no old anchor it returns to empty space
					// at oldPos; if oldPos is within 0.05 of the anchor's origin the anchor's own
					// collider is the target; otherwise the anchor's child nearest oldPos within
					// 0.05 is used, defaulting to the anchor collider. No undo step is pushed, so
					// the stack stays unchanged.
					if(overlappingOtherCogs) {
						// Put it back where it was and remove cogs from undo stack
						if(oldAnchor == null) targetCollider = null;
						else if(Vector3.Distance(oldAnchor.transform.position, oldPos)<0.05f) targetCollider = oldAnchor.collider2D;
						else {
							targetCollider = oldAnchor.collider2D;
							for(i = 0; i < oldAnchor.transform.childCount; i++) {
								Collider2D temp_col = oldAnchor.transform.GetChild(i).collider2D;
								if(Vector3.Distance(temp_col.transform.position, oldPos) < 0.05f) {
									targetCollider = temp_col;
									break;
								}
							}
						}
						inputPos = oldPos;
					}
					else {
						// Pushing the pre-move snapshot makes this move undoable, and any redo
						// history is dropped because it no longer applies.
						undoStack.Push(stream);
						ClearRedo();
					}
					
					if(temp_CB.GetType() == typeof(HingeBehaviour)) {
						
						if(targetCollider != null) {
							// Debug
							Debug.Log("Looks like we want to anchor a beam onto collider of "+ (targetCollider.transform.parent == null? targetCollider.name : (targetCollider.transform.parent).name+" "+targetCollider.name));
						
							// Validate the overlap of same beam's anchors
							temp_HB = targetCollider.transform.root.GetComponent<HingeBehaviour>();
							// When the target is also a beam being moved, the end that travels
							// with the moved piece cannot serve as an anchor. With RightConnected
							// only the right end is rejected, with LeftConnected only the left,
							// and with FullyConnected both are.
							if(temp_HB != null) {
								if(hingesToMove.ContainsKey(temp_HB)) { // If the target beam is also selected for a move,
									if(hingesToMove[temp_HB] != BeamState.LeftConnected && targetCollider == temp_HB.rightAnchor.collider2D) targetCollider = null;
									if(hingesToMove[temp_HB] != BeamState.RightConnected && targetCollider == temp_HB.leftAnchor.collider2D) targetCollider = null;
								}
							}
							else {
								// No validation required for wheels/objectives
							}
						}
				
						temp_HB = (HingeBehaviour) temp_CB;
						
						ToolType anchorType;
						
						// Anchoring to empty space uses no body and the world position itself as
						// the anchor.
						if(targetCollider == null) {
							// Debug
							Debug.Log("Looks like we're anchoring to empty space");
						
							body = null;
							anchor = inputPos;
							anchorType = ToolType.None;
						}
						else {
							// For a root collider the anchor is the body's origin; for an anchor
							// child it is that child's local position on the root body.
							body = targetCollider.transform.root.rigidbody2D;
							anchor = targetCollider.transform.parent == null? Vector2.zero : (Vector2) targetCollider.transform.localPosition;
							anchorType = body.GetComponent<CogBehaviour>().type;
						}
				
						// The held end decides which hinge is connected.
						if(temp_HB.rightAnchor.gameObject == toolBrush) {
							temp_HB.ConnectRightHinge(body, anchor, anchorType);
						}
						else {
							temp_HB.ConnectLeftHinge(body, anchor, anchorType);
						}
				
						// Runs only when a target exists and is not a beam. Every beam with an end
						// at the same point is then attached to the same body and anchor, using
						// its left hinge when its left end lies within 0.05 of the brush and its
						// right hinge otherwise.
						if(targetCollider != null && targetCollider.transform.root.GetComponent<HingeBehaviour>() == null) { // Beam collider checks. If we just connected to a wheel, objective, or air, loop through all anchored to my position to see if anyone else has a free hinge place available there
							List<CogBehaviour> cogsAnchoredToMyAnchor = new List<CogBehaviour>();
						
							((HingeBehaviour)temp_CB).GetAllBeamsAnchoredOnMyPoint(toolBrush.transform.localPosition, cogsAnchoredToMyAnchor);
						
							foreach(var c in cogsAnchoredToMyAnchor) {
								if(c.GetType() == typeof(HingeBehaviour)) {
									HingeBehaviour otherHingeToCheckForFreeSlot = (HingeBehaviour)c;
									if(Vector3.Distance(otherHingeToCheckForFreeSlot.leftAnchor.position, toolBrush.transform.position) < 0.05f) {
										otherHingeToCheckForFreeSlot.ConnectLeftHinge(body, anchor, anchorType);
									}
									else {
										otherHingeToCheckForFreeSlot.ConnectRightHinge(body, anchor, anchorType);
									}
								}
							}
						}
					}
					else if(temp_CB.GetType() == typeof(WheelBehaviour) || temp_CB.GetType() == typeof(ObjectiveCog)) {
						// A wheel or objective snaps onto the beam end, or is placed at the input
						// point in empty space. Then each beam attached to it is reconnected with
						// the same body and anchor so its hinge takes in the new position and
						// type.
						if(targetCollider != null) RevAnchorNonBeamToBeam(temp_CB, targetCollider);
						else temp_CB.transform.position = inputPos;
						foreach(var h in temp_CB.connectedBeams) {
							if(h.leftHinge.connectedBody == temp_CB.rigidbody2D)
								h.ConnectLeftHinge(h.leftHinge.connectedBody, h.leftHinge.connectedAnchor, temp_CB.type);
							else if(h.rightHinge.connectedBody == temp_CB.rigidbody2D)
								h.ConnectRightHinge(h.rightHinge.connectedBody, h.rightHinge.connectedAnchor, temp_CB.type);
							else Debug.LogWarning(h.name+" should have at least one hinge connected to "+ temp_CB.name +" but neither left nor right connectedbodies match the wheel");
						}
						
						temp_CB.collider2D.enabled = true; // re-enable wheel's collider that we disabled on cog move
					}
			
					// Returning to Prelude clears hingesToMove and releases the brush, ready for
					// the next pickup.
					MoveStep = CogBehaviour.MovePhase.Prelude;
					break;
				}
				haveActionableInput = false;
		}
	}
	void LateUpdate() {
		updatedBeamsThisFrame.Clear();
	}
	/// <summary>
	/// Only finger 0 is tracked. Began records the point and prepares the tool, Ended or Canceled
	/// decides whether Update should act, and Moved slides the close-up camera while nothing is
	/// held.
	/// </summary>
	void ProcessTouches() {
		foreach(var t in Input.touches) {
			switch(t.phase) {
				case TouchPhase.Began:
				if(UnityEngine.GUIUtility.hotControl!=0 || t.fingerId!=0)
				    break;
				else {
				    inputPos = Camera.main.ScreenToWorldPoint(t.position); inputPos.z = 0;
					touchBegan = true;
					switch (SelectedTool) {
						case ToolType.Wheel1:
						case ToolType.Wheel2:
						case ToolType.Wheel3:
							// Wheels take two steps: the touch start makes Update spawn the brush,
							// and the touch end, if it falls inside the start zone, makes Update
							// place it.
							haveActionableInput = true;
							break;
						case ToolType.WaterBeam:
						case ToolType.SolidBeam:
							// Inside the start zone, a first beam tap only moves the close-up
							// camera there. A second tap snapshots the scene, spawns the beam with
							// its left end already connected, and centres the camera on its right
							// end so the finger drags that end.
							if(aGUI.GetHierachyBounds(startZone.boundsHolder).Contains(inputPos))
							{
							if(!beamLeftAnchorSet) {
									temp_v3 = inputPos;
									temp_v3.z = fingerCam.transform.position.z;
									fingerCam.transform.position = temp_v3;
								}
								else {
									SaveContraption();
									toolBrush = ObjectPoolManager.CreatePooled(toolPrefabs[(int)SelectedTool], Vector3.zero, Quaternion.identity);
									temp_HB = toolBrush.GetComponent<HingeBehaviour>();
									temp_HB.ConnectLeftHinge(beamLeftBody, beamLeftAnchor, beamLeftTType);
								
									fingerCam.transform.parent = temp_HB.rightAnchor;
								
									temp_v3 = fingerCam.transform.localPosition;
									temp_v3.x = temp_v3.y = 0;
									fingerCam.transform.localPosition = temp_v3;
								}
							}
							else {
								temp_v3 = inputPos;
								temp_v3.z = fingerCam.transform.position.z;
								fingerCam.transform.position = temp_v3;
							}
							
							fingerCam.enabled = true;
							break;
						// A touch begun in Prelude starts a selection; in Selected, a touch inside
						// the start zone begins re-anchoring the grabbed piece.
						case ToolType.Move:
							switch(MoveStep) {
								case CogBehaviour.MovePhase.Prelude:
									MoveStep = CogBehaviour.MovePhase.Selecting;
								break;
							
								case CogBehaviour.MovePhase.Selected:
									if(aGUI.GetHierachyBounds(startZone.boundsHolder).Contains(inputPos))
									MoveStep = CogBehaviour.MovePhase.Anchoring;
								break;
							}
						break;
					}
				}
				break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
				// An end with no matching finger-0 start is ignored, so a touch that began over UI
				// cannot trigger an action.
				if(!touchBegan || t.fingerId != 0)
				break;
					
				if(BuildMode && SelectedTool != ToolType.CameraOps) {
					inputPos = Camera.main.ScreenToWorldPoint(t.position); inputPos.z = 0;
					fingerCam.enabled = false;
						// Releasing inside the start zone is actionable, except that a first beam
						// tap landing on a prop is dropped.
						if(aGUI.GetHierachyBounds(startZone.boundsHolder).Contains(inputPos)) {
							haveActionableInput = true;
							switch (SelectedTool) {
								case ToolType.WaterBeam:
								case ToolType.SolidBeam:
									if(!beamLeftAnchorSet) {
										foreach(var p in props) {
											if(p.collider2D.OverlapPoint(inputPos)) {
												haveActionableInput = false;
												break;
											}
										}
									}
								break;
								case ToolType.Move:
									
									break;
							}
						}
						else {
							switch (SelectedTool) {
								case ToolType.Wheel1:
								case ToolType.Wheel2:
								case ToolType.Wheel3:
									ObjectPoolManager.DestroyPooled(toolBrush);
								
									toolBrush = null;
									haveActionableInput = false;
								break;
								case ToolType.Move:
								switch(MoveStep) {
									case CogBehaviour.MovePhase.Selecting:
										MoveStep = CogBehaviour.MovePhase.Prelude;
										haveActionableInput = false;
									break;
									case CogBehaviour.MovePhase.Anchoring:
										inputPos = oldPos;
										haveActionableInput = true;
									break;
								}
								break;
								case ToolType.WaterBeam:
								case ToolType.SolidBeam:
									// With a brush the beam is finished at its right end's current
									// position; without one the release is discarded.
									if(beamLeftAnchorSet && toolBrush != null) { // no brush when the touch began outside the zone
										inputPos = toolBrush.GetComponent<HingeBehaviour>().rightAnchor.transform.position;
										haveActionableInput = true;
									}
									else haveActionableInput = false;
								break;
							}
						}
					}
				touchBegan = false;
				break;
				case TouchPhase.Moved:
					// While a brush exists the close-up camera is parented to it, so it is only
					// moved here when nothing is held.
					if(touchBegan && SelectedTool != ToolType.CameraOps && toolBrush == null) {
						switch(SelectedTool) {
							case ToolType.WaterBeam:
							case ToolType.SolidBeam:
							case ToolType.Move:
								temp_v3 = Camera.main.ScreenToWorldPoint(t.position);
								temp_v3.z = fingerCam.transform.position.z;
								fingerCam.transform.position = temp_v3;
							break;
						}
					}
				break;
			}
		}
	}
	
	/// <summary>
	/// Names come from the list count after adding, so the third beam registered is called Beam 3;
	/// names can repeat once beams have been removed.
	/// </summary>
	public static void Register(HingeBehaviour hB) {
		instance.hinges.Add(hB);
		(hB.gameObject).name = "Beam "+Beams.Count;
	}
	public static void Register(WheelBehaviour wB) {
		instance.wheels.Add(wB);
		(wB.gameObject).name = "Wheel "+Wheels.Count;
	}
	public static void UnRegister(HingeBehaviour hB) {
		if(Instance != null) Beams.Remove(hB);
	}
	public static void UnRegister(WheelBehaviour wB) {
		if(Instance != null) Wheels.Remove(wB);
	}
	public static void Register(ObjectiveCog oC) {
		Objectives.Add(oC);
		(oC.gameObject).name = "Objective "+Objectives.Count;
	}
	public static void UnRegister(ObjectiveCog oC) {
		if(Instance != null) Objectives.Remove(oC);
	}
	/// <summary>
	/// Unlike the other overloads, props are protected against duplicates and a missing manager.
	/// </summary>
	public static void Register(PropBehaviour pB) {
		if(Instance != null && !Instance.props.Contains(pB))
			Instance.props.Add(pB);
	}
	public static void UnRegister(PropBehaviour pB) {
		if(Instance != null) Props.Remove(pB);
	}
	
	/// <summary>
	/// Depth-first walk in which a beam first recurses into beams hinged at its left and right ends
	/// and only then adds itself, so beams it depends on are listed earlier. If beam A's left end
	/// hangs on beam B, the list gets B then A. Non-beam connected bodies yield no HingeBehaviour
	/// and stop the walk, and cogsCovered stops cycles.
	/// </summary>
	public static void AddCogRefsAndCogToList(CogBehaviour cB, IList<CogBehaviour> list) {
		if(cB == null) return;
		
		if(cB.GetType() == typeof(HingeBehaviour) && !cogsCovered.Contains(cB)) {
			cogsCovered.Add(cB);
			if(((HingeBehaviour)cB).leftHinge.connectedBody != null) AddCogRefsAndCogToList(((HingeBehaviour)cB).leftHinge.connectedBody.GetComponent<HingeBehaviour>(), list);
			if(((HingeBehaviour)cB).rightHinge.connectedBody != null) AddCogRefsAndCogToList(((HingeBehaviour)cB).rightHinge.connectedBody.GetComponent<HingeBehaviour>(), list);
		}
		
		if(!list.Contains(cB)) list.Add(cB);
	}
	/// <summary>
	/// Pre-order variant: each part is added before the beams hinged to its ends, and the list
	/// itself serves as the visited set.
	/// </summary>
	public static void AddCogAndCogRefsToList(CogBehaviour cB, IList<CogBehaviour> list) {
		if(cB == null) return;
		
		if(!list.Contains(cB)) {
			list.Add(cB);
			if(cB.GetType() == typeof(HingeBehaviour)) {
				if(((HingeBehaviour)cB).leftHinge.connectedBody != null) AddCogAndCogRefsToList(((HingeBehaviour)cB).leftHinge.connectedBody.GetComponent<HingeBehaviour>(), list);
				if(((HingeBehaviour)cB).rightHinge.connectedBody != null) AddCogAndCogRefsToList(((HingeBehaviour)cB).rightHinge.connectedBody.GetComponent<HingeBehaviour>(), list);
			}
		}
	}
	/// <summary>
	/// Starting from a moved piece, walks over every beam hinged to it and onward, recording for
	/// each beam which end is attached to the piece that reached it. A beam reached a second time
	/// while already recorded is upgraded to FullyConnected. Non-beam parts are walked but never
	/// stored, and an already visited non-beam ends the branch.
	/// </summary>
	public static void AddReferersAndCogToDict(CogBehaviour cB, Dictionary<HingeBehaviour, BeamState> dict, BeamState connectionsBeeingMoved) {
		if(cB == null) return;
		if(cogsCovered.Contains(cB)) {
			if(cB.GetType() != typeof(HingeBehaviour) || !dict.ContainsKey((HingeBehaviour)cB)) return;
		}
		else {
			cogsCovered.Add(cB);
		
			foreach(var h in cB.connectedBeams)
				AddReferersAndCogToDict(h, dict, h.rightHinge.connectedBody == cB.rigidbody2D ? BeamState.RightConnected : BeamState.LeftConnected);
		}
	
		if(cB.GetType() == typeof(HingeBehaviour)) {
			if(dict.ContainsKey((HingeBehaviour)cB)) dict[(HingeBehaviour)cB] = BeamState.FullyConnected;
			else dict.Add((HingeBehaviour)cB, connectionsBeeingMoved);
		}
	}
	/// <summary>
	/// Stream layout: one byte for the objective count followed by each objective, one byte for the
	/// wheel count followed by each wheel, then one byte for the beam count followed by the beams
	/// in dependency order. A (byte) cast keeps only the low 8 bits, so a count of 300 would be
	/// written as 44.
	/// </summary>
	public void SaveContraption() {
		stream = new MemoryStream();
		cogs = new List<CogBehaviour>();
		
		stream.WriteByte((byte)Objectives.Count);
		foreach(var o in Objectives) {
			o.SerializeMe(ref stream);
			cogs.Add(o);
		}
		stream.WriteByte((byte)Wheels.Count);
		foreach(var w in Wheels) {
			w.SerializeMe(ref stream);
			cogs.Add(w);
		}
		
		// A fresh visited set lets every beam be reached once while cogs is extended in dependency
		// order after the non-beam parts.
		cogsCovered = new List<CogBehaviour>();
		foreach(var cB in Beams) AddCogRefsAndCogToList(cB, cogs);
		
		stream.WriteByte((byte)hinges.Count);
			// Starts just past the objectives and wheels, so only the beams appended by the walk
			// are written, in the order the walk produced.
			for(i = Wheels.Count + Objectives.Count; i < cogs.Count; i++)
			((HingeBehaviour)cogs[i]).SerializeMe(ref stream);
	}
	/// <summary>
	/// Rebuilds the scene in two passes: first every part is created in saved order while cogs
	/// mirrors the save-time id order, then each beam with a stored connection is rehooked by id
	/// once all possible targets exist. Sound is muted meanwhile so the rebuild makes no noise, and
	/// restored at the end.
	/// </summary>
	public void LoadContraption() {
		// save sound state and turn it off
		bool initSound = Settings.SoundEnabled;
		Settings.SoundEnabled = false;
		
		cogs = new List<CogBehaviour>();
		List<BeamData> allBeamDatasWithConnections = new List<BeamData>();
		stream.Seek(0, SeekOrigin.Begin);
		// ReadByte returns -1 at the end of the stream, in which case the loop below does not run.
		int objectiveCount = stream.ReadByte();
		for(int i = 0; i < objectiveCount; i++) {
			ObjectiveCog.Deserialize(ref stream);
			// Reading Objectives[i] relies on each Deserialize call having appended its new part
			// to a list that was empty before loading.
			cogs.Add(Objectives[i]);
		}
		int wheelCount = stream.ReadByte();
		for(int i = 0; i < wheelCount; i++) {
			WheelBehaviour.Deserialize(ref stream);
			cogs.Add(wheels[i]);
		}
		int hingesCount = stream.ReadByte();
		for(int i = 0; i < hingesCount; i++) {
			BeamData data = HingeBehaviour.Deserialize(ref stream);
			// 255 marks an unconnected end; only beams with at least one real connection need the
			// second pass.
			if(data.leftConnectedCogID < 255 || data.rightConnectedCogID < 255)
				allBeamDatasWithConnections.Add(data);
			cogs.Add(hinges[i]);
		}
		foreach(var d in allBeamDatasWithConnections) {
			temp_HB = (HingeBehaviour) Cogs[d.myCogId];
			if(d.leftConnectedCogID < 255) {
				body = Cogs[d.leftConnectedCogID].rigidbody2D;
				// Each hinge is disconnected first, then reconnected with the stored world anchor
				// converted into the target body's local space.
				temp_HB.DisconnectLeftHinge();
				temp_HB.ConnectLeftHinge(body, body.transform.InverseTransformPoint(d.leftConnectedAnchor), Cogs[d.leftConnectedCogID].type);
			}
			if(d.rightConnectedCogID < 255) {
				body = Cogs[d.rightConnectedCogID].rigidbody2D;
				temp_HB.DisconnectRightHinge();
				temp_HB.ConnectRightHinge(body, body.transform.InverseTransformPoint(d.rightConnectedAnchor), Cogs[d.rightConnectedCogID].type);
			}
		}
		Settings.SoundEnabled = initSound;
	}
	/// <summary>
	/// The first three prefabs are the wheels; a wheel with a no-rotation sprite in the theme gets
	/// that background sprite and its background behaviour enabled, otherwise the background is
	/// cleared and disabled.
	/// </summary>
	public void ApplyTheme() {
		for(int i = 0; i < 3; i++) {
			WheelBehaviour w = toolPrefabs[i].GetComponent<WheelBehaviour>();
			w.GetComponent<SpriteRenderer>().sprite = theme.wheelSprites[i];
			if(theme.wheelNoRotationSprites.Length > i && theme.wheelNoRotationSprites[i] != null) {
				w.bkgndBehave.GetComponent<SpriteRenderer>().sprite = theme.wheelNoRotationSprites[i];
				w.bkgndBehave.GetComponent<WhellBackgroundBehaviour>().enabled = true;
			}
			else {
				w.bkgndBehave.GetComponent<SpriteRenderer>().sprite = null;
				w.bkgndBehave.GetComponent<WhellBackgroundBehaviour>().enabled = false;
			}
		}
		// Beams can have different heights and we need hitBoxes to match the visible graphics, so, manipulating the boxCollider of our prefabs directly
		toolPrefabs[(int)ToolType.SolidBeam].GetComponent<HingeBehaviour>().spriteHolder.sprite = Theme.solidBeamSprite;
		toolPrefabs[(int)ToolType.WaterBeam].GetComponent<HingeBehaviour>().spriteHolder.sprite = Theme.waterBeamSprites[0];
		toolPrefabs[(int)ToolType.ObjectiveWheel].GetComponent<SpriteRenderer>().sprite = Theme.objectiveWheelSprite;
		toolPrefabs[(int)ToolType.ObjectiveRect].GetComponent<SpriteRenderer>().sprite = Theme.objectiveRectangleSprite;
		// Both beam colliders take the solid beam sprite's world height divided by their sprite
		// holder's local y scale, keeping their width; a 0.5 unit tall sprite under a scale of 2
		// gives a collider 0.25 units tall.
		float specBoxHeight = toolPrefabs[(int)ToolType.SolidBeam].GetComponent<HingeBehaviour>().spriteHolder.renderer.bounds.size.y;
		((BoxCollider2D) toolPrefabs[(int)ToolType.SolidBeam].collider2D).size = new Vector2(((BoxCollider2D) toolPrefabs[(int)ToolType.SolidBeam].collider2D).size.x, specBoxHeight / toolPrefabs[(int)ToolType.SolidBeam].GetComponent<HingeBehaviour>().spriteHolder.transform.localScale.y);
		((BoxCollider2D) toolPrefabs[(int)ToolType.WaterBeam].collider2D).size = new Vector2(((BoxCollider2D) toolPrefabs[(int)ToolType.WaterBeam].collider2D).size.x, specBoxHeight / toolPrefabs[(int)ToolType.WaterBeam].GetComponent<HingeBehaviour>().spriteHolder.transform.localScale.y);
		backgroundZone.GetComponent<MeshRenderer>().material.mainTexture = Theme.backgroundTexture;
		
		aGUI.clickClip = Theme.clickSound;
	}
	
	/// <summary>
	/// Each loop re-reads index 0, so it terminates only if destroying a part takes it out of its
	/// list, which the UnRegister methods do.
	/// </summary>
	public void ClearCogs() {
		while(hinges.Count > 0) ObjectPoolManager.DestroyPooled(hinges[0].gameObject);
		while(wheels.Count > 0) ObjectPoolManager.DestroyPooled(wheels[0].gameObject);
		while(Objectives.Count > 0) ObjectPoolManager.DestroyPooled(Objectives[0].gameObject);
	}
	/// <summary>
	/// Leaves the scene empty and stream holding a snapshot of that empty scene.
	/// </summary>
	public void ResetContraption() { // for level design purposes only
		ClearCogs();
		SaveContraption();
	}
	/// <summary>
	/// Centres the camera on the background and sizes it from the background's bounds. For a 40 by
	/// 20 background on a 1.5 aspect screen, 1.5 is below 2, so orthographicSize becomes 10 and the
	/// view is 20 tall by 30 wide.
	/// </summary>
	public void CameraMaxZoomOut() {
		temp_v3 = backgroundZone.transform.position;
		temp_v3.z = Camera.main.transform.position.z;
		Camera.main.transform.position = temp_v3;
		
		temp_v3 = backgroundZone.renderer.bounds.size;
		if(Camera.main.aspect<temp_v3.x/temp_v3.y)
			Camera.main.orthographicSize = temp_v3.y / 2;
		else
			Camera.main.orthographicSize = temp_v3.x / 2 / Camera.main.aspect;
	}
	/// <summary>
	/// A wheel counts as near when the point lies within radius of its edge: with a wheel radius of
	/// 0.5 and a search radius of 0.5, a point 0.9 from the centre gives 0.4, which qualifies. Only
	/// then are its anchor children tested by plain distance. Root colliders are added before their
	/// anchors.
	/// </summary>
	public List<Collider2D> GetNearbyAnchors(Vector2 position, float radius) {
		List<Collider2D> nearby = new List<Collider2D>();
		float stdColliderRadius = ToolPrefabs[(int)ToolType.Wheel1].renderer.bounds.size.x / 2; // we'll be reusing this info, so, caching and determining it once
		
		foreach(var w in Wheels) {
			if((position - (Vector2) w.transform.position).magnitude - stdColliderRadius < radius) {
				nearby.Add(w.collider2D);
				for(i = 0; i < w.anchors.Count; i++) {
					if(((Vector2)w.anchors[i].transform.position - position).magnitude < radius)
						nearby.Add(w.anchors[i]);
				}
			}
		}
		
		// Rectangular objectives test their centre against the radius and then always test their
		// anchors, whereas round ones test anchors only after the body qualifies.
		stdColliderRadius = ToolPrefabs[(int)ToolType.ObjectiveWheel].renderer.bounds.size.x / 2; // pulling size out of objective wheel prefab since it is deciding factor. it does happen to also be the largest of these. so even they contain extra space, it will still come out on top
		foreach(var o in Objectives) {
			switch (o.type) {
				case ToolType.ObjectiveWheel:
					if((position - (Vector2) o.transform.position).magnitude - stdColliderRadius < radius) {
						nearby.Add(o.collider2D);
						for(i = 0; i < o.anchors.Count; i++) {
							if(((Vector2)o.anchors[i].transform.position - position).magnitude < radius)
								nearby.Add(o.anchors[i]);
						}
					}
				break;
				case ToolType.ObjectiveRect:
					if((position - (Vector2) o.transform.position).magnitude < radius)
						nearby.Add(o.collider2D);
					for(i = 0; i < o.anchors.Count; i++) {
						if(((Vector2) o.anchors[i].transform.position - position).magnitude < radius)
							nearby.Add(o.anchors[i]);
					}
				break;
			}
		}
		foreach(var h in Beams) {
			// Beams are measured from the point to the segment between their two ends rather than
			// to their centre.
			if(Math3D.PointToSegmentDistance(position, h.leftAnchor.position, h.rightAnchor.position) < radius) {
				nearby.Add(h.collider2D);
				for(i = 0; i < h.anchors.Count; i++) {
					if(((Vector2) h.anchors[i].transform.position - position).magnitude < radius)
						nearby.Add(h.anchors[i]);
				}
			}
		}
		
		return nearby;
	}
	/// <summary>
	/// Gathers candidates near the point, removes those the current tool may not use, then picks
	/// the nearest, with a 0.05 tie band that prefers wheels and free beam ends.
	/// </summary>
	public Collider2D GetColliderAtPos(Vector3 inputPos) {
		Collider2D targetCollider = null;
		float minDist = float.MaxValue, currentDist;
		float searchRadius = ToolPrefabs[(int)ToolType.Wheel1].renderer.bounds.size.x / 2; // make sure this radius is equal or smaller than the detection diameter of any object
		
		if(SelectedTool == ToolType.Move && toolBrush != null) {
			// While a Move piece is held the search shrinks to 30%, so a 0.5 radius becomes 0.15,
			// to make snapping more deliberate.
			searchRadius *= 0.3f;
		}
		
		List<Collider2D> nearbyColliders = GetNearbyAnchors(inputPos, searchRadius);
		
		CogBehaviour cogChecked;
		if(SelectedTool == ToolType.Move) {
			// Iterating backwards keeps RemoveAt from skipping the entry that slides into the
			// removed slot.
			for(i = nearbyColliders.Count - 1; i >= 0; i--) {
				Collider2D uncertainCollider = nearbyColliders[i];
				cogChecked = uncertainCollider.transform.root.GetComponent<CogBehaviour>();
				if(cogChecked != null && cogChecked.GetType() == typeof(HingeBehaviour) && hingesToMove.Keys.Contains((HingeBehaviour)cogChecked)) {
					HingeBehaviour hBeingMoved = (HingeBehaviour) cogChecked;
					
					if(toolBrush.transform.root.gameObject == uncertainCollider.transform.root.gameObject) { // Can't anchor to self
						nearbyColliders.RemoveAt(i);
					}
					else if(toolBrush.transform.root.GetComponent<CogBehaviour>().connectedBeams.Contains(hBeingMoved)) { // Can't anchor to same beam twice
						nearbyColliders.RemoveAt(i);
					}
					else if(hingesToMove[hBeingMoved] != BeamState.LeftConnected && uncertainCollider == hBeingMoved.rightAnchor.collider2D) {
						nearbyColliders.RemoveAt(i);
						if(Vector3.Distance(hBeingMoved.rightAnchor.position, toolBrush.transform.position) < 0.01f) {
							int indexOfParent = nearbyColliders.IndexOf(uncertainCollider.transform.parent.collider2D);
							if(indexOfParent >= 0) {
								nearbyColliders.RemoveAt(indexOfParent);
								if(indexOfParent < i) i--;
							}
						}
					}
					else if(hingesToMove[hBeingMoved] != BeamState.RightConnected && uncertainCollider == hBeingMoved.leftAnchor.collider2D) {
						nearbyColliders.RemoveAt(i);
						if(Vector3.Distance(hBeingMoved.leftAnchor.position, toolBrush.transform.position) < 0.01f) {
							int indexOfParent = nearbyColliders.IndexOf(uncertainCollider.transform.parent.collider2D);
							if(indexOfParent >= 0) {
								nearbyColliders.RemoveAt(indexOfParent);
								if(indexOfParent < i) i--;
							}
						}
					}
				}
				else if(cogChecked.GetType() == typeof(WheelBehaviour) || cogChecked.GetType() == typeof(ObjectiveCog)) {
					if(Instance.toolBrush == cogChecked.gameObject) { // Can't anchor a wheel/objective to itself
						nearbyColliders.RemoveAt(i);
					}
				}
				
			}
		}
		
		// A piece being placed can never target its own collider or its own anchor points.
		if(toolBrush != null) {
			switch (SelectedTool) {
				case ToolType.Wheel1:
				case ToolType.Wheel2:
				case ToolType.Wheel3:
				case ToolType.WaterBeam:
				case ToolType.SolidBeam:
					nearbyColliders.Remove(toolBrush.collider2D);
					foreach(var anchor in toolBrush.GetComponent<CogBehaviour>().anchors) nearbyColliders.Remove(anchor);
				break;
			}
		}
		if(SelectedTool == ToolType.Move || SelectedTool == ToolType.Wheel2 || SelectedTool == ToolType.Wheel3) {
			if(toolBrush != null) nearbyColliders.Remove(toolBrush.collider2D);
		}
		
		// Objective parts are removed so the Delete tool can never pick them.
		if(SelectedTool == ToolType.Delete) { // can't delete objective wheel / base
			for(i = nearbyColliders.Count - 1; i >= 0; i--) {
				cogChecked = nearbyColliders[i].transform.root.GetComponent<ObjectiveCog>();
				if(cogChecked != null) {
					nearbyColliders.RemoveAt(i);
				}
			}
		}
		
		
		// The first candidate always wins, since anything is more than 0.05 below float.MaxValue.
		// A later one replaces it only if at least 0.05 closer: against a best of 1.00, a
		// candidate at 0.90 wins outright, while one at 0.97 falls into the tie rules below, which
		// never update minDist.
		foreach(var u in nearbyColliders) {
			currentDist = (u.transform.position - inputPos).magnitude;
			if(minDist - currentDist > 0.05f) { // Tolerate up to 1/2" radial difference to search for only higher-level items like wheels and beams
				minDist = currentDist;
				targetCollider = u;
			}
			else if(Mathf.Abs(currentDist - minDist) < 0.05f) { // if distances are about the same, rely entirely on the cogs type
				cogChecked = u.transform.root.GetComponent<CogBehaviour>();
				if(cogChecked != null) {
					if(cogChecked.GetType() == typeof(WheelBehaviour)) { // If a wheel is in picture, it always wins at non-distinct collisions
						targetCollider = u;
					}
					else if(cogChecked.GetType() == typeof(HingeBehaviour) && targetCollider.transform.root.GetComponent<HingeBehaviour>() != null) {// If not go based on anchor properties
						if(((HingeBehaviour) cogChecked).leftAnchor == u.transform) {
							if(((HingeBehaviour) cogChecked).leftHinge.connectedBody == null) targetCollider = u;
							else {
								temp_HB = ((HingeBehaviour) cogChecked).leftHinge.connectedBody.GetComponent<HingeBehaviour>();
								// Don't overwrite targetCollider if you're anchoring left to a newly minted beam's endpoint (a wheel or objective isn't one)
								if(temp_HB == null || ((HingeBehaviour) cogChecked).leftHinge.connectedAnchor != (Vector2)temp_HB.leftAnchor.localPosition && ((HingeBehaviour) cogChecked).leftHinge.connectedAnchor != (Vector2)temp_HB.rightAnchor.localPosition)
									targetCollider = u;
							}
						}
						else if(((HingeBehaviour) cogChecked).rightAnchor == u.transform) {
							if(((HingeBehaviour) cogChecked).rightHinge.connectedBody == null) targetCollider = u;
							else {
								temp_HB = ((HingeBehaviour) cogChecked).rightHinge.connectedBody.GetComponent<HingeBehaviour>();
								// Don't overwrite targetCollider if you're anchoring right to a newly minted beam's endpoint (a wheel or objective isn't one)
								if(temp_HB == null || ((HingeBehaviour) cogChecked).rightHinge.connectedAnchor != (Vector2)temp_HB.leftAnchor.localPosition && ((HingeBehaviour) cogChecked).rightHinge.connectedAnchor != (Vector2)temp_HB.rightAnchor.localPosition)
									targetCollider = u;
							}
						}
					}
				}
			}
		}
		return targetCollider; 
	}
	/// <summary>
	/// A wheel or objective is carried whole with its collider off, so later searches do not hit
	/// it. For a beam, the end nearer the touch becomes the brush, its body is remembered in
	/// oldAnchor and then disconnected. The dictionary then gathers every beam the move drags
	/// along.
	/// </summary>
	void PickupCogToBeMoved(CogBehaviour cog) {
		cogsCovered = new List<CogBehaviour>();
		oldAnchor = null;
		if(cog.GetType() == typeof(WheelBehaviour) || cog.GetType() == typeof(ObjectiveCog)) {
			toolBrush = cog.gameObject;
			cog.collider2D.enabled = false;
			AddReferersAndCogToDict(cog, hingesToMove, BeamState.New);
		}
		else if(Vector3.Distance(((HingeBehaviour)cog).rightAnchor.position, inputPos) < Vector3.Distance(((HingeBehaviour)cog).leftAnchor.position, inputPos)) {
			toolBrush = ((HingeBehaviour)cog).rightAnchor.gameObject;
			oldAnchor = ((HingeBehaviour)cog).rightHinge.connectedBody;
			((HingeBehaviour)cog).DisconnectRightHinge();
			AddReferersAndCogToDict(cog, hingesToMove, BeamState.RightConnected);
		}
		else {
			toolBrush = ((HingeBehaviour)cog).leftAnchor.gameObject;
			oldAnchor = ((HingeBehaviour)cog).leftHinge.connectedBody;
			((HingeBehaviour)cog).DisconnectLeftHinge();
			AddReferersAndCogToDict(cog, hingesToMove, BeamState.LeftConnected);
		}
		MoveStep = CogBehaviour.MovePhase.Selected;
		// With a mouse there is no separate relocating touch, so in the Windows editor the pickup
		// goes straight to Anchoring.
		if(Application.platform == RuntimePlatform.WindowsEditor) MoveStep = CogBehaviour.MovePhase.Anchoring;
	}
	void ProcessMouseAndKeyboardInput() {
		// validation for Button Down is limited a little more to reduce the fps drops due to calculations, because on mobile platform input is checked everyframe
		if(Input.GetButtonDown("Fire1") && UnityEngine.GUIUtility.hotControl==0) {
			inputPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			inputPos.z = 0;
			if(aGUI.GetHierachyBounds(startZone.boundsHolder).Contains(inputPos)) {
				haveActionableInput = true;
				
				switch (SelectedTool) {
					case ToolType.WaterBeam:
					case ToolType.SolidBeam:
						break;
				}
			}
		}
		if(SelectedTool == ToolType.CameraOps) {
			if(Input.GetButtonDown("Fire2") && UnityEngine.GUIUtility.hotControl==0) {
				// Pressing the right button recentres the camera on the cursor and records the
				// start of a zoom drag.
				Camera.main.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				dragStart = Input.mousePosition;
				originalCamSize = Camera.main.orthographicSize;
			}
			if(Input.GetButton("Fire2") && UnityEngine.GUIUtility.hotControl==0) {
				temp_v3 = (Vector2)Input.mousePosition - dragStart;
				// Zoom divides the starting size by 1 + 2*(dx+dy)/screen width; on a 1000 pixel
				// wide screen, dragging 125 right and 125 up gives 1.5, so a size of 10 becomes
				// about 6.67, and dragging left or down zooms out.
				Camera.main.orthographicSize = originalCamSize/(1+2*(temp_v3.x+temp_v3.y)/Screen.width);
			}
		}
	}
	
	/// <summary>
	/// Resolves the tapped collider into a body and local anchor, or a world point when nothing was
	/// hit. The first tap is stored as the left end, and the second finishes the beam.
	/// </summary>
	void TryAnchorNewBeamOnCollider(Collider2D col) {
		if(col != null) {
			if(col.transform.parent == null) {
				body = col.rigidbody2D;
				anchor = Vector2.zero;
			}
			else {
				body = col.transform.parent.rigidbody2D;
				anchor = col.transform.localPosition;
			}
			targetType = col.transform.root.GetComponent<CogBehaviour>().type;
		}
		else {
			body = null;
			anchor = inputPos;
			targetType = ToolType.None;
		}
		
		if(!beamLeftAnchorSet) { // Left/Root Anchor
			beamLeftBody = body;
			beamLeftAnchor = anchor;
			beamLeftTType = targetType;
			beamLeftAnchorSet = true;
			
			// The mouse has no touch-began step to spawn the beam, so in the Windows editor it is
			// created as soon as the left end is chosen.
			if(Application.platform == RuntimePlatform.WindowsEditor) {
				SaveContraption();
				toolBrush = ObjectPoolManager.CreatePooled(toolPrefabs[(int)SelectedTool], Vector3.zero, Quaternion.identity);
				temp_HB = toolBrush.GetComponent<HingeBehaviour>();
				temp_HB.ConnectLeftHinge(beamLeftBody, beamLeftAnchor, beamLeftTType);
			}
		}
		else {
			TryAnchorNewBeamRightHingeOnCollider(col);
		}
	}
	/// <summary>
	/// Connects the right end, then tests for overlaps while ignoring the part hit and, for solid
	/// beams, the beams already sharing that point. An overlapping beam is destroyed; otherwise the
	/// snapshot taken when the beam was spawned becomes the undo step. Either way the brush,
	/// close-up camera and pending left anchor are reset.
	/// </summary>
	void TryAnchorNewBeamRightHingeOnCollider(Collider2D col) {
		HingeBehaviour hB = toolBrush.GetComponent<HingeBehaviour>();
		List<CogBehaviour> cogsAnchoredToMyAnchor = new List<CogBehaviour>();
		
		// For a solid beam, add any other beams that are anchored at the same anchor
		if(col != null && SelectedTool == ToolType.SolidBeam)
			col.transform.root.GetComponent<CogBehaviour>().GetAllBeamsAnchoredOnMyPoint(col.transform.parent == null? Vector3.zero : col.transform.localPosition, cogsAnchoredToMyAnchor);
		
		if(col != null) // Add the collider in collision outta the blue
			cogsAnchoredToMyAnchor.Add(col.transform.root.GetComponent<CogBehaviour>());
		
		hB.ConnectRightHinge(body, anchor, targetType);
		
		if(hB.OverlapsAnything(true, cogsAnchoredToMyAnchor)) {
			ObjectPoolManager.DestroyPooled(toolBrush);
			haveActionableInput = false;
		}
		else {
			undoStack.Push(stream);
			ClearRedo();
		}
		fingerCam.transform.parent = null;
		fingerCam.enabled = false;
		toolBrush = null;
		beamLeftAnchorSet = false;
	}
	
	/// <summary>
	/// On the first call a snapshot is taken and the wheel brush is spawned with its collider off
	/// under the close-up camera. On the second, it snaps to a free beam end if one was hit, is
	/// tested for overlaps while ignoring the beams at that point, and is then either destroyed or
	/// attached and made undoable.
	/// </summary>
	void CreateWheelAndAnchorCollider(Collider2D col) {
		if(toolBrush == null) {
			SaveContraption();
			toolBrush = ObjectPoolManager.CreatePooled(ToolPrefabs[(int)SelectedTool], inputPos, Quaternion.identity);
			toolBrush.collider2D.enabled = false;
			fingerCam.transform.parent = toolBrush.transform;
			temp_v3 = fingerCam.transform.localPosition;
			temp_v3.x = temp_v3.y = 0;
			fingerCam.transform.localPosition = temp_v3;
			fingerCam.enabled = true;
		}
		else {
			WheelBehaviour wheelBrush = toolBrush.GetComponent<WheelBehaviour>();
			List<CogBehaviour> cogsInArea = new List<CogBehaviour>();
			cogsInArea.Add(wheelBrush);
			
			col = ConvertToBeamEndpoint(col);
			
			HingeBehaviour cogBeamedToBeAnchoredTo = null;
			if(col != null) {
				// ConvertToBeamEndpoint only returns beam anchors, so a non-null col here always
				// belongs to a beam.
				cogBeamedToBeAnchoredTo = col.transform.root.GetComponent<HingeBehaviour>();
				cogBeamedToBeAnchoredTo.GetAllBeamsAnchoredOnMyPoint(col.transform.localPosition, cogsInArea);
				toolBrush.transform.position = col.transform.position;
			}
			
			if(wheelBrush.OverlapsAnything(true, cogsInArea)) ObjectPoolManager.DestroyPooled(toolBrush);
			else {
				if(col != null) RevAnchorNonBeamToBeam(wheelBrush, col);
				
				toolBrush.collider2D.enabled = true;
				undoStack.Push(stream);
				ClearRedo();
			}
			
			fingerCam.enabled = false;
			fingerCam.transform.parent = null;
			toolBrush = null;
		}
	}
	
	/// <summary>
	/// Returns the beam end nearest the hit collider, or the collider itself when it is the left
	/// anchor, but only if that end's hinge is free; otherwise it returns null. With the left end 2
	/// units away and the right 3, left is chosen, so a connected left end gives null even if the
	/// right one is free.
	/// </summary>
	public Collider2D ConvertToBeamEndpoint(Collider2D col) {
		if(col == null || col.transform.root.GetComponent<HingeBehaviour>() == null)
			return null;
			
		HingeBehaviour hB = col.transform.root.GetComponent<HingeBehaviour>();
		
		bool leftCloser = col.gameObject == hB.leftAnchor.gameObject || (Vector3.Distance(hB.leftAnchor.position, col.transform.position) < (Vector3.Distance(hB.rightAnchor.position, col.transform.position)));
		
		if(hB.leftHinge.connectedBody == null && leftCloser) return hB.leftAnchor.collider2D;
		
		if(hB.rightHinge.connectedBody == null && !leftCloser) return hB.rightAnchor.collider2D;
		
		return null;
	}
	
	/// <summary>
	/// Moves the piece onto the beam end, then reattaches every beam with an end within 0.05 of
	/// that point to the piece's centre.
	/// </summary>
	void RevAnchorNonBeamToBeam(CogBehaviour nonBeam, Collider2D beamEndpoint) {
		nonBeam.transform.position = beamEndpoint.transform.position;
		List<CogBehaviour> cogsAnchoredToMyAnchor = new List<CogBehaviour>();
		
		beamEndpoint.transform.root.GetComponent<HingeBehaviour>().GetAllBeamsAnchoredOnMyPoint(beamEndpoint.transform.localPosition, cogsAnchoredToMyAnchor);
		
		foreach(var c in cogsAnchoredToMyAnchor) {
			if(c.GetType() == typeof(HingeBehaviour)) {
				HingeBehaviour otherHingeToCheckForFreeSlot = (HingeBehaviour)c;
				if(Vector3.Distance(otherHingeToCheckForFreeSlot.leftAnchor.position, beamEndpoint.transform.position) < 0.05f) {
					otherHingeToCheckForFreeSlot.DisconnectLeftHinge();
					otherHingeToCheckForFreeSlot.ConnectLeftHinge(nonBeam.rigidbody2D, Vector3.zero, nonBeam.type);
				}
				else {
					otherHingeToCheckForFreeSlot.DisconnectRightHinge();
					otherHingeToCheckForFreeSlot.ConnectRightHinge(nonBeam.rigidbody2D, Vector3.zero, nonBeam.type);
				}
			}
		}
	}
	/// <summary>
	/// Pushing a step means redo is available, so the handler receives false.
	/// </summary>
	public void AddRedoStep(MemoryStream mStream) {
		if(redoUpdateHandler != null) redoUpdateHandler(false);
			redoStack.Push(mStream);
	}
	public void ClearRedo() {
		if(redoUpdateHandler != null) redoUpdateHandler(true);
		redoStack.Clear();
	}
	/// <summary>
	/// A count of 1 or less before popping means the stack is about to be empty, so the handler
	/// hears true first; Pop throws on an empty stack, and Redo checks Any before calling this.
	/// </summary>
	public MemoryStream PopRedo() { // pops redoStack overwriting redoUpdateHandlers
		if(redoStack.Count <= 1 && redoUpdateHandler != null) redoUpdateHandler(true);
		return redoStack.Pop();
	}
	
	void OnEnable()
	{
	}
	
	/// <summary>
	/// Each screen dimension is scaled by three quarters, so 1920 by 1080 becomes 1440 by 810; it
	/// runs at most once per session.
	/// </summary>
	void TooManyFrameRateDrops() {
		if(!workingAtHalfRes) {
			workingAtHalfRes = true;
		// drop resolution for runtime by factor of 1/4
			Screen.SetResolution(Screen.width*3/4, Screen.height*3/4, true);
		}
	}
	
	/// <summary>
	/// Waits 3 seconds, then checks every 3 seconds while in run mode. The run ends when no wheel,
	/// objective or beam is both awake and inside the background bounds; parts that have fallen
	/// outside no longer keep it going. Setting BuildMode elsewhere also ends the loop.
	/// </summary>
	IEnumerator CheckIfAutoStopRequired() {
		yield return new WaitForSeconds(3);
		
		while(!BuildMode) {
			bool needToStop = true;
			
			foreach(var wB in wheels) {
				if(!wB.rigidbody2D.IsSleeping()) if(backgroundZone.renderer.bounds.Contains(wB.transform.position)) {
					needToStop = false;
					break;
				}
			}
			
			if(needToStop) {
				foreach(var oC in objectives) {
					if(!oC.rigidbody2D.IsSleeping()) if(backgroundZone.renderer.bounds.Contains(oC.transform.position)) {
						needToStop = false;
						break;
					}
				}
			}
			
			if(needToStop) { // checking if is resting or if falling outta the bounds - resting is represented as inactive, so, only check for hinges that are active
				foreach(var hB in hinges) {
					if(!hB.rigidbody2D.IsSleeping()) if(backgroundZone.renderer.bounds.Contains(hB.leftAnchor.position) || backgroundZone.renderer.bounds.Contains(hB.rightAnchor.position)) {
						needToStop = false;
						break;
					}
				}
			}
			
			if(needToStop) {
				BuildMode = true;
				yield break;
			}
			
			yield return new WaitForSeconds(3);
		}
	}
	
	/// <summary>
	/// The current layout becomes a redo step, the scene is emptied so LoadContraption starts from
	/// empty lists, and the previous snapshot is loaded; only works in build mode with history
	/// available.
	/// </summary>
	public void Undo() {
		if(BuildMode && undoStack.Any()) {
			SaveContraption();
			AddRedoStep(Instance.stream);
			ResetContraption();
			stream = undoStack.Pop();
			LoadContraption();
			
		}
	}
	/// <summary>
	/// Mirrors Undo: the current layout is pushed onto the undo stack without clearing redo, then
	/// the next redo snapshot is loaded into an emptied scene.
	/// </summary>
	public void Redo() {
		if(BuildMode && redoStack.Any()) {
			SaveContraption();
			undoStack.Push(stream);
			ResetContraption();
			stream = PopRedo();
			LoadContraption();
		}
	}
}

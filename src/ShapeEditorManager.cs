/*
 * Runs an in-game shape editor in which building-block meshes are placed as components under
 * comboHolder, moved, rescaled or rotated with mouse or touches, and then merged and saved as new
 * blocks. Each block in buildingBlocks has its polygon outline at the same index in basePolys.
 * Awake converts the inspector meshes to polygon sets, then loads saved shapes from the persistent
 * data folder, or writes the built-in blocks there if the folder is missing. Update reads input
 * into shared gesture fields, applies them to the selected component (brush), and redraws its
 * black contour only on frames where its transform changed. Static properties and events let other
 * scripts change the selection, GUI mode and two-finger gesture meaning, and hear about list
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Poly2Tri;
using Vectrosity;

public class ShapeEditorManager : MonoBehaviour
{
    /// <summary>
    /// Each of these events is null-checked before it is raised, so running with no subscribers is
    /// allowed.
    /// </summary>
    public static System.Action<EditMode> onTwoFingerInterpretationChange;
    public static System.Action onShapeListChanged;
    public static System.Action<GUIMode> onGUIModeChanged;
    public static System.Action onCompListChanged;

    #region INSPECTOR_FIELDS
    public GameObject meshHolderPrefab;
    /// <summary>
    /// Blocks are looked up by mesh name, which also names their files on disk. The first
    /// hardCodedShapeCount entries come from the inspector and are never overwritten or deleted;
    /// later entries are user shapes added at load or save time.
    /// </summary>
    public List<Mesh> buildingBlocks;
    /// <summary>
    /// Kept index-aligned with buildingBlocks: entry i is the outline of block i, so every add,
    /// replace and remove changes both lists together.
    /// </summary>
    public List<PolygonSet> basePolys;
    /// <summary>
    /// Placed component objects. componendBlockIDs holds, at the same index, the buildingBlocks
    /// index each component was made from, so the two lists must always be changed in step.
    /// </summary>
    public List<GameObject> shapeComponenets;
    public List<int> componendBlockIDs;

    public GUIStyle buttonStyle;
    public GUISkin defaultUnitySkin;

    /// <summary>
    /// SaveShapeThumbnail reads this texture back. FocusThumbnailCam frames shapeCaptureCam on the
    /// composition.
    /// </summary>
    public RenderTexture generatedTexture;
    public Camera shapeCaptureCam;

    public GameObject comboHolder;

    /// <summary>
    /// Name used when saving and deleting, and also as the file name. The save dialog's list
    /// buttons and text field set it.
    /// </summary>
    public string shapeName;
    #endregion

    #region SINGLETON_ACCESS
    private static ShapeEditorManager instance;
    /// <summary>
    /// Loop counter kept as a field and shared by several methods. The calls made inside those
    /// loops do not use it.
    /// </summary>
    private int i;
    [HideInInspector]
    public int hardCodedShapeCount;

    public enum EditMode { Rescale, Rotate }
    public enum GUIMode { InGame, SaveGUI }
    private bool guiSkinLoaded;
    private List<Renderer> buttonRenderers;

    /// <summary>
    /// Index of brush in shapeComponenets, or -1 when nothing is selected. Setting a non-negative
    /// index draws that component's contour and selects it. Setting any negative value clears both
    /// the contour and the selection. Setting the current value does nothing.
    /// </summary>
    public static int SelectedComponentID
    {
        get{
            return Instance.shapeComponenets.IndexOf(Instance.brush);
        }
        set{
            if(value != SelectedComponentID)
                if(value >= 0)
                {
                    Instance.ActivateContour(value);
					Instance.brush = Instance.shapeComponenets[value];
                }
                else
                {
                    Instance.ClearContour();
                    Instance.brush = null;
                }
        }
    }

    /// <summary>
    /// Raises onGUIModeChanged before storing the value, so handlers that read CurrentGUIMode still
    /// see the old mode. Entering SaveGUI frames the capture camera before the mode is stored.
    /// </summary>
    public static GUIMode CurrentGUIMode
    {
        get{
            return Instance.currentGUIMode;
        }
        set{
            if(value != Instance.currentGUIMode)
            {
                if(onGUIModeChanged != null)
                    onGUIModeChanged(value);

                // Starting Save
                if(value == GUIMode.SaveGUI)
                    Instance.FocusThumbnailCam();
                
                Instance.currentGUIMode = value;
            }
        }
    }

    /// <summary>
    /// Chooses whether a right-button drag or a second finger rescales or rotates the brush. The
    /// event fires before the field changes.
    /// </summary>
    public static EditMode InputInterpretation
    {
        get{
            return Instance.inputInterpretation;
        }
        set{
            if(value != Instance.inputInterpretation)
            {
                if(onTwoFingerInterpretationChange != null)
                    onTwoFingerInterpretationChange(value);
				
                Instance.inputInterpretation = value;
            }
        }
    }
    
    /// <summary>
    /// Finds the component in the scene if Awake has not yet set it. Logs an error and returns null
    /// when the scene has none.
    /// </summary>
    public static ShapeEditorManager Instance
    {
        get{
            if (instance == null){
                instance = GameObject.FindObjectOfType<ShapeEditorManager>();
                if (instance == null)
                    Debug.LogError ("You are trying to access ShapeEditorManager but don't have any instance of it in your scene");
            }
            return instance;
        }
    }
    #endregion

    #region TOUCH_INPUT
    /// <summary>
    /// Currently selected component, or null. The input methods do nothing while it is null.
    /// </summary>
    private GameObject brush;
    /// <summary>
    /// Update checks move, then rescale, then rotate, so at most one of these flags drives the
    /// brush in a frame.
    /// </summary>
    private bool startedMove;
    /// <summary>
    /// Brush position and pointer world position captured at the press. A move adds the pointer's
    /// world offset since then to brushPos.
    /// </summary>
    private Vector3 brushPos;
    private Vector3 mouseStart;
    private bool startedRescale;
    private bool startedRotate;
    
    [HideInInspector]
    public bool componentListVisible;
    

    /// <summary>
    /// World-space change in pointer position or finger span since the gesture began. Update
    /// divides it by origSize, the brush's renderer bounds when the gesture started.
    /// </summary>
    private Vector2 scaleDelta;
    private Vector3 origSize;
    private Vector3 inputStartPos;
    private Vector3 brushScale;
    private Vector3 brushRotation;
    private Vector3 fingerSpan;
    /// <summary>
    /// Degrees added to the z of brushRotation, the Euler angles captured at the start of the
    /// gesture.
    /// </summary>
    private float rotationAngleDelta;
    private EditMode inputInterpretation;

    /// <summary>
    /// One VectorLine per polygon in the selected component's outline, drawn through that
    /// component's transform.
    /// </summary>
    private List<VectorLine> contour;
    private VectorLine aLine;
    private bool contourNeedsRefresh;
    private Vector3 auxV3;
    #endregion

    private Vector2 componentListPos;
    private Vector2 shapeListPos;
    private string shapeFolder;
    private string shapeThmbnailFolder;
    private bool showSaveGUI;
    private GameObject baseShapeHolder;
    private GUIMode currentGUIMode;

    /// <summary>
    /// Order matters here. The built-in count is taken before InitShapes appends saved shapes, and
    /// basePolys must hold the built-in outlines before InitShapes may write them to disk.
    /// </summary>
    void Awake()
    {
        instance = this;
        shapeName = "myFirstShape";
        shapeFolder = Application.persistentDataPath + "/MyShapes";
        shapeThmbnailFolder = Application.persistentDataPath + "/MyShapesThumbnails";
        shapeComponenets = new List<GameObject>();
        componendBlockIDs = new List<int>();
        contour = new List<VectorLine>();
        basePolys = new List<PolygonSet>();
        // Creates a host object with a button bar on the top tenth of the main camera's viewport.
        baseShapeHolder = new GameObject("BaseShapesParent");
        aGUIHorizontalButtonBar guiMenu = baseShapeHolder.AddComponent<aGUIHorizontalButtonBar>();
        guiMenu.GUICam = Camera.main;
        guiMenu.viewPortRect = new Rect(0f,.9f,1f,.1f);

        hardCodedShapeCount = buildingBlocks.Count;
        foreach(Mesh aMesh in buildingBlocks)
        {
            basePolys.Add(PoligonBuilder.Mesh2PolySet(aMesh));
        }
        
        InitShapes();
        
        InitPoligonEditorGUI();

        VectorLine.SetCamera();
    }

    void Update()
    {
		// Input is ignored while an IMGUI control holds focus, while the pointer is over a UI
		// element, or while the save dialog is open.
		if (GUIUtility.hotControl != 0)
			return;
		
		// Passes touch id 0 when any touch exists, and -1 (the mouse) otherwise.
		if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touches.Length > 0 ? 0 : -1))
			return;
		
		if (CurrentGUIMode != ShapeEditorManager.GUIMode.InGame)
			return;
		
		// Desktop editors and players use the mouse; every other platform uses touches.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			ProcessMouseInput();
		}
		else
		{
			ProcessTouches();
		}
		
		if (startedMove)
		{
			// Both world points come from screen z 0, so their z values cancel and the brush keeps
			// its z. Example: brush at (2,1,0), press at world (0,0), pointer now at (1,3) gives a
			// position of (3,4,0).
			auxV3 = brushPos + Camera.main.ScreenToWorldPoint(Input.mousePosition) - inputStartPos;
			if (brush.transform.position != auxV3) 
			{
				brush.transform.position = auxV3;
				contourNeedsRefresh = true;
			}
		}
		else if (startedRescale) 
		{
			// Scale is relative to the size at gesture start. Example: a brush 2 units wide at
			// scale 1, dragged 1 unit right, gets x scale 1*(1+1/2)=1.5. The z scale is always set
			// to 1.
			auxV3 = new Vector3(brushScale.x * (1 + scaleDelta.x / origSize.x), brushScale.y * (1 + scaleDelta.y / origSize.y), 1.0f);
			
			if (brush.transform.localScale != auxV3)
			{
				brush.transform.localScale = auxV3;
				contourNeedsRefresh = true;
			}
		}
		else if (startedRotate)
		{
			auxV3 = brushRotation + Vector3.forward * rotationAngleDelta;
			if (brush.transform.eulerAngles != auxV3) 
			{
				brush.transform.eulerAngles = auxV3;
				contourNeedsRefresh = true;
			}
		}
		
		// The contour is redrawn only on frames where the brush moved, scaled or rotated.
		if (contourNeedsRefresh)
		{
			foreach(VectorLine vL in contour)
			{
                vL.Draw();
            }
            contourNeedsRefresh = false;
        }
    }

    /// <summary>
    /// The left button drags the brush. The right button starts a rescale or rotate, depending on
    /// inputInterpretation, which is measured from mouseStart while the button is held.
    /// </summary>
    void ProcessMouseInput()
    {
        if(brush != null)
        {
            if(startedRescale)
            {
                scaleDelta = Camera.main.ScreenToWorldPoint(Input.mousePosition) - Camera.main.ScreenToWorldPoint(mouseStart);
            }
            else if(startedRotate)
            {
				Vector3 delta = Input.mousePosition - mouseStart;
				// A drag of one screen height gives 360 degrees. The sign is negative if either
				// axis moved negatively. Example: screen height 800 and a drag of (300,400),
				// magnitude 500, gives 360*1*500/800=225 degrees; a drag of (-300,400) gives -225.
				rotationAngleDelta = 360 * Mathf.Min(Mathf.Sign(delta.x), Mathf.Sign(delta.y)) * delta.magnitude / Screen.height ;
            }

            if(Input.GetMouseButtonDown(0))
            {
				startedMove = true;
				inputStartPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				brushPos = brush.transform.position;
            }
            if(Input.GetMouseButtonUp(0))
            {
				startedMove = false;
			}

			if(Input.GetMouseButtonDown(1))
            {
                mouseStart = Input.mousePosition;
				// Starting a right-button gesture cancels any left-button move in progress.
				startedMove = false;
				switch (inputInterpretation) {
				case EditMode.Rescale:
					brushScale = brush.transform.localScale;
					origSize = brush.renderer.bounds.size;
					startedRescale = true;
					break;
				case EditMode.Rotate:
					startedRotate = true;
					brushRotation = brush.transform.eulerAngles;
					break;
				}
			}
			if(Input.GetMouseButtonUp(1))
            {
                startedRescale = false;
                startedRotate = false;
            }
		}
	}
	
	/// <summary>
	/// With two or more touches, the second finger landing records the finger span and starts a
	/// rescale or rotate, and later moves compare against that span. With one or no touches, any
	/// rescale or rotate ends and a single touch begins or ends a move.
	/// </summary>
	void ProcessTouches()
	{
		if (brush == null)
			return;

		if (Input.touches.Length > 1)
		{
			if (Input.touches[1].phase == TouchPhase.Began)
			{
				fingerSpan = Camera.main.ScreenToWorldPoint(Input.touches[1].position) - Camera.main.ScreenToWorldPoint(Input.touches[0].position);
				startedMove = false;
				switch (inputInterpretation) {
				case EditMode.Rescale:
					brushScale = brush.transform.localScale;
					origSize = brush.renderer.bounds.size;
					startedRescale = true;
					break;
				case EditMode.Rotate:
					startedRotate = true;
					brushRotation = brush.transform.eulerAngles;
					break;
				}
			}
			else if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
			{
				switch (inputInterpretation) {
				case EditMode.Rescale:
					// Example: fingers start 2 units apart in x and are now 3 apart, so
					// scaleDelta.x is 1, which Update turns into brushScale.x*(1+1/origSize.x).
					scaleDelta = Camera.main.ScreenToWorldPoint(Input.touches[1].position) - Camera.main.ScreenToWorldPoint(Input.touches[0].position) - fingerSpan;
					break;
				case EditMode.Rotate:
					// Uses twice the value Math3D.SignedVectorAngle returns for the starting and
					// current finger spans around the z axis.
					rotationAngleDelta = 2f * Math3D.SignedVectorAngle(fingerSpan, Camera.main.ScreenToWorldPoint(Input.touches[1].position) - Camera.main.ScreenToWorldPoint(Input.touches[0].position), Vector3.forward);
					break;
				}
			}
		}
		else
		{
			startedRescale = false;
			startedRotate = false;
			
			if(Input.touches.Length == 1)
			{
				switch (Input.touches[0].phase) {
				case TouchPhase.Began:
					startedMove = true;
					inputStartPos = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
					brushPos = brush.transform.position;
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					startedMove = false;
					break;
				}
			}
		}
	}
	
	void OnGUI()
	{
		// The skin copy is made only once, on the first GUI call.
		if(!guiSkinLoaded)
		{
			GUI.skin = (GUISkin)GameObject.Instantiate(defaultUnitySkin);
			guiSkinLoaded = true;
		}
		
		if (componentListVisible) 
		{
			ComponentListGUI();
		}
		
		switch (currentGUIMode)
		{
		case ShapeEditorManager.GUIMode.SaveGUI:
			break;
		default:
			break;
		}
		// Restores the button style from defaultUnitySkin after each GUI pass.
		GUI.skin.button = defaultUnitySkin.button;
	}
	
	/// <summary>
	/// Centres the capture camera on the bounds of comboHolder's hierarchy. Its orthographic
	/// half-height becomes the larger half-extent plus 10%; for example, extents (4,2) give a size
	/// of 4.4.
	/// </summary>
	public void FocusThumbnailCam()
	{
		Bounds photoOpBounds = aGUI.GetHierachyBounds(comboHolder);
		
		shapeCaptureCam.transform.localPosition = photoOpBounds.center;
		shapeCaptureCam.orthographicSize = Mathf.Max(photoOpBounds.extents.x, photoOpBounds.extents.y) * 1.1f;
	}
	
	/// <summary>
	/// Bakes each component into world space, merges them into one mesh, and then rebuilds that
	/// mesh from its PolygonSet outline, so the stored block matches its stored polygon.
	/// </summary>
	public void SaveShape()
	{
		CombineInstance[] combineInstances = new CombineInstance[shapeComponenets.Count];
		
		for(i = 0; i < shapeComponenets.Count; i++)
		{
			combineInstances[i].mesh = shapeComponenets[i].GetComponent<MeshFilter>().sharedMesh;
			// The localToWorldMatrix puts each component's placement, scale and rotation into the
			// merged vertices.
			combineInstances[i].transform = shapeComponenets[i].transform.localToWorldMatrix;
		}
		
		Mesh combinedMesh = new Mesh();
		combinedMesh.CombineMeshes(combineInstances);
		
		PolygonSet simplePoly = PoligonBuilder.Mesh2PolySet(combinedMesh);
		combinedMesh = PoligonBuilder.PolySetToMesh(simplePoly);
		
		// Strips any directory part so the file is written directly inside the shape folder.
		shapeName = Path.GetFileName(shapeName);
		int existingIndex = buildingBlocks.FindIndex(m => m.name == shapeName);
		// Appends underscores while the name matches a built-in block or a block used by a placed
		// component, so neither is overwritten. Example: saving "wheel" when a built-in block is
		// named "wheel" tries "wheel_" next. A name that matches only an unused user block falls
		// through and replaces that block.
		while( (existingIndex >= 0 && existingIndex < hardCodedShapeCount) || componendBlockIDs.Contains(existingIndex))
		{
			shapeName += "_";
			existingIndex = buildingBlocks.FindIndex(m => m.name == shapeName);
		}
		
		combinedMesh.name = shapeName;
		
		// Either appends a new block or replaces an existing one, updating both lists so they stay
		// aligned.
		if(existingIndex < 0)
		{
			basePolys.Add(simplePoly);
			buildingBlocks.Add(combinedMesh);
		}
		else
		{
			buildingBlocks[existingIndex] = combinedMesh;
			basePolys[existingIndex] = simplePoly;
		}

		// InitShapes creates the shape folder in Awake, so it exists here.
		using ( FileStream fs = new FileStream(shapeFolder + "/" + shapeName, FileMode.OpenOrCreate, FileAccess.Write) )
		{
			simplePoly.WriteToStream(fs);
		}

		// The thumbnail comes from generatedTexture, which the capture camera was framed for when
		// SaveGUI mode was entered.
		SaveShapeThumbnail();
		InitPoligonEditorGUI();
		
		if (onShapeListChanged != null)
			onShapeListChanged ();
	}
	
	/// <summary>
	/// Makes generatedTexture the active render texture so ReadPixels can copy it into a Texture2D.
	/// It then restores the previous active texture and writes the JPEG bytes under the shape's
	/// name.
	/// </summary>
	public void SaveShapeThumbnail()
	{
        if(!Directory.Exists(shapeThmbnailFolder))
                Directory.CreateDirectory(shapeThmbnailFolder);
		
		using ( FileStream fs = new FileStream(shapeThmbnailFolder + "/" + shapeName, FileMode.OpenOrCreate, FileAccess.Write) )
		{
			byte[] jpg;
			
			RenderTexture previousTexture = RenderTexture.active;
			RenderTexture.active = generatedTexture;
			Texture2D shot = new Texture2D(generatedTexture.width, generatedTexture.height);
			shot.ReadPixels(new Rect(0, 0, shot.width, shot.height), 0, 0);
			shot.Apply();

			RenderTexture.active = previousTexture;

			jpg = shot.EncodeToJPG();
			// The temporary texture is destroyed once its bytes are encoded.
			Destroy(shot);
			fs.Write(jpg, 0, jpg.Length);
			fs.Close();
		}
	}
	
	/// <summary>
	/// Only user blocks, at indexes of hardCodedShapeCount or higher, can be deleted. A name that
	/// is not found gives -1 and does nothing.
	/// </summary>
	public void DeleteShape()
	{
        int shapeId = buildingBlocks.FindIndex(m => m.name == shapeName);
        if (shapeId >= hardCodedShapeCount)
        {
            int componentId = componendBlockIDs.FindIndex(x => x == shapeId);

            bool deletedSelected = false;
            // Removes every component built from this block. The search runs again after each
            // removal because the indexes shift.
            while(componentId >= 0 )
            {
                if(brush == shapeComponenets[componentId])
                    deletedSelected = true;
                
                ObjectPoolManager.DestroyPooled(shapeComponenets[componentId]);
                
                componendBlockIDs.RemoveAt(componentId);
                shapeComponenets.RemoveAt(componentId);
                componentId = componendBlockIDs.FindIndex(x => x == shapeId);
            }

            // If the selection was among the removed components, the last remaining component
            // becomes selected, or the contour is cleared when none remain.
            if(deletedSelected)
            {
                if(shapeComponenets.Count > 0)
                {
                    brush = shapeComponenets[shapeComponenets.Count - 1];
                    ActivateContour(shapeComponenets.Count - 1);
                }
                else
                {
                    VectorLine.Destroy(contour);
                    brush = null;
                }
            }
            
            // Blocks after the removed one move down by one index, so their ids are decremented.
            // For example, deleting block 5 turns id 7 into 6.
            for(i = 0; i < componendBlockIDs.Count; ++i)
            {
                if(componendBlockIDs[i] > shapeId)
                    --componendBlockIDs[i];
            }
            
            File.Delete(shapeFolder + "/" + shapeName);
            File.Delete(shapeThmbnailFolder + "/" + shapeName);
            
            basePolys.RemoveAt(shapeId);
            buildingBlocks.RemoveAt(shapeId);
            
            InitPoligonEditorGUI();
            if (onShapeListChanged != null)
                onShapeListChanged();
        }
	}
	
	/// <summary>
	/// Removes the selected component along with the block id at the same index, then selects the
	/// last remaining component if there is one.
	/// </summary>
	public void RemoveCurrentElement()
	{
		if (brush != null)
		{
            // The id is removed first, because IndexOf needs brush to still be in the list.
            componendBlockIDs.RemoveAt((shapeComponenets.IndexOf(brush)));
			shapeComponenets.Remove(brush);
			ObjectPoolManager.DestroyPooled(brush);
			if (shapeComponenets.Count > 0)
			{
				brush = shapeComponenets[shapeComponenets.Count - 1];
				ActivateContour(shapeComponenets.Count - 1);
			}
			else
			{
				VectorLine.Destroy(contour);
				brush = null;
            }

            if(onCompListChanged != null)
                onCompListChanged();
        }
	}
	
	/// <summary>
	/// Returns every component to the pool and empties both lists and the contour.
	/// </summary>
	public void ClearShape()
	{
		foreach(GameObject aMesh in shapeComponenets)
		{
			ObjectPoolManager.DestroyPooled(aMesh);
		}
		
		shapeComponenets.Clear();
        componendBlockIDs.Clear();
		brush = null;
		VectorLine.Destroy(contour);
		contour.Clear();
		if (onCompListChanged != null)
			onCompListChanged();
	}
	
	/// <summary>
	/// Shows one button per component in the right tenth of the screen, labelled with its block's
	/// name; clicking a button selects that component. The scroll bar styles are narrowed for this
	/// list and restored afterwards.
	/// </summary>
	void ComponentListGUI()
	{
        float buttonWidth = Screen.width / 10f;
		float buttonHeight = Screen.height / 10f;
		
		GUIStyle myStyle = new GUIStyle(defaultUnitySkin.verticalScrollbar);
		myStyle.fixedWidth = buttonWidth / 3f;
		GUIStyle myStyleThumb = new GUIStyle(defaultUnitySkin.verticalScrollbarThumb);
		myStyleThumb.fixedWidth = buttonWidth / 3f;
		
		GUI.skin.verticalScrollbar = myStyle;
		GUI.skin.verticalScrollbarThumb = myStyleThumb;
		
		GUILayout.BeginArea(new Rect(Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.height));
		componentListPos = GUILayout.BeginScrollView(componentListPos, defaultUnitySkin.horizontalScrollbar, myStyle);
		
		for(i = 0; i < shapeComponenets.Count; i++)
		{
			if(GUILayout.Button(buildingBlocks[componendBlockIDs[i]].name, GUILayout.Width(buttonWidth * 0.6f), GUILayout.Height(buttonHeight)))
			{
                SelectedComponentID = i;
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		
		GUI.skin.verticalScrollbar = defaultUnitySkin.verticalScrollbar;
		GUI.skin.verticalScrollbarThumb = defaultUnitySkin.verticalScrollbarThumb;
		
	}
	
	void InitPoligonEditorGUI()
	{
		
	}
	
    /// <summary>
    /// Names that match no block are ignored.
    /// </summary>
    public void NewBrushStroke(string meshName)
    {
        int id = buildingBlocks.FindIndex(x => x.name == meshName);
        if(id >= 0)
        {
            NewBrushStroke(id);
        }
    }

	/// <summary>
	/// Takes a pooled object, gives it the block's mesh at unit scale, and parents it under
	/// comboHolder. It then appends the object and its id and makes it the selection.
	/// </summary>
	public void NewBrushStroke(int blockID)
	{
        brush = ObjectPoolManager.CreatePooled(meshHolderPrefab, Vector3.zero, Quaternion.identity);
        brush.layer = 10;
		brush.GetComponent<MeshFilter>().mesh = buildingBlocks[blockID];
		brush.transform.localScale = Vector3.one;
		brush.transform.parent = comboHolder.transform;
		
		shapeComponenets.Add(brush);
        componendBlockIDs.Add(blockID);
		ActivateContour(shapeComponenets.Count - 1);

        if (onCompListChanged != null)
            onCompListChanged();
    }
    
	/// <summary>
	/// Builds one closed line per polygon of the component's block outline, repeating the first
	/// point at the end. Each line follows the component's transform through drawTransform.
	/// </summary>
	void ActivateContour(int componentID)
	{
		ClearContour();
		List<Vector3> edgePoints = new List<Vector3>();
        foreach (Poly2Tri.Polygon aPoly in basePolys[componendBlockIDs[componentID]].Polygons)
		{
			edgePoints.Clear();
			foreach(PolygonPoint aPoint in aPoly.Points)
			{
				edgePoints.Add( MyPolyUtils.ToVector2(aPoint) );
			}
			edgePoints.Add(MyPolyUtils.ToVector2(aPoly.Points[0]) );
			
			aLine = new VectorLine("Line", edgePoints.ToArray(), null, 2f);
			aLine.SetColor(Color.black);
			aLine.drawTransform = shapeComponenets[componentID].transform;
			aLine.Draw();
			contour.Add(aLine);
		}
	}
	
	void ClearContour()
	{
		VectorLine.Destroy(contour);
		contour.Clear();
	}
	
	/// <summary>
	/// Shows a dialog in the middle third of the screen. Block names fill shapeName, and the text
	/// field edits it. Save stores the shape and returns to InGame; Delete removes a user block and
	/// leaves the dialog open.
	/// </summary>
	void SaveShapeGUI()
	{
		float buttonWidth = Screen.width / 10f;
		float buttonHeight = Screen.height / 10f;
		
		GUI.Box(new Rect(Screen.width/3f, Screen.height/3f, Screen.width/3f, Screen.height/3f), string.Empty);
		GUILayout.BeginArea(new Rect(Screen.width/3f, Screen.height/3f, Screen.width/3f, Screen.height/3f));
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		shapeListPos = GUILayout.BeginScrollView(shapeListPos);
		foreach(Mesh block in buildingBlocks)
		{
			if(GUILayout.Button(block.name, GUI.skin.label))
			{
				shapeName = block.name;
			}
		}
		GUILayout.EndScrollView();
		
		shapeName = GUILayout.TextField(shapeName, GUILayout.Height(buttonHeight));
		GUILayout.EndVertical();
		
		GUILayout.BeginVertical();
		if(GUILayout.Button("Save", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
		{
			SaveShape();
			CurrentGUIMode = ShapeEditorManager.GUIMode.InGame;
		}
		
		if(GUILayout.Button("Cancel", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
		{
			CurrentGUIMode = ShapeEditorManager.GUIMode.InGame;
		}
		
		if(GUILayout.Button("Delete", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
		{
			DeleteShape();
		}
		
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// If the shape folder exists, each file whose name is not already a block name is loaded as a
	/// new user block. Otherwise the folder is created and every current block's outline is written
	/// to it.
	/// </summary>
	void InitShapes()
	{
		if (Directory.Exists(shapeFolder))
		{
			string fileName;
            string[] files = Directory.GetFiles(shapeFolder);
			foreach (string aFile in files)
			{
                // Removes the folder path and its separator to get the bare file name, which
                // becomes the mesh name.
                fileName = aFile.Substring(shapeFolder.Length + 1);
                int foundID = buildingBlocks.FindIndex(m => m.name == fileName);
                // Files named like existing blocks are skipped, so the built-in blocks keep their
                // inspector meshes.
                if(foundID < 0)
                {
                    using(FileStream fs = new FileStream(aFile, FileMode.Open, FileAccess.Read))
                    {
                        PolygonSet aPolySet = fs.ReadPolygonSet();
                        Mesh aMesh = PoligonBuilder.PolySetToMesh(aPolySet);
                        aMesh.name = fileName;
                        buildingBlocks.Add(aMesh);
                        basePolys.Add(aPolySet);
                    }
                }
            }
		}
		else
		{
			Directory.CreateDirectory(shapeFolder);
			for(i = 0; i < buildingBlocks.Count; i++)
			{
			    using ( FileStream fs = new FileStream(shapeFolder + "/" + buildingBlocks[i].name, FileMode.OpenOrCreate, FileAccess.Write) )
			    {
				    basePolys[i].WriteToStream(fs);
			    }
			}
		}
	}
}

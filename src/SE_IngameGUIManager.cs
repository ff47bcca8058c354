/*
 * Builds and keeps up the shape editor's button lists. Shape buttons come from thumbnail files in
 * a folder under persistentDataPath. If that folder is missing, it is created and a coroutine
 * renders one thumbnail per building block before building the list. Component buttons mirror
 * ShapeEditorManager's component list and are reused in place, added from the object pool or
 * returned to it. Each new button hangs from the first child of the previous one, and the
 * scrolling area is then sized to the last anchor. Thumbnails load once into the shapeSprites
 * cache, and the toggle callbacks set the edit mode or show the component list.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
public class SE_IngameGUIManager : MonoBehaviour {

   
    public RectTransform baseShapeButtonAnchor;
    public RectTransform baseComponentButtonAnchor;

    public GameObject shapeButtonPrefab;
    public GameObject componentButtonPrefab;

    public RectTransform shapesScrollingArea;
    public RectTransform componentsScrollingArea;

    /// <summary>
    /// Cache of sprites keyed by shape file name, filled by FetchShapeSprite; SE_SaveMenuManager
    /// also reads it and removes entries.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Sprite> shapeSprites;

    public Toggle stretchToggle;
    public Toggle rotateToggle;
    public Toggle componentListToggle;
    
    //Singleton access
    static private SE_IngameGUIManager m_instance;
    /// <summary>
    /// Set in Awake to the most recently awoken instance.
    /// </summary>
    static public SE_IngameGUIManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Appended to Application.persistentDataPath in Awake to form the thumbnail folder path.
    /// </summary>
    private const string SHAPE_THUMBNAIL_FOLDER = "/MyShapesThumbnails";

    private string shapeThmbnailFolder;

    /// <summary>
    /// The transform the next button attaches to. Each new button's first child becomes the next
    /// anchor, so the buttons form a chain rather than a row of siblings.
    /// </summary>
    private Transform currentShapeBtnAnchor;
    private Transform currentCompBtnAnchor;
    private Canvas myCanvas;

    /// <summary>
    /// Last seen toggle states; each change handler acts only when its toggle differs from the
    /// stored value.
    /// </summary>
    bool oldStretchToggleValue, oldRotateToggleValue, oldComponentListToggleValue;

    private List<GameObject> shapeButtons;
    private List<SE_ComponentButtonBehaviour> componentBtnBehaviours;

    void Awake()
    {
        m_instance = this;
        shapeThmbnailFolder = Application.persistentDataPath + SHAPE_THUMBNAIL_FOLDER;
        myCanvas = GetComponent<Canvas>();
        shapeButtons = new List<GameObject>();
        componentBtnBehaviours = new List<SE_ComponentButtonBehaviour>();
        shapeSprites = new Dictionary<string, Sprite>();
        // The component chain starts at its base anchor; the shape chain restarts there each time
        // the shape list is rebuilt.
        currentCompBtnAnchor = baseComponentButtonAnchor;

        // When the folder is absent this starts thumbnail generation, which calls
        // PopulateShapeButtons again once it finishes.
        PopulateShapeButtons();
        ShapeEditorManager.onShapeListChanged += OnShapeListChanged;
        ShapeEditorManager.onCompListChanged += OnCompListChanged;
    }

    void OnDestroy()
    {
        ShapeEditorManager.onShapeListChanged -= OnShapeListChanged;
        ShapeEditorManager.onCompListChanged -= OnCompListChanged;
    }

	void Start () {
        stretchToggle.isOn = true;
	}

    //creates all the shape buttons based on all the thumbnails found in the persistentDataPath
    void PopulateShapeButtons()
    {
        if (Directory.Exists(shapeThmbnailFolder))
        {
            // Clears the old buttons and restarts the chain at the base anchor so the rebuilt list
            // does not hang off pooled buttons.
            ClearShapeButtons();
            string[] files = Directory.GetFiles(shapeThmbnailFolder);
            string filename;
            currentShapeBtnAnchor = baseShapeButtonAnchor;
            for (int i = 0; i < files.Length; i++)
            {
                // Drops the folder path and its separator, leaving the bare file name, which
                // serves as the shape name and sprite key.
                filename = files[i].Substring(shapeThmbnailFolder.Length + 1);
                shapeButtons.Add(CreateShapeButton(currentShapeBtnAnchor, filename));

                // Child 0 of each new button is the anchor for the next one.
                currentShapeBtnAnchor = shapeButtons[i].transform.GetChild(0);
            }
            // Custom constraints are applied before the width below reads the last anchor's
            // position.
            CustomUIConstraint.ApplyAllCustomConstraints(false);
            // The width is the larger of the viewport width and the span from the area's pivot to
            // the last anchor's right edge, divided by lossyScale to get local units. For example,
            // at scale 2 with the anchor 400 units right and 50 wide, (400 + 100) / 2 = 250; with
            // a 300-wide viewport the width becomes 300.
            shapesScrollingArea.sizeDelta = new Vector2(Mathf.Max((shapesScrollingArea.parent as RectTransform).rect.size.x, (currentShapeBtnAnchor.position.x + (currentShapeBtnAnchor as RectTransform).rect.width * shapesScrollingArea.lossyScale.x - shapesScrollingArea.position.x) / shapesScrollingArea.lossyScale.x), shapesScrollingArea.sizeDelta.y);
        }
        else
        {
            //If the folder does not exist that means the game did not save anything on this device before, we must create the thumbnails for the original shapes
            Directory.CreateDirectory(shapeThmbnailFolder);
            StartCoroutine(GenerateBaseShapeThumbnails());
        }
    }

    void UpdateComponentButtons()
    {
        // Buttons present in both lists are updated in place, missing ones are created and surplus
        // ones are destroyed.
        int sharedCount = Mathf.Min(ShapeEditorManager.Instance.shapeComponenets.Count, componentBtnBehaviours.Count);

        int i;
        int meshID;
        string meshName;
        for (i = 0; i < sharedCount; i++)
        {
            componentBtnBehaviours[i].componentID = i;
            // The sprite key is the name of the component's building block. The in-place update
            // indexes the cache directly, so that name must already be cached.
            meshID = ShapeEditorManager.Instance.componendBlockIDs[i];
            meshName = ShapeEditorManager.Instance.buildingBlocks[meshID].name;
            componentBtnBehaviours[i].image.sprite = shapeSprites[meshName];
        }


        for (; i < ShapeEditorManager.Instance.shapeComponenets.Count; i++)
        {
            meshID = ShapeEditorManager.Instance.componendBlockIDs[i];
            meshName = ShapeEditorManager.Instance.buildingBlocks[meshID].name;

            // A missing key is only logged; FetchShapeSprite then loads that thumbnail from disk.
            if (!shapeSprites.ContainsKey(meshName))
                Debug.Log("UpdateComponentButtons : shapeSprites does not contain key " + meshName);

            componentBtnBehaviours.Add(CreateComponentButton(i, FetchShapeSprite(meshName)));
        }

        


        CustomUIConstraint.ApplyAllCustomConstraints(true);
        
        // Surplus buttons are removed from the end, and each removed button's parent becomes the
        // anchor. For example, with 5 buttons and 3 components, removing buttons 4 and 3 leaves
        // the anchor at button 2's child.
        for (i = componentBtnBehaviours.Count - 1; i >= ShapeEditorManager.Instance.shapeComponenets.Count; i--)
        {
            currentCompBtnAnchor = componentBtnBehaviours[i].transform.parent;
            componentBtnBehaviours[i].transform.parent = null;
            ObjectPoolManager.DestroyPooled(componentBtnBehaviours[i].gameObject);
            componentBtnBehaviours.RemoveAt(i);
        }

        // The height is the larger of the viewport height and the span from the base anchor down
        // to the bottom of the last anchor, in local units.
        componentsScrollingArea.sizeDelta = Vector2.up * Mathf.Max((componentsScrollingArea.parent as RectTransform).rect.size.y, (baseComponentButtonAnchor.position.y - currentCompBtnAnchor.position.y + (currentCompBtnAnchor as RectTransform).rect.height * currentCompBtnAnchor.lossyScale.y) / currentCompBtnAnchor.lossyScale.y);
    }

    SE_ComponentButtonBehaviour CreateComponentButton(int compID, Sprite btnSprite)
    {
        // A pooled button is placed at the anchor, given its scale and parented to it, then its
        // offsets are restored from the prefab.
        GameObject newButton = ObjectPoolManager.CreatePooled(componentButtonPrefab, currentCompBtnAnchor.TransformPoint(componentButtonPrefab.transform.position), Quaternion.identity);
        newButton.transform.localScale = currentCompBtnAnchor.lossyScale;
        newButton.transform.position = currentCompBtnAnchor.position;
        newButton.transform.parent = (currentCompBtnAnchor as RectTransform);

        // The next component button hangs from this button's first child.
        currentCompBtnAnchor = newButton.FirstChild().transform;

        (newButton.transform as RectTransform).offsetMin = (componentButtonPrefab.transform as RectTransform).offsetMin;
        (newButton.transform as RectTransform).offsetMax = (componentButtonPrefab.transform as RectTransform).offsetMax;

        SE_ComponentButtonBehaviour behave = newButton.GetComponent<SE_ComponentButtonBehaviour>();
        behave.componentID = compID;
        behave.image.sprite = btnSprite;

        return behave;
    }

    //Destroy all shape buttons and remove them from the list
    private void ClearShapeButtons()
    {
        // Each button is detached from its parent before it goes back to the pool.
        for (int i = shapeButtons.Count - 1; i >= 0; i--)
        {
            shapeButtons[i].transform.parent = null;
            ObjectPoolManager.DestroyPooled(shapeButtons[i]);
        }
        shapeButtons.Clear();
    }

    IEnumerator GenerateBaseShapeThumbnails()
    {
        yield return 0;
        for (int i = 0; i < ShapeEditorManager.Instance.buildingBlocks.Count; i++)
        {
            // Each building block is placed as a fresh stroke, named and framed by the thumbnail
            // camera. One frame passes before its thumbnail is saved and the shape is cleared.
            ShapeEditorManager.Instance.NewBrushStroke(i);
            ShapeEditorManager.Instance.shapeName = ShapeEditorManager.Instance.buildingBlocks[i].name;
            ShapeEditorManager.Instance.FocusThumbnailCam();

            yield return 0;

            ShapeEditorManager.Instance.SaveShapeThumbnail();
            ShapeEditorManager.Instance.ClearShape();
        }


        // The folder now exists, so this rebuilds the list from the saved thumbnails instead of
        // generating them again.
        PopulateShapeButtons();
    }
    //creates a ui button for a shape
    public GameObject CreateShapeButton(Transform parent, string shapeName)
    {
        GameObject newButton = Instantiate(shapeButtonPrefab) as GameObject;
        newButton.transform.localScale = parent.lossyScale;
        newButton.transform.position = parent.position;
        newButton.transform.parent = parent;

        (newButton.transform as RectTransform).offsetMin = (shapeButtonPrefab.transform as RectTransform).offsetMin;
        (newButton.transform as RectTransform).offsetMax = (shapeButtonPrefab.transform as RectTransform).offsetMax;

        SE_ShapeButtonBehaviour behave = newButton.GetComponent<SE_ShapeButtonBehaviour>();
        behave.meshName = shapeName; 
        behave.image.sprite = FetchShapeSprite(shapeName);

        return newButton;
    }

    //We cache the sprites, in order to not waist resources loading them twice
    public Sprite FetchShapeSprite(string shapeName)
    {
        // Each file is read once per name, and later calls return the cached sprite. LoadImage
        // resizes the texture to the image, so the 256 by 256 size is only a starting value.
        if (!shapeSprites.ContainsKey(shapeName))
        {
            byte[] texData;
            using (FileStream fs = new FileStream(shapeThmbnailFolder + "/" + shapeName, FileMode.Open, FileAccess.Read))
            {
                texData = new byte[fs.Length + 1];
                fs.Read(texData, 0, (int)(fs.Length));
            }
            Texture2D newTex = new Texture2D(256, 256);
            newTex.LoadImage(texData);
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            shapeSprites.Add(shapeName, Sprite.Create(newTex, new Rect(0, 0, newTex.width, newTex.height), Vector2.zero));
        }
        return shapeSprites[shapeName];
    }
    public void ReturnToLevelEditor()
    {
        // Loads the scene at build index 1 asynchronously.
        Application.LoadLevelAsync(1);
    }

    public void OnRotateToggleValueChange()
    {
        // Any change of this toggle, on or off, sets Rotate mode; the stretch handler does the
        // same for Rescale.
        if (oldRotateToggleValue != rotateToggle.isOn)
        {
            ShapeEditorManager.InputInterpretation = ShapeEditorManager.EditMode.Rotate;
            oldRotateToggleValue = rotateToggle.isOn;
        }
    }


    public void OnStretchToggleValueChange()
    {
        if (oldStretchToggleValue != stretchToggle.isOn)
        {
            ShapeEditorManager.InputInterpretation = ShapeEditorManager.EditMode.Rescale;
            oldStretchToggleValue = stretchToggle.isOn;
        }
    }

    public void OnShapeListChanged()
    {
        PopulateShapeButtons();
    }

    public void OnCompListChanged()
    {
        // Component buttons are rebuilt only while the list container is active; opening the list
        // triggers a rebuild.
        if (componentsScrollingArea.parent.gameObject.activeSelf)
            UpdateComponentButtons();
    }

    public void OpenSavePannel()
    {
        ShapeEditorManager.CurrentGUIMode = ShapeEditorManager.GUIMode.SaveGUI;
    }

    public void OnComponentListTogleValueChanged()
    {
        if (componentListToggle.isOn != oldComponentListToggleValue)
        {
            oldComponentListToggleValue = componentListToggle.isOn;
            // Shows or hides the list container to match the toggle, rebuilding the buttons
            // whenever the list is opened.
            componentsScrollingArea.parent.gameObject.SetActive(componentListToggle.isOn);
            if (componentListToggle.isOn)
                UpdateComponentButtons();
        }
    
    }
}

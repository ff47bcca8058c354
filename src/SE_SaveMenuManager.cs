/*
 * Runs the shape editor's save menu, a canvas hidden at start that shows one button per building
 * block across several columns. Button i goes in column i modulo the column count. When the GUI
 * mode switches to SaveGUI the buttons are updated and the canvas is shown; shape list changes
 * also trigger an update. Buttons are reused, taken from or returned to the object pool, and use
 * sprites from SE_IngameGUIManager. Save, delete and close call ShapeEditorManager with the typed
 * name or the selected button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SE_SaveMenuManager : MonoBehaviour {

    /// <summary>
    /// Button last chosen in the menu; being static, it is cleared in OnDestroy.
    /// </summary>
    public static SE_SaveMenuShapeButton selectedShape;

	//The first row of layout elements
	public RectTransform[] columnStartingAnchors;
	
	//The button we'll be instatiating
	public GameObject shapeButtonPrefab;
	//Where we'll write the name of the new
	public Text shapeNameText;
	//We need to resize the scrolling arrea manualy, since the containter is not static
	public RectTransform scrollingArea;

	//Singleton access
	static private SE_SaveMenuManager m_instance;
	static public SE_SaveMenuManager Instance
	{
		get { return m_instance; }
	}

    /// <summary>
    /// Adds 10% of the last anchor's height below the list when sizing the scroll area.
    /// </summary>
    private const float PADDING_MULTIPLYER = 1.1f;
	
	//Base UI component
	private Canvas myCanvas;
	//Keepping track of our UI buttons
	private List<SE_SaveMenuShapeButton> shapeButtons;
	//private anchors we keep track of
	private RectTransform[] columnAnchors;


    //Building a shape button
    private GameObject newButton;
    private SE_SaveMenuShapeButton newBehave;
    private RectTransform newRTrans;
    private RectTransform prefabRTrans;

	void Awake()
	{
		myCanvas = GetComponent<Canvas>();
		// Copied so that columnStartingAnchors stays fixed while each entry of columnAnchors moves
		// to its column's last button.
		columnAnchors = columnStartingAnchors.Clone() as RectTransform[];
		shapeButtons = new List<SE_SaveMenuShapeButton>();

        prefabRTrans = shapeButtonPrefab.transform as RectTransform;

		myCanvas.enabled = false;
		m_instance = this;
		ShapeEditorManager.onGUIModeChanged += ParseGUIModeChange;
		ShapeEditorManager.onShapeListChanged += OnShapeListChanged;
	}
    void OnDestroy()
    {
		ShapeEditorManager.onGUIModeChanged -= ParseGUIModeChange;
		ShapeEditorManager.onShapeListChanged -= OnShapeListChanged;
        selectedShape = null;
    }
	public void ParseGUIModeChange(ShapeEditorManager.GUIMode newMode)
	{
		// If ShapeEditorManager already reports SaveGUI the canvas is hidden; otherwise entering
		// SaveGUI updates the buttons before showing it.
		if(ShapeEditorManager.CurrentGUIMode == ShapeEditorManager.GUIMode.SaveGUI)
		{
			myCanvas.enabled = false;
		}
		else if(newMode == ShapeEditorManager.GUIMode.SaveGUI)
		{
            UpdateShapeButtons();
			myCanvas.enabled = true;
		}
	}

	public void OnShapeListChanged()
	{
		UpdateShapeButtons();
	}

    private void UpdateShapeButtons()
    {
        int shared = Mathf.Min(ShapeEditorManager.Instance.buildingBlocks.Count, shapeButtons.Count);

        int i;
        string shapeName;

        for (i = 0; i < shared; i++)
        {
            shapeName = ShapeEditorManager.Instance.buildingBlocks[i].name;
            // A button is rewritten only when its text or block ID differs from index i, and then
            // only its text and sprite change.
            if (shapeButtons[i].buttonText.text != shapeName || shapeButtons[i].buildingBlockID != i)
            {
                shapeButtons[i].buttonText.text = shapeName;
                shapeButtons[i].buttonImage.sprite = SE_IngameGUIManager.Instance.shapeSprites[shapeName];
            }
        }

        for (; i < ShapeEditorManager.Instance.buildingBlocks.Count; i++)
        {
            shapeName = ShapeEditorManager.Instance.buildingBlocks[i].name;
            // For example, with 3 columns button 7 goes into column 1, below that column's current
            // last button.
            newButton = ObjectPoolManager.CreatePooled(shapeButtonPrefab, columnAnchors[i % columnStartingAnchors.Length].TransformPoint(prefabRTrans.position), Quaternion.identity);
            newRTrans = newButton.transform as RectTransform;

            newButton.transform.parent = columnAnchors[i % columnStartingAnchors.Length];
            newButton.transform.localScale = Vector3.one;
            newRTrans.offsetMin = prefabRTrans.offsetMin;
            newRTrans.offsetMax = prefabRTrans.offsetMax;

            newBehave = newButton.GetComponent<SE_SaveMenuShapeButton>();
            newBehave.buttonText.text = shapeName;
            newBehave.buildingBlockID = i;

            shapeButtons.Add(newBehave);

            newBehave.buttonImage.sprite = SE_IngameGUIManager.Instance.FetchShapeSprite(shapeName);

            // The new button's first child becomes that column's anchor.
            columnAnchors[i % columnStartingAnchors.Length] = (RectTransform)newButton.transform.GetChild(0).transform;
        }

        CustomUIConstraint.ApplyAllCustomConstraints(true);

        // Surplus buttons are removed from the end, and each column's anchor reverts to the parent
        // of the button removed from it.
        for (i = shapeButtons.Count - 1; i >= ShapeEditorManager.Instance.buildingBlocks.Count; i--)
        {
            columnAnchors[i % columnStartingAnchors.Length] = shapeButtons[i].transform.parent as RectTransform;
            shapeButtons[i].transform.parent = null;
            ObjectPoolManager.DestroyPooled(shapeButtons[i].gameObject);
            shapeButtons.RemoveAt(i);
        }


        // Measured on the first column only: the span from its start anchor down to its last
        // anchor plus 1.1 anchor heights, in local units, or the viewport height if that is
        // larger.
        scrollingArea.sizeDelta = Vector2.up * Mathf.Max((scrollingArea.parent as RectTransform).rect.size.y, (columnStartingAnchors[0].position.y + columnAnchors[0].rect.height * scrollingArea.lossyScale.y * PADDING_MULTIPLYER - columnAnchors[0].position.y) / scrollingArea.lossyScale.y);
    }

    public void DeleteShape()
    {
        // Only shapes with IDs at or above hardCodedShapeCount can be deleted.
        if (selectedShape != null && selectedShape.buildingBlockID >= ShapeEditorManager.Instance.hardCodedShapeCount)
        {
            ShapeEditorManager.Instance.shapeName = selectedShape.buttonText.text;
            ShapeEditorManager.Instance.DeleteShape();
        }
    }

	public void SaveShape()
	{
        // Deletes any shape with the typed name and drops its cached sprite so the new thumbnail
        // is loaded again, then saves and returns to in-game mode.
        ShapeEditorManager.Instance.shapeName = shapeNameText.text;
        ShapeEditorManager.Instance.DeleteShape();
        SE_IngameGUIManager.Instance.shapeSprites.Remove(shapeNameText.text);
		ShapeEditorManager.Instance.SaveShape();
		CloseSaveMenu();
	}

	public void CloseSaveMenu()
	{
		ShapeEditorManager.CurrentGUIMode = ShapeEditorManager.GUIMode.InGame;
	}
}

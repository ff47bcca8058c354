// Scenes 1 (level editor), 2 (shape editor) and 3 (polygon builder).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The game world with SceneManager (no campaign), two objectives, LevelEditorManager, its
	// in-game GUI (shape buttons, move/camera/multi-select toggles) and its save menu.
	static void LevelEditorScene()
	{
		// The level editor has no campaign, so the world is built from an empty level array.
		SceneManager sm = GameWorld(new LevelContainer[0]);
		// The two objectives come from the shared tool prefab table, indexed by their ToolType
		// value. They sit one unit up, mirrored at x = -3 and x = 3.
		Object.Instantiate(SceneManager.ToolPrefabs[(int)ToolType.ObjectiveWheel], new Vector3(-3, 1, 0), Quaternion.identity);
		Object.Instantiate(SceneManager.ToolPrefabs[(int)ToolType.ObjectiveRect], new Vector3(3, 1, 0), Quaternion.identity);
		// The manager object starts inactive. Its component is added and given its 256x256
		// thumbnail target (24-bit depth) before SetActive(true), so Awake and OnEnable already
		// see thumbnailTexture set.
		GameObject editorObject = Off("LevelEditorManager");
		var editor = editorObject.AddComponent<LevelEditorManager>();
		editor.thumbnailTexture = new RenderTexture(256, 256, 24);
		editorObject.SetActive(true);

		// The GUI root also stays inactive until the last line, after the save menu exists, so its
		// components wake with every field already assigned.
		RectTransform root = UiOff("LE_InGameGUI");
		CanvasOn(root, true);
		var gui = root.gameObject.AddComponent<LE_InGameGUIManager>();
		gui.scrollingArea = Scrolling(root, .1f, 0, 1, .15f);
		// firstShapeGraphic is anchored to the strip's left edge with offsetMax.x = 100, which
		// makes it 100 pixels wide. The ShapesStart anchor hangs on its right edge, where the
		// shape buttons begin.
		gui.firstShapeGraphic = Ui("FirstShape", gui.scrollingArea, 0, 0, 0, 1).gameObject.AddComponent<RawImage>();
		gui.firstShapeGraphic.rectTransform.offsetMax = new Vector2(100, 0);
		gui.lastObjectiveAnchor = Ui("ShapesStart", gui.firstShapeGraphic.transform, 1, 0, 1, 1);
		Image image;
		// EntryPrefab returns the entry's Image through out. The same entry and image variables
		// are reused below for the save menu's level button.
		RectTransform entry = EntryPrefab("ShapeButton", true, out image);
		var shape = entry.gameObject.AddComponent<LE_ShapeButtonBehaviour>();
		shape.image = image;
		// The handler is named by a string, so renaming SpawnProp on LE_ShapeButtonBehaviour means
		// changing this string too. The same holds for every Wire and Btn call.
		Wire(entry.gameObject.AddComponent<Button>().onClick, shape, "SpawnProp");
		gui.shapeButtonPrefab = Prefab(entry.gameObject);
		// Move and camera mode share this ToggleGroup, so turning one on turns the other off.
		// Multi-select is left outside the group and works on its own. Only move mode is created
		// on.
		var group = root.gameObject.AddComponent<ToggleGroup>();
		gui.moveModeToggle = Tog(root, "MoveMode", 0, .9f, .08f, 1, true, group);
		gui.cameraModeToggle = Tog(root, "CameraMode", .08f, .9f, .16f, 1, false, group);
		gui.multiSelectToggle = Tog(root, "MultiSelect", .16f, .9f, .24f, 1, false);
		Wire(gui.moveModeToggle.onValueChanged, gui, "MoveModeValueChanged");
		Wire(gui.cameraModeToggle.onValueChanged, gui, "OnCameraToggleChange");
		Wire(gui.multiSelectToggle.onValueChanged, gui, "OnMultiSelectToggleChange");
		Btn(root, "Save/Load", .76f, .9f, .88f, 1, editor, "OpenSavePannel");
		// The scene numbers follow Scenes: 2 is the shape editor and 0 is the game with its main
		// menu.
		Btn(root, "Shape editor", .88f, .9f, 1, 1, editor, "LoadScene", 2);
		Btn(root, "Main menu", .64f, .9f, .76f, 1, editor, "LoadScene", 0);

		RectTransform save = UiOff("LE_SaveMenu");
		CanvasOn(save, true);
		var menu = save.gameObject.AddComponent<LE_SaveMenuManager>();
		menu.scrollingArea = Scrolling(save, .05f, .2f, .95f, .85f);
		// With allowSwitchOff, every level button can be deselected, so having no level selected
		// is a valid state for the save menu.
		menu.scrollingArea.gameObject.AddComponent<ToggleGroup>().allowSwitchOff = true;
		menu.columnStartingAnchors = Columns(menu.scrollingArea, 3);
		entry = EntryPrefab("LevelButton", false, out image);
		var level = entry.gameObject.AddComponent<LE_LevelButtonBehaviour>();
		// The thumbnail fills the top 80% of each entry and the name label the bottom 20%. The
		// same split is used for the shape editor's saved-shape buttons.
		level.levelGraphic = Img(entry, "Thumbnail", 0, .2f, 1, 1);
		level.levelText = Label(entry, "", 0, 0, 1, .2f);
		level.myToggle = entry.gameObject.AddComponent<Toggle>();
		Wire(level.myToggle.onValueChanged, level, "OnToggleStatusChanged");
		menu.levelButtonPrefab = Prefab(entry.gameObject);
		// TextField hands the name field's Text back through out, straight into
		// menu.levelNameText.
		TextField(save, "LevelName", .3f, .05f, .6f, .15f, out menu.levelNameText);
		Btn(save, "Save", .62f, .05f, .7f, .15f, menu, "SaveLevel");
		Btn(save, "Load", .72f, .05f, .8f, .15f, menu, "LoadLevel");
		Btn(save, "Delete", .82f, .05f, .9f, .15f, menu, "DeleteLevel");
		Btn(save, "Close", .9f, .9f, 1, 1, editor, "CloseSaveMenu");

		// The save menu is activated before the GUI root, so both wake together at the end with
		// every reference in place.
		save.gameObject.SetActive(true);
		root.gameObject.SetActive(true);
	}

	// ShapeEditorManager with its building blocks (a circle from ProceduralGeometry and three
	// polygons), the thumbnail camera, and the SE in-game GUI and save menu.
	static void ShapeEditorScene()
	{
		// This scene does not call GameWorld. The main camera, event system and font are set up
		// directly, and the font is set before any GUI below is built.
		Cam("Main Camera", 5, 0, true, true);
		EventSystemObject();
		s_Font = new Font("Arial");
		GameObject combo = Go("ComboHolder");
		Camera capture = Cam("ShapeCaptureCamera", 2, 0, false);
		capture.targetTexture = new RenderTexture(256, 256, 24);

		GameObject editorObject = Off("ShapeEditorManager");
		var editor = editorObject.AddComponent<ShapeEditorManager>();
		// MeshHolder is left inactive and kept only as the editor's meshHolderPrefab template.
		GameObject holder = Off("MeshHolder");
		holder.AddComponent<MeshFilter>();
		holder.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		editor.meshHolderPrefab = Prefab(holder);
		Mesh circle = ProceduralGeometry.CreateCircle(.5f);
		circle.name = "Circle";
		// The order of the list matters, because the loop below lays the blocks out by index. The
		// triangle's corners are (-.5,-.5), (.5,-.5) and (0,.5), and the plank is a 2 x .25 box.
		editor.buildingBlocks = new List<Mesh> { circle, Box("Square", 1, 1), Polygon("Triangle", -.5f, -.5f, .5f, -.5f, 0, .5f), Box("Plank", 2, .25f) };
		editor.buttonStyle = new GUIStyle();
		editor.defaultUnitySkin = ScriptableObject.CreateInstance<GUISkin>();
		editor.generatedTexture = capture.targetTexture;
		editor.shapeCaptureCam = capture;
		editor.comboHolder = combo;
		editorObject.SetActive(true);
		// The bar the editor makes for the base shapes (aGUIHorizontalButtonBar): the blocks along the top.
		Transform bar = Object.FindObjectOfType<aGUIHorizontalButtonBar>().transform;
		// The bar is looked up only after editorObject is activated, because the editor creates
		// it. Block i sits at x = -6 + 2i, y = 4.5: Circle at -6, Square at -4, Triangle at -2 and
		// Plank at 0. Each block shares the list's mesh and gets a fresh material.
		for (int i = 0; i < editor.buildingBlocks.Count; i++)
		{
			GameObject block = Go(editor.buildingBlocks[i].name, bar, -6 + 2 * i, 4.5f);
			block.AddComponent<MeshFilter>().sharedMesh = editor.buildingBlocks[i];
			block.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		}

		RectTransform root = UiOff("SE_InGameGUI");
		CanvasOn(root, true);
		var gui = root.gameObject.AddComponent<SE_IngameGUIManager>();
		gui.shapesScrollingArea = Scrolling(root, 0, 0, 1, .15f);
		gui.baseShapeButtonAnchor = Ui("ShapesStart", gui.shapesScrollingArea, 0, 0, 0, 1);
		Image image;
		RectTransform entry = EntryPrefab("ShapeButton", true, out image);
		var shape = entry.gameObject.AddComponent<SE_ShapeButtonBehaviour>();
		shape.image = image;
		Wire(entry.gameObject.AddComponent<Button>().onClick, shape, "SpawnShape");
		gui.shapeButtonPrefab = Prefab(entry.gameObject);
		gui.componentsScrollingArea = Scrolling(root, .88f, .2f, 1, .85f);
		gui.baseComponentButtonAnchor = Ui("ComponentsStart", gui.componentsScrollingArea, 0, 1, 1, 1);
		// The components list's parent is hidden at start. This matches componentListToggle, which
		// is created off.
		gui.componentsScrollingArea.parent.gameObject.SetActive(false);
		entry = EntryPrefab("ComponentButton", false, out image);
		var component = entry.gameObject.AddComponent<SE_ComponentButtonBehaviour>();
		component.image = image;
		Wire(entry.gameObject.AddComponent<Button>().onClick, component, "SelectMe");
		gui.componentButtonPrefab = Prefab(entry.gameObject);
		var group = root.gameObject.AddComponent<ToggleGroup>();
		// Stretch and Rotate share a group, so at most one of them is on at a time. Both start
		// off.
		gui.stretchToggle = Tog(root, "Stretch", 0, .9f, .08f, 1, false, group);
		gui.rotateToggle = Tog(root, "Rotate", .08f, .9f, .16f, 1, false, group);
		gui.componentListToggle = Tog(root, "ComponentList", .88f, .9f, 1, 1, false);
		Wire(gui.stretchToggle.onValueChanged, gui, "OnStretchToggleValueChange");
		Wire(gui.rotateToggle.onValueChanged, gui, "OnRotateToggleValueChange");
		Wire(gui.componentListToggle.onValueChanged, gui, "OnComponentListTogleValueChanged");
		Btn(root, "Remove", .2f, .9f, .3f, 1, editor, "RemoveCurrentElement");
		Btn(root, "Clear", .3f, .9f, .4f, 1, editor, "ClearShape");
		// Save and Level editor are wired to the GUI manager, while Remove and Clear go to the
		// editor itself.
		Btn(root, "Save", .5f, .9f, .6f, 1, gui, "OpenSavePannel");
		Btn(root, "Level editor", .6f, .9f, .75f, 1, gui, "ReturnToLevelEditor");

		RectTransform save = UiOff("SE_SaveMenu");
		CanvasOn(save, true);
		var menu = save.gameObject.AddComponent<SE_SaveMenuManager>();
		menu.scrollingArea = Scrolling(save, .05f, .2f, .95f, .85f);
		// As in the level editor's save menu, allowSwitchOff lets every saved-shape toggle be off
		// at once. There are three column anchors for laying the entries out.
		menu.scrollingArea.gameObject.AddComponent<ToggleGroup>().allowSwitchOff = true;
		menu.columnStartingAnchors = Columns(menu.scrollingArea, 3);
		entry = EntryPrefab("SaveShapeButton", false, out image);
		var saved = entry.gameObject.AddComponent<SE_SaveMenuShapeButton>();
		saved.buttonImage = Img(entry, "Thumbnail", 0, .2f, 1, 1);
		saved.buttonText = Label(entry, "", 0, 0, 1, .2f);
		saved.myToggle = entry.gameObject.AddComponent<Toggle>();
		Wire(saved.myToggle.onValueChanged, saved, "OnToggleStatusChanged");
		menu.shapeButtonPrefab = Prefab(entry.gameObject);
		TextField(save, "ShapeName", .3f, .05f, .6f, .15f, out menu.shapeNameText);
		Btn(save, "Save", .62f, .05f, .7f, .15f, menu, "SaveShape");
		Btn(save, "Delete", .72f, .05f, .8f, .15f, menu, "DeleteShape");
		Btn(save, "Cancel", .82f, .05f, .9f, .15f, menu, "CloseSaveMenu");

		save.gameObject.SetActive(true);
		root.gameObject.SetActive(true);
	}

	// PoligonBuilder drawing into a mesh, and two DrawPoints (both layouts) with a marker prefab.
	static void PolygonBuilderScene()
	{
		// Only a main camera is made here: this scene has no event system or game world.
		Cam("Main Camera", 5, 0, true, true);
		GameObject shape = Go("Polygon");
		var filter = shape.AddComponent<MeshFilter>();
		shape.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		// The builder receives the Polygon object's MeshFilter before it is activated, so it draws
		// into that mesh from its first frame.
		GameObject builder = Off("PoligonBuilder");
		builder.AddComponent<PoligonBuilder>().result = filter;
		builder.SetActive(true);

		// The Point object stays inactive. Prefab's return value is not kept, and each DrawPoints
		// gets point.transform itself as its pointPrefab.
		GameObject point = Off("Point");
		point.AddComponent<SpriteRenderer>().sprite = Spr("point", .1f, .1f);
		Prefab(point);
		// Two DrawPoints are built. i = 0 is the plain one. i = 1 has useBadQuation set and is
		// named "DrawPoints (square root)".
		for (int i = 0; i < 2; i++)
		{
			GameObject g = Off(i == 0 ? "DrawPoints" : "DrawPoints (square root)");
			var draw = g.AddComponent<DrawPoints>();
			draw.pointPrefab = point.transform;
			draw.useBadQuation = i == 1;
			g.SetActive(true);
		}
	}
}

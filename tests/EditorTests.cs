/*
 * Drives the shape editor (scene 2), the level editor (scene 1) and the main scene (scene 0)
 * through Play.Do command strings. Each test checks the editors' state and the files written under
 * the data folder that Play.Start returns. Helpers turn actions into command lists: a drag
 * presses, moves and releases a mouse button at world coordinates, and a save opens a panel, fills
 * its input field and calls the save method. HouseSaved builds and saves a composite shape that
 * later tests spawn in the level editor, so those tests rely on both editors agreeing on the saved
 * name.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 16, 24 to 27: the shape editor (scene 2), the level editor (scene 1) and the personal
// level list (scene 0), chained as a player goes: a saved shape becomes a prop, a saved level plays.
public class EditorTests
{
	// Command lines and lists of them, flattened.
	static string Do(params object[] parts)
	{
		// Each part is either one command or an array of them, so helper-made lists and single
		// strings mix in one call; a part of any other type throws at the cast.
		return Play.Do(parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray());
	}
	static string[] Drag(int button, string from, string to)
	{
		// A frame after the press, the move and the release lets the editor see each as a separate
		// frame; in these tests button 0 moves an element, and button 1 resizes it.
		return new[] { "mousew " + from, "press " + button, "frames 1", "mousew " + to, "frames 1", "release " + button, "frames 1" };
	}
	// The button of a shape, as the Player's Type[i] names it.
	static string Button<T>(string shape, Func<T, string> name) where T : Component
	{
		// Finds the position of the first live T whose name function returns the shape, so Play
		// can address it as Type[i]; a shape not found gives index -1.
		return typeof(T).Name + "[" + Array.FindIndex(UnityEngine.Object.FindObjectsOfType<T>(), b => name(b) == shape) + "]";
	}
	static string Spawn(string shape) { return "call " + Button<SE_ShapeButtonBehaviour>(shape, b => b.meshName) + ".SpawnShape"; }
	static string[] SaveShapeAs(string name)
	{
		// A frame after opening the panel passes before its InputField is set and the shape saved.
		return new[] { "call SE_IngameGUIManager.OpenSavePannel", "frames 1", "set InputField.text " + name, "call SE_SaveMenuManager.SaveShape", "frames 1" };
	}
	static string[] SaveLevelAs(string name)
	{
		return new[] { "call LevelEditorManager.OpenSavePannel", "frames 1", "set InputField.text " + name, "call LE_SaveMenuManager.SaveLevel", "frames 1" };
	}
	static string[] Select(int component)
	{
		// The component list is switched on a frame before the i-th component button's SelectMe is
		// called.
		return new[] { "set SE_IngameGUIManager.componentListToggle.isOn true", "frames 1", "call SE_IngameGUIManager.componentBtnBehaviours[" + component + "].SelectMe" };
	}

	// A fresh scene 2: a 2 x 1 square with a triangle set into its top, saved as House.
	static string HouseSaved()
	{
		// Play.Start(2) loads scene 2 and returns the data folder; eight frames pass before any
		// button is used.
		string data = Play.Start(2);
		Do("frames 8");
		// A button-1 drag of (1, 0) widens the square to 2, and a button-0 drag lifts the triangle
		// to 0.8.
		Do(Spawn("Square"), Spawn("Triangle"), Select(0), Drag(1, "0 0", "1 0"), Select(1), Drag(0, "0 0", "0 0.8"), SaveShapeAs("House"));
		return data;
	}

	/// <summary>
	/// Positions pass through screen coordinates and float math, so they are compared within 0.01
	/// world units.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < .01f, expected + " != " + actual); }
	/// <summary>
	/// Single throws unless exactly one cog has that name.
	/// </summary>
	static Vector3 At(string name) { return UnityEngine.Object.FindObjectsOfType<ObjectiveCog>().Single(o => o.name == name).transform.position; }

	[Fact]
	public void ShapeEditorComposesFromBlocks()
	{
		string data = Play.Start(2);
		Do("frames 8");
		// A touch under the Android platform, then back to the editor platform, must run with no
		// exception in the output.
		Assert.DoesNotContain("Exception", Do("platform Android", "touch 0 Began 640 360", "frames 1", "touch 0 Ended 640 360", "frames 1", "platform WindowsEditor"));
		ShapeEditorManager se = ShapeEditorManager.Instance;
		// Every base block has its thumbnail file under MyShapesThumbnails.
		Assert.All(se.buildingBlocks, m => Assert.True(File.Exists(Path.Combine(data, "MyShapesThumbnails", m.name))));
		Assert.Equal(4, Play.Count<SE_ShapeButtonBehaviour>());
		Assert.Equal(1, se.buildingBlocks.Single(m => m.name == "Circle").bounds.size.x, 3);   // CreateCircle(0.5)
		// Adds three blocks, moves the triangle, resizes and rotates the square, then removes the
		// circle.
		Do(Spawn("Square"), Spawn("Triangle"), Spawn("Circle"), Select(1), Drag(0, "0 0", "0 0.8"), Select(0), Drag(1, "0 0", "1 0.5"),
			"set SE_IngameGUIManager.rotateToggle.isOn true", "mouse 640 360", "press 1", "frames 1", "mouse 652 376", "frames 1", "release 1", "frames 1",
			Select(2), "call ShapeEditorManager.RemoveCurrentElement", "frames 1");
		Assert.Equal(new[] { "Square", "Triangle" }, se.componendBlockIDs.Select(i => se.buildingBlocks[i].name));
		Near(new Vector3(0, .8f, 0), se.shapeComponenets[1].transform.position);
		// A drag of (1, 0.5) turns the unit square's scale into (2, 1.5), while its z scale stays
		// 1.
		Near(new Vector3(2, 1.5f, 1), se.shapeComponenets[0].transform.localScale);
		Assert.Equal(10, se.shapeComponenets[0].transform.eulerAngles.z, 1);
		Assert.Equal(2, Play.Count<SE_ComponentButtonBehaviour>());
		// Clearing the shape and then removing with nothing left must not throw.
		Assert.DoesNotContain("Exception", Do("call ShapeEditorManager.ClearShape", "frames 1", "call ShapeEditorManager.RemoveCurrentElement"));
		Assert.Empty(se.shapeComponenets);
		Assert.Equal(0, Play.Count<SE_ComponentButtonBehaviour>());
	}

	// Overlapping blocks save as their union: two squares, one 0.5 above the other, make one rectangle.
	[Fact]
	public void OverlappingBlocksSaveAsTheirUnion()
	{
		Play.Start(2);
		Do("frames 8");
		Do(Spawn("Square"), Spawn("Square"), Select(1), Drag(0, "0 0", "0 0.5"), SaveShapeAs("Tall"));
		Bounds b = ShapeEditorManager.Instance.buildingBlocks.Last().bounds;
		// Squares centred at 0 and 0.5, each 1 high, span -0.5 to 1, so the centre is at y 0.25
		// and the height is 1.5.
		Near(new Vector3(0, .25f, 0), b.center);
		Near(new Vector3(1, 1.5f, 0), b.size);
		Assert.Single(ShapeEditorManager.Instance.basePolys.Last().Polygons);
	}

	[Fact]
	public void ShapeIsSavedReplacedDeletedAndTheLevelEditorOpens()
	{
		string data = HouseSaved(), file = Path.Combine(data, "MyShapes", "House");
		Assert.True(File.Exists(Path.Combine(data, "MyShapesThumbnails", "House")));
		// The four base shapes plus House give five buttons in both the editor and its save menu.
		Assert.Equal(5, Play.Count<SE_ShapeButtonBehaviour>());
		Assert.Equal(5, Play.Count<SE_SaveMenuShapeButton>());
		byte[] first = File.ReadAllBytes(file);
		// Saving again under House overwrites its file and adds no sixth block.
		Do(Spawn("Plank"), Drag(0, "0 0", "0.5 -0.5"), SaveShapeAs("House"));
		Assert.Equal(5, ShapeEditorManager.Instance.buildingBlocks.Count);
		Assert.NotEqual(first, File.ReadAllBytes(file));
		// Button 4 is House, listed after the four base shapes.
		Do("call SE_IngameGUIManager.OpenSavePannel", "frames 1", "set SE_SaveMenuManager.shapeButtons[4].myToggle.isOn true", "call SE_SaveMenuManager.DeleteShape", "frames 1");
		Assert.False(File.Exists(file));
		Assert.Equal(4, Play.Count<SE_ShapeButtonBehaviour>());
		Assert.Equal(4, Play.Count<SE_SaveMenuShapeButton>());
		// Returning to the level editor loads scene 1 with its menu open.
		Do("call SE_SaveMenuManager.CloseSaveMenu", "call SE_IngameGUIManager.ReturnToLevelEditor", "frames 2");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(GameMenus.MenuLevelEditor, SceneManager.CurrentMenu);
	}

	[Fact]
	public void LevelEditorPlacesPropsSelectsMovesAndPans()
	{
		HouseSaved();
		Do("call SE_IngameGUIManager.ReturnToLevelEditor", "frames 2");
		// The spawned prop becomes the brush, and the drag places it at (0, -3).
		Do("call " + Button<LE_ShapeButtonBehaviour>("House", b => b.meshName) + ".SpawnProp", "frames 1", Drag(0, "0 0", "0 -3"));
		PropBehaviour prop = Play.Live<PropBehaviour>();
		Assert.Same(prop.gameObject, LevelEditorManager.Brush);
		Near(new Vector3(0, -3, -1), prop.transform.position);
		// With multi-select on, clicking Objective 1 at (-3, 1) joins it to the prop, so a drag of
		// (1, 1) moves the prop to (1, -2) and the cog to (-2, 2).
		Do("set LE_InGameGUIManager.multiSelectToggle.isOn true", "clickw -3 1", Drag(0, "-3 1", "-2 2"));
		Near(new Vector3(1, -2, -1), prop.transform.position);
		Near(new Vector3(-2, 2, 0), At("Objective 1"));
		// With multi-select off, this drag moves Objective 1 from (-2, 2) to (-2, 1) and leaves
		// the prop where it was.
		Do("set LE_InGameGUIManager.multiSelectToggle.isOn false", Drag(0, "0 0", "0 -1"));
		Near(new Vector3(1, -2, -1), prop.transform.position);
		Near(new Vector3(-2, 1, 0), At("Objective 1"));
		Vector3 cam = Camera.main.transform.position;
		// In camera mode a touch swipe of 100 pixels to the left and a mouse drag move the camera
		// to a larger x without moving any element.
		Do("set LE_InGameGUIManager.cameraModeToggle.isOn true", "touch 0 Began 640 360", "frames 1", "touch 0 Moved 540 360", "frames 1",
			"touch 0 Ended 540 360", "frames 1", Drag(0, "0 0", "1 1"));
		Assert.Equal(LevelEditorManager.EditMode.Camera, LevelEditorManager.Mode);
		Assert.True(Camera.main.transform.position.x > cam.x);
		Near(new Vector3(-2, 1, 0), At("Objective 1"));
		Do("set LE_InGameGUIManager.moveModeToggle.isOn true");
		Assert.Equal(LevelEditorManager.EditMode.Elements, LevelEditorManager.Mode);
	}

	// The level editor's buttons as the Player wires them: the save menu opens and closes, the other scenes load.
	[Fact]
	public void LevelEditorButtonsOpenTheSaveMenuAndTheOtherScenes()
	{
		Play.Start(1);
		Press("Save/Load");
		Assert.Equal(LevelEditorManager.GUIMode.SaveLoad, LevelEditorManager.Instance.CurrentGUI);
		Press("Close");
		Assert.Equal(LevelEditorManager.GUIMode.InGame, LevelEditorManager.Instance.CurrentGUI);
		Press("Shape editor");
		Do("frames 1");
		Assert.Equal(2, Application.loadedLevel);
		// The level editor is loaded afresh so Main menu is pressed from its scene.
		Play.Start(1);
		Press("Main menu");
		Do("frames 1");
		Assert.Equal(0, Application.loadedLevel);
	}
	/// <summary>
	/// Single throws unless exactly one Button has that name; invoking onClick runs its listeners
	/// as a click would.
	/// </summary>
	static void Press(string label) { UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(b => b.name == label).onClick.Invoke(); }

	[Fact]
	public void LevelsAreSavedListedLoadedAndDeleted()
	{
		string data = Play.Start(1);
		// Alpha is saved with Objective 1 still at (-3, 1); the cog is then dragged by (2, -2) and
		// saved as Beta.
		Do("set LE_InGameGUIManager.multiSelectToggle.isOn true", "clickw -3 1", "set LE_InGameGUIManager.multiSelectToggle.isOn false",
			SaveLevelAs("Alpha"), Drag(0, "0 0", "2 -2"), SaveLevelAs("Beta"), "call LevelEditorManager.OpenSavePannel", "frames 1");
		Assert.DoesNotContain("Exception", Do("call LE_SaveMenuManager.LoadLevel"));   // nothing chosen yet
		Assert.True(File.Exists(Path.Combine(data, "Clevels", "Alpha")) && File.Exists(Path.Combine(data, "LevelThumbnails", "Alpha")));
		LE_LevelButtonBehaviour[] buttons = UnityEngine.Object.FindObjectsOfType<LE_LevelButtonBehaviour>();
		Assert.Equal(new[] { "Alpha", "Beta" }, buttons.Select(b => b.levelText.text));
		Assert.Equal(256, buttons[0].levelGraphic.sprite.texture.width);
		// Loading Alpha puts the cog back at (-3, 1).
		Do("set LE_SaveMenuManager.levelButtons[0].myToggle.isOn true", "call LE_SaveMenuManager.LoadLevel", "frames 1");
		Near(new Vector3(-3, 1, 0), At("Objective 1"));
		Do("call LevelEditorManager.OpenSavePannel", "frames 1", "set LE_SaveMenuManager.levelButtons[1].myToggle.isOn true", "call LE_SaveMenuManager.DeleteLevel");
		// Deleting Beta removes both its level file and its thumbnail, leaving only Alpha's
		// button.
		Assert.False(File.Exists(Path.Combine(data, "Clevels", "Beta")) || File.Exists(Path.Combine(data, "LevelThumbnails", "Beta")));
		Assert.Equal("Alpha", Play.Live<LE_LevelButtonBehaviour>().levelText.text);
		Assert.Equal(1, Play.Count<LE_LevelButtonBehaviour>());
	}

	[Fact]
	public void PersonalListShowsSavedLevelsNewestFirstAndPlaysOne()
	{
		HouseSaved();
		Do("call SE_IngameGUIManager.ReturnToLevelEditor", "frames 2");
		Do("call " + Button<LE_ShapeButtonBehaviour>("House", b => b.meshName) + ".SpawnProp", "frames 1", Drag(0, "0 0", "0 -3"), SaveLevelAs("Alpha"));
		// The pause keeps the two saves apart in time, which the newest-first order relies on.
		Thread.Sleep(20);
		Do(Drag(0, "0 0", "3 0"), SaveLevelAs("Gamma"), "call Application.LoadLevel 0", "frames 2");
		Do("call Th4_UIManager.OpenCommunityMenu", "call Th4_UIManager.OpenPLevels", "frames 3");
		Th4_IGPLevelButtonBehave[] buttons = UnityEngine.Object.FindObjectsOfType<Th4_IGPLevelButtonBehave>();
		Assert.Equal(new[] { "Gamma", "Alpha" }, buttons.Select(b => b.myText.text));
		Assert.All(buttons, b => Assert.Equal(256, b.myImage.sprite.texture.width));
		// Button 1 is Alpha, the older save, whose prop sits at (0, -3).
		Do("call Th4_IGPLevelButtonBehave[1].LoadMe", "frames 1");
		Assert.Equal(GameMenus.None, SceneManager.CurrentMenu);
		Assert.Equal(LevelTypeValue.Personal, SceneManager.LevelType);
		PropBehaviour prop = Assert.Single(UnityEngine.Object.FindObjectsOfType<PropBehaviour>());
		Near(new Vector3(0, -3, -1), prop.transform.position);
		Assert.Equal("7", Do("get PropBehaviour[0].polySet.Polygons[0].Points.Count").Trim());   // an indexed member after Type[i]
		Assert.Equal(2, Play.Count<ObjectiveCog>());
		Assert.NotNull(Play.Live<StartZoneBehaviour>());
		Assert.NotNull(Play.Live<EndZoneBehaviour>());
	}

	// Base shapes can't be deleted, and a shape saved under a base shape's name gets underscores.
	[Fact]
	public void BaseShapesStayAndTheirNamesGetUnderscores()
	{
		string data = Play.Start(2);
		// Saving as Square stores Square_, because a base shape already holds that name; the
		// second save, built from Square_, stores Square__.
		Do("frames 8", Spawn("Square"), SaveShapeAs("Square"));
		Do(Spawn("Square_"), Drag(0, "0 0", "0.5 0.5"), SaveShapeAs("Square"));
		Assert.Equal(new[] { "Circle", "Square", "Triangle", "Plank", "Square_", "Square__" }, ShapeEditorManager.Instance.buildingBlocks.Select(m => m.name));
		// Neither the chosen base Square, deleted from the save menu, nor Circle, deleted by name,
		// leaves the list or loses its file.
		Do("call SE_IngameGUIManager.OpenSavePannel", "frames 1", "set SE_SaveMenuManager.shapeButtons[1].myToggle.isOn true", "call SE_SaveMenuManager.DeleteShape",
			"set ShapeEditorManager.shapeName Circle", "call ShapeEditorManager.DeleteShape");
		Assert.Equal(6, ShapeEditorManager.Instance.buildingBlocks.Count);
		Assert.True(File.Exists(Path.Combine(data, "MyShapes", "Square")) && File.Exists(Path.Combine(data, "MyShapes", "Circle")));
	}

	// When the list shrinks the last button goes back to the pool; the next level reuses it in its place.
	[Fact]
	public void LevelSaveMenuReusesButtonsWhenTheListShrinks()
	{
		string data = Play.Start(1);
		Do(SaveLevelAs("A"), SaveLevelAs("B"), SaveLevelAs("C"), SaveLevelAs("D"), "call LevelEditorManager.OpenSavePannel", "frames 1");
		// D's button, the fourth, is kept so the test can watch it being hidden and reused.
		LE_LevelButtonBehaviour last = UnityEngine.Object.FindObjectsOfType<LE_LevelButtonBehaviour>()[3];
		Vector3 place = last.transform.position;
		Do("set LE_SaveMenuManager.levelButtons[3].myToggle.isOn true", "call LE_SaveMenuManager.DeleteLevel");
		Assert.False(last.gameObject.activeSelf);
		// E, saved after D is deleted, reappears on that same button at the same place.
		Do("set InputField.text E", "call LE_SaveMenuManager.SaveLevel", "call LevelEditorManager.OpenSavePannel", "frames 1");
		Assert.True(last.gameObject.activeSelf);
		Assert.Equal("E", last.levelText.text);
		Assert.Equal(place, last.transform.position);
		Do("call LE_SaveMenuManager.DeleteLevel");   // D was deleted; E, now on its button, was not chosen
		Assert.True(File.Exists(Path.Combine(data, "Clevels", "E")));
	}

	// On a fresh data folder the personal list opens empty.
	[Fact]
	public void PersonalListOnAFreshStartIsEmpty()
	{
		Play.Start();
		// Opening the personal list with no saved levels must not throw, and it shows no buttons.
		Assert.DoesNotContain("Exception", Do("call Th4_UIManager.OpenCommunityMenu", "call Th4_UIManager.OpenPLevels", "frames 3"));
		Assert.Equal(0, Play.Count<Th4_IGPLevelButtonBehave>());
	}

	// A level whose thumbnail file is missing is listed with a blank one, and so are the rest.
	[Fact]
	public void PersonalListShowsALevelWithoutItsThumbnail()
	{
		string data = Play.Start(1);
		Do("frames 2", "call LevelEditorManager.SaveLevelAs Alpha", "call LevelEditorManager.SaveLevelAs Beta");
		// Only Beta's thumbnail is removed; both rows must still appear without an exception.
		File.Delete(Path.Combine(data, "LevelThumbnails", "Beta"));
		Assert.DoesNotContain("Exception", Do("scene 0", "frames 2", "call Th4_UIManager.OpenCommunityMenu", "call Th4_UIManager.OpenPLevels", "frames 3"));
		Assert.Equal(2, Play.Count<Th4_IGPLevelButtonBehave>());
	}
}

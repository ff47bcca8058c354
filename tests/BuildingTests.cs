/*
 * Drives a played session of scene 0 with text commands passed to Play.Do, then checks the
 * resulting state through SceneManager's static lists and live components. Each test starts with
 * Level, which starts play and picks a campaign level. The tool constants and Two build command
 * lines, and Do splits every multi-line string into single commands before handing them on. Click
 * turns a sprite's world centre into screen coordinates through GUIManager's camera, and Near and
 * At compare positions on x and y within 0.01 units.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static System.FormattableString;

// Jobs 4-11: building a contraption in scene 0, then the overlap rules and the contraption stream.
public class BuildingTests
{
	// Campaign level 1 (0) in build mode: start zone x -5..5, y -3..3; objective wheels at (-3,1), (3,1).
	static void Level(int id = 0)
	{
		// Play must be started before any command is sent; the level id is set last, in the same
		// batch as the menu calls.
		Play.Start();
		Play.Do("call Th4_UIManager.OpenCampaignMenu", "call CampaignButtonBehaviour.PlayLevel", "set SceneManager.CurrentLevelID " + id);
	}
	/// <summary>
	/// These are plain command lines, so a test can chain them with pointer lines in one Do call,
	/// in the order the actions should happen.
	/// </summary>
	const string WheelTool = "set InGameUIManager.wheelsToggle.isOn true", BeamTool = "set InGameUIManager.beamToggle.isOn true",
		MoveTool = "set InGameUIManager.placementToggle.isOn true", NextWheel = "call InGameUIManager.IncrementSelectedWheel 1", OtherBeam = "call InGameUIManager.SwitchSelectedBeam";
	// Two clicks: the first picks (a wheel brush, a beam's end), the pointer moves, the second places.
	static string Two(double x1, double y1, double x2, double y2) { return Invariant($"clickw {x1} {y1}\nmousew {x2} {y2}\nframes 1\nclickw {x2} {y2}"); }
	/// <summary>
	/// Flattening on '\n' lets a Two(...) string, which holds four commands, sit next to one-line
	/// commands in the same call.
	/// </summary>
	static void Do(params string[] lines) { Play.Do(lines.SelectMany(l => l.Split('\n')).ToArray()); }
	// A click (or pointer move) on a GUIManager sprite, through its camera.
	static string Click(Renderer r, string how = "click")
	{
		// Invariant keeps a decimal point in the fractional pixel coordinates that
		// WorldToScreenPoint returns.
		Vector3 p = Play.Live<GUIManager>().GetComponent<Camera>().WorldToScreenPoint(r.bounds.center);
		return Invariant($"{how} {p.x} {p.y}");
	}
	/// <summary>
	/// Reads the private dropDownItems field by reflection on each call, so an assertion sees its
	/// value at that moment. If the field is renamed, GetField returns null and this line throws.
	/// </summary>
	static List<GameObject> DropDown() { return (List<GameObject>)typeof(GUIManager).GetField("dropDownItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Play.Live<GUIManager>()); }
	/// <summary>
	/// Climbs three parents from the icon to the renderer that takes the click, so these tests
	/// depend on that exact nesting.
	/// </summary>
	static Renderer Button(SpriteRenderer icon) { return icon.transform.parent.parent.parent.GetComponent<Renderer>(); }
	static List<WheelBehaviour> Wheels { get { return SceneManager.Wheels; } }
	static List<HingeBehaviour> Beams { get { return SceneManager.Beams; } }
	/// <summary>
	/// The sprite is compared by reference, so an equal-looking copy of the sprite fails the check.
	/// </summary>
	static void Chosen(ToolType tool, Sprite icon, Sprite shown) { Assert.Equal(tool, SceneManager.SelectedTool); Assert.Same(icon, shown); }
	/// <summary>
	/// The Vector3 converts to a Vector2 and drops z, so only x and y count.
	/// </summary>
	static bool Near(Vector3 a, double x, double y) { return Vector2.Distance(a, new Vector2((float)x, (float)y)) < .01f; }
	static void At(Component c, double x, double y) { Assert.True(Near(c.transform.position, x, y)); }

	[Fact]
	public void ToolsAreChosenByTogglesSwitchesButtonsAndDropDowns()
	{
		Level();
		ThemeContainer th = SceneManager.Theme;
		var igm = Play.Live<InGameUIManager>();
		// From the starting Wheel1, one step gives Wheel2, whose sprite is index 1 of the theme's
		// wheelSprites.
		Do(WheelTool, NextWheel);
		Chosen(ToolType.Wheel2, th.wheelSprites[1], igm.wheelImages[0].sprite);
		Do(BeamTool, OtherBeam);
		Chosen(ToolType.WaterBeam, th.waterBeamUISprite, igm.beamImages[0].sprite);
		Do(MoveTool, "call InGameUIManager.SwitchSelectedPlacementTool");
		Chosen(ToolType.Delete, th.deleteUISprite, igm.placementImages[0].sprite);
		Do("set InGameUIManager.camModeToggle.isOn true");
		Assert.Equal(ToolType.CameraOps, SceneManager.SelectedTool);

		// GUIManager: a click selects a tool button, one more opens its drop-down, an item picks the kind
		var gm = Play.Live<GUIManager>();
		Do(Click(Button(gm.wheelIconRenderer)));
		// The first click selects the button's own kind, Wheel1, even though Wheel2 was chosen
		// through the toggles above. It marks the selection by giving the button's parent sprite
		// selectedToolBackground.
		Chosen(ToolType.Wheel1, gm.selectedToolBackground, gm.wheelIconRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite);
		Do(Click(Button(gm.wheelIconRenderer)));
		Do(Click(DropDown()[0].GetComponent<Renderer>()));
		Chosen(ToolType.Wheel2, th.wheelSprites[1], gm.wheelIconRenderer.sprite);
		// Picking an item closes the drop-down and empties its list.
		Assert.Empty(DropDown());
		// a long press opens it too: released on the item, then a click picks it
		Do(Click(Button(gm.beamIconRenderer), "mouse"), "press 0", "wait 0.6");
		Assert.Equal(ToolType.WaterBeam, SceneManager.SelectedTool);
		Renderer item = Assert.Single(DropDown()).GetComponent<Renderer>();
		Do(Click(item, "mouse"), "frames 1", "release 0", "frames 1", Click(item));
		Chosen(ToolType.SolidBeam, gm.solidBeamSprite, gm.beamIconRenderer.sprite);
		// A pick made in GUIManager also repaints InGameUIManager's beam image, so both UIs show
		// the same kind.
		Assert.Same(th.solidBeamUISprite, igm.beamImages[0].sprite);
		// The first click selects the positioning button and the second opens its drop-down.
		Do(Click(Button(gm.positioningIconRenderer)), Click(Button(gm.positioningIconRenderer)));
		Do(Click(DropDown()[0].GetComponent<Renderer>()));
		Chosen(ToolType.Delete, gm.deleteSprite, gm.positioningIconRenderer.sprite);
		// The button is already selected, so one click opens the drop-down, whose first item is
		// now Move.
		Do(Click(Button(gm.positioningIconRenderer)));
		Do(Click(DropDown()[0].GetComponent<Renderer>()));
		Chosen(ToolType.Move, gm.moveSprite, gm.positioningIconRenderer.sprite);
	}

	[Fact]
	public void EachWheelKindIsPlacedAndOneOverAnotherPieceIsRefused()
	{
		Level();
		// The first click picks the wheel brush. After the pointer moves and one frame passes, the
		// brush sits under the pointer.
		Do(WheelTool, "clickw -1 -1", "mousew 0 -1.5", "frames 1");
		At(SceneManager.Instance.toolBrush.transform, 0, -1.5);
		// The wheel choice steps after each placement, so Wheel1 lands at (0,-1.5), Wheel2 at
		// (2,-1.5) and Wheel3 at (-2,-1.5).
		Do("clickw 0 -1.5", NextWheel, Two(2, -1.5, 2, -1.5), NextWheel, Two(-2, -1.5, -2, -1.5));
		Do(Two(.5, -1.2, .5, -1.2), Two(-3, .5, -3, .5));   // over a wheel, over an objective
		// The two refused placements add nothing, so the list holds exactly the three wheels, in
		// the order they were placed.
		Assert.Equal(new[] { ToolType.Wheel1, ToolType.Wheel2, ToolType.Wheel3 }, Wheels.Select(w => w.type).ToArray());
		At(Wheels[1], 2, -1.5);
		// on a touch device one touch picks, drags and places (the pointer follows touch 0)
		Do("platform Android", "touch 0 Began 640 250", "frames 1", "touch 0 Moved 740 300", "frames 1", "touch 0 Ended 740 300", "frames 1");
		// The camera test's numbers give 2 × 11.25 / 720 = 0.03125 units per pixel. The end point
		// (740,300) is 100 px right of and 60 px below the centre (640,360), which gives
		// (3.125,-1.875) with the camera at the origin.
		At(Wheels[3], 3.125, -1.875);
	}

	[Fact]
	public void BeamsJoinWheelsAndEmptySpaceButNotAcrossAnObjective()
	{
		Level();
		// A step of 2 from Wheel1 gives Wheel3, which the water-beam sprite check below needs.
		Do(WheelTool, Two(0, -1.5, 0, -1.5), "call InGameUIManager.IncrementSelectedWheel 2", Two(-2, -1.5, -2, -1.5));
		Do(BeamTool, "clickw 0 -1.5", "mousew 3 -2", "frames 1");
		At(Beams[0].rightAnchor, 3, -2);   // it stretches to the pointer
		// Clicking on empty space at (4,-2.5) ends the first beam there. The water beam is then
		// drawn from the Wheel3 at (-2,-1.5) to the Wheel1 at (0,-1.5).
		Do("clickw 4 -2.5", OtherBeam, Two(-2, -1.5, 0, -1.5));
		// A beam end on empty space leaves that hinge's connectedBody null, while its anchor stays
		// where it was clicked.
		Assert.True(Beams[0].leftHinge.connectedBody == Wheels[0].rigidbody2D && Beams[0].rightHinge.connectedBody == null);
		At(Beams[0].rightAnchor, 4, -2.5);
		// water beam Wheel3 -> Wheel1: the lower kind goes left; sprite code 2 (kinds differ, left is Wheel1)
		Assert.Same(Wheels[0].rigidbody2D, Beams[1].leftHinge.connectedBody);
		Assert.Same(SceneManager.Theme.waterBeamSprites[2], Beams[1].spriteHolder.sprite);
		// This beam from (1.5,1) to (4.5,1) would pass over the objective wheel at (3,1), so it is
		// refused and the count stays at 2.
		Do(OtherBeam, Two(1.5, 1, 4.5, 1));
		Assert.Equal(2, Beams.Count);
		// by touch: the left end set, then a touch begun and ended outside the start zone places nothing
		Do("platform Android", "touch 0 Began 640 300", "frames 1", "touch 0 Ended 640 300", "frames 1");
		// At 0.03125 units per pixel, x = 1000 lies 360 px, or 11.25 units, right of the centre,
		// past the start zone's limit of 5. Play.Do returns the log, which is checked for an
		// exception.
		Assert.DoesNotContain("Exception", Play.Do("touch 0 Began 1000 300", "frames 1", "touch 0 Ended 1000 300", "frames 1"));
		Assert.Equal(2, Beams.Count);
	}

	[Fact]
	public void WheelMovesWithItsBeamAndBeamEndMovesToAnotherWheel()
	{
		Level();
		// Three Wheel1s go to (0,-1.5), (2,-1.5) and (4,-1). The last one is off the beam's later
		// end point, so that end must move onto it.
		Do(WheelTool, Two(0, -1.5, 0, -1.5), Two(2, -1.5, 2, -1.5), Two(4, -1, 4, -1));
		Do(BeamTool, Two(0, -1.5, 2, -1.5), Two(2, -1.5, 4, -2.5));
		// In move mode, a click on the wheel at (0,-1.5) picks it up and the pointer drags it.
		Do(MoveTool, "clickw 0 -1.5", "mousew -1 0", "frames 1");
		At(Beams[0].leftAnchor, -1, 0);   // the beam follows while it moves
		// The first click drops the wheel. The second picks the second beam's free end at
		// (4,-2.5), which then follows the pointer.
		Do("clickw -1 0", "clickw 4 -2.5", "mousew 3.8 -1.2", "frames 1");
		At(Beams[1].rightAnchor, 3.8, -1.2);
		// Dropping the end on the wheel at (4,-1) joins it there, which the hinge and
		// FullyConnected checks below confirm.
		Do("clickw 4 -1");
		At(Wheels[0], -1, 0);
		At(Beams[0].leftAnchor, -1, 0);
		Assert.Same(Wheels[2].rigidbody2D, Beams[1].rightHinge.connectedBody);
		Assert.Equal(BeamState.FullyConnected, Beams[1].ConnectionState);
		// by touch, a touch on empty space selects nothing
		Assert.DoesNotContain("Exception", Play.Do("platform Android", "touch 0 Began 500 300", "frames 1", "touch 0 Ended 500 300", "frames 1"));
	}

	[Fact]
	public void DeleteTakesAWheelWithItsBeamsButNoObjective()
	{
		Level();
		Do(WheelTool, Two(0, -1.5, 0, -1.5), Two(2, -1.5, 2, -1.5), BeamTool, Two(0, -1.5, 2, -1.5));
		// Switching the placement tool once gives Delete, as the first test shows. The click on
		// the objective at (3,1) removes nothing, and the click on (2,-1.5) removes that wheel and
		// the beam joined to it.
		Do(MoveTool, "call InGameUIManager.SwitchSelectedPlacementTool", "clickw 3 1", "clickw 2 -1.5");
		Assert.Equal(2, SceneManager.Objectives.Count);
		Assert.Single(Wheels);
		Assert.Empty(Beams);
	}

	[Fact]
	public void UndoAndRedoThroughGUIManagerIcons()
	{
		Level();
		var gm = Play.Live<GUIManager>();
		Do(WheelTool, Two(0, -1.5, 0, -1.5), Two(2, -1.5, 2, -1.5));
		Assert.False(gm.redoIcon.gameObject.activeSelf);
		// Each undo removes one placed wheel, and the redo icon appears once there is something to
		// redo.
		Do(Click(gm.undoIcon), Click(gm.undoIcon));
		Assert.True(Wheels.Count == 0 && gm.redoIcon.gameObject.activeSelf);
		Do(Click(gm.redoIcon));
		Assert.True(Wheels.Count == 1 && gm.redoIcon.gameObject.activeSelf);
		Do(Click(gm.redoIcon));
		Assert.True(Wheels.Count == 2 && !gm.redoIcon.gameObject.activeSelf);
		Do(Click(gm.undoIcon), Two(-2, -1.5, -2, -1.5));   // a new step clears what was to redo
		Assert.False(gm.redoIcon.gameObject.activeSelf);
		// The new wheel takes index 1, which shows that the undone second wheel did not come back.
		At(Wheels[1], -2, -1.5);
	}

	[Fact]
	public void PlayRunsUntilAllRestsThenRestoresTheContraption()
	{
		Level();
		// Turning the build-mode toggle off starts play with the contraption of two wheels joined
		// by one beam.
		Do(WheelTool, Two(0, -1.5, 0, -1.5), Two(2, -1.5, 2, -1.5), BeamTool, Two(0, -1.5, 2, -1.5), "set InGameUIManager.buildModeToggle.isOn false");
		Assert.False(SceneManager.BuildMode);
		Assert.Equal(new Vector2(0, -9.8f), Physics2D.gravity);
		Assert.True(Everyplay.IsRecording());
		// The sum is 3 + 34 + 18 + 19 = 74. The save test below adds a third wheel and two more
		// beams to the same formula.
		Assert.Equal(3 + 2 * 17 + 2 * 9 + 19, SceneManager.Instance.stream.Length);   // 2 objectives, 2 wheels, 1 beam
		// The wheel is moved far away while playing, so that the later check shows that build mode
		// puts it back at (0,-1.5).
		Wheels[0].transform.position = new Vector3(0, -8, 0);
		// Play is still running after 2.9 s and has ended by 3.1 s, once the 0.2 s wait below has
		// passed.
		Do("wait 2.9");
		Assert.False(SceneManager.BuildMode);
		Do("wait 0.2");   // the bodies rest: back to build mode
		Assert.True(SceneManager.BuildMode && !Everyplay.IsRecording());
		Assert.Equal(Vector2.zero, Physics2D.gravity);
		At(Wheels[0], 0, -1.5);
		Assert.Same(Wheels[1].rigidbody2D, Beams[0].rightHinge.connectedBody);
		// The log text of the get command is trimmed before it is compared.
		Assert.Equal("1", Play.Do("get AdManager.current").Trim());   // an ad turn
		// GUIManager's play button; with recording off the recorder stays off
		var gm = Play.Live<GUIManager>();
		// The click goes to the renderer on the play icon's parent.
		Do("set InGameUIManager.recToggle.isOn false", Click(gm.buildModeIconRenderer.transform.parent.GetComponent<Renderer>()));
		Assert.False(SceneManager.BuildMode || Everyplay.IsRecording());
		// While playing, the play button shows stopSprite.
		Assert.Same(gm.stopSprite, gm.buildModeIconRenderer.sprite);
	}

	[Fact]
	public void CameraZoomsWithRightButtonAndPansAndPinchesWithTouches()
	{
		Level();
		Camera cam = Camera.main;
		// Button 1 is pressed at (740,360) and released 128 px further right. The expected size is
		// the start size 11.25 divided by 1.2, which is 9.375.
		Do("mouse 740 360", "press 1", "frames 1", "mouse 868 360", "frames 1", "release 1", "frames 1");
		Assert.Equal(11.25f / 1.2f, cam.orthographicSize, 3);   // dragged 128 px of 1280
		Vector3 at = cam.transform.position;
		Do("platform Android", "touch 0 Began 640 360", "frames 1", "touch 0 Moved 700 400", "frames 1", "touch 0 Ended 700 400", "frames 1");
		// At size 9.375 on a 720-pixel-high screen, one pixel is 2 × 9.375 / 720 ≈ 0.026 units.
		float unit = 2 * cam.orthographicSize / 720;
		// The touch moved 60 px right and 40 px up, and the camera moves the opposite way by the
		// same world distance.
		At(cam, at.x - 60 * unit, at.y - 40 * unit);
		at = cam.transform.position;
		// The two touches start 80 px apart and end 160 px apart around the same midpoint (640).
		// The size therefore halves, from 11.25/1.2 to 11.25/2.4, and the camera does not move.
		Do("touch 0 Began 600 360", "touch 1 Began 680 360", "frames 1", "touch 0 Moved 560 360", "touch 1 Moved 720 360", "frames 1",
			"touch 0 Ended 560 360", "touch 1 Ended 720 360", "frames 1");
		Assert.Equal(11.25f / 2.4f, cam.orthographicSize, 3);
		At(cam, at.x, at.y);
	}

	[Fact]
	public void OverlapRules()
	{
		Level(2);   // a 0.6 x 1.6 box prop at (0,1.2); objectives at (0,-1.5) round, (3.5,1.5) square
		Do(WheelTool, Two(-3, -2, -3, -2), Two(-1.5, -2, -1.5, -2));
		WheelBehaviour a = Wheels[0], b = Wheels[1];
		// The wheel centres are 1.5 apart on x, which is clear of each other, and a wheel never
		// counts as overlapping itself.
		Assert.False(a.OverlapsWheel(b) || a.OverlapsWheel(a));
		b.transform.position = new Vector3(-2.1f, -2, 0);
		// With the centres now 0.9 apart, the wheels overlap.
		Assert.True(a.OverlapsWheel(b));

		// Two solid beams run across at y = -2.8 and y = 2.9, and a water beam runs up x = 2 from
		// y = -2 to y = 2.
		Do(BeamTool, Two(-4.5, -2.8, 4.5, -2.8), Two(-4.5, 2.9, 4.5, 2.9), OtherBeam, Two(2, -2, 2, 2));
		HingeBehaviour solid = Beams[0], solid2 = Beams[1], water = Beams[2];
		// The wheel at (-3,-2) is 0.8 above the lower beam, too far to touch it.
		Assert.False(a.OverlapsBeam(solid));
		a.transform.position = new Vector3(-3, -2.3f, 0);   // 0.5 off the beam: within radius + half its width
		Assert.True(a.OverlapsBeam(solid) && solid.OverlapsWheel(a));
		a.transform.position = new Vector3(2, 0, 0);
		// A wheel on the water beam's own line at (2,0) still gives no overlap with the water
		// beam.
		Assert.False(water.OverlapsWheel(a));

		Assert.False(solid.OverlapsBeam(solid2));
		// A null body with ToolType.None puts the left end at the given point without joining it
		// to anything.
		solid2.ConnectLeftHinge(null, new Vector2(0, -2.9f), ToolType.None);   // now across the first one
		// The water beam now spans y = -3.5 to y = 2 and crosses the lower beam's line at y =
		// -2.8, yet the assertion below finds no overlap either way.
		water.ConnectLeftHinge(null, new Vector2(2, -3.5f), ToolType.None);
		Assert.True(solid.OverlapsBeam(solid2) && solid2.OverlapsBeam(solid));
		Assert.False(solid.OverlapsBeam(water) || water.OverlapsBeam(solid));

		PropBehaviour box = SceneManager.Props.First(p => Near(p.transform.position, 0, 1.2));
		ObjectiveCog round = SceneManager.Objectives[1], square = SceneManager.Objectives[2];
		Assert.False(round.OverlapsProp(box) || square.OverlapsProp(box));
		round.transform.position = new Vector3(0, -.2f, 0);   // 0.6 below the box: within its radius
		// The box's half width is 0.3, so a square centred 0.8 to the right reaches into the box
		// when the square's half width is over 0.5.
		square.transform.position = new Vector3(.8f, 1.2f, 0);   // its edge crosses the box's
		Assert.True(round.OverlapsProp(box) && square.OverlapsProp(box));

		// squares of widths w and 2w overlap, from either side, while their centres are under 1.5w apart on each axis
		ObjectiveCog big = ObjectPoolManager.CreatePooled(SceneManager.ToolPrefabs[(int)ToolType.ObjectiveRect], Vector3.zero, Quaternion.identity).GetComponent<ObjectiveCog>();
		big.transform.localScale = new Vector3(2, 2, 1);
		float w = square.renderer.bounds.size.x;
		// The half widths add up to w/2 + w = 1.5w. Offsets of 1.25w on x and w on y are both
		// below that, so the squares overlap.
		big.transform.position = square.transform.position + new Vector3(1.25f * w, w, 0);
		Assert.True(square.OverlapsObjective(big) && big.OverlapsObjective(square));
		// An offset of 1.75w on x is beyond 1.5w, so the squares are apart even with no offset on
		// y.
		big.transform.position = square.transform.position + new Vector3(1.75f * w, 0, 0);
		Assert.False(square.OverlapsObjective(big) || big.OverlapsObjective(square));
	}

	[Fact]
	public void ContraptionWithBeamsBetweenWheelsSavesAndLoadsBack()
	{
		Level();
		// The wheel choice steps after each wheel, giving Wheel1 at (0,-1.5), Wheel2 at (2,-1.5)
		// and Wheel3 at (-2,-1.5).
		Do(WheelTool, Two(0, -1.5, 0, -1.5), NextWheel, Two(2, -1.5, 2, -1.5), NextWheel, Two(-2, -1.5, -2, -1.5));
		Do(BeamTool, Two(0, -1.5, 2, -1.5), Two(2, -1.5, 4, -2.5), OtherBeam, Two(-2, -1.5, 0, -1.5));
		Sprite water = Beams[2].spriteHolder.sprite;
		SceneManager sm = SceneManager.Instance;
		sm.SaveContraption();
		// Three wheels and three beams give 3 + 34 + 27 + 57 = 121.
		Assert.Equal(3 + 2 * 17 + 3 * 9 + 3 * 19, sm.stream.Length);
		// Clearing first shows that the wheels checked below come from the loaded stream and are
		// not the ones left in the scene.
		sm.ClearCogs();
		Assert.Empty(Wheels);
		sm.LoadContraption();

		Assert.Equal(new[] { ToolType.Wheel1, ToolType.Wheel2, ToolType.Wheel3 }, Wheels.Select(w => w.type).ToArray());
		At(Wheels[2], -2, -1.5);
		HingeBehaviour toEmpty = Beams.Single(h => h.rightHinge.connectedBody == null);
		Assert.Same(Wheels[1].rigidbody2D, toEmpty.leftHinge.connectedBody);
		At(toEmpty.rightAnchor, 4, -2.5);
		// The beams are found by what they connect to, so the test does not depend on the order in
		// which they load.
		HingeBehaviour w = Beams.Single(h => h.type == ToolType.WaterBeam), s = Beams.Single(h => h.type == ToolType.SolidBeam && h != toEmpty);
		// The water beam's lower kind, Wheel1 (Wheels[0]), is on the left, as when it was built.
		Assert.True(w.leftHinge.connectedBody == Wheels[0].rigidbody2D && w.rightHinge.connectedBody == Wheels[2].rigidbody2D);
		Assert.True(s.leftHinge.connectedBody == Wheels[0].rigidbody2D && s.rightHinge.connectedBody == Wheels[1].rigidbody2D);
		// The loaded water beam shows the same sprite object as before saving.
		Assert.Same(water, w.spriteHolder.sprite);
	}
}

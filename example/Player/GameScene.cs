// Scene 0, the game: the world and SceneManager with the campaign levels, AdManager, the Th4 menus
// (Th4_UIManager, InGameUIManager, campaign buttons, level lists), the older aGUI screens in front
// of their own GUI camera (GUIManager, ProgressMenu, OptionsSideMenu, PublishPannel,
// LevelGUIManager), UIManager, and MainGameManager last, whose Start restores the saved game.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Every menu is built inactive and wired, then activated in groups, so each component wakes
	/// with its references already assigned.
	/// </summary>
	static void GameScene()
	{
		// The campaign level array is built once and shared: GameWorld gets the levels, and
		// CampaignMenu gets their count for its buttons.
		LevelContainer[] levels = CampaignLevels();
		SceneManager sm = GameWorld(levels);
		ThemeContainer th = SceneManager.Theme;

		// The AdManager is configured while inactive and activated only after all its ids are set.
		GameObject ads = Off("AdManager");
		var ad = ads.AddComponent<AdManager>();
		ad.isEnabled = true;
		ad.adMobBannerId = "admob-banner";
		ad.adMobIntersId = "admob-interstitial";
		ad.vungleId = "vungle";
		ad.adColonyId = "adcolony";
		ad.adColonyZoneId = "adcolony-zone";
		ad.applifierZoneId = "applifier";
		ads.SetActive(true);

		// Made first (inactive) so that the menus' buttons can be wired to it; it wakes after them.
		GameObject th4Object = Off("Th4_UIManager");
		// The particle and logo cameras are made inactive (the false argument). The highlighted
		// text colour is taken from the theme.
		var th4 = th4Object.AddComponent<Th4_UIManager>();
		th4.particleCam = Cam("ParticleCamera", 5, 0, false);
		th4.logoCam = Cam("LogoCamera", 5, 0, false);
		th4.textColor = Color.black;
		th4.highlightedTextColor = th.selectedUIColor;

		// Each menu builder adds its inactive root here. They are all activated in one pass before
		// th4Object, so the menus wake before Th4_UIManager.
		var canvases = new List<GameObject>();
		th4.ingameUIManager = InGameMenu(th4, sm, th, canvases);
		MainMenu(th4, canvases);
		CampaignMenu(th4, levels.Length, canvases);
		ProgressScreen(th4, canvases);
		CommunityMenu(th4, canvases);
		th4.pLevelPanel = PersonalLevelList(th4, canvases);
		th4.cLevelPanel = CommunityLevelList(th4, canvases);
		foreach (GameObject c in canvases) c.SetActive(true);
		th4Object.SetActive(true);

		// The aGUI screens, UIManager and MainGameManager come after the Th4 menus.
		// MainGameManager is added last, so every other manager already exists when it starts.
		OldGui(th);
		Go("UIManager").AddComponent<UIManager>();
		Go("MainGameManager").AddComponent<MainGameManager>();
	}

	// ---- Th4 menus (uGUI)
	static InGameUIManager InGameMenu(Th4_UIManager th4, SceneManager sm, ThemeContainer th, List<GameObject> canvases)
	{
		RectTransform root = UiOff("InGameCanvas");
		canvases.Add(root.gameObject);
		// CanvasOn's return value is what Th4_UIManager keeps for this menu; each builder below
		// stores its own canvas the same way.
		th4.ingameMenuCanvas = CanvasOn(root, false);
		var igm = root.gameObject.AddComponent<InGameUIManager>();
		var tools = root.gameObject.AddComponent<ToggleGroup>();

		// The four tool toggles share one group, so exactly one tool is active, and camera mode
		// starts on. Their x positions step by .08 with a width of .07: camera .30–.37, wheels
		// .38–.45, beam .46–.53, placement .54–.61.
		igm.camModeToggle = ToolToggle(root, "CameraToggle", .30f, true, tools);
		igm.wheelsToggle = ToolToggle(root, "WheelsToggle", .38f, false, tools);
		igm.beamToggle = ToolToggle(root, "BeamToggle", .46f, false, tools);
		igm.placementToggle = ToolToggle(root, "PlacementToggle", .54f, false, tools);
		Wire(igm.camModeToggle.onValueChanged, igm, "CameraToggleValueChanged");
		Wire(igm.wheelsToggle.onValueChanged, igm, "WheelToggleValueChanged");
		Wire(igm.beamToggle.onValueChanged, igm, "BeamToggleValueChanged");
		Wire(igm.placementToggle.onValueChanged, igm, "PlacementToggleValueChanged");
		// The camera and placement toggles each get a ThreeStateButtonAnimatorInterface. Its
		// private myAnimator field is set by name to the Animator that ToolToggle added, so this
		// must run after ToolToggle.
		foreach (Toggle t in new[] { igm.camModeToggle, igm.placementToggle })
		{
			var three = t.gameObject.AddComponent<ThreeStateButtonAnimatorInterface>();
			Field(three, "myAnimator", t.GetComponent<Animator>());
			Wire(t.onValueChanged, three, "ToggleValueChanged");
		}
		// The wheel and beam toggles open a drop-down. HandleValueChange is wired with the Dynamic
		// option.
		foreach (Toggle t in new[] { igm.wheelsToggle, igm.beamToggle })
			Wire(t.onValueChanged, t.gameObject.AddComponent<ToggleDropdownBehaviour>(), "HandleValueChange", Dynamic);

		// Each tool toggle shows the selected tool; its drop-down items the others.
		igm.wheelImages = new[]
		{
			Img(igm.wheelsToggle.transform, "Icon", .1f, .1f, .9f, .9f),
			Btn(root, "NextWheel", .38f, .80f, .45f, .89f, igm, "IncrementSelectedWheel", 1).image,
			Btn(root, "WheelAfterNext", .38f, .70f, .45f, .79f, igm, "IncrementSelectedWheel", 2).image,
		};
		// In each image array, element 0 is the icon on the tool toggle and the rest are drop-down
		// buttons above it. The wheel buttons pass 1 and 2 to IncrementSelectedWheel, so they
		// select the wheel one and two steps ahead.
		igm.beamImages = new[] { Img(igm.beamToggle.transform, "Icon", .1f, .1f, .9f, .9f), Btn(root, "OtherBeam", .46f, .80f, .53f, .89f, igm, "SwitchSelectedBeam").image };
		igm.placementImages = new[] { Img(igm.placementToggle.transform, "Icon", .1f, .1f, .9f, .9f), Btn(root, "OtherPlacement", .54f, .80f, .61f, .89f, igm, "SwitchSelectedPlacementTool").image };

		// The build/play toggle sits in the bottom-left corner and starts on. Its PlayImage shows
		// the theme's play sprite.
		igm.buildModeToggle = Tog(root, "BuildModeToggle", 0, 0, .08f, .12f, true);
		igm.buildModeToggle.gameObject.AddComponent<Animator>();
		Wire(igm.buildModeToggle.onValueChanged, igm, "BuildModeToggleValueChanged");
		igm.playImage = Img(igm.buildModeToggle.transform, "PlayImage", .1f, .1f, .9f, .9f);
		igm.playImage.sprite = th.playUISprite;

		// The in-game setting toggles pass fromMain = false. The main menu's copies of the same
		// toggles pass true, so th4's handlers get a flag saying which copy fired.
		igm.recToggle = SettingToggle(root, "RecordingToggle", .76f, th4, "ToggleRecording", false);
		igm.soundToggle = SettingToggle(root, "SoundToggle", .84f, th4, "ToggleSound", false);
		igm.musicToggle = SettingToggle(root, "MusicToggle", .92f, th4, "ToggleMusic", false);

		Btn(root, "Levels", 0, .9f, .08f, 1, th4, "OpenContextualLevelsList");
		// Undo and Redo call the SceneManager directly, not th4.
		Btn(root, "Undo", .64f, .9f, .70f, 1, sm, "Undo");
		Btn(root, "Redo", .70f, .9f, .76f, 1, sm, "Redo");
		// Replay and Share pass false here, while the progress screen passes true to the same
		// methods.
		Btn(root, "Replay", .80f, .9f, .86f, 1, th4, "EveryplayReplay", false);
		Btn(root, "Share", .86f, .9f, .92f, 1, th4, "EveryplayShare", false);
		Btn(root, "WatchMore", .92f, .9f, 1, 1, th4, "EveryplayWatchMore");
		return igm;
	}
	/// <summary>
	/// This is a toggle in the top strip (y .9–1), .07 wide at x, with an Animator that the
	/// three-state interface later looks up.
	/// </summary>
	static Toggle ToolToggle(RectTransform root, string name, float x, bool on, ToggleGroup group)
	{
		Toggle t = Tog(root, name, x, .9f, x + .07f, 1, on, group);
		t.gameObject.AddComponent<Animator>();
		return t;
	}
	/// <summary>
	/// This is a toggle in the bottom strip (y 0–.1), .07 wide and starting on. fromMain is
	/// forwarded as the extra argument to th4's method.
	/// </summary>
	static Toggle SettingToggle(RectTransform root, string name, float x, Th4_UIManager th4, string method, bool fromMain)
	{
		Toggle t = Tog(root, name, x, 0, x + .07f, .1f, true);
		Wire(t.onValueChanged, th4, method, fromMain);
		return t;
	}

	static void MainMenu(Th4_UIManager th4, List<GameObject> canvases)
	{
		RectTransform root = UiOff("MainMenuCanvas");
		canvases.Add(root.gameObject);
		th4.mainMenuCanvas = CanvasOn(root, false);
		Image logo = Img(root, "Logo", .3f, .7f, .7f, .95f);
		// The logo's Animator starts disabled and is stored on th4.
		th4.logoAnimator = logo.gameObject.AddComponent<Animator>();
		th4.logoAnimator.enabled = false;
		logo.gameObject.AddComponent<RectAutoScaler>().ratioToOtherDirection = 3;

		Button campaign = Btn(root, "Campaign", .35f, .55f, .65f, .65f, th4, "OpenCampaignMenu");
		th4.mainMenuCampaignButtonAnimator = campaign.gameObject.AddComponent<Animator>();
		Button community = Btn(root, "Community", .3f, .42f, .7f, .52f, th4, "OpenCommunityMenu");
		// Community copies its anchors from the Campaign button through AnchorCloner. Level editor
		// uses AAnchorCloner in the horizontal direction only.
		community.gameObject.AddComponent<AnchorCloner>().RemoteRefference = (RectTransform)campaign.transform;
		// Only the Campaign label best-fits its text. The Community label copies that size through
		// TextFontSizeCopyer, so both labels share one font size.
		campaign.GetComponentInChildren<Text>(true).resizeTextForBestFit = true;
		community.GetComponentInChildren<Text>(true).gameObject.AddComponent<TextFontSizeCopyer>().refferenceText = campaign.GetComponentInChildren<Text>(true);
		Button editor = Btn(root, "Level editor", .3f, .29f, .7f, .39f, th4, "LoadScene", 1);
		var cloner = editor.gameObject.AddComponent<AAnchorCloner>();
		cloner.remoteRefference = (RectTransform)campaign.transform;
		cloner.direction = CustomUIConstraint.Direction.Horizontal;

		th4.mainMenuRecorgingToggle = SettingToggle(root, "RecordingToggle", .7f, th4, "ToggleRecording", true);
		th4.mainMenuSoundToggle = SettingToggle(root, "SoundToggle", .78f, th4, "ToggleSound", true);
		th4.mainMenuMusicToggle = SettingToggle(root, "MusicToggle", .86f, th4, "ToggleMusic", true);
	}

	static void CampaignMenu(Th4_UIManager th4, int count, List<GameObject> canvases)
	{
		RectTransform root = UiOff("CampaignCanvas");
		canvases.Add(root.gameObject);
		th4.campaignMenuCanvas = CanvasOn(root, false);
		root.gameObject.AddComponent<Th4_CampaignMenuManager>();
		Btn(root, "Back", 0, .9f, .1f, 1, th4, "OpenMainMenu");
		for (int i = 0; i < count; i++)
		{
			// Button i spans x .1 + .2i to .25 + .2i: level 1 is .1–.25 and level 2 is .3–.45. It
			// is created with no target. Its click goes to CampaignButtonBehaviour.PlayLevel with
			// levelID i, which is zero-based while the label is one-based.
			Button b = Btn(root, "Level " + (i + 1), .1f + i * .2f, .1f, .25f + i * .2f, .3f, null, null);
			var cb = b.gameObject.AddComponent<CampaignButtonBehaviour>();
			cb.levelID = i;
			cb.buttonText = b.GetComponentInChildren<Text>(true);
			cb.animator = b.gameObject.AddComponent<Animator>();
			Wire(b.onClick, cb, "PlayLevel");
		}
	}

	static void ProgressScreen(Th4_UIManager th4, List<GameObject> canvases)
	{
		RectTransform root = UiOff("ProgressCanvas");
		canvases.Add(root.gameObject);
		th4.progressCanvas = CanvasOn(root, false);
		// Only the Text inside the Next level button is kept on th4, as
		// levelTypeSpecificProgressButtonText.
		th4.levelTypeSpecificProgressButtonText = Btn(root, "Next level", .4f, .3f, .6f, .4f, th4, "NextContextSpecificStep").GetComponentInChildren<Text>(true);
		th4.ratingButtonAnimator = Img(root, "Rating", .3f, .45f, .7f, .55f).gameObject.AddComponent<Animator>();
		// The star buttons split the rating strip into fifths: star r spans (r-1)*.2 to r*.2 and
		// passes r, from 1 to 5, to RateLevel.
		for (int r = 1; r <= 5; r++)
			Btn(th4.ratingButtonAnimator.transform, "Star " + r, (r - 1) * .2f, 0, r * .2f, 1, th4, "RateLevel", r);
		// The PersonalOnly part holds the player-name field, starts hidden, and is kept on th4.
		// TextField's return value becomes playerNameField, and its Text output is discarded.
		RectTransform personal = Ui("PersonalOnly", root, .3f, .6f, .7f, .7f);
		Text unused;
		th4.playerNameField = TextField(personal, "PlayerName", 0, 0, 1, 1, out unused);
		personal.gameObject.SetActive(false);
		th4.progressPersonalOnlyPart = personal.gameObject;
		// Replay and Share here pass true, unlike the in-game buttons.
		Btn(root, "Replay", .1f, .1f, .25f, .2f, th4, "EveryplayReplay", true);
		Btn(root, "Share", .3f, .1f, .45f, .2f, th4, "EveryplayShare", true);
		Btn(root, "WatchMore", .5f, .1f, .65f, .2f, th4, "EveryplayWatchMore");
		Btn(root, "Levels", .7f, .1f, .85f, .2f, th4, "OpenContextualLevelsList");
		Btn(root, "Close", .9f, .9f, 1, 1, th4, "CloseMenu");
		Btn(root, "Main menu", 0, .9f, .1f, 1, th4, "OpenMainMenu");
	}

	static void CommunityMenu(Th4_UIManager th4, List<GameObject> canvases)
	{
		RectTransform root = UiOff("CommunityCanvas");
		canvases.Add(root.gameObject);
		th4.comunityMainCanvas = CanvasOn(root, false);
		Btn(root, "My levels", .35f, .55f, .65f, .65f, th4, "OpenPLevels");
		Btn(root, "Community levels", .35f, .42f, .65f, .52f, th4, "OpenCLevels");
		Btn(root, "Level editor", .35f, .29f, .65f, .39f, th4, "LoadScene", 1);
		Btn(root, "Back", 0, .9f, .1f, 1, th4, "OpenMainMenu");
	}

	static Th4_PLevelListManager PersonalLevelList(Th4_UIManager th4, List<GameObject> canvases)
	{
		RectTransform root = UiOff("PersonalLevelsCanvas");
		canvases.Add(root.gameObject);
		var list = root.gameObject.AddComponent<Th4_PLevelListManager>();
		list.myCanvas = CanvasOn(root, false);
		// The level list fills the area below the top bar in three columns.
		list.scrollingArea = Scrolling(root, .05f, .05f, .95f, .85f);
		list.columnStartingAnchors = Columns(list.scrollingArea, 3);
		Image image;
		RectTransform entry = EntryPrefab("PersonalLevelButton", false, out image);
		var button = entry.gameObject.AddComponent<Th4_IGPLevelButtonBehave>();
		button.myImage = Img(entry, "Thumbnail", 0, .2f, 1, 1);
		button.myText = Label(entry, "", 0, 0, 1, .2f);
		Wire(entry.gameObject.AddComponent<Button>().onClick, button, "LoadMe");
		list.buttonPrefab = Prefab(entry.gameObject);
		Btn(root, "Back", 0, .9f, .1f, 1, th4, "OpenCommunityMenu");
		return list;
	}

	static Th4_CLevelListManager CommunityLevelList(Th4_UIManager th4, List<GameObject> canvases)
	{
		RectTransform root = UiOff("CommunityLevelsCanvas");
		canvases.Add(root.gameObject);
		var list = root.gameObject.AddComponent<Th4_CLevelListManager>();
		list.myCanvas = CanvasOn(root, false);
		list.titleText = Label(root, "RECENT LEVELS", .2f, .9f, .8f, 1);
		list.scrollingArea = Scrolling(root, .05f, .05f, .9f, .85f);
		list.columnStartingAnchors = Columns(list.scrollingArea, 3);
		// The view is scrollingArea's parent, which gets the ScrollRect. Horizontal scrolling is
		// off, so the list only scrolls vertically.
		var view = (RectTransform)list.scrollingArea.parent;
		list.scrollRect = view.gameObject.AddComponent<ScrollRect>();
		list.scrollRect.content = list.scrollingArea;
		list.scrollRect.viewport = view;
		list.scrollRect.horizontal = false;
		var bar = Img(root, "Scrollbar", .92f, .05f, .95f, .85f).gameObject.AddComponent<Scrollbar>();
		// The scrollbar runs bottom to top, and value 1 starts it at the top of the list. The list
		// also listens to its value changes.
		bar.direction = Scrollbar.Direction.BottomToTop;
		bar.value = 1;
		list.scrollRect.verticalScrollbar = bar;
		Wire(bar.onValueChanged, list, "OnScrollbarValuechanged");

		Image image;
		RectTransform entry = EntryPrefab("CommunityLevelButton", false, out image);
		var button = entry.gameObject.AddComponent<Th4_IGCLevelButtonBehave>();
		button.myImage = Img(entry, "Thumbnail", 0, .3f, .7f, 1);
		button.myText = Label(entry, "", 0, 0, .7f, .3f);
		button.ratingText = Label(entry, "", .7f, .6f, 1, 1);
		// On the right are the rating text and five stars, each .06 wide from x = .7: star 1 spans
		// .70–.76 and star 5 spans .94–1.00. The thumbnail and name take the left 70%.
		button.stars = Enumerable.Range(0, 5).Select(i => Img(entry, "Star " + (i + 1), .7f + i * .06f, .3f, .76f + i * .06f, .5f)).ToArray();
		Wire(entry.gameObject.AddComponent<Button>().onClick, button, "LoadMe");
		list.buttonPrefab = Prefab(entry.gameObject);

		string[] sorts = { "SetMostRecentcommunitySortOrder", "SetBestRatedcommunitySortOrder", "SetMostRatedcommunitySortOrder" };
		for (int i = 0; i < 3; i++)
		{
			// The label is derived from the setter's name: "SetMostRecentcommunitySortOrder" drops
			// "Set" and "communitySortOrder", leaving "MostRecent". Button i spans x .1 + .25i to
			// .3 + .25i.
			Button b = Btn(root, sorts[i].Substring(3).Replace("communitySortOrder", ""), .1f + i * .25f, .85f, .3f + i * .25f, .9f, th4, sorts[i]);
			// Show is added to each sort button after th4's sort setter, so one click reaches both
			// th4 and the list.
			Wire(b.onClick, list, "Show");
		}
		Btn(root, "Back", 0, .9f, .1f, 1, th4, "OpenCommunityMenu");
		return list;
	}

	// ---- the older screens: sprites in front of their own camera, IMGUI buttons on their bounds
	static void OldGui(ThemeContainer th)
	{
		// The GUI camera sits at x = 100, far from the world, looking at the sprites placed around
		// there. Depth 5 with a depth-only clear draws it over the cameras beneath without wiping
		// their image.
		GameObject camObject = Off("GUICamera");
		camObject.transform.position = new Vector3(100, 0, -10);
		var cam = camObject.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 5;
		cam.depth = 5;
		cam.clearFlags = CameraClearFlags.Depth;
		var gm = camObject.AddComponent<GUIManager>();
		Sprite button = Spr("button", 1.2f, 1.2f), face = Spr("face", 1.1f, 1.1f), back = Spr("toolBackground", 1, 1);
		gm.faceUnselectedSprite = face;
		gm.faceSelectedSprite = Spr("faceSelected", 1.1f, 1.1f);
		gm.unselectedToolBackground = back;
		gm.selectedToolBackground = Spr("toolBackgroundSelected", 1, 1);
		gm.playSprite = th.playUISprite;
		gm.stopSprite = th.stopUIsprite;
		gm.waterBeamSprite = th.waterBeamUISprite;
		gm.solidBeamSprite = th.solidBeamUISprite;
		gm.moveSprite = th.moveUISprite;
		gm.deleteSprite = th.deleteUISprite;
		// The three wheelIconCycleTimes values are handed to GUIManager as they are.
		gm.wheelIconCycleTimes = new[] { 1f, -1.5f, 2f };

		// Tool bar: button > face > background > icon; the camera button has no icon.
		Transform bar = Go("ToolBar", null, 100, 3.5f).transform;
		// tool nests four renderers (button > face > background > icon) at x on the bar and
		// returns the innermost icon renderer. Tools sit at -2.25, -.75, .75 and 2.25, 1.5 apart.
		System.Func<string, float, Sprite, SpriteRenderer> tool = (name, x, icon) =>
			Sr(name + "Icon", Sr(name + "Background", Sr(name + "Face", Sr(name + "Button", bar, x, 0, button).transform, 0, 0, face).transform, 0, 0, back).transform, 0, 0, icon);
		// The camera button is built by hand with no icon. It starts with the selected face and
		// background, matching camera mode being the starting tool.
		Transform camFace = Sr("CameraFace", Sr("CameraButton", bar, -2.25f, 0, button).transform, 0, 0, gm.faceSelectedSprite).transform;
		gm.cameraBackgroundRenderer = Sr("CameraBackground", camFace, 0, 0, gm.selectedToolBackground);
		gm.wheelIconRenderer = tool("Wheel", -.75f, th.wheelSprites[0]);
		gm.wheelIconRenderer.gameObject.AddComponent<PermaSpinElment>();
		gm.beamIconRenderer = tool("Beam", .75f, th.waterBeamUISprite);
		gm.positioningIconRenderer = tool("Position", 2.25f, th.moveUISprite);
		gm.buildModeIconRenderer = Sr("BuildModeIcon", Sr("BuildModeButton", null, 93, -4, button).transform, 0, 0, th.playUISprite);
		gm.optionsBackground = Sr("OptionsButton", null, 107, -4, button);
		Transform undoBar = Go("UndoBar", null, 100, -4).transform;
		gm.undoIcon = Sr("Undo", undoBar, -.6f, 0, Spr("undo", 1, 1));
		gm.redoIcon = Sr("Redo", undoBar, .6f, 0, Spr("redo", 1, 1));
		gm.RecZoneRenderer = Sr("RecordZone", null, 107, 3.5f, Spr("recordZone", 1.5f, 1.5f));

		Sprite area = Spr("area", 1.2f, .8f), check = Spr("check", .5f, .5f);
		// The fade sprite covers 20 x 12 units and starts disabled. Only the progress panel's
		// slide menu gets it as a background.
		SpriteRenderer fade = Sr("GameFade", null, 100, 0, Spr("fade", 20, 12));
		fade.enabled = false;

		aGUIPannel progress = Panel("ProgressMenu", cam, area, "Continue", "Share", "WatchMore", "Replay");
		// The Next button hangs below the panel and is appended after the four Panel areas, so it
		// is interactiveAreas[4].
		GameObject nextLabel = Go("NextLabel", progress.transform, 0, -1.2f);
		nextLabel.AddComponent<TextMesh>().text = "Next Level";
		SpriteRenderer next = Sr("Next", nextLabel.transform, 0, 0, area);
		Sr("Lock", next.transform, 0, 0, check);
		progress.interactiveAreas.Add(next.gameObject);
		progress.gameObject.AddComponent<aGUIInGameSlideMenu>().backgroundRenederer = fade;
		var pm = progress.gameObject.AddComponent<ProgressMenu>();
		pm.ratingTab = Go("RatingTab", progress.transform, 0, -2.4f);
		// The rating stars sit at x = -2 to 2 in the rating tab, which starts hidden.
		pm.ratingStars = Enumerable.Range(0, 5).Select(i => Sr("Star " + (i + 1), pm.ratingTab.transform, -2 + i, 0, th.ratingStartEmpty).gameObject).ToArray();
		pm.ratingTab.SetActive(false);
		gm.progressPannel = progress;

		aGUIPannel options = Panel("OptionsSideMenu", cam, area, "Close", "Music", "Sound", "Levels");
		// Areas 1 and 2 are Music and Sound, and each gets a check sprite.
		for (int i = 1; i <= 2; i++) Sr("Check", options.interactiveAreas[i].transform, 0, 0, check);
		options.gameObject.AddComponent<aGUIInGameSlideMenu>();
		options.gameObject.AddComponent<OptionsSideMenu>();

		aGUIPannel publish = Panel("PublishPannel", cam, area, "LevelNameField", "OwnerNameField", "Submit", "Cancel");
		publish.gameObject.AddComponent<aGUIInGameSlideMenu>();
		var pp = publish.gameObject.AddComponent<PublishPannel>();
		// The name TextMeshes sit inside areas 0 and 1, which are LevelNameField and
		// OwnerNameField.
		pp.levelNameMesh = Go("LevelName", publish.interactiveAreas[0].transform).AddComponent<TextMesh>();
		pp.ownerNameMesh = Go("OwnerName", publish.interactiveAreas[1].transform).AddComponent<TextMesh>();

		// Level doors: button > label (TextMesh) > [highlight, door]; then Main, Previous, Next, Community.
		aGUIPannel doors = Panel("LevelSelection", cam, area);
		// With no area names, Panel returns an empty interactiveAreas list. The doors and
		// navigation buttons fill it below.
		var lg = doors.gameObject.AddComponent<LevelGUIManager>();
		Sprite door = Spr("door", 1.2f, 1.2f), highlight = Spr("highlight", 1.4f, 1.4f), levelButton = Spr("levelButton", 1.5f, 1.5f);
		lg.buttonDoors = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			// Door i sits in column i % 3 at x -3, 0 or 3, and in row i / 3 at y 1.2 or -0.8.
			GameObject label = Go("Label", Sr("Level " + (i + 1), doors.transform, -3 + i % 3 * 3, 1.2f - i / 3 * 2, levelButton).transform);
			label.AddComponent<TextMesh>().text = (i + 1).ToString();
			Sr("Highlight", label.transform, 0, 0, highlight);
			lg.buttonDoors[i] = Sr("Door", label.transform, 0, 0, door).gameObject;
		}
		// x uses the list's current count, so Main lands at -3, Previous at -1, Next at 1 and
		// Community at 3.
		foreach (string name in new[] { "Main", "Previous", "Next", "Community" })
			doors.interactiveAreas.Add(Sr(name, doors.transform, -3 + doors.interactiveAreas.Count * 2, -2.4f, area).gameObject);

		// The panels wake before the GUI camera that holds GUIManager.
		foreach (aGUIPannel p in new[] { progress, options, publish, doors }) p.gameObject.SetActive(true);
		camObject.SetActive(true);
	}

	// An 8x6 panel in front of the GUI camera with its interactive areas in rows of four; it slides
	// in to the middle of the view and out past the right edge.
	static aGUIPannel Panel(string name, Camera cam, Sprite area, params string[] areas)
	{
		// The panel sits at (100, 0, 0), ten units in front of the GUI camera at z = -10. Its 8 x
		// 6 background sprite takes the panel's name.
		GameObject g = Off(name);
		g.transform.position = new Vector3(100, 0, 0);
		Sr("Background", g.transform, 0, 0, Spr(name, 8, 6));
		var p = g.AddComponent<aGUIPannel>();
		p.GUICam = cam;
		p.pannelHolders = new List<GameObject> { g };
		p.onActiveHAlign = aGUI.HAlign.Center;
		p.onActiveVAlign = aGUI.VAlign.Center;
		// Shown, it is centred in the view. Hidden, its anchor is at x = 1.05 of the viewport,
		// just past the right edge.
		p.viewPortAnchor = new Vector2(.5f, .5f);
		p.onHiddenHAlign = aGUI.HAlign.Left;
		p.onHiddenVAlign = aGUI.VAlign.None;
		p.hiddenAnchor = new Vector2(1.05f, .5f);
		// Areas fill rows of four, two units apart: i = 0 is at (-3, 1.5), i = 3 at (3, 1.5) and i
		// = 4 at (-3, 0).
		p.interactiveAreas = areas.Select((a, i) => Sr(a, g.transform, -3 + i % 4 * 2, 1.5f - i / 4 * 1.5f, area).gameObject).ToList();
		return p;
	}
}

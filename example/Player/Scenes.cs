// The scenes, built in code from the game's components with blank placeholder art, as Unity would
// load them: 0 game, 1 level editor, 2 shape editor, 3 polygon builder. Objects whose scripts read
// serialized fields in Awake are made inactive, filled, then activated; prefabs are made inactive,
// turned into assets (EngineHost.MakePrefab) and set active, so their clones come out live.
// This file: Build, the shared helpers, the game world (camera, theme, tool prefabs, zones,
// SceneManager) and the campaign levels. GameScene.cs and EditorScenes.cs build the rest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Poly2Tri;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// Builds scene n by its number; any other number logs an error and builds nothing.
	/// </summary>
	public static void Build(int n)
	{
		switch (n)
		{
			case 0: GameScene(); break;
			case 1: LevelEditorScene(); break;
			case 2: ShapeEditorScene(); break;
			case 3: PolygonBuilderScene(); break;
			default: Debug.LogError("Scene " + n + " couldn't be loaded: there is no such scene"); break;
		}
	}

	// ---- objects
	static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0)
	{
		var g = new GameObject(name);
		// Passing false keeps the new object's local values, so the position set next is relative
		// to the parent, or to the world when there is none.
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}
	static GameObject Off(string name, Transform parent = null)
	{
		GameObject g = Go(name, parent);
		g.SetActive(false);
		return g;
	}
	/// <summary>
	/// Returns the same object it was given, now active, so callers can store it directly as the
	/// prefab reference.
	/// </summary>
	static GameObject Prefab(GameObject inactiveRoot)
	{
		EngineHost.MakePrefab(inactiveRoot);
		inactiveRoot.SetActive(true);
		return inactiveRoot;
	}
	static SpriteRenderer Sr(string name, Transform parent, float x, float y, Sprite sprite)
	{
		var r = Go(name, parent, x, y).AddComponent<SpriteRenderer>();
		r.sprite = sprite;
		return r;
	}
	static Camera Cam(string name, float size, float x, bool on, bool main = false)
	{
		GameObject g = Go(name);
		if (main) g.tag = "MainCamera";
		// At z -10, looking along +z, the camera sees the objects placed at z 0. The orthographic
		// size is half the view height, so 11.25 shows 22.5 units from top to bottom.
		g.transform.position = new Vector3(x, 0, -10);
		var c = g.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = size;
		c.enabled = on;
		return c;
	}
	static void EventSystemObject() { Go("EventSystem").AddComponent<EventSystem>(); }
	// A serialized private field, as the scene file would fill it.
	static void Field(object o, string name, object value)
	{
		// Throws when the runtime type declares no instance field of that name, because GetField
		// then returns null. Private fields declared only on a base class are not found either.
		o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
	}

	// ---- blank art
	const float Ppu = 16;
	static Texture2D Tex(string name, int w, int h) { return new Texture2D(w, h) { name = name }; }
	static Sprite Spr(string name, float w, float h)
	{
		// Sizes in world units become pixel sizes at 16 per unit. For example, a 2 × .2 beam gives
		// 32 × 3 pixels (3.2 rounds to 3). A tiny side such as .02 rounds to 0 and is raised to 1.
		int pw = Mathf.Max(1, Mathf.RoundToInt(w * Ppu)), ph = Mathf.Max(1, Mathf.RoundToInt(h * Ppu));
		Sprite s = Sprite.Create(Tex(name, pw, ph), new Rect(0, 0, pw, ph), new Vector2(.5f, .5f), Ppu);
		s.name = name;
		return s;
	}
	/// <summary>
	/// One second of mono audio at 44100 Hz, so 44100 samples, left blank.
	/// </summary>
	static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }
	static Material Mat() { return new Material(Shader.Find("Sprites/Default")); }
	static Mesh Polygon(string name, params float[] xy)
	{
		var points = new List<PolygonPoint>();
		// Reads the numbers as x, y pairs, so xy must have an even length; an odd count indexes
		// past the end on the last pair.
		for (int i = 0; i < xy.Length; i += 2) points.Add(new PolygonPoint(xy[i], xy[i + 1]));
		// The outline is triangulated by PoligonBuilder.PolySetToMesh as a single polygon, with no
		// holes.
		Mesh m = PoligonBuilder.PolySetToMesh(new PolygonSet(new Poly2Tri.Polygon(points)));
		m.name = name;
		return m;
	}
	/// <summary>
	/// The four corners are given counterclockwise around the origin. For example, w 2 and h 1
	/// gives (-1,-.5), (1,-.5), (1,.5), (-1,.5).
	/// </summary>
	static Mesh Box(string name, float w, float h) { return Polygon(name, -w / 2, -h / 2, w / 2, -h / 2, w / 2, h / 2, -w / 2, h / 2); }

	// ---- uGUI
	static RectTransform Ui(string name, Transform parent, float x0 = 0, float y0 = 0, float x1 = 1, float y1 = 1)
	{
		var g = new GameObject(name, typeof(RectTransform));
		var rt = (RectTransform)g.transform;
		if (parent != null) rt.SetParent(parent, false);
		rt.anchorMin = new Vector2(x0, y0);
		rt.anchorMax = new Vector2(x1, y1);
		// With zero offsets, the rect fills exactly the box that its anchors mark in the parent,
		// given as fractions from 0 to 1.
		rt.offsetMin = rt.offsetMax = Vector2.zero;
		return rt;
	}
	static RectTransform UiOff(string name, Transform parent = null, float x0 = 0, float y0 = 0, float x1 = 1, float y1 = 1)
	{
		RectTransform rt = Ui(name, parent, x0, y0, x1, y1);
		rt.gameObject.SetActive(false);
		return rt;
	}
	static Canvas CanvasOn(RectTransform rt, bool on)
	{
		var c = rt.gameObject.AddComponent<Canvas>();
		// An overlay canvas draws over every camera. The raycaster lets its buttons take clicks,
		// and the enabled flag decides whether it draws at first.
		c.renderMode = RenderMode.ScreenSpaceOverlay;
		rt.gameObject.AddComponent<GraphicRaycaster>();
		c.enabled = on;
		return c;
	}
	/// <summary>
	/// Set by Theme, so labels created before Theme runs get no font.
	/// </summary>
	static Font s_Font;
	static Text Label(Transform parent, string text, float x0 = 0, float y0 = 0, float x1 = 1, float y1 = 1)
	{
		var t = Ui("Text", parent, x0, y0, x1, y1).gameObject.AddComponent<Text>();
		t.font = s_Font;
		t.text = text;
		t.alignment = TextAnchor.MiddleCenter;
		return t;
	}
	static Image Img(Transform parent, string name, float x0 = 0, float y0 = 0, float x1 = 1, float y1 = 1)
	{
		return Ui(name, parent, x0, y0, x1, y1).gameObject.AddComponent<Image>();
	}
	// A button whose click calls target.method (an inspector wiring).
	static Button Btn(Transform parent, string label, float x0, float y0, float x1, float y1, Object target, string method, object arg = null)
	{
		Image image = Img(parent, label, x0, y0, x1, y1);
		var b = image.gameObject.AddComponent<Button>();
		b.targetGraphic = image;
		Label(image.transform, label);
		// With a null target the button is built without a click call.
		if (target != null) Wire(b.onClick, target, method, arg);
		return b;
	}
	static Toggle Tog(Transform parent, string name, float x0, float y0, float x1, float y1, bool on, ToggleGroup group = null)
	{
		Image image = Img(parent, name, x0, y0, x1, y1);
		var t = image.gameObject.AddComponent<Toggle>();
		t.targetGraphic = image;
		// The checkmark is inset 20% from each side of the toggle's box.
		t.graphic = Img(image.transform, "Checkmark", .2f, .2f, .8f, .8f);
		t.isOn = on;
		if (group != null) t.group = group;
		return t;
	}
	// A text field: the Text and its InputField on one object, as the menus look the field up from the text.
	static InputField TextField(Transform parent, string name, float x0, float y0, float x1, float y1, out Text text)
	{
		text = Label(parent, "", x0, y0, x1, y1);
		text.gameObject.name = name;
		var f = text.gameObject.AddComponent<InputField>();
		f.textComponent = text;
		return f;
	}

	// Inspector wiring of a UI event (a persistent call): cloned with its prefab, retargeted to the clone.
	static readonly MethodInfo s_AddPersistent = typeof(UnityEventBase).GetMethod("AddPersistentCall", BindingFlags.Instance | BindingFlags.NonPublic);
	/// <summary>
	/// Adds the call through UnityEventBase's non-public AddPersistentCall, found once by
	/// reflection. A null argument, or one of any type not listed, keeps the Void mode. For
	/// example, 3 gives Int mode with intArgument 3.
	/// </summary>
	static void Wire(UnityEventBase e, Object target, string method, object arg = null)
	{
		var call = new PersistentCall { target = target, methodName = method, mode = PersistentListenerMode.Void };
		// Tested before the string case, so the "dynamic" marker passes the event's own value
		// rather than the literal string. Comparing the marker to a null arg gives false.
		if (Dynamic.Equals(arg)) call.mode = PersistentListenerMode.EventDefined;
		else if (arg is bool) { call.mode = PersistentListenerMode.Bool; call.boolArgument = (bool)arg; }
		else if (arg is int) { call.mode = PersistentListenerMode.Int; call.intArgument = (int)arg; }
		else if (arg is string) { call.mode = PersistentListenerMode.String; call.stringArgument = (string)arg; }
		s_AddPersistent.Invoke(e, new object[] { call });
	}
	const string Dynamic = "dynamic";

	// A list entry prefab: a column entry sits under its parent, a row entry to its right; its first
	// child marks where the next entry goes.
	static RectTransform EntryPrefab(string name, bool row, out Image image)
	{
		RectTransform rt = UiOff(name);
		// A column entry spans its parent's width at the parent's bottom edge, from 110 to 10
		// pixels below it: 100 tall with a 10 gap. A row entry sits at the parent's right edge,
		// from 10 to 110 pixels right: 100 wide with a 10 gap.
		rt.anchorMin = row ? new Vector2(1, 0) : new Vector2(0, 0);
		rt.anchorMax = row ? new Vector2(1, 1) : new Vector2(1, 0);
		rt.offsetMin = row ? new Vector2(10, 0) : new Vector2(0, -110);
		rt.offsetMax = row ? new Vector2(110, 0) : new Vector2(0, -10);
		// The zero-size Next rect lies along the entry's bottom edge for a column and its right
		// edge for a row, where the next entry attaches.
		if (row) Ui("Next", rt, 1, 0, 1, 1); else Ui("Next", rt, 0, 0, 1, 0);
		image = rt.gameObject.AddComponent<Image>();
		return rt;
	}
	// Column starting anchors: zero-height rects along the top of a scrolling area.
	static RectTransform[] Columns(RectTransform area, int n)
	{
		var r = new RectTransform[n];
		// Each column takes an equal slice of the width. For example, with n 3, column 1 spans x
		// from .333 to .667 at y 1.
		for (int i = 0; i < n; i++) r[i] = Ui("Column " + i, area, (float)i / n, 1, (float)(i + 1) / n, 1);
		return r;
	}
	// A scrolling area inside a viewport; returns the area (its parent is the viewport).
	static RectTransform Scrolling(Transform parent, float x0, float y0, float x1, float y1)
	{
		// The viewport takes the given anchors, and the area fills the viewport completely.
		return Ui("ScrollingArea", Ui("Viewport", parent, x0, y0, x1, y1));
	}

	// ---- the game world (scenes 0 and 1)
	static ThemeContainer Theme()
	{
		var th = Go("Theme").AddComponent<ThemeContainer>();
		// Three wheel sprites and three background sprites, indexed 0 to 2 by ToolPrefabs' wheel
		// loop. Eight water-beam sprites at the same 2 × .2 size as the solid beam.
		th.wheelSprites = Enumerable.Range(1, 3).Select(i => Spr("wheel" + i, 1, 1)).ToArray();
		th.wheelNoRotationSprites = Enumerable.Range(1, 3).Select(i => Spr("wheelBackground" + i, 1, 1)).ToArray();
		th.waterBeamSprites = Enumerable.Range(0, 8).Select(i => Spr("waterBeam" + i, 2, .2f)).ToArray();
		th.solidBeamSprite = Spr("solidBeam", 2, .2f);
		th.backgroundTexture = Tex("background", 64, 64);
		th.objectiveWheelSprite = Spr("objectiveWheel", 1.5f, 1.5f);
		th.objectiveRectangleSprite = Spr("objectiveRectangle", 1.5f, 1.5f);
		th.anchorSprite = Spr("anchor", .2f, .2f);
		th.hintTint = new Color(1, 1, 1, .5f);
		th.clickSound = Clip("click");
		th.hingeConnectSound = Clip("hingeConnect");
		th.gameMusic = Clip("gameMusic");
		th.menuMusic = Clip("menuMusic");
		th.ratingStartEmpty = Spr("ratingStarEmpty", 1, 1);
		th.ratingStartFull = Spr("ratingStarFull", 1, 1);
		th.waterBeamUISprite = Spr("waterBeamUI", 1, 1);
		th.solidBeamUISprite = Spr("solidBeamUI", 1, 1);
		th.moveUISprite = Spr("moveUI", 1, 1);
		th.deleteUISprite = Spr("deleteUI", 1, 1);
		th.playUISprite = Spr("playUI", 1, 1);
		th.stopUIsprite = Spr("stopUI", 1, 1);
		th.selectedUIColor = new Color(1, .6f, 0);
		th.unselectedUIColor = new Color(.5f, .5f, .5f);
		// Also stored in s_Font, so every Label made afterwards uses it.
		th.font = s_Font = new Font("Arial");

		// The prop prefab has an empty MeshFilter; only its mesh renderer's material is set here.
		GameObject prop = Off("Prop");
		prop.AddComponent<MeshFilter>();
		prop.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		prop.AddComponent<PropBehaviour>();
		th.propPrefab = Prefab(prop);

		GameObject start = Off("StartZone");
		var zone = start.AddComponent<StartZoneBehaviour>();
		zone.boundsHolder = Sr("Bounds", start.transform, 0, 0, Spr("startZone", 1, 1)).gameObject;
		// Alpha .3 makes the start zone's bounds sprite translucent.
		zone.boundsHolder.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, .3f);
		th.startZonePrefab = Prefab(start);

		GameObject end = Off("EndZone");
		end.AddComponent<SpriteRenderer>().sprite = Spr("endZone", 1, 1);
		end.AddComponent<EndZoneBehaviour>();
		th.endZonePrefab = Prefab(end);

		// Created with no parent, as it is only a prefab.
		RectTransform waiting = UiOff("WaitingSpinner");
		waiting.gameObject.AddComponent<Image>();
		waiting.gameObject.AddComponent<PermaSpinElment>();
		th.notificationWaitingCustomization = Prefab(waiting.gameObject);
		return th;
	}

	// SceneManager.toolPrefabs, in ToolType order: Wheel1-3, WaterBeam, SolidBeam, ObjectiveWheel, ObjectiveRect.
	static GameObject[] ToolPrefabs(ThemeContainer th)
	{
		var tools = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			GameObject g = Off("Wheel");
			g.AddComponent<SpriteRenderer>().sprite = th.wheelSprites[i];
			g.AddComponent<CircleCollider2D>().radius = .5f;
			g.AddComponent<Rigidbody2D>();
			var w = g.AddComponent<WheelBehaviour>();
			// i from 0 to 2 is cast to ToolType, which depends on Wheel1-3 being the first three
			// ToolType values, as listed above.
			w.type = (ToolType)i;
			w.connectedBeams = new List<HingeBehaviour>();
			Transform bk = Sr("Background", g.transform, 0, 0, th.wheelNoRotationSprites[i]).transform;
			w.bkgndBehave = bk.gameObject.AddComponent<WhellBackgroundBehaviour>();
			w.anchors = new List<Collider2D>();
			for (int a = 0; a < 4; a++)
				w.anchors.Add(Anchor(g.transform, .35f * Mathf.Cos(a * Mathf.PI / 2), .35f * Mathf.Sin(a * Mathf.PI / 2), th, null));
			tools.Add(Prefab(g));
		}
		foreach (ToolType t in new[] { ToolType.WaterBeam, ToolType.SolidBeam })
		{
			GameObject g = Off(t.ToString());
			var sprite = g.AddComponent<SpriteRenderer>();
			sprite.sprite = t == ToolType.WaterBeam ? th.waterBeamSprites[0] : th.solidBeamSprite;
			var box = g.AddComponent<BoxCollider2D>();
			// The collider is 2 units long, matching the beam sprite. It is a trigger and starts
			// disabled, like the hinges and anchors below, so clones begin with them off.
			box.size = new Vector2(2, .2f);
			box.isTrigger = true;
			box.enabled = false;
			g.AddComponent<Rigidbody2D>();
			var h = g.AddComponent<HingeBehaviour>();
			h.type = t;
			h.leftHinge = g.AddComponent<HingeJoint2D>();
			h.rightHinge = g.AddComponent<HingeJoint2D>();
			h.leftHinge.enabled = h.rightHinge.enabled = false;
			h.spriteHolder = sprite;
			h.connectedBeams = new List<HingeBehaviour>();
			// The two anchors sit at x -1 and 1, the ends of the 2-unit beam. Index 0 is left and
			// index 1 is right, as the next two lines read them.
			h.anchors = new List<Collider2D> { Anchor(g.transform, -1, 0, th, typeof(BeamAnchorBehaviour)), Anchor(g.transform, 1, 0, th, typeof(BeamAnchorBehaviour)) };
			h.leftAnchor = h.anchors[0].transform;
			h.rightAnchor = h.anchors[1].transform;
			foreach (Collider2D c in h.anchors) c.enabled = false;
			tools.Add(Prefab(g));
		}
		foreach (ToolType t in new[] { ToolType.ObjectiveWheel, ToolType.ObjectiveRect })
		{
			GameObject g = Off(t.ToString());
			bool round = t == ToolType.ObjectiveWheel;
			g.AddComponent<SpriteRenderer>().sprite = round ? th.objectiveWheelSprite : th.objectiveRectangleSprite;
			if (round) g.AddComponent<CircleCollider2D>().radius = .75f; else g.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
			g.AddComponent<Rigidbody2D>();
			var o = g.AddComponent<ObjectiveCog>();
			o.type = t;
			o.connectedBeams = new List<HingeBehaviour>();
			o.anchors = new List<Collider2D>();
			for (int a = 0; a < 4; a++)
			{
				// A round objective puts its anchors at 0, 90, 180 and 270 degrees on radius .5. A
				// rectangle puts them at 45, 135, 225 and 315 degrees on radius .6√2, which lands
				// on the corners (±.6, ±.6) of its 1.5 box.
				float angle = (round ? 0 : 45) + a * 90, d = round ? .5f : .6f * Mathf.Sqrt(2);
				o.anchors.Add(Anchor(g.transform, d * Mathf.Cos(angle * Mathf.Deg2Rad), d * Mathf.Sin(angle * Mathf.Deg2Rad), th, typeof(ObjectiveAnchorBehaviour)));
			}
			tools.Add(Prefab(g));
		}
		return tools.ToArray();
	}
	static Collider2D Anchor(Transform parent, float x, float y, ThemeContainer th, Type marker)
	{
		GameObject g = Sr("Anchor", parent, x, y, th.anchorSprite).gameObject;
		var c = g.AddComponent<CircleCollider2D>();
		c.radius = .1f;
		// A null marker adds no extra component; wheel anchors pass null.
		if (marker != null) g.AddComponent(marker);
		return c;
	}

	// Camera, event system, theme, prefabs, background, finger camera, selection hint, the scene's
	// start and end zone, then SceneManager (its Awake reads all of them).
	static SceneManager GameWorld(LevelContainer[] levels)
	{
		// The one camera tagged MainCamera, and the only one enabled at start.
		Cam("Main Camera", 11.25f, 0, true, true);
		EventSystemObject();
		ThemeContainer th = Theme();
		GameObject[] tools = ToolPrefabs(th);

		GameObject background = Go("Background");
		// At z 1 the background lies farther from the camera at z -10 than the game objects at z
		// 0.
		background.transform.position = new Vector3(0, 0, 1);
		// A 40 × 24 box centred on the origin.
		background.AddComponent<MeshFilter>().sharedMesh = Box("background", 40, 24);
		background.AddComponent<MeshRenderer>().sharedMaterial = Mat();

		Camera finger = Cam("FingerCam", 1, 0, false);
		// Built disabled. Its depth of 20 is above the main camera's, so when enabled it renders
		// after it.
		finger.depth = 20;

		GameObject hint = Off("SelectionHint");
		hint.AddComponent<SpriteRenderer>().sprite = th.anchorSprite;
		// The hint object is active, but its sprite starts hidden.
		hint.GetComponent<SpriteRenderer>().enabled = false;
		hint.AddComponent<AnchorHintBehaviour>();
		hint.SetActive(true);

		var start = (GameObject)Object.Instantiate(th.startZonePrefab, Vector3.zero, Quaternion.identity);
		// The scale and position here match the start and end zones of campaign level 1.
		start.transform.localScale = new Vector3(10, 6, 1);
		var end = (GameObject)Object.Instantiate(th.endZonePrefab, new Vector3(12, -6, 0), Quaternion.identity);
		end.transform.localScale = new Vector3(3, 3, 1);
		// Called after the scale is set, because InitCollider fits the box from the current bounds
		// and lossy scale.
		end.GetComponent<EndZoneBehaviour>().InitCollider();

		GameObject g = Off("SceneManager");
		var sm = g.AddComponent<SceneManager>();
		// The AudioSource is looked up, not added, so it must already be on the object once
		// SceneManager has been added; otherwise music is null and the next line throws.
		AudioSource music = g.GetComponent<AudioSource>();
		music.loop = true;
		music.playOnAwake = false;
		sm.deleteTexture = Tex("delete", 32, 32);
		sm.moveTexture = Tex("move", 32, 32);
		sm.toolPrefabs = tools;
		// theme is not set directly like the other fields, so it is filled by reflection through
		// Field.
		Field(sm, "theme", th);
		sm.backgroundZone = background;
		sm.selectionHint = hint;
		sm.levels = levels;
		sm.fingerCam = finger;
		// Added before activation, so it starts together with SceneManager.
		g.AddComponent<FrameCounter>();
		g.SetActive(true);
		return sm;
	}

	// ---- the campaign levels
	static LevelContainer[] CampaignLevels()
	{
		// Unit meshes centred on the origin; props stretch them with their scale. The ramp is a
		// right triangle with its right angle at (.5,-.5).
		Mesh box = Box("Box", 1, 1), ramp = Polygon("Ramp", -.5f, -.5f, .5f, -.5f, .5f, .5f);
		// Six points on radius .5, every 60 degrees starting at (.5,0).
		Mesh hexagon = Polygon("Hexagon", Enumerable.Range(0, 6).SelectMany(k => new[] { .5f * Mathf.Cos(k * Mathf.PI / 3), .5f * Mathf.Sin(k * Mathf.PI / 3) }).ToArray());
		// A 14 × 1 slab at y -5, listed first in every level's props.
		PropData floor = Prop(box, 0, -5, 14, 1, 0);
		return new[]
		{
			Level(1, Vector2.zero, new Vector2(10, 6), new Vector2(12, -6), new Vector2(3, 3),
				new[] { floor },
				new[] { ToolType.ObjectiveWheel, ToolType.ObjectiveWheel }, new[] { new Vector3(-3, 1), new Vector3(3, 1) }),
			Level(2, Vector2.zero, new Vector2(10, 6), new Vector2(14, -8), new Vector2(3, 3),
				new[] { floor, Prop(ramp, 10, -5, 4, 2, 0) },
				new[] { ToolType.ObjectiveWheel, ToolType.ObjectiveRect }, new[] { new Vector3(-3.5f, 0), new Vector3(3.5f, -1.5f) }),
			Level(3, Vector2.zero, new Vector2(10, 6), new Vector2(-12, -6), new Vector2(3, 3),
				new[] { floor, Prop(box, 0, 1.2f, .6f, 1.6f, 0) },
				new[] { ToolType.ObjectiveWheel, ToolType.ObjectiveWheel, ToolType.ObjectiveRect }, new[] { new Vector3(-3, 2), new Vector3(0, -1.5f), new Vector3(3.5f, 1.5f) }),
			Level(4, new Vector2(-2, 1), new Vector2(12, 7), new Vector2(12, -8), new Vector2(3, 3),
				new[] { floor, Prop(hexagon, 9, 3, 2, 2, 30), Prop(box, -10, -2, 3, .5f, -20) },
				new[] { ToolType.ObjectiveRect, ToolType.ObjectiveWheel }, new[] { new Vector3(-6, 3), new Vector3(2, -1) }),
		};
	}
	static PropData Prop(Mesh mesh, float x, float y, float w, float h, float rotation)
	{
		// rotation is the z angle in degrees, and z scale is always 1.
		return new PropData { mesh = mesh, position = new Vector3(x, y, 0), scale = new Vector3(w, h, 1), rotation = rotation };
	}
	static LevelContainer Level(int number, Vector2 start, Vector2 startScale, Vector2 end, Vector2 endScale, PropData[] props, ToolType[] cogs, Vector3[] positions)
	{
		var l = Go("Campaign level " + number).AddComponent<LevelContainer>();
		// Each list is built fresh from the arrays passed in.
		l.props = props.ToList();
		l.startZonePosition = start;
		l.startZoneScale = startScale;
		l.endZonePosition = end;
		l.endZoneScale = endScale;
		l.levelCogTypes = cogs.ToList();
		l.levelCogPositions = positions.ToList();
		// One unit scale per cog keeps the three cog lists the same length. cogs and positions
		// must also match in length; nothing here checks that.
		l.levelCogScales = cogs.Select(c => Vector3.one).ToList();
		return l;
	}
}

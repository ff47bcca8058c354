/*
 * Runs the in-game build toolbar, which has wheel, beam, positioning and camera buttons. Each of
 * the first three groups remembers its last sub-tool and writes it into SceneManager.SelectedTool
 * when chosen. OnGUI hit-tests presses against screen rects built in Awake. Holding a press on a
 * group for over half a second opens a drop-down of cloned buttons showing the other sub-tools.
 * ActiveToolButton is derived from SceneManager.SelectedTool rather than stored, while
 * ToolDropDown owns the clones in dropDownItems and destroys them whenever it changes. Awake must
 * run first: it creates that list, subscribes to SceneManager's redo and build-mode events
 * (OnDestroy removes them) and pins the HUD to the GUI camera.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class GUIManager : MonoBehaviour {

	public enum ToolButtons
	{
		Wheel,
		Beam,
		Position,
		Cam
	}

	/// <summary>
	/// Wheel, Beam and Position are 0, 1 and 2 so they can index dragRects directly; Nothing means
	/// no tracked press or no open drop-down.
	/// </summary>
	public enum TouchingWhat
	{
		Wheel,
		Beam,
		Position,
		Nothing
	}

	/// <summary>
	/// Group the current press started on, set on MouseDown in OnGUI and reset to Nothing on
	/// MouseUp.
	/// </summary>
	TouchingWhat currentlyTouching = TouchingWhat.Nothing;
	public SpriteRenderer wheelIconRenderer,beamIconRenderer,positioningIconRenderer,cameraBackgroundRenderer,undoIcon,redoIcon,buildModeIconRenderer,optionsBackground,RecZoneRenderer;
	public aGUIPannel progressPannel;
	public Sprite playSprite,stopSprite,unselectedToolBackground,selectedToolBackground,faceUnselectedSprite,faceSelectedSprite,waterBeamSprite,solidBeamSprite,moveSprite,deleteSprite;
	public float[] wheelIconCycleTimes;
	
	/// <summary>
	/// Last sub-tool picked in each group, written back to SceneManager.SelectedTool whenever that
	/// group's button is selected again.
	/// </summary>
	ToolType selectedWheelTool,selectedBeamTool,selectedPositioningTool;
	
	/// <summary>
	/// The getter maps the global tool to its button, and any ToolType not listed falls to Cam as
	/// well.
	/// </summary>
	ToolButtons ActiveToolButton
	{
		get
		{
			switch(SceneManager.SelectedTool){
			case ToolType.Wheel1:
			case ToolType.Wheel2:
			case ToolType.Wheel3:
				return ToolButtons.Wheel;
			case ToolType.WaterBeam:
			case ToolType.SolidBeam:
				return ToolButtons.Beam;
			case ToolType.Delete:
			case ToolType.Move:
				return ToolButtons.Position;
			case ToolType.CameraOps:
				return ToolButtons.Cam;
			default:
				return ToolButtons.Cam;
			}
		}
		set
		{
			// The getter reads SceneManager.SelectedTool, so the old button must be unhighlighted
			// here before the second switch assigns a new tool and changes what the getter
			// returns.
			if(value != ActiveToolButton){
				switch(ActiveToolButton){
				case ToolButtons.Wheel:
                    // The icon's parent carries the background sprite and its grandparent carries
                    // the face sprite, so this hierarchy depth must hold.
                    wheelIconRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = unselectedToolBackground;
					wheelIconRenderer.transform.parent.parent.GetComponent<SpriteRenderer>().sprite = faceUnselectedSprite;
					break;
				case ToolButtons.Beam:
					beamIconRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = unselectedToolBackground;
					beamIconRenderer.transform.parent.parent.GetComponent<SpriteRenderer>().sprite = faceUnselectedSprite;
					break;
				case ToolButtons.Position:
					positioningIconRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = unselectedToolBackground;
					positioningIconRenderer.transform.parent.parent.GetComponent<SpriteRenderer>().sprite = faceUnselectedSprite;
					break;
				case ToolButtons.Cam:
					cameraBackgroundRenderer.sprite = unselectedToolBackground;
					cameraBackgroundRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = faceUnselectedSprite;
					break;
				}
				
				switch(value){
				case ToolButtons.Wheel:
					wheelIconRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = selectedToolBackground;
					wheelIconRenderer.transform.parent.parent.GetComponent<SpriteRenderer>().sprite = faceSelectedSprite;
                    SceneManager.SelectedTool = selectedWheelTool;
					break;
				case ToolButtons.Beam:
					beamIconRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = selectedToolBackground;
					beamIconRenderer.transform.parent.parent.GetComponent<SpriteRenderer>().sprite = faceSelectedSprite;
					SceneManager.SelectedTool = selectedBeamTool;
					break;
				case ToolButtons.Position:
					positioningIconRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = selectedToolBackground;
					positioningIconRenderer.transform.parent.parent.GetComponent<SpriteRenderer>().sprite = faceSelectedSprite;
					SceneManager.SelectedTool = selectedPositioningTool;
					break;
				case ToolButtons.Cam:
					cameraBackgroundRenderer.sprite = selectedToolBackground;
					cameraBackgroundRenderer.transform.parent.GetComponent<SpriteRenderer>().sprite = faceSelectedSprite;
					SceneManager.SelectedTool = ToolType.CameraOps;
					break;
				}

				ToolDropDown = TouchingWhat.Nothing;
                
			}
			else{
				// Same button tapped again: Cam has no case below, so newBrush stays equal to the
				// current tool.
				newBrush = SceneManager.SelectedTool;
				switch(ActiveToolButton){
				case ToolButtons.Wheel:
					newBrush = selectedWheelTool;
					break;
				case ToolButtons.Beam:
					newBrush = selectedBeamTool;
					break;
				case ToolButtons.Position:
					newBrush = selectedPositioningTool;
					break;
				}

				// If the global tool differs from the group's remembered sub-tool, that sub-tool
				// is restored and the drop-down closes. Otherwise the tap toggles the drop-down:
				// with Wheel active and Wheel2 both selected and remembered, a first tap opens the
				// wheel list and a second closes it.
				if(SceneManager.SelectedTool != newBrush){
					ToolDropDown = TouchingWhat.Nothing;
					SceneManager.SelectedTool = newBrush;
				}
				else{
					switch(ActiveToolButton){
					case ToolButtons.Wheel:
						ToolDropDown = ToolDropDown == TouchingWhat.Nothing ? TouchingWhat.Wheel : TouchingWhat.Nothing;
						break;
					case ToolButtons.Beam:
						ToolDropDown = ToolDropDown == TouchingWhat.Nothing ? TouchingWhat.Beam : TouchingWhat.Nothing;
						break;
					case ToolButtons.Position:
						ToolDropDown = ToolDropDown == TouchingWhat.Nothing ? TouchingWhat.Position : TouchingWhat.Nothing;
						break;
					}

				}

			}
		}
	}

	/// <summary>
	/// The field starts at the enum default, Wheel (value 0), not Nothing.
	/// </summary>
	TouchingWhat toolDropDown;

	TouchingWhat ToolDropDown
	{
		get
		{
			return toolDropDown;
		}
		set
		{
			// Only real changes do work: the old drop-down is torn down before the new one is
			// built.
			if(value != toolDropDown)
			{
				switch(toolDropDown){
				case TouchingWhat.Wheel:
					// Restores the main wheel icon's updateTick to its cycleTime, undoing the
					// per-tool speed set when the wheel list opened.
					wheelIconRenderer.GetComponent<PermaSpinElment>().updateTick = wheelIconRenderer.GetComponent<PermaSpinElment>().cycleTime;
					foreach(GameObject go in dropDownItems){
						// DestroyImmediate removes the clones within this call, so the new clones
						// can take indices 0 and 1 straight after Clear.
						DestroyImmediate(go);
					}
					dropDownItems.Clear();
				break;
				case TouchingWhat.Beam:
				case TouchingWhat.Position:
					foreach(GameObject go in dropDownItems){
						DestroyImmediate(go);
					}
					dropDownItems.Clear();
				break;
				}

				switch(value)
				{
				case TouchingWhat.Wheel:

					PermaSpinElment p = wheelIconRenderer.GetComponent<PermaSpinElment>();
					// wheelIconCycleTimes is indexed by the ToolType value. The sign sets
					// direction and the magnitude sets updateTick, so an entry of -2 gives
					// updateTick 2 with clockWise false.
					p.updateTick = Mathf.Abs(wheelIconCycleTimes[(int)selectedWheelTool]);
					p.clockWise = wheelIconCycleTimes[(int)selectedWheelTool] > 0;
					// The whole button is cloned 1.1 button heights below the original and the
					// second clone 2.2 heights below, leaving a 0.1-height gap between them.
					dropDownItems.Add((GameObject)Instantiate(wheelIconRenderer.transform.parent.gameObject,wheelIconRenderer.transform.parent.position + Vector3.down * 1.1f * wheelIconRenderer.transform.parent.renderer.bounds.size.y,Quaternion.identity));
					// The clone has no parent, so copying the original's lossyScale keeps it the
					// same size on screen.
					dropDownItems[0].transform.localScale = wheelIconRenderer.transform.parent.lossyScale;
					dropDownItems[0].transform.GetComponent<SpriteRenderer>().sprite = unselectedToolBackground;
					// The list shows the other two wheels in rotation: for a selected index s it
					// shows (s+1)%3 and then (s+2)%3, so Wheel3 (2) lists index 0 and then index
					// 1.
					dropDownItems[0].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = SceneManager.Theme.wheelSprites[((int)selectedWheelTool + 1) % 3];
					p = dropDownItems[0].transform.GetChild(0).GetComponent<PermaSpinElment>();
					p.updateTick = Mathf.Abs(wheelIconCycleTimes[((int)selectedWheelTool + 1) % 3]);
					p.clockWise = wheelIconCycleTimes[((int)selectedWheelTool + 1) % 3] > 0;

					dropDownItems.Add((GameObject)Instantiate(wheelIconRenderer.transform.parent.gameObject,wheelIconRenderer.transform.parent.position + Vector3.down * 2.2f * wheelIconRenderer.transform.parent.renderer.bounds.size.y,Quaternion.identity));
					dropDownItems[1].transform.localScale = wheelIconRenderer.transform.parent.lossyScale;
					dropDownItems[1].transform.GetComponent<SpriteRenderer>().sprite = unselectedToolBackground;
					dropDownItems[1].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = SceneManager.Theme.wheelSprites[((int)selectedWheelTool + 2) % 3];
					p = dropDownItems[1].transform.GetChild(0).GetComponent<PermaSpinElment>();
					p.updateTick = Mathf.Abs(wheelIconCycleTimes[((int)selectedWheelTool + 2) % 3]);
					p.clockWise = wheelIconCycleTimes[((int)selectedWheelTool + 2) % 3] > 0;
				break;
				case TouchingWhat.Beam:
					dropDownItems.Add((GameObject)Instantiate(beamIconRenderer.transform.parent.gameObject,beamIconRenderer.transform.parent.position + Vector3.down * 1.1f * beamIconRenderer.transform.parent.renderer.bounds.size.y,Quaternion.identity));
					dropDownItems[0].transform.localScale = beamIconRenderer.transform.parent.lossyScale;
					dropDownItems[0].transform.GetComponent<SpriteRenderer>().sprite = unselectedToolBackground;
					// The beam and positioning groups have two sub-tools each, so their single
					// entry shows whichever one is not selected.
					dropDownItems[0].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = selectedBeamTool == ToolType.SolidBeam ? waterBeamSprite : solidBeamSprite;
				break;
				case TouchingWhat.Position:
					dropDownItems.Add((GameObject)Instantiate(positioningIconRenderer.transform.parent.gameObject,positioningIconRenderer.transform.parent.position + Vector3.down * 1.1f * positioningIconRenderer.transform.parent.renderer.bounds.size.y,Quaternion.identity));
					dropDownItems[0].transform.localScale = positioningIconRenderer.transform.parent.lossyScale;
					dropDownItems[0].transform.GetComponent<SpriteRenderer>().sprite = unselectedToolBackground;
					dropDownItems[0].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = selectedPositioningTool == ToolType.Move ? deleteSprite : moveSprite;
				break;
				case TouchingWhat.Nothing:
					foreach(GameObject go in dropDownItems){
						DestroyImmediate(go);
					}
					dropDownItems.Clear();
				break;
				}
				// The field is assigned last so that the teardown switch above still sees the
				// previous value.
				toolDropDown = value;
			}
		}
	}

	private Camera GUICam;
	private Rect[] dragRects;
	private Vector2 mouseScreenPos;
	private Vector3 mouseWorldPos;

	/// <summary>
	/// Removes the handlers added in Awake so SceneManager's static events no longer call into this
	/// destroyed component.
	/// </summary>
	void OnDestroy(){
        SceneManager.redoUpdateHandler -= this.redoStackChanged;
        SceneManager.buildModeChangeHandler -= this.BuildModeChange;
	}

	void Awake() {
        selectedWheelTool = ToolType.Wheel1;
		selectedBeamTool = ToolType.WaterBeam;
        selectedPositioningTool = ToolType.Move;
		// Uses the Camera component on this same GameObject.
		GUICam = camera;
		currentlyTouching = TouchingWhat.Nothing;
		// The list must exist before the next line, because leaving the default Wheel state
		// iterates dropDownItems.
		dropDownItems = new List<GameObject>();
		// Because the field defaults to Wheel, this runs the Wheel teardown once, resetting the
		// spinner's updateTick and clearing the empty list, and leaves the state at Nothing.
		ToolDropDown = TouchingWhat.Nothing;
        SceneManager.redoUpdateHandler += this.redoStackChanged;
        SceneManager.buildModeChangeHandler += this.BuildModeChange;
		aGUI.AlignVisualObjectToCamera(buildModeIconRenderer.transform.parent.gameObject,GUICam,aGUI.HAlign.Left,aGUI.VAlign.Bottom,Vector2.zero);
		aGUI.AlignVisualObjectToCamera(optionsBackground.gameObject,GUICam,aGUI.HAlign.Right,aGUI.VAlign.Bottom,Vector2.right);
		aGUI.AlignVisualObjectToCamera(cameraBackgroundRenderer.transform.parent.parent.parent.gameObject,GUICam,aGUI.HAlign.Center,aGUI.VAlign.Top,Vector2.up + Vector2.right * 0.35f);
		aGUI.AlignVisualObjectToCamera(undoIcon.transform.parent.gameObject,GUICam,aGUI.HAlign.Center,aGUI.VAlign.Bottom,Vector2.right * 0.5f);
        
		// Has three slots, indexed by TouchingWhat Wheel, Beam and Position and used only for
		// long-press detection. They are computed once from each button's top renderer bounds in
		// screen space.
		dragRects = new Rect[3];
		Vector3 screenMin = GUICam.WorldToScreenPoint(wheelIconRenderer.transform.parent.parent.parent.renderer.bounds.min);
		Vector3 screenMax = GUICam.WorldToScreenPoint(wheelIconRenderer.transform.parent.parent.parent.renderer.bounds.max);
		dragRects[(int)TouchingWhat.Wheel] = new Rect(screenMin.x,screenMin.y,(screenMax - screenMin).x,(screenMax - screenMin).y);
		screenMin = GUICam.WorldToScreenPoint(beamIconRenderer.transform.parent.parent.parent.renderer.bounds.min);
		screenMax = GUICam.WorldToScreenPoint(beamIconRenderer.transform.parent.parent.parent.renderer.bounds.max);
		dragRects[(int)TouchingWhat.Beam] = new Rect(screenMin.x,screenMin.y,(screenMax - screenMin).x,(screenMax - screenMin).y);
		screenMin = GUICam.WorldToScreenPoint(positioningIconRenderer.transform.parent.parent.parent.renderer.bounds.min);
		screenMax = GUICam.WorldToScreenPoint(positioningIconRenderer.transform.parent.parent.parent.renderer.bounds.max);
		dragRects[(int)TouchingWhat.Position] = new Rect(screenMin.x,screenMin.y,(screenMax - screenMin).x,(screenMax - screenMin).y);

		// The wheel button's hit bounds are cached here, while the beam, positioning and camera
		// bounds are recomputed on every OnGUI call.
		wheelButtonBounds = aGUI.GetHierachyBounds(wheelIconRenderer.transform.parent.parent.parent.gameObject);

	}

	Bounds wheelButtonBounds;

	float touchStartTime;
	int i;

	/// <summary>
	/// OnGUI runs once per IMGUI event, so press tracking is split across MouseDown, MouseUp and
	/// Layout passes.
	/// </summary>
	void OnGUI () {
		if(SceneManager.CurrentMenu == GameMenus.Game){
			var b = GUI.skin.button;
			// GUIStyle is a reference type, so this blanks the backgrounds of the shared skin's
			// button style itself.
			b.active.background = b.hover.background = b.normal.background = null;

			if(currentlyTouching == TouchingWhat.Nothing){
				if(Event.current.type == EventType.MouseDown){
					if(SceneManager.BuildMode){
						mouseScreenPos = Event.current.mousePosition;
						// Event.mousePosition has its origin at the top left, while
						// WorldToScreenPoint rects use the bottom left, so y is flipped before the
						// test.
						mouseScreenPos.y = Screen.height - mouseScreenPos.y;
					
						// The first rect containing the press wins, and its time is kept to
						// measure the hold.
						for(i = 0;i < 3;++i){
							if(dragRects[i].Contains(mouseScreenPos)){
								currentlyTouching = (TouchingWhat)i;
								touchStartTime = Time.time;
								break;
							}
						}
					}
					
				}
			}
			else if(Event.current.type == EventType.MouseUp){
				currentlyTouching = TouchingWhat.Nothing;
			}
			else if(Event.current.type == EventType.Layout){
				// Once the hold passes 0.5 s, the group's drop-down opens and its button is
				// selected. If that button was not active, its setter closes the drop-down again.
				// The next Layout pass, with the press still held, reopens it because the button
				// now matches.
				if(ToolDropDown != currentlyTouching && Time.time - touchStartTime > 0.5f){
					ToolDropDown = currentlyTouching;
					
					switch(currentlyTouching){
					case TouchingWhat.Wheel:
						if(ActiveToolButton != ToolButtons.Wheel){
							ActiveToolButton = ToolButtons.Wheel;
						}
						break;
					case TouchingWhat.Beam:
						if(ActiveToolButton != ToolButtons.Beam){
							ActiveToolButton = ToolButtons.Beam;
						}
						break;
					case TouchingWhat.Position:
						if(ActiveToolButton != ToolButtons.Position){
							ActiveToolButton = ToolButtons.Position;
						}
						break;
					}
					
					Debug.Log("Detected that touch lasted longer than .5 seconds");
				}
				
			}
			
			if(ToolDropDown != TouchingWhat.Nothing){
				Bounds itemBounds;
				// Each clone's hit box is centred on the clone and sized from the beam button's
				// bounds, whatever the group.
				for(i = 0;i < dropDownItems.Count;++i){
					itemBounds = new Bounds(dropDownItems[i].transform.position,beamIconRenderer.transform.parent.gameObject.renderer.bounds.size);
					if(aGUI.BoundsBasedButton(GUICam,itemBounds)){
						switch(ToolDropDown){
						case TouchingWhat.Wheel:
							// The wheel tool comes from the clone sprite's index in the theme's
							// wheelSprites, cast to ToolType, so a sprite at index 1 gives
							// (ToolType)1.
							newBrush = (ToolType)SceneManager.Theme.wheelSprites.ToList().IndexOf((dropDownItems[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite));
							selectedWheelTool = newBrush;
							wheelIconRenderer.sprite = dropDownItems[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
							// With Wheel already active, the setter takes its same-button branch:
							// the remembered tool now differs from SelectedTool, so it applies it
							// and closes the list.
							ActiveToolButton = ToolButtons.Wheel;
							break;
						case TouchingWhat.Beam:
							newBrush = dropDownItems[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite == waterBeamSprite ? ToolType.WaterBeam : ToolType.SolidBeam;
							selectedBeamTool = newBrush;
							beamIconRenderer.sprite = selectedBeamTool == ToolType.WaterBeam ? waterBeamSprite : solidBeamSprite;
							ActiveToolButton = ToolButtons.Beam;
							break;
						case TouchingWhat.Position:
							newBrush = dropDownItems[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite == moveSprite ? ToolType.Move : ToolType.Delete;
							selectedPositioningTool = newBrush;
							positioningIconRenderer.sprite = selectedPositioningTool == ToolType.Move ? moveSprite : deleteSprite;
							ActiveToolButton = ToolButtons.Position;
							break;
						}
						// Returning stops the toolbar buttons below from also reacting to this
						// same event.
						return;
					}
				}
			}

			// Leaving build mode first switches to the camera tool, then toggles the flag.
			if(aGUI.BoundsBasedButton(GUICam,buildModeIconRenderer.transform.parent.renderer.bounds)){
				if(SceneManager.BuildMode)
				{
					ActiveToolButton = ToolButtons.Cam;
				}
				
				SceneManager.BuildMode = !SceneManager.BuildMode;
			}

            if (aGUI.BoundsBasedButton(GUICam, optionsBackground.transform.renderer.bounds))
            {
                SceneManager.CurrentMenu = GameMenus.OptionsSlide;
            }
	
			if(SceneManager.BuildMode){
				if(aGUI.BoundsBasedButton(GUICam,wheelButtonBounds)){
					ActiveToolButton = ToolButtons.Wheel;
				}
				if(aGUI.BoundsBasedButton(GUICam,aGUI.GetHierachyBounds(beamIconRenderer.transform.parent.parent.parent.gameObject))){
					ActiveToolButton = ToolButtons.Beam;
				}
				if(aGUI.BoundsBasedButton(GUICam,aGUI.GetHierachyBounds(positioningIconRenderer.transform.parent.parent.parent.gameObject))){
					ActiveToolButton = ToolButtons.Position;
				}
				if(aGUI.BoundsBasedButton(GUICam,aGUI.GetHierachyBounds(cameraBackgroundRenderer.transform.parent.parent.gameObject))){
					ActiveToolButton = ToolButtons.Cam;
				}
				if(aGUI.BoundsBasedButton(GUICam,undoIcon.renderer.bounds)){
                    SceneManager.Instance.Undo();
				}
				// Redo can only be hit while its icon is active, which redoStackChanged controls.
				if(redoIcon.gameObject.activeInHierarchy && aGUI.BoundsBasedButton(GUICam,redoIcon.renderer.bounds)){
                    SceneManager.Instance.Redo();
				}
				
				if(aGUI.BoundsBasedButton(GUICam,RecZoneRenderer.renderer.bounds)){
					SceneManager.CurrentMenu = GameMenus.Progress;
				}
			}
		}
	}

	void Update(){
		// A new touch in build mode while no IMGUI control is hot closes any open drop-down.
		if(SceneManager.BuildMode && UnityEngine.GUIUtility.hotControl == 0 && Input.touches.Count() > 0 && Input.touches[0].phase == TouchPhase.Began){
			ToolDropDown = TouchingWhat.Nothing;
		}
	}

	List<GameObject> dropDownItems;
	/// <summary>
	/// Scratch value shared by the ActiveToolButton setter and the drop-down handling in OnGUI.
	/// </summary>
	ToolType newBrush;

	/// <summary>
	/// When cleared is true the redo icon is hidden; when false it is shown. The active checks skip
	/// SetActive calls that would change nothing.
	/// </summary>
	public void redoStackChanged(bool cleared){
		if(cleared){
			if(redoIcon.gameObject.activeInHierarchy){
				redoIcon.gameObject.SetActive(false);
			}
		}
		else{
            Debug.Log("caught redo event with cleare = false");
			if(!redoIcon.gameObject.activeInHierarchy){
					redoIcon.gameObject.SetActive(true);
			}
		}
    }
    
    /// <summary>
    /// Shows the play sprite while build mode is on and the stop sprite otherwise.
    /// </summary>
    public void BuildModeChange(bool enablingBuildMode)
    {
        if (enablingBuildMode)
        {
            buildModeIconRenderer.sprite = playSprite;
        }
        else
        {
            buildModeIconRenderer.sprite = stopSprite;
        }
    }
}

/*
 * Drives the in-game toolbar from a shared tool selection held on SceneManager. Each tool group
 * (wheels, beams, placement) remembers its last sub-tool in a private field, and its property
 * setter rotates or swaps the group's button sprites to put that sub-tool first. Toggle callbacks
 * pick a group through ActiveToolButton, which writes the group's remembered sub-tool back to
 * SceneManager.SelectedTool. SceneManager's change handlers then call SelectedToolChanged, which
 * updates the remembered sub-tool, so selection flows UI → SceneManager → back into this class.
 * Build mode takes the same round trip through BuildMode and OnBuildModeChange.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameUIManager : MonoBehaviour
{

    public Toggle recToggle;
    public Toggle musicToggle;
    public Toggle soundToggle;
    public Toggle camModeToggle;
    public Toggle wheelsToggle;
    public Toggle beamToggle;
    public Toggle placementToggle;
    public Toggle buildModeToggle;
    public Image[] wheelImages;
    public Image[] beamImages;
    public Image[] placementImages;
    public Image playImage;

    public enum ToolButtons { Wheel, Beam, Position, Cam };

    private ToolType selectedWheelTool;
    private ToolType selectedBeamTool;
    private ToolType selectedPositioningTool;

    ThemeContainer theme;
    private ToolType SelectedWheelTool
    {
        get { return selectedWheelTool; }
        set
        {
            if (value != selectedWheelTool)
            {

                // Rotates the three sprites by the tool's integer value modulo 3, so the first
                // image always shows the selected wheel; e.g. a value of 4 puts sprites 1, 2, 0
                // into images 0, 1, 2.
                for (int i = 0; i < 3; i++)
                {
                    wheelImages[i].sprite = SceneManager.Theme.wheelSprites[((int)value + i) % 3];
                }
                selectedWheelTool = value;
            }
        }
    }

    private ToolType SelectedPositioningTool
    {
        get { return selectedPositioningTool; }
        set
        {
            if (value != selectedPositioningTool)
            {
                // Slot 0 shows the selected placement tool and slot 1 the other one; the beam
                // setter below does the same.
                placementImages[0].sprite = (value == ToolType.Delete) ? SceneManager.Theme.deleteUISprite : SceneManager.Theme.moveUISprite;
                placementImages[1].sprite = (value == ToolType.Delete) ? SceneManager.Theme.moveUISprite : SceneManager.Theme.deleteUISprite;
                selectedPositioningTool = value;
            }
        }
    }

    private ToolType SelectedBeamTool
    {
        get { return selectedBeamTool; }
        set
        {
            if (value != selectedBeamTool)
            {
                beamImages[0].sprite = (value == ToolType.SolidBeam) ? SceneManager.Theme.solidBeamUISprite : SceneManager.Theme.waterBeamUISprite;
                beamImages[1].sprite = (value == ToolType.SolidBeam) ? SceneManager.Theme.waterBeamUISprite : SceneManager.Theme.solidBeamUISprite;
                selectedBeamTool = value;
            }
        }
    }

    /// <summary>
    /// Derives the active group from SceneManager.SelectedTool rather than storing it, so it can't
    /// drift from the shared selection; any unlisted tool, such as None, reads as Cam.
    /// </summary>
    ToolButtons ActiveToolButton
    {
        get
        {
            switch (SceneManager.SelectedTool)
            {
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
            }
            return ToolButtons.Cam;
        }
        set
        {
            // Choosing the group that is already active does nothing, so a toggle that re-fires
            // does not reset the tool to the group's remembered one.
            if (value != ActiveToolButton)
            {
                switch (value)
                {
                    case ToolButtons.Wheel:
                        SceneManager.SelectedTool = selectedWheelTool;
                        break;
                    case ToolButtons.Beam:
                        SceneManager.SelectedTool = selectedBeamTool;
                        break;
                    case ToolButtons.Position:
                        SceneManager.SelectedTool = selectedPositioningTool;
                        break;
                    case ToolButtons.Cam:
                        SceneManager.SelectedTool = ToolType.CameraOps;
                        break;
                }
            }
        }
    }


    void Awake()
    {
        theme = SceneManager.Theme;
        // Seeding with None makes each setter below see a change, so all sprite sets are drawn
        // once at startup; without this, a default equal to the initial tool would skip the sprite
        // update.
        selectedBeamTool = ToolType.None;
        selectedWheelTool = ToolType.None;
        selectedPositioningTool = ToolType.None;
        SelectedWheelTool = ToolType.Wheel1;
        SelectedBeamTool = ToolType.SolidBeam;
        SelectedPositioningTool = ToolType.Move;
        // These handlers are reached through the SceneManager type, not this instance, so they
        // stay subscribed until OnDestroy removes them.
        SceneManager.selectedToolChangedHandlers += SelectedToolChanged;
        SceneManager.buildModeChangeHandler += OnBuildModeChange;
    }

    void OnDestroy()
    {
        SceneManager.selectedToolChangedHandlers -= SelectedToolChanged;
        SceneManager.buildModeChangeHandler -= OnBuildModeChange;
    }

    // Use this for initialization
    void Start()
    {


        //Initiate buttons based on settings

        //Recording
        recToggle.isOn = SceneManager.Settings.RecordingEnabled;
        // The button colour is set here once from the saved setting.
        recToggle.GetComponent<Image>().color = (recToggle.isOn) ? theme.selectedUIColor : theme.unselectedUIColor;

        //Sound
        soundToggle.isOn = SceneManager.Settings.SoundEnabled;
        soundToggle.GetComponent<Image>().color = (soundToggle.isOn) ? theme.selectedUIColor : theme.unselectedUIColor;

        //Music
        musicToggle.isOn = SceneManager.Settings.MusicEnabled;
        musicToggle.GetComponent<Image>().color = (musicToggle.isOn) ? theme.selectedUIColor : theme.unselectedUIColor;

    }


    #region Button Press Logic

    public void CameraToggleValueChanged()
    {
        // Toggle change events fire when a toggle turns off as well as on; only the toggle turning
        // on picks a group.
        if (camModeToggle.isOn)
        {
            ActiveToolButton = ToolButtons.Cam;
        }
    }

    public void WheelToggleValueChanged()
    {
        if (wheelsToggle.isOn)
        {
            ActiveToolButton = ToolButtons.Wheel;
        }
    }

    public void BeamToggleValueChanged()
    {
        if (beamToggle.isOn)
        {
            ActiveToolButton = ToolButtons.Beam;
        }
    }

    public void PlacementToggleValueChanged()
    {
        if (placementToggle.isOn)
        {
            ActiveToolButton = ToolButtons.Position;
        }
    }
    #endregion

    #region Toggle Dropdown Handling
    /// <summary>
    /// Runs for every change of SceneManager.SelectedTool and only records the sub-tool, redrawing
    /// its group's sprites. It never writes SelectedTool back, so no update loop can form.
    /// </summary>
    public void SelectedToolChanged(ToolType newTool)
    {
        switch (newTool)
        {
            case ToolType.Wheel1:
            case ToolType.Wheel2:
            case ToolType.Wheel3:
                SelectedWheelTool = newTool;
                break;
            case ToolType.WaterBeam:
            case ToolType.SolidBeam:
                SelectedBeamTool = newTool;
                break;
            case ToolType.Delete:
            case ToolType.Move:
                SelectedPositioningTool = newTool;
                break;
            case ToolType.CameraOps:
                // If this toggle's change event reaches CameraToggleValueChanged, ActiveToolButton
                // already reads Cam and its setter stops there.
                camModeToggle.isOn = true;
                break;
        }
    }

    public void IncrementSelectedWheel(int byAmount)
    {

        // Steps through the three wheels from the stored wheel's integer value; e.g. a value of 5
        // with byAmount 1 gives 6 % 3 = 0, so Wheel1. The stored wheel changes only later, when
        // SelectedToolChanged runs.
        SceneManager.SelectedTool = (ToolType)((int)ToolType.Wheel1 + ((int)selectedWheelTool + byAmount) % 3);

        wheelsToggle.GetComponent<ToggleDropdownBehaviour>().HandleClick(null);
    }

    public void SwitchSelectedBeam()
    {
        // Flips between the two beams, with any tool other than SolidBeam counted as WaterBeam.
        SceneManager.SelectedTool = (SelectedBeamTool == ToolType.SolidBeam) ? ToolType.WaterBeam : ToolType.SolidBeam;
        beamToggle.GetComponent<ToggleDropdownBehaviour>().HandleClick(null);
    }

    public void SwitchSelectedPlacementTool()
    {
        SceneManager.SelectedTool = (SelectedPositioningTool == ToolType.Delete) ? ToolType.Move : ToolType.Delete;
        placementToggle.animator.SetTrigger("ReSelect");
    }

    public void BuildModeToggleValueChanged()
    {
        // Passes the toggle state to SceneManager; the play and stop sprite is changed only in
        // OnBuildModeChange.
        SceneManager.BuildMode = buildModeToggle.isOn;
    }

    public void OnBuildModeChange(bool buildModeEnabled)
    {
        // Build mode is pushed onto the toggle only when it turns on and the toggle is off; when
        // it turns off, the toggle is left as it is.
        if (buildModeEnabled && !buildModeToggle.isOn)
        {
            buildModeToggle.isOn = true;
            buildModeToggle.animator.SetTrigger("StopPlay");
        }
        playImage.sprite = (buildModeEnabled) ? theme.playUISprite : theme.stopUIsprite;
    }

    #endregion
}

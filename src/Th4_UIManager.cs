/*
 * Drives the game's menu screens by reacting to menu, level and settings events raised by
 * SceneManager and GameSettings, enabling and disabling the matching canvases, cameras and list
 * panels. Awake subscribes the handlers and OnDestroy removes the same set, so the static instance
 * and its button dictionary serve only while this component exists. Buttons only assign
 * SceneManager.CurrentMenu; OnMenuChange then hides the old menu before showing the new one. The
 * recording, sound and music toggles on the main and in-game menus each write one shared setting
 * and are repainted together from it. Coroutines post level uploads and ratings as multipart forms
 * and wait frame by frame for a JSON reply.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Net;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;

public class Th4_UIManager : MonoBehaviour {
	#region FIELDS
	public Camera		particleCam;
	public Camera		logoCam;

	public Canvas		mainMenuCanvas;
	public Canvas		ingameMenuCanvas;
	public Canvas		campaignMenuCanvas;
	public Canvas		progressCanvas;
	public Canvas		comunityMainCanvas;
	
	public Th4_PLevelListManager	pLevelPanel;
	public Th4_CLevelListManager	cLevelPanel;
	
	public Color		textColor;
	public Color		highlightedTextColor;

	public Animator 	mainMenuCampaignButtonAnimator;
	public Animator 	logoAnimator;
	
	//EveryPlay
	public InGameUIManager			ingameUIManager;
	/// <summary>
	/// -1 means no campaign button is highlighted; otherwise it is the levelButtons key whose text
	/// OnCurrentLevelChange recolored.
	/// </summary>
	private int						highlightedCampaignButtonID; // for highlighting campaign level selection button
	private ThemeContainer			theme;

	/// <summary>
	/// Assigned in Awake, so RegisterLevelButton and any use of Instance need this component to
	/// have woken first.
	/// </summary>
	private static Th4_UIManager					instance;
	/// <summary>
	/// Keyed by each button's levelID; every lookup in this class assumes the key was registered
	/// and throws otherwise.
	/// </summary>
	public	Dictionary <int, CampaignButtonBehaviour>		levelButtons;

	// MAIN MENU
	public Toggle 					mainMenuRecorgingToggle;
	public Toggle 					mainMenuSoundToggle;
	public Toggle 					mainMenuMusicToggle;

	// PROGRESS MENU
	public Text						levelTypeSpecificProgressButtonText;
	public Animator					ratingButtonAnimator;
	public InputField				playerNameField;
	public GameObject				progressPersonalOnlyPart;

	#endregion
	#region PROPERTIES
	public static Th4_UIManager Instance {
		get {
			return instance;
		}
	}
	#endregion
	#region MONO_METHODS
	private void Awake() {
		// Starting at -1 keeps the first OnCurrentLevelChange from resetting a button that was
		// never highlighted.
		highlightedCampaignButtonID = -1;
		instance = this;
		levelButtons = new Dictionary<int, CampaignButtonBehaviour> ();
		// Cached because every toggle repaint reads its selected and unselected colors.
		theme = SceneManager.Theme;
		// SETUP SINGLETON DELEGATES
	 	SceneManager.onMaxAvailableLevelUpdate += OnMaxAvailableLevelUpdate;
		SceneManager.menuChangeProcessor += OnMenuChange;
   		GameSettings.onRecordingEnabledChange += OnRecordingEnambleChange;
		GameSettings.onSoundEnabledChange += OnSoundEnambleChange;
		GameSettings.onMusicEnabledChange += OnMusicEnabledChange;

		SceneManager.onCurrentLevelChange += OnCurrentLevelChange;

		// Set default name
		if (PlayerPrefs.HasKey ("CommunityPlayerName")) {
			// Restores the name that NextContextSpecificStep saved before the last personal level
			// upload; otherwise a default fills the field.
			playerNameField.text = PlayerPrefs.GetString ("CommunityPlayerName");
		} else {
			playerNameField.text = "Player 1";
		}

	}
	
	private void Start() {
		// Paints all three toggle pairs once from the stored settings, since the handlers added in
		// Awake only react to later changes.
		UpdateRecordingToggles();
		UpdateSoundToggles();
		UpdateMusicToggles();
	}

	/// <summary>
	/// Removes exactly the handlers added in Awake so the static events hold no reference to a
	/// destroyed component.
	/// </summary>
	private void OnDestroy() {

		// RELEASE SINGLETON DELEGATES
		SceneManager.onMaxAvailableLevelUpdate -= OnMaxAvailableLevelUpdate;
		SceneManager.menuChangeProcessor -= OnMenuChange;
		GameSettings.onRecordingEnabledChange -= OnRecordingEnambleChange;
		GameSettings.onSoundEnabledChange -= OnSoundEnambleChange;
		GameSettings.onMusicEnabledChange -= OnMusicEnabledChange;

		SceneManager.onCurrentLevelChange -= OnCurrentLevelChange;

	}
	#endregion
	#region METHODS

	// SETUP
	public static void RegisterLevelButton (CampaignButtonBehaviour buttonBehave) {
		// Dictionary.Add throws on a duplicate levelID.
		instance.levelButtons.Add (buttonBehave.levelID, buttonBehave);
	}
	
  	// CAMPAIGN/COMUNITY MENU
	public void OnMaxAvailableLevelUpdate() {
		// Only the button for the new maximum level is refreshed.
		levelButtons[SceneManager.MaxAvailableLevel].UpdateButton();
	}
	
	/// <summary>
	/// Called through SceneManager.menuChangeProcessor. The first switch hides what the old menu
	/// showed and the second shows the new one; because most menus share particleCam, this order
	/// leaves the camera enabled when moving between two menus that both use it.
	/// </summary>
	public void OnMenuChange (GameMenus oldMenu, GameMenus newMenu) {

		switch (oldMenu)
		{
			case GameMenus.LevelSelection :
				particleCam.enabled = false;
				campaignMenuCanvas.enabled = false;
				break;

			case GameMenus.None : 
				ingameMenuCanvas.enabled = false;
				break;

			case GameMenus.Main :
				particleCam.enabled = false;
				logoCam.enabled = false;
				mainMenuCanvas.enabled = false;
				break;

			case GameMenus.Progress :

				progressCanvas.enabled = false;
				particleCam.enabled = false;

				// Leaving the progress screen undoes per-type state: a community level's rating
				// button is shown again after NextContextSpecificStep hid it, and the
				// personal-only section is hidden.
				switch (SceneManager.LevelType) {
					case LevelTypeValue.Comunity:
						// Clearing the opposite trigger first keeps a still pending HideButton
						// from firing after ShowButton.
						ratingButtonAnimator.ResetTrigger("HideButton");
						ratingButtonAnimator.SetTrigger("ShowButton");
						break;
					case LevelTypeValue.Personal:
						progressPersonalOnlyPart.SetActive(false);
						break;
				}
				break;

			case GameMenus.Community:

				particleCam.enabled = false;
				comunityMainCanvas.enabled = false;
				break;

			case GameMenus.PLevelList :

				pLevelPanel.Hide ();
				particleCam.enabled = false;
				break;

			case GameMenus.CLevelList :

				cLevelPanel.Hide ();
				particleCam.enabled = false;
				break;
		}

		switch (newMenu) 
		{
			case GameMenus.LevelSelection :			
				particleCam.enabled = true;
				campaignMenuCanvas.enabled = true;
				break;

			case GameMenus.None : 

				ingameMenuCanvas.enabled = true;
				break;

			case GameMenus.Main :
			
				particleCam.enabled = true;
				logoCam.enabled = true;
				mainMenuCanvas.enabled = true;

				// The animator stays disabled until BeginLogoAnim enables it, so only a visit
				// before that starts the delayed logo animation.
				if (!logoAnimator.enabled)
				{
					StartCoroutine (BeginLogoAnim ());
				}

				break;

			case GameMenus.Progress :

				// The shared button's label names what NextContextSpecificStep will do for this
				// level type.
				switch (SceneManager.LevelType) {
					case LevelTypeValue.Campaign:
						levelTypeSpecificProgressButtonText.text = "Next level";
						break;
					case LevelTypeValue.Personal:
						levelTypeSpecificProgressButtonText.text = "Publish level";
						progressPersonalOnlyPart.SetActive(true);
						break;
					case LevelTypeValue.Comunity:
						levelTypeSpecificProgressButtonText.text = "Rate level";
						break;
				}
				particleCam.enabled = true;
				progressCanvas.enabled = true;
				break;

			case GameMenus.Community :

				particleCam.enabled = true;
				comunityMainCanvas.enabled = true;
				break;

			case GameMenus.PLevelList :

				pLevelPanel.Show ();
				particleCam.enabled = true;
				break;
			
			case GameMenus.CLevelList :
				
				particleCam.enabled = true;
				cLevelPanel.Show ();
				break;

		}			
	}
	

 
	
	//MAIN MENU STUFF
	
	//RECORDING
	public void ToggleRecording(bool fromMain) {
		// fromMain picks which toggle is the source; UpdateRecordingToggles then sets both toggles
		// from the setting.
		SceneManager.Settings.RecordingEnabled = fromMain ? mainMenuRecorgingToggle.isOn : ingameUIManager.recToggle.isOn;
	}
	public void UpdateRecordingToggles() {
		// Color and isOn for both toggles come from the setting, never from each other, so the
		// pair always matches.
		Color newColor = SceneManager.Settings.RecordingEnabled ? theme.selectedUIColor : theme.unselectedUIColor;
		ingameUIManager.recToggle.GetComponent<Image>().color = newColor;
		mainMenuRecorgingToggle.GetComponent<Image>().color = newColor;
		mainMenuRecorgingToggle.isOn = ingameUIManager.recToggle.isOn = SceneManager.Settings.RecordingEnabled;
	}
	public void OnRecordingEnambleChange() {
		UpdateRecordingToggles();
	}
	
	//SOUND
	public void ToggleSound(bool fromMain) {
   		// Same pattern as ToggleRecording, for the sound setting.
   		SceneManager.Settings.SoundEnabled = fromMain ? mainMenuSoundToggle.isOn: ingameUIManager.soundToggle.isOn;
	}
	public void UpdateSoundToggles() {
		Color newColor = SceneManager.Settings.SoundEnabled ? theme.selectedUIColor : theme.unselectedUIColor;
		ingameUIManager.soundToggle.GetComponent<Image>().color = newColor;
		mainMenuSoundToggle.GetComponent<Image>().color = newColor;
		mainMenuSoundToggle.isOn = ingameUIManager.soundToggle.isOn = SceneManager.Settings.SoundEnabled;
	}
	
	public void OnSoundEnambleChange() {
		UpdateSoundToggles();
	}
	
	//MUSIC
	public void ToggleMusic(bool fromMain) {
		// Same pattern as ToggleRecording, for the music setting.
		SceneManager.Settings.MusicEnabled = fromMain ? mainMenuMusicToggle.isOn : ingameUIManager.musicToggle.isOn;
	}
	public void UpdateMusicToggles() {
		Color newColor = SceneManager.Settings.MusicEnabled ? theme.selectedUIColor : theme.unselectedUIColor;
		ingameUIManager.musicToggle.GetComponent<Image>().color = newColor;
		mainMenuMusicToggle.GetComponent<Image>().color = newColor;
		mainMenuMusicToggle.isOn = ingameUIManager.musicToggle.isOn = SceneManager.Settings.MusicEnabled;
	}
	
	public void OnMusicEnabledChange() {
		UpdateMusicToggles();
	}

	IEnumerator BeginLogoAnim () {

		// Delays the logo animation one second after the main menu first appears.
		yield return new WaitForSeconds (1f);
		logoAnimator.enabled = true;
	}

	// MAIN MENU BUTTON CLICK
	public void OpenCampaignMenu() {
		SceneManager.CurrentMenu = GameMenus.LevelSelection;
	}
	
	public void OpenCommunityMenu () {
		SceneManager.CurrentMenu = GameMenus.Community;
	}

	public void OpenMainMenu() {
		SceneManager.CurrentMenu = GameMenus.Main;
	}
	
	// IN-GAME MENU BUTTON CLICK
	public void CloseMenu() {
		SceneManager.CurrentMenu = GameMenus.None;
	}

	// MENU BAR BUTTONS
	public void OpenLastMenu() {
		// Returns to whichever menu SceneManager recorded as previousMenu.
		SceneManager.CurrentMenu = SceneManager.Instance.previousMenu;
	}

	/// <summary>
	/// Moves the campaign highlight to the new current level. The old button is reset only when it
	/// is the highlighted one and not negative; for other level types nothing new is highlighted
	/// and the ID goes back to -1. Example: campaign level 2 to 3 resets button 2's color and
	/// animator, then button 3 is recolored once its animator leaves any transition.
	/// </summary>
	public void OnCurrentLevelChange (int oldLevelID, int newLevelID) {
		if (SceneManager.LevelType == LevelTypeValue.Campaign) {
			if (oldLevelID == highlightedCampaignButtonID && oldLevelID >=0) {
				levelButtons[oldLevelID].buttonText.color = Instance.textColor;
				levelButtons[oldLevelID].animator.Rebind();
			}
			// The color is applied from a coroutine so it waits until the button's animator is out
			// of transition.
			StartCoroutine (ScheduleTextColorUpdate (newLevelID, Instance.highlightedTextColor));
			highlightedCampaignButtonID = newLevelID;
		} else {
			if (oldLevelID == highlightedCampaignButtonID && oldLevelID >=0) {
				levelButtons[oldLevelID].buttonText.color = Instance.textColor;
				levelButtons[oldLevelID].animator.Rebind();
			}
			highlightedCampaignButtonID = -1;
		}
	}

	public void EveryplayWatchMore () {
		// Opens the Everyplay UI only while recording is enabled; otherwise a popup points to the
		// option bar.
		if (SceneManager.Settings.RecordingEnabled) {
			Everyplay.Show ();
		} else {
			aPopupNotification.DisplayMessage("Everyplay Recording is curently disabled.\n You can enable it from the option bar" , true);
		}
	}

	public void EveryplayReplay (bool levelComplete) {
		if (SceneManager.Settings.RecordingEnabled) {
			// Example: finishing campaign level index 4 gives "Watch my contraption finish
			// Campaign level 5", as CurrentLevelID is zero-based and shown plus one.
			string metaDataString = levelComplete? "Watch my contraption finish " : "Watch my contraption for ";
			switch (SceneManager.LevelType) {
			case LevelTypeValue.Campaign:
				metaDataString += "Campaign level " + (SceneManager.CurrentLevelID + 1);
				break;
			case LevelTypeValue.Personal:
			case LevelTypeValue.Comunity:
				// Personal and community levels are named by cLevelName in quotes instead of a
				// number.
				metaDataString += "level \"" + SceneManager.Instance.cLevelName + "\"";
				break;
			}
			Everyplay.SetMetadata ("ShareText", metaDataString);
			Everyplay.PlayLastRecording ();
		} else {
			aPopupNotification.DisplayMessage("Everyplay Recording is curently disabled.\n You can enable it from the option bar" , true);
		}
	}
	
	/// <summary>
	/// Builds the same share text as EveryplayReplay but opens the sharing dialog instead of
	/// replaying.
	/// </summary>
	public void EveryplayShare(bool levelComplete) {
		if (SceneManager.Settings.RecordingEnabled) {
			string metaDataString = levelComplete? "Watch my contraption finish " : "Watch my contraption for ";
			switch (SceneManager.LevelType) {
			case LevelTypeValue.Campaign:
				metaDataString += "Campaign level " + (SceneManager.CurrentLevelID + 1);
				break;
			case LevelTypeValue.Personal:
			case LevelTypeValue.Comunity:
				metaDataString += "level \"" + SceneManager.Instance.cLevelName + "\"";
				break;
			}
			Everyplay.SetMetadata ("ShareText", metaDataString);
			Everyplay.ShowSharingModal();
		} else {
			aPopupNotification.DisplayMessage("Everyplay Recording is curently disabled.\n You can enable it from the option bar" , true);
		}
	}

	IEnumerator ScheduleTextColorUpdate (int levelID, Color newTextColor) {
		// Waits for the current frame to end, then checks layer 0 once per frame, setting the
		// color only when no transition is running.
		yield return new WaitForEndOfFrame ();
		while (levelButtons[levelID].animator.IsInTransition (0)) {
			yield return 0;
		}
		levelButtons[levelID].buttonText.color = newTextColor;
		levelButtons[levelID].animator.Rebind();
	}

	/// <summary>
	/// The progress screen's single button does per-type work: campaign advances one level, when
	/// the next is open, and returns to play, community swaps the rating button's triggers,
	/// personal saves the player name and uploads the level.
	/// </summary>
	public void NextContextSpecificStep () {
		switch (SceneManager.LevelType) {
		case LevelTypeValue.Campaign:
			if (SceneManager.CurrentLevelID >= SceneManager.MaxAvailableLevel) break;
			SceneManager.CurrentLevelID++;
			CloseMenu ();
			break;
			
		case LevelTypeValue.Comunity:

			ratingButtonAnimator.ResetTrigger("ShowButton");
			ratingButtonAnimator.SetTrigger("HideButton");
			break;
			
		case LevelTypeValue.Personal:
			PlayerPrefs.SetString ("CommunityPlayerName", playerNameField.text);
			StartCoroutine (SubmitLevel ());
			break;
		}
	}

	public void LoadScene(int sceneID) {
		// Loads a scene by its build index.
		Application.LoadLevel(sceneID);
	}

	public void OpenPLevels () {
		SceneManager.CurrentMenu = GameMenus.PLevelList;	
	}

	public void OpenCLevels () {
		SceneManager.CurrentMenu = GameMenus.CLevelList;
	}

	public void OpenContextualLevelsList () {
		switch (SceneManager.LevelType) {
		case LevelTypeValue.Campaign:
			SceneManager.CurrentMenu = GameMenus.LevelSelection;
			break;
		case LevelTypeValue.Personal:
			SceneManager.CurrentMenu = GameMenus.PLevelList;
			break;
		case LevelTypeValue.Comunity:
			SceneManager.CurrentMenu = GameMenus.CLevelList;
			break;
		}
	}

	public void SetMostRecentcommunitySortOrder () {
		// Only stores the order on the panel; no list is reloaded here.
		cLevelPanel.sortOrder = Th4_CLevelListManager.SortBy.RecentLevels;
	}

	public void SetMostRatedcommunitySortOrder () {
		cLevelPanel.sortOrder = Th4_CLevelListManager.SortBy.MostRated;
	}

	public void SetBestRatedcommunitySortOrder () {
		cLevelPanel.sortOrder = Th4_CLevelListManager.SortBy.BestRated;
	}

	public void RateLevel (int rate) {
		// rate is sent unchanged as the form's rating value.
		StartCoroutine (SubmitLevelRating (rate));
	}

	/// <summary>
	/// Posts the current level ID, this device's unique identifier and the rating, shows a waiting
	/// popup, and yields each frame until the request has a response. The body is read into a
	/// 10000-byte buffer and parsed as JSON: a Success key means the rating was recorded, otherwise
	/// the Fail text is shown. Dismissing either popup returns to gameplay.
	/// </summary>
	IEnumerator SubmitLevelRating (int rate) {
		
		aPopupNotification.DisplayMessage("Waiting for Server to process rating...", false);
		
		Dictionary<string, object> postParameters = new Dictionary<string, object>();
		postParameters.Add ("levelID", SceneManager.CurrentLevelID);
		postParameters.Add ("deviceName", SystemInfo.deviceUniqueIdentifier);
		postParameters.Add ("rating", rate);
		string postURL = "https://levels.example/mobile_contraption/rate_level.php";
		string userAgent = "Someone";
		HttpWebRequest webReq = FormUpload.CreateMultipartFormDataPostRequest (postURL, userAgent, postParameters);
		// The coroutine yields once per frame until the request reports a response.
		while (!webReq.HaveResponse) {
			yield return 0;
		}     	                                                                    
		
		HttpWebResponse webResponse = webReq.GetResponse() as HttpWebResponse;
		Stream sourceStream = webResponse.GetResponseStream();
		byte[] data = new byte [10000];
		int totalRead = 0;
		// A negative ContentLength means no length was sent, so only end of stream or a full
		// buffer stops reading. Example: with ContentLength 40, one read of 40 bytes ends the
		// loop.
		while (totalRead < data.Length && (webResponse.ContentLength < 0 || totalRead < webResponse.ContentLength)) {
			// Each read continues after the bytes already collected, into the space left in the
			// buffer.
			IAsyncResult readResult = sourceStream.BeginRead(data, totalRead, data.Length - totalRead, null, SceneManager.Instance.cLevelName);
			while (!readResult.IsCompleted) {
				yield return 0;
			}
			int bytesRead = sourceStream.EndRead(readResult);
			// A zero-byte read marks end of stream.
			if (bytesRead <= 0) {
				break;
			}
			totalRead += bytesRead;
		}
		string fullResponse = string.Empty;
		// Each byte is turned into exactly one char.
		for (int i=0; i<totalRead; i++) {
			fullResponse += (char)data[i];
		}
		webResponse.Close ();
		JSONNode content = JSONNode.Parse (fullResponse);
		// Only the presence of Success is tested; its value is not read.
		if (content ["Success"] != null) {
			aPopupNotification.DisplayMessage("Server succesfully recorded you rating for this level", true, () => {
				SceneManager.CurrentMenu = GameMenus.None;
			});
		} else {
			aPopupNotification.DisplayMessage("Server could not record you rating for the following reason:\n" + (string)content["Fail"], true, () => {
				SceneManager.CurrentMenu = GameMenus.None;
			});
		}
	}

	/// <summary>
	/// Serializes the current level into memory, encodes its stored screenshot as JPG, and posts
	/// both with the device ID, player name and level name. The reply is read like in
	/// SubmitLevelRating but into a 65536-byte buffer and logged before parsing.
	/// </summary>
	IEnumerator SubmitLevel () {

		MemoryStream stream = new MemoryStream ();
		SceneManager.CLevel.WriteToStream (stream);
		// Rewinds after writing so the read copies the whole stream into a buffer of exactly its
		// length.
		stream.Seek (0, SeekOrigin.Begin);
		byte[] data = new byte[stream.Length];
		stream.Read (data, 0, (int) stream.Length);

		// The screenshot is looked up by the current level name; a missing entry throws.
		byte[] imageData = pLevelPanel.myLvlScreens[SceneManager.Instance.cLevelName].EncodeToJPG();
		
		Dictionary<string, object> postParameters = new Dictionary<string, object>();
		postParameters.Add ("deviceName", SystemInfo.deviceUniqueIdentifier);
		postParameters.Add ("playerName", playerNameField.text);
		postParameters.Add ("levelName", SceneManager.Instance.cLevelName);
		postParameters.Add ("levelData", new FormUpload.FileParameter(data, "levelData", "application/octet-stream"));
		postParameters.Add ("levelScreenshot", new FormUpload.FileParameter(imageData, "levelScreenshot", "application/octet-stream"));
		string postURL = "https://levels.example/mobile_contraption/submit_level.php";
		string userAgent = "Someone";
		aPopupNotification.DisplayMessage("Waiting for server to process level data . . ", false);
		HttpWebRequest webReq = FormUpload.CreateMultipartFormDataPostRequest (postURL, userAgent, postParameters);
		while (!webReq.HaveResponse) {
			yield return 0;
		}
		HttpWebResponse webResponse = webReq.GetResponse() as HttpWebResponse;
		Stream sourceStream = webResponse.GetResponseStream();
		byte[] byteData = new byte [65536];
		int totalRead = 0;
		while (totalRead < byteData.Length && (webResponse.ContentLength < 0 || totalRead < webResponse.ContentLength)) {
			IAsyncResult readResult = sourceStream.BeginRead(byteData, totalRead, byteData.Length - totalRead, null, SceneManager.Instance.cLevelName);
			while (!readResult.IsCompleted) {
				yield return 0;
			}
			int bytesRead = sourceStream.EndRead(readResult);
			if (bytesRead <= 0) {
				break;
			}
			totalRead += bytesRead;
		}
		string fullResponse = string.Empty;
		for (int i=0; i<totalRead; i++) {
			fullResponse += (char)byteData[i];
		}
		webResponse.Close ();
		Debug.Log (fullResponse);
		JSONNode content = JSONNode.Parse (fullResponse);
		if (content ["Success"] != null) {
			aPopupNotification.DisplayMessage("Server processed level succesfully", true, () => {
				SceneManager.CurrentMenu = GameMenus.None;
			});
		} else {
			// No callback here, so after a rejection the menu is left where it is instead of
			// returning to gameplay.
			aPopupNotification.DisplayMessage("Server rejected the level you submited for the following reason:\n" + (string)content["Fail"], true);
		}
	}

	#endregion
}

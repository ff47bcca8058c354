/*
 * Checks menus, level choice, settings, Everyplay, saving, progress, popups, ads and frame rate in
 * scene 0 by driving Play with command strings and reading Th4_UIManager, SceneManager and live
 * components. Play.Start returns a data folder; after EngineHost.Quit, Play.Start(0, data) starts
 * again on that folder, and the persistence tests rely on this. Click, Door and Area reach the
 * older-screen sprites through GUIManager's camera and aGUIPannel, and AssertLevel compares the
 * loaded scene with the LevelContainer for a level.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 2, 3, 12-15 and 20-22: menus, campaign choice, settings, Everyplay, saving, the progress
// screen, popups, ads and the frame rate, in scene 0.
public class CampaignMenuTests
{
	static Th4_UIManager Th4 { get { return Th4_UIManager.Instance; } }
	static AudioSource Music { get { return SceneManager.Instance.GetComponent<AudioSource>(); } }
	// A click on an older-screen sprite, through the GUI camera.
	static string Click(GameObject g)
	{
		// The casts to int drop the fractional part of the screen coordinates, so the click lands
		// on a whole pixel.
		Vector3 p = Object.FindObjectOfType<GUIManager>().camera.WorldToScreenPoint(g.renderer.bounds.center);
		return "click " + (int)p.x + " " + (int)p.y;
	}
	/// <summary>
	/// A door's clickable object sits two parents above the button door.
	/// </summary>
	static GameObject Door(int i) { return Object.FindObjectOfType<LevelGUIManager>().buttonDoors[i].transform.parent.parent.gameObject; }
	/// <summary>
	/// Takes the interactive area at index i of the aGUIPannel on the first T that is found.
	/// </summary>
	static GameObject Area<T>(int i) where T : Component { return Object.FindObjectOfType<T>().GetComponent<aGUIPannel>().interactiveAreas[i]; }
	static bool Interactable(int level) { return Th4.levelButtons[level].GetComponent<Button>().interactable; }

	static void AssertLevel(int n)
	{
		LevelContainer l = SceneManager.Instance.levels[n];
		Assert.Equal(n, SceneManager.CurrentLevelID);
		// Sequences are compared in order, so the props and objectives must be listed in the same
		// order as in the level data. Props are compared as Vector2 values, which ignores z.
		Assert.Equal(l.props.Select(p => (Vector2)p.position), SceneManager.Props.Select(p => (Vector2)p.transform.position));
		// Objectives are compared as full Vector3 positions, so z must match too.
		Assert.Equal(l.levelCogPositions, SceneManager.Objectives.Select(o => o.transform.position));
		Assert.Equal(l.startZonePosition, (Vector2)SceneManager.Instance.startZone.transform.position);
		Assert.Equal(l.startZoneScale, (Vector2)SceneManager.Instance.startZone.transform.localScale);
		Assert.Equal(l.endZonePosition, (Vector2)Object.FindObjectOfType<EndZoneBehaviour>().transform.position);
	}

	[Fact]
	public void MenusShowTheirCanvasAndMusicFollows()
	{
		Play.Start();
		Play.Do("call Th4_UIManager.OpenCampaignMenu");
		Assert.True(Th4.campaignMenuCanvas.enabled && Th4.particleCam.enabled && !Th4.mainMenuCanvas.enabled && !Th4.logoCam.enabled);
		Assert.Same(SceneManager.Theme.menuMusic, Music.clip);
		Play.Do("call Th4_UIManager.CloseMenu");
		// Closing the menu switches the music clip to gameMusic.
		Assert.True(Th4.ingameMenuCanvas.enabled && !Th4.campaignMenuCanvas.enabled && !Th4.particleCam.enabled);
		Assert.Same(SceneManager.Theme.gameMusic, Music.clip);
		// The last menu opened before closing was the campaign menu, so this returns to level
		// selection.
		Play.Do("call Th4_UIManager.OpenLastMenu");
		Assert.Equal(GameMenus.LevelSelection, SceneManager.CurrentMenu);
		Play.Do("call Th4_UIManager.OpenCommunityMenu");
		Assert.True(Th4.comunityMainCanvas.enabled && !Th4.campaignMenuCanvas.enabled);
		Play.Do("call Th4_UIManager.OpenPLevels");
		Assert.True(Th4.pLevelPanel.myCanvas.enabled && !Th4.comunityMainCanvas.enabled);
		Play.Do("call Th4_UIManager.OpenCLevels");   // its canvas waits for the server's list
		Assert.True(SceneManager.CurrentMenu == GameMenus.CLevelList && !Th4.pLevelPanel.myCanvas.enabled);
		Play.Do("call Th4_UIManager.OpenMainMenu");
		Assert.True(Th4.mainMenuCanvas.enabled && Th4.logoCam.enabled && !Th4.cLevelPanel.myCanvas.enabled);
		Play.Do("call Th4_UIManager.OpenContextualLevelsList");
		Assert.True(Th4.campaignMenuCanvas.enabled && !Th4.mainMenuCanvas.enabled);
	}

	[Fact]
	public void CampaignLevelsChosenByButtonsAndDoorsLoadTheirOwnLevel()
	{
		Play.Start();
		// With the maximum raised to 3, button 2 is playable. Playing it closes every menu and
		// loads level 2.
		Play.Do("set SceneManager.MaxAvailableLevel 3", "call Th4_UIManager.OpenCampaignMenu", "call Th4_UIManager.levelButtons[2].PlayLevel", "frames 1");
		Assert.Equal(GameMenus.None, SceneManager.CurrentMenu);
		AssertLevel(2);
		// The chosen level's button text is highlighted, and the other buttons keep the normal
		// colour.
		Assert.Equal(Th4.highlightedTextColor, Th4.levelButtons[2].buttonText.color);
		Assert.Equal(Th4.textColor, Th4.levelButtons[0].buttonText.color);

		// Area 2 and then door 0 lead to level 3, which gets the highlight.
		Play.Do("call Th4_UIManager.OpenContextualLevelsList", Click(Area<LevelGUIManager>(2)), Click(Door(0)), "frames 1");
		AssertLevel(3);
		Assert.Equal(Th4.highlightedTextColor, Th4.levelButtons[3].buttonText.color);
		Play.Do("call Th4_UIManager.OpenContextualLevelsList", Click(Area<LevelGUIManager>(1)));
		// After level 3 is played, its door shows the highlight and door 0 does not.
		Assert.True(Door(3).transform.GetChild(0).GetChild(0).gameObject.activeSelf);   // the door's highlight
		Assert.False(Door(0).transform.GetChild(0).GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void LevelsPastTheMaximumAreLocked()
	{
		Play.Start();
		// At a fresh start only level 0 is open.
		Assert.True(Interactable(0));
		Assert.False(Interactable(1));
		Play.Do("call Th4_UIManager.OpenCampaignMenu", "call Th4_UIManager.levelButtons[1].PlayLevel", Click(Door(1)));
		// Neither the locked button nor door 1 loads anything, so the menu stays on level
		// selection.
		Assert.Equal(GameMenus.LevelSelection, SceneManager.CurrentMenu);
		Assert.Equal(0, SceneManager.CurrentLevelID);
		// Once the maximum is 1, the same door click loads level 1.
		Play.Do("set SceneManager.MaxAvailableLevel 1", Click(Door(1)));
		Assert.True(Interactable(1));
		AssertLevel(1);
	}

	[Fact]
	public void SettingsToggledAnywhereRepaintEveryToggleAndStay()
	{
		string data = Play.Start();
		Play.Do("set Th4_UIManager.mainMenuMusicToggle.isOn false");
		Assert.True(Music.mute);
		// Turning music off in the main menu also turns off the in-game toggle and paints it
		// unselectedUIColor.
		Assert.False(Th4.ingameUIManager.musicToggle.isOn);
		Assert.Equal(SceneManager.Theme.unselectedUIColor, Th4.ingameUIManager.musicToggle.image.color);
		Play.Do("call Th4_UIManager.CloseMenu", "set Th4_UIManager.ingameUIManager.soundToggle.isOn false");
		// Sound turned off in game is turned off in the main menu too.
		Assert.False(SceneManager.Settings.SoundEnabled || Th4.mainMenuSoundToggle.isOn);

		GameObject musicArea = Area<OptionsSideMenu>(1);
		Play.Do(Click(Object.FindObjectOfType<GUIManager>().optionsBackground.gameObject), "wait 1");
		Assert.Equal(GameMenus.OptionsSlide, SceneManager.CurrentMenu);
		// The options panel slides in within the 1 s wait. The music area's first child stays
		// hidden while music is off.
		Assert.False(musicArea.transform.GetChild(0).gameObject.activeSelf);
		Play.Do(Click(musicArea));
		// The side-menu click turns music on everywhere at once: the setting, the audio source,
		// the main-menu toggle and the area's marker.
		Assert.True(SceneManager.Settings.MusicEnabled && !Music.mute && Th4.mainMenuMusicToggle.isOn && musicArea.transform.GetChild(0).gameObject.activeSelf);
		Play.Do(Click(Area<OptionsSideMenu>(0)), "set Th4_UIManager.ingameUIManager.musicToggle.isOn false", "set Th4_UIManager.mainMenuRecorgingToggle.isOn false");
		EngineHost.Quit();

		// After a restart on the same data folder, music, sound and recording all come back off,
		// and every toggle shows that state.
		Play.Start(0, data);
		Assert.False(SceneManager.Settings.MusicEnabled || SceneManager.Settings.SoundEnabled || SceneManager.Settings.RecordingEnabled);
		Assert.True(Music.mute);
		Assert.False(Th4.mainMenuMusicToggle.isOn || Th4.ingameUIManager.soundToggle.isOn || Th4.mainMenuRecorgingToggle.isOn);
		Assert.Equal(SceneManager.Theme.unselectedUIColor, Th4.mainMenuRecorgingToggle.image.color);
	}

	[Fact]
	public void EveryplayButtonsNameTheLevelOrSayRecordingIsOff()
	{
		Play.Start();
		Play.Do("set SceneManager.MaxAvailableLevel 2", "call Th4_UIManager.levelButtons[2].PlayLevel");
		// Level id 2 is named as Campaign level 3 in the share text.
		Assert.Contains("ShowSharingModal (no recording): Watch my contraption finish Campaign level 3", Play.Do("call Th4_UIManager.EveryplayShare true"));
		Assert.Contains("PlayLastRecording", Play.Do("call Th4_UIManager.EveryplayReplay false"));
		Assert.Contains("Everyplay: Show", Play.Do("call Th4_UIManager.EveryplayWatchMore"));
		Play.Do(Click(Object.FindObjectOfType<GUIManager>().RecZoneRenderer.gameObject), "wait 1");
		// The record zone opens the progress menu, whose area 2 shows Everyplay.
		Assert.Contains("Everyplay: Show", Play.Do(Click(Area<ProgressMenu>(2))));

		Play.Do("set Th4_UIManager.ingameUIManager.recToggle.isOn false");
		// With recording off, sharing writes no Everyplay line and shows a popup instead.
		Assert.DoesNotContain("Everyplay", Play.Do("call Th4_UIManager.EveryplayShare true"));
		Assert.True(aPopupNotification.Active);
		// The popup is acknowledged first. Area 1 of the progress menu then leads to the options
		// slide.
		Play.Do("call aPopupNotification.m_instance.acknowledgeButtonComponent.OnSubmit", Click(Area<ProgressMenu>(1)));
		Assert.Equal(GameMenus.OptionsSlide, SceneManager.CurrentMenu);
	}

	[Fact]
	public void PauseSavesProgressAndContraptionForTheNextStart()
	{
		string data = Play.Start();
		Play.Do("set SceneManager.MaxAvailableLevel 2", "call Th4_UIManager.levelButtons[2].PlayLevel",
			"set InGameUIManager.wheelsToggle.isOn true", "clickw -3 -1", "clickw -3 -1", "pause");
		Assert.True(File.Exists(Path.Combine(data, "contraption.data")));
		Assert.Contains("currentLevel 2", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));

		Play.Start(0, data);
		AssertLevel(2);
		Assert.Equal(2, SceneManager.MaxAvailableLevel);
		// The restart brings back the level, the maximum and the single wheel at (-3,-1).
		Assert.True(Vector2.Distance(new Vector2(-3, -1), Assert.Single(SceneManager.Wheels).transform.position) < .01f);
	}

	[Fact]
	public void RecordZoneOpensProgressAndNextLevelGoesOn()
	{
		Play.Start();
		GameObject recZone = Object.FindObjectOfType<GUIManager>().RecZoneRenderer.gameObject;
		// The record zone is clicked after the menu is closed, and the progress menu is open
		// within the 1 s wait.
		Play.Do("set SceneManager.MaxAvailableLevel 2", "call Th4_UIManager.CloseMenu", Click(recZone), "wait 1");
		Assert.Equal(GameMenus.Progress, SceneManager.CurrentMenu);
		Assert.True(Th4.progressCanvas.enabled && Object.FindObjectOfType<ProgressMenu>().GetComponent<aGUIPannel>().pannelActive);
		SpriteRenderer fade = Object.FindObjectOfType<ProgressMenu>().GetComponent<aGUIInGameSlideMenu>().backgroundRenederer;
		Play.Do(Click(Area<ProgressMenu>(0)), "frames 10", Click(recZone), "wait 1");   // back before the fade-out has ended
		// After the quick return, the background fade is still shown at full alpha.
		Assert.True(fade.enabled && fade.color.a == 1);
		Assert.Equal("Next level", Th4.levelTypeSpecificProgressButtonText.text);
		// From level 0, the context step goes on to level 1.
		Play.Do("call Th4_UIManager.NextContextSpecificStep");
		Assert.Equal(GameMenus.None, SceneManager.CurrentMenu);
		AssertLevel(1);
		// Area 4 also goes on to the next level, here from 1 to 2.
		Play.Do(Click(recZone), "wait 1", Click(Area<ProgressMenu>(4)));
		Assert.Equal(GameMenus.None, SceneManager.CurrentMenu);
		AssertLevel(2);
		Play.Do(Click(recZone), "wait 1", Click(Area<ProgressMenu>(4)), "call Th4_UIManager.NextContextSpecificStep");   // no level past it is open
		Assert.Equal(GameMenus.Progress, SceneManager.CurrentMenu);
		AssertLevel(2);
	}

	[Fact]
	public void AnObjectiveInTheEndZoneWhilePlayingWinsAndOpensTheNextLevelForGood()
	{
		string data = Play.Start();
		// The lock on the next-level area is the area's first child.
		GameObject nextLock = Area<ProgressMenu>(4).transform.GetChild(0).gameObject;
		Play.Do("call Th4_UIManager.CloseMenu", "set ObjectiveCog.transform.position 12,-6", "frames 1");
		// Reaching the end zone in build mode does not win.
		Assert.Equal(GameMenus.None, SceneManager.CurrentMenu);   // moved there in build mode
		Play.Do("set ObjectiveCog.transform.position -3,1", "set InGameUIManager.buildModeToggle.isOn false", "frames 1",
			"set ObjectiveCog.transform.position 12,-6", "frames 1");
		// In play mode the same move wins: the progress menu opens and the maximum rises from 0 to
		// 1.
		Assert.Equal(GameMenus.Progress, SceneManager.CurrentMenu);
		Assert.Equal(1, SceneManager.MaxAvailableLevel);
		Assert.True(Interactable(1) && !nextLock.activeSelf);
		EngineHost.Quit();

		// The unlocked level survives the restart on the same data folder.
		Play.Start(0, data);
		Assert.True(Interactable(1));
		Play.Do("set SceneManager.MaxAvailableLevel 3", "call Th4_UIManager.levelButtons[3].PlayLevel", "set InGameUIManager.buildModeToggle.isOn false",
			"frames 1", "set ObjectiveCog.transform.position 12,-8");
		// Winning the last level raises no exception and leaves the maximum at 3.
		Assert.DoesNotContain("Exception", Play.Do("frames 1"));
		Assert.Equal(GameMenus.Progress, SceneManager.CurrentMenu);
		Assert.Equal(3, SceneManager.MaxAvailableLevel);   // the last level
	}

	[Fact]
	public void PopupsWaitAcknowledgeAndTimeOut()
	{
		Play.Start();
		// A message that cannot be acknowledged is still shown after 10 s.
		Play.Do("call aPopupNotification.DisplayMessage \"Waiting for it\" false", "wait 10");
		Assert.True(aPopupNotification.Active);
		bool followed = false;
		aPopupNotification.DisplayMessage("Done", true, () => followed = true);
		// The new message replaces the waiting one, which therefore never times out, and it is
		// still shown 25 s later.
		Play.Do("wait 25");
		Assert.Equal("Done", Play.Do("get aPopupNotification.m_instance.textComponent.text").Trim());
		Play.Do("call aPopupNotification.m_instance.acknowledgeButtonComponent.OnSubmit");
		Assert.True(followed && !aPopupNotification.Active);

		Play.Do("call aPopupNotification.DisplayMessage \"Waiting again\" false", "wait 29.9");
		Assert.Equal("Waiting again", Play.Do("get aPopupNotification.m_instance.textComponent.text").Trim());
		// The message times out between 29.9 s and 30.1 s. Its text then starts with Timed-out and
		// the acknowledge button appears.
		Play.Do("wait 0.2");
		Assert.StartsWith("Timed-out", Play.Do("get aPopupNotification.m_instance.textComponent.text"));
		Assert.Equal("True", Play.Do("get aPopupNotification.m_instance.acknowledgeButtonComponent.gameObject.activeSelf").Trim());
	}

	/// <summary>
	/// Counts the log lines that report AdMob's interstitial not being loaded.
	/// </summary>
	static int AdMobTries(string log) { return log.Split('\n').Count(l => l.StartsWith("Admob interstitial is not loaded")); }

	[Fact]
	public void AdsRotateEveryFiveRatesAndBannersFitTheScreen()
	{
		Play.Start();
		// The first four calls at this rate try no ad, so no AdMob line appears.
		for (int i = 0; i < 4; i++) Assert.Equal(0, AdMobTries(Play.Do("call AdManager.PlayAd 1")));
		Assert.Equal(3, AdMobTries(Play.Do("call AdManager.PlayAd 1")));   // AdMob, Vungle, AdMob, AdColony, AdMob, Unity: once round
		// The banner size follows the screen: one size at the default screen and another after the
		// screen is switched to 720x1280.
		Assert.Contains("banner admob-banner 682x32 at Bottom", Play.Do("call AdManager.ShowBanner"));
		Assert.Contains("banner admob-banner 320x50 at Bottom", Play.Do("screen 720 1280", "call AdManager.ShowBanner"));
		Assert.Contains("hidden", Play.Do("call AdManager.HideBanner"));
	}

	[Fact]
	public void SlowFramesDropTheResolutionOnce()
	{
		Play.Start();
		// At 10 fps the width is still 1280 after 4.5 s.
		Play.Do("fps 10", "wait 4.5");
		Assert.Equal(1280, Screen.width);
		Play.Do("wait 1");
		// By 5.5 s the screen has dropped to 960x540, three quarters of 1280x720.
		Assert.Equal(new[] { 960, 540 }, new[] { Screen.width, Screen.height });
		Play.Do("wait 10");
		// Ten more slow seconds leave the width at 960, so the drop happens only once.
		Assert.Equal(960, Screen.width);
	}

	[Theory]
	[InlineData(2, 2)]
	[InlineData(-3, 0)]
	public void StoredLevelWithoutMaximumUnlocksUpToItAndNeverBelowZero(int stored, int level)
	{
		string data = Play.Start();
		// The stored level is written between the two starts, with no maximum stored, so the
		// restart must derive the maximum from it.
		PlayerPrefs.SetInt("currentLevel", stored);
		Play.Start(0, data);
		AssertLevel(level);
		// A stored 2 opens level 2, and a stored -3 is raised to 0.
		Assert.Equal(level, SceneManager.MaxAvailableLevel);
		Assert.True(Interactable(level));
		Assert.False(Interactable(level + 1));
	}
}

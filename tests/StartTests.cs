/*
 * The game starts on the main menu at level 0, and a later start from the same data folder brings
 * back the saved level and the wheel placed on it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 1: the game starts to the main menu with level 0, and a restart restores what was saved.
public class StartTests
{
	[Fact]
	public void StartsToMainMenuAndRestartRestoresLevelAndContraption()
	{
		string data = Play.Start();
		Assert.Equal(GameMenus.Main, SceneManager.CurrentMenu);
		Assert.True(Th4_UIManager.Instance.mainMenuCanvas.enabled);
		AudioSource music = SceneManager.Instance.GetComponent<AudioSource>();
		Assert.Same(SceneManager.Theme.menuMusic, music.clip);
		Assert.Equal(0, SceneManager.CurrentLevelID);
		Assert.True(Play.Count<ObjectiveCog>() > 0);
		Assert.True(Play.Count<PropBehaviour>() > 0);
		Assert.NotNull(Object.FindObjectOfType<StartZoneBehaviour>());

		Play.Do("call Th4_UIManager.OpenCampaignMenu", "set SceneManager.CurrentLevelID 1",
			"set InGameUIManager.wheelsToggle.isOn true", "clickw -1 -1", "clickw -1 -1");
		Assert.Single(SceneManager.Wheels);
		EngineHost.Quit();

		// Passing the first run's folder makes this start a restart that reads what the first run
		// saved.
		Play.Start(0, data);
		Assert.Equal(1, SceneManager.CurrentLevelID);
		Assert.True(Vector2.Distance(new Vector2(-1, -1), Assert.Single(SceneManager.Wheels).transform.position) < 0.01f);
	}
}

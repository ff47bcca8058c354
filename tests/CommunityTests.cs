/*
 * Runs the game's community-level screens end to end against a local community server that a
 * shared fixture launches once for the test class. The fixture points the level host name at the
 * loopback address in the hosts file and probes the server's port. If nothing answers, it finds or
 * builds the server assembly and launches it; the timeout test also calls Stop and Start directly.
 * Tests publish and rate levels straight over HTTPS with FormUpload, then drive the game through
 * Play.Do command strings. While the game waits on its own server requests, frames are paced in
 * real time, and results are read back from popup text and list rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static System.FormattableString;

// Starts stubs/CommunityServer on 127.0.0.1:443 unless something answers there, and stops it at the end.
public class CommunityServerFixture : IDisposable
{
	/// <summary>
	/// The launched server process, held statically so a test can call Stop and Start as well as
	/// the fixture; it stays null when the server was already running and no process was launched
	/// here.
	/// </summary>
	static Process server;
	/// <summary>
	/// True only when this class launched the server, so Dispose and the timeout test never kill a
	/// server that was started outside the tests.
	/// </summary>
	public static bool Owned { get { return server != null; } }

	public CommunityServerFixture()
	{
		// Makes the level host name resolve to loopback so the game's HTTPS requests reach the
		// local server; the entry is appended at most once and never removed, and writing the
		// hosts file needs the rights to do so.
		if (!File.ReadAllText("/etc/hosts").Contains("levels.example"))
			File.AppendAllText("/etc/hosts", "\n127.0.0.1 levels.example\n");
		// A successful connect means something already listens, so the constructor returns without
		// launching and Owned stays false; a refused connection throws SocketException and falls
		// through to Start.
		try { using (new TcpClient("127.0.0.1", 443)) return; } catch (SocketException) { }
		Start();
	}

	/// <summary>
	/// CallerFilePath fills in this source file's path at compile time, so two GetDirectoryName
	/// calls climb from the tests folder to the repository root whatever the working directory is.
	/// </summary>
	static string Repo([CallerFilePath] string file = "") { return Path.GetDirectoryName(Path.GetDirectoryName(file)); }

	static Process Dotnet(string args)
	{
		// Output and error are redirected so Start can watch for the server's ready line and
		// report its error text.
		var psi = new ProcessStartInfo("dotnet", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
		psi.EnvironmentVariables.Remove("MSBuildSDKsPath");   // set by a dotnet test run; a nested build must find its own
		return Process.Start(psi);
	}

	// The solution build's output, or --artifacts-path's (beside the tests' own), or a build of it now.
	static string Dll()
	{
		// Candidates are tried in order, first next to the tests' own output under the artifacts
		// layout, then the project's bin folder; the first one holding the dll is used.
		string here = Path.GetDirectoryName(typeof(CommunityServerFixture).Assembly.Location);
		foreach (string d in new[] { Path.Combine(here, "../../CommunityServer/debug"), Path.Combine(Repo(), "stubs/CommunityServer/bin/Debug/net10.0") })
			if (File.Exists(Path.Combine(d, "CommunityServer.dll"))) return Path.GetFullPath(Path.Combine(d, "CommunityServer.dll"));
		string art = Path.Combine(Path.GetTempPath(), "contraption-server");
		// Reading the build's output to the end waits for the build to finish and keeps its output
		// pipe from filling; the exit code isn't examined, and if no dll results, Start throws
		// when the process ends without printing its ready line.
		Dotnet($"build \"{Repo()}/stubs/CommunityServer/CommunityServer.csproj\" --artifacts-path \"{art}\"").StandardOutput.ReadToEnd();
		return Path.Combine(art, "bin/CommunityServer/debug/CommunityServer.dll");
	}

	public static void Start()
	{
		string dll = Dll();
		// The dll path is quoted so a folder with spaces stays one argument to dotnet.
		server = Dotnet($"\"{dll}\"");
		string line;
		// Blocks on the server's output, discarding lines until one contains listening; a null
		// line means the output closed first, that is, the process ended before it was ready.
		while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
		if (line == null) throw new Exception("the community server did not start: " + server.StandardError.ReadToEnd());
		// the game accepts trusted certificates only: Mono's store trusts the server's, as README says
		var trust = Process.Start(new ProcessStartInfo("cert-sync", $"--user \"{Path.Combine(Path.GetDirectoryName(dll), "levels.example.crt")}\"") { UseShellExecute = false, RedirectStandardOutput = true });
		// The tool's output is read to the end before waiting, so a full pipe can't stall
		// WaitForExit.
		trust.StandardOutput.ReadToEnd();
		trust.WaitForExit();
		server.StandardOutput.ReadToEndAsync();   // drained from now on, so its logging never blocks it
		// Error output is drained the same way as standard output.
		server.StandardError.ReadToEndAsync();
	}

	public static void Stop()
	{
		// Waits for the killed process to exit so it is gone before a following Start launches
		// another; clearing server then makes Owned false, so Dispose won't stop it twice.
		server.Kill();
		server.WaitForExit();
		server = null;
	}

	/// <summary>
	/// Stops the server at the end of the test class only if this class launched it.
	/// </summary>
	public void Dispose() { if (Owned) Stop(); }
}

// Jobs 17-19: community levels listed, played, published and rated through the server stand-in.
public class CommunityTests : IClassFixture<CommunityServerFixture>
{
	/// <summary>
	/// Returns the game's answer to a get command on a member path, trimmed so it compares as a
	/// plain string.
	/// </summary>
	static string Get(string path) { return Play.Do("get " + path).Trim(); }
	static string Popup { get { return Get("aPopupNotification.m_instance.textComponent.text"); } }
	const string List = "Th4_CLevelListManager.buttons";
	static int Listed { get { return int.Parse(Get(List + ".Count")); } }
	/// <summary>
	/// A row's text has the level name on its first line and the creator line after it, so
	/// splitting on the newline keeps only the name; rows are read by index up to the current
	/// button count.
	/// </summary>
	static string[] Names { get { return Enumerable.Range(0, Listed).Select(i => Get(List + "[" + i + "].myText.text").Split('\n')[0]).ToArray(); } }

	// Frames paced in real time, as a player's are, until the server's answer is handled.
	static void Until(Func<bool> done)
	{
		// At most 3000 rounds of a 3 ms sleep and one frame, about 9 seconds of wall time plus the
		// frames' own cost; the final Assert fails the test if the condition is still false.
		for (int i = 0; i < 3000 && !done(); i++) { Thread.Sleep(3); Play.Do("frames 1"); }
		Assert.True(done());
	}
	// The fetch is over and PopulateComunityLevels (a button a frame) has made every row's button.
	static bool Populated { get { return !aPopupNotification.Active && Listed > 0 && Listed == int.Parse(Get("Th4_CLevelListManager.levelList.Count")); } }
	// One frame more lets that coroutine end, so a fetch started next can't meet it still adding rows.
	static void Fetched() { Until(() => Populated); Play.Do("frames 1"); }
	/// <summary>
	/// Waits for a popup starting with Server, which matches both the success and the refusal
	/// texts, and returns that text.
	/// </summary>
	static string Answer() { Until(() => Popup.StartsWith("Server")); return Popup; }
	/// <summary>
	/// Popup texts the tests compare exactly.
	/// </summary>
	const string Rated = "Server succesfully recorded you rating for this level", Stored = "Server processed level succesfully";

	// Clicks and text on the older aGUI screens' sprites, through their camera (IMGUI y from the top).
	static Vector3 At(GameObject g) { return Play.Live<GUIManager>().GetComponent<Camera>().WorldToScreenPoint(g.GetComponent<Renderer>().bounds.center); }
	/// <summary>
	/// Invariant formatting keeps a dot as the decimal point in any culture, so the coordinates in
	/// the command read the same everywhere.
	/// </summary>
	static string Click(GameObject g) { Vector3 p = At(g); return Invariant($"click {p.x} {p.y}"); }
	/// <summary>
	/// The y is flipped by subtracting it from Screen.height because WorldToScreenPoint measures
	/// from the bottom; on a 720-high screen, a point at y 600 is typed at 120, while click takes
	/// the point unflipped.
	/// </summary>
	static string Type(GameObject g, string text) { Vector3 p = At(g); return Invariant($"type {p.x} {Screen.height - p.y} {text}"); }
	static string RecordZone { get { return Click(Play.Live<GUIManager>().RecZoneRenderer.gameObject); } }
	/// <summary>
	/// Returns the live T's panel areas by position; as the tests use PublishPannel's areas, 0 and
	/// 1 take the level and owner names and 2 submits.
	/// </summary>
	static List<GameObject> Areas<T>() where T : Component { return Play.Live<T>().GetComponent<aGUIPannel>().interactiveAreas; }

	static string Post(string path, Dictionary<string, object> form)
	{
		// Goes over HTTPS to the level host, so it relies on the hosts entry and the certificate
		// trust the fixture set up.
		var request = FormUpload.CreateMultipartFormDataPostRequest("https://levels.example/" + path, "tests", form);
		// Polls up to 2000 times at 5 ms, about 10 seconds, for HaveResponse; GetResponse is
		// called either way once the poll ends.
		for (int i = 0; i < 2000 && !request.HaveResponse; i++) Thread.Sleep(5);
		using (var r = request.GetResponse()) return new StreamReader(r.GetResponseStream()).ReadToEnd();
	}
	static int Publish(CommunityLevel level, string name, byte[] shot = null)
	{
		var data = new MemoryStream();   // the level as the game stores it
		level.WriteToStream(data);
		var form = new Dictionary<string, object> { { "playerName", "Tess" }, { "levelName", name },
			{ "levelData", new FormUpload.FileParameter(data.ToArray(), "levelData", null) } };
		if (shot != null) form.Add("levelScreenshot", new FormUpload.FileParameter(shot, "shot.png", null));
		// The JSON answer's Success field carries the new level's id, which the tests pass to Rate
		// and compare with SceneManager.CurrentLevelID.
		return JSONNode.Parse(Post("mobile_contraption/submit_level.php", form))["Success"].AsInt;
	}
	static string Rate(int id, int r) { return Post("fantastic/rate_level.php", new Dictionary<string, object> { { "levelID", id }, { "rating", r } }); }
	/// <summary>
	/// Appends the clock's ticks modulo 100000 so repeated runs against the same server don't meet
	/// each other's names; ticks ending in 0042017 give Tower42017.
	/// </summary>
	static string Unique(string name) { return name + DateTime.Now.Ticks % 100000; }

	[Fact]
	public void PublishesFromTh4ProgressAndPublishPannelAndBothAreListed()
	{
		string tower = Unique("Tower"), bridge = Unique("Bridge");
		Play.Start(2);
		// Saves a level with one prop in the level editor (scene 1), then back in scene 0 opens
		// the personal list and loads that level.
		Play.Do("frames 2", "scene 1", "frames 2", "call LE_ShapeButtonBehaviour.SpawnProp", "frames 2", "call LevelEditorManager.SaveLevelAs " + tower, "scene 0",
			"call Th4_UIManager.OpenCommunityMenu", "call Th4_UIManager.OpenPLevels", "frames 2", "call Th4_IGPLevelButtonBehave.LoadMe");
		// Clicking the record zone and waiting a second brings up the progress menu, whose
		// level-type button then offers publishing.
		Play.Do(RecordZone, "wait 1");
		Assert.Equal("Publish level", Get("Th4_UIManager.levelTypeSpecificProgressButtonText.text"));
		Play.Do("set Th4_UIManager.playerNameField.text Ann", "call Th4_UIManager.NextContextSpecificStep");
		Assert.Equal(Stored, Answer());
		// Publishing stores the typed player name in PlayerPrefs.
		Assert.Equal("Ann", PlayerPrefs.GetString("CommunityPlayerName"));

		Play.Do("call aPopupNotification.CloseNotification", RecordZone, "wait 1");
		// Area 4 of the progress menu opens the publish panel, prefilled with the level's name and
		// the stored player name.
		Play.Do(Click(Areas<ProgressMenu>()[4]), "wait 1");
		Assert.Equal(GameMenus.Publish, SceneManager.CurrentMenu);
		Assert.Equal(tower + " Ann", Get("PublishPannel.levelNameMesh.text") + " " + Get("PublishPannel.ownerNameMesh.text"));
		// Submitting with the name field cleared shows the server's refusal text in the popup.
		Play.Do(Type(Areas<PublishPannel>()[0], ""), "frames 2", Click(Areas<PublishPannel>()[2]));
		Assert.Equal("Server rejected the level you submited for the following reason:\nthe level has no name", Answer());
		Play.Do("call aPopupNotification.CloseNotification", Type(Areas<PublishPannel>()[0], bridge), Type(Areas<PublishPannel>()[1], "Bob"), "frames 2", Click(Areas<PublishPannel>()[2]));
		Assert.Equal(Stored, Answer());

		// In the list's default order the newer publish comes first, so the second level is row 0.
		Play.Do("call aPopupNotification.CloseNotification", Click(Areas<PublishPannel>()[3]), "call Th4_UIManager.OpenCLevels");
		Fetched();
		Assert.Equal(bridge + "\ncreated by Bob", Get(List + "[0].myText.text"));
		Assert.Equal(tower + "\ncreated by Ann", Get(List + "[1].myText.text"));
	}

	[Fact]
	public void ListsInThreeOrdersPagesWithThumbnailsAndStarsAndPlaysALevel()
	{
		Play.Start();
		CommunityLevel level = CommunityLevel.CreateFromScene();
		level.startZonePosition = new Vector2(-1, -2);
		level.levelCogPositions[0] = new Vector3(4, 2, 0);
		string a = Unique("A"), b = Unique("B"), c = Unique("C");
		// C is published last and is the only one given a screenshot, 64 pixels wide.
		int idA = Publish(level, a), idB = Publish(level, b), idC = Publish(level, c, new Texture2D(64, 32).EncodeToPNG());
		Rate(idA, 5);
		// A gets a single 5; B gets 2, 3 and 3, averaging 8/3, shown as 2.67, with three ratings
		// against A's one.
		foreach (int r in new[] { 2, 3, 3 }) Rate(idB, r);

		// A batch size of 2 makes the first fetch list only the two newest levels, C and B.
		Play.Do("set Th4_CLevelListManager.batchSize 2", "call Th4_UIManager.OpenCommunityMenu", "call Th4_UIManager.OpenCLevels");
		Fetched();
		Assert.Equal(new[] { c, b }, Names);
		// Moving the scrollbar near its bottom end makes the list fetch the next batch.
		Play.Do("set Th4_CLevelListManager.scrollRect.verticalScrollbar.value 0.1");
		Until(() => Listed > 2);
		Fetched();
		Assert.Equal(new[] { c, b, a }, Names.Take(3));
		// Row 0 shows C's uploaded 64-wide screenshot, while B, which has none, shows a 256-wide
		// texture.
		Assert.Equal("64 256", Get(List + "[0].myImage.sprite.texture.width") + " " + Get(List + "[1].myImage.sprite.texture.width"));
		Assert.Equal("2.67 5", Get(List + "[1].ratingText.text") + " " + Get(List + "[2].ratingText.text"));
		string full = SceneManager.Theme.unselectedUIColor.ToString(), empty = ((Color)new Color32(235, 235, 235, 255)).ToString();
		// B's 2.67 colours two of its five stars; A's 5 colours the fifth.
		Assert.Equal(new[] { full, full, empty, empty, empty }, Enumerable.Range(0, 5).Select(i => Get(List + "[1].stars[" + i + "].color")));
		Assert.Equal(full, Get(List + "[2].stars[4].color"));

		Play.Do("set Th4_CLevelListManager.batchSize 50");
		// With all levels in one batch, each sort shows its title and its order of the three: by
		// rate A, B, C; by times rated B, A, C; by recency C, B, A. The rows are filtered to these
		// names because other levels may be listed too.
		foreach (string[] o in new[] { new[] { "BestRated", "LEVELS BY RATE", a, b, c }, new[] { "MostRated", "LEVELS BY TIMES RATED", b, a, c }, new[] { "MostRecent", "RECENT LEVELS", c, b, a } })
		{
			Play.Do("call Th4_UIManager.Set" + o[0] + "communitySortOrder", "call Th4_CLevelListManager.Show");   // a sort button
			Fetched();
			Assert.Equal(o[1], Get("Th4_CLevelListManager.titleText.text"));
			Assert.Equal(o.Skip(2), Names.Where(o.Contains));
		}

		// Row 0 is C under the last sort, recency; loading it builds the scene from the stored
		// level.
		Play.Do("call " + List + "[0].LoadMe");
		Until(() => SceneManager.CurrentMenu == GameMenus.None && !aPopupNotification.Active);
		Assert.Equal(LevelTypeValue.Comunity, SceneManager.LevelType);
		Assert.Equal(idC, SceneManager.CurrentLevelID);
		// The start zone and the moved cog come back exactly as they were set before publishing.
		Assert.Equal(new Vector3(-1, -2, 0), UnityEngine.Object.FindObjectOfType<StartZoneBehaviour>().transform.position);
		Assert.Equal(level.props.Count, Play.Count<PropBehaviour>());
		Assert.Equal(level.levelCogTypes.Count, Play.Count<ObjectiveCog>());
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ObjectiveCog>(), o => o.transform.position == new Vector3(4, 2, 0));
	}

	[Fact]
	public void RatesThroughTh4AndProgressMenuStarsAndShowsARefusal()
	{
		Play.Start();
		string name = Unique("Rated");
		// The level just published is the newest, hence row 0 in the default order.
		int id = Publish(CommunityLevel.CreateFromScene(), name);
		Play.Do("call Th4_UIManager.OpenCommunityMenu", "call Th4_UIManager.OpenCLevels");
		Fetched();
		Play.Do("call " + List + "[0].LoadMe");
		Until(() => SceneManager.CurrentMenu == GameMenus.None);
		Assert.Equal(id, SceneManager.CurrentLevelID);

		// ProgressMenu's Rate with no star chosen sends 0, which the server refuses.
		Play.Do(RecordZone, "wait 1");
		Play.Do(Click(Areas<ProgressMenu>()[4]));
		Assert.Equal("Server could not record you rating for the following reason:\nthe rating must be a whole number from 1 to 5", Answer());

		Play.Do("call aPopupNotification.CloseNotification", RecordZone, "wait 1");
		Assert.Equal("Rate level", Get("Th4_UIManager.levelTypeSpecificProgressButtonText.text"));
		// RateLevel 4 on Th4_UIManager sends a valid rating.
		Play.Do("call Th4_UIManager.RateLevel 4");
		Assert.Equal(Rated, Answer());

		GameObject[] stars = Play.Live<ProgressMenu>().ratingStars;
		Play.Do("call aPopupNotification.CloseNotification", RecordZone, "wait 1");
		// Clicking the second star fills stars 0 and 1, a rating of 2, which area 4 then sends.
		Play.Do(Click(stars[1]), "frames 1");
		Assert.Equal(new[] { true, true, false, false, false }, stars.Select(s => s.GetComponent<SpriteRenderer>().sprite == SceneManager.Theme.ratingStartFull));
		Play.Do(Click(Areas<ProgressMenu>()[4]));
		Assert.Equal(Rated, Answer());

		Play.Do("call aPopupNotification.CloseNotification", "call Th4_UIManager.OpenCLevels", "call Th4_UIManager.SetMostRatedcommunitySortOrder", "call Th4_CLevelListManager.Show");
		Fetched();
		// The refused 0 isn't counted, so 4 and 2 average to 3; the row is found by name because
		// other levels share the most-rated list.
		Assert.Equal("3", Get(List + "[" + Array.IndexOf(Names, name) + "].ratingText.text"));
	}

	[Fact]
	public void ListWaitEndsInItsTimeOutWithTheServerStopped()
	{
		if (!CommunityServerFixture.Owned) return;   // a server started outside the tests is left running
		// With the server stopped, the game's list request gets no answer.
		CommunityServerFixture.Stop();
		try
		{
			Play.Start();
			Play.Do("call Th4_UIManager.OpenCommunityMenu", "call Th4_UIManager.OpenCLevels", "frames 2");
			Assert.Equal("Waiting for server to provide the list of levels...", Popup);
			Assert.False(Th4_UIManager.Instance.cLevelPanel.myCanvas.enabled);
			// Waiting past the game's wait ends it: the list canvas is enabled again and the popup
			// shows the timeout text.
			Play.Do("wait 31");
			Assert.True(Th4_UIManager.Instance.cLevelPanel.myCanvas.enabled);
			Assert.Equal("Timed-out Waiting for action to complete.", Popup);
		}
		finally { CommunityServerFixture.Start(); }
	}
}

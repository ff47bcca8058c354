using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game the way a player does: through example/Player's scene builders and commands.
public static class Play
{
	// A new start of the game on scene N with a fresh data folder (or DATA, for a restart).
	public static string Start(int scene = 0, string data = null)
	{
		data = data ?? Path.Combine(Path.GetTempPath(), "contraption-tests", Guid.NewGuid().ToString("N"));
		SceneManager.levelFolder = SceneManager.levelThumbnailFolder = string.Empty;
		EngineHost.Platform = RuntimePlatform.WindowsEditor;
		EngineHost.SetScreen(1280, 720);
		EngineHost.FrameTime = 1f / 60;
		Program.Start(data, scene);
		return data;
	}

	// Runs command lines and returns what they printed.
	public static string Do(params string[] lines)
	{
		TextWriter old = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { foreach (string line in lines) Program.Run(line); }
		finally { Console.SetOut(old); }
		return output.ToString();
	}

	// The first live component of type T.
	public static T Live<T>() where T : Component
	{
		return EngineHost.LiveObjects.OfType<GameObject>().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	public static int Count<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().Length; }
}

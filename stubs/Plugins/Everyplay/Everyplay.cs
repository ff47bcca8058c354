/*
 * Stands in for Everyplay (a game-video recording and sharing service). Plain: it records only
 * whether it is recording and the metadata set; opening its UI, replaying and sharing log one
 * line each, as there is never a video to show.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	static bool recording;
	static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

	public static void Initialize() { Debug.Log("Everyplay: initialized"); }

	public static void StartRecording() { recording = true; }

	public static void StopRecording() { recording = false; }

	public static bool IsRecording() { return recording; }

	public static void SetMetadata(string key, object val) { metadata[key] = val; }

	public static void Show() { Debug.Log("Everyplay: Show (no video service)"); }

	public static void PlayLastRecording() { Debug.Log("Everyplay: PlayLastRecording (no recording)"); }

	public static void ShowSharingModal()
	{
		object text;
		metadata.TryGetValue("ShareText", out text);
		Debug.Log("Everyplay: ShowSharingModal (no recording): " + text);
	}
}

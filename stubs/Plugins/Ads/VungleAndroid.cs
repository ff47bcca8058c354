/*
 * Stands in for the Vungle video ads plug-in for Android. Plain: no video is ever available; each
 * action logs one line.
 */
using UnityEngine;

public static class VungleAndroid
{
	public static void init(string appId) { Debug.Log("Vungle: init " + appId + " (no videos here)"); }

	public static bool isVideoAvailable() { return false; }

	public static void playModalAd() { Debug.Log("Vungle: no video to play"); }
}

/*
 * Stands in for the AdColony video ads plug-in. Plain: no video is ever available; each action
 * logs one line.
 */
using UnityEngine;

public enum ADCVideoZoneType { }

public static class AdColony
{
	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log("AdColony: configured app " + appId + " (" + appVersion + ") with " + zoneIds.Length + " zone(s), no videos here");
	}

	public static bool IsVideoAvailable(string zoneId) { return false; }

	public static bool ShowVideoAd(string zoneId)
	{
		Debug.Log("AdColony: no video for zone " + zoneId);
		return false;
	}
}

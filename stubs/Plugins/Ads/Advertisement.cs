/*
 * Stands in for Unity Ads (UnityEngine.Advertisements.Advertisement) and its DeviceInfoPlatform
 * base, which the project's DeviceInfoEditor (src/UnityEngine/Advertisements) extends. Plain: no
 * ad is ever ready; Initialize reports the platform through a DeviceInfoEditor, and each action
 * logs one line.
 */

namespace UnityEngine.Advertisements
{
	internal abstract class DeviceInfoPlatform
	{
		/// <summary>The platform's name as the ads service reports it.</summary>
		public abstract string name();
	}

	public static class Advertisement
	{
		static readonly DeviceInfoPlatform deviceInfo = new DeviceInfoEditor();

		public static void Initialize(string appId, bool testMode)
		{
			Debug.Log("Unity Ads: initialized " + appId + (testMode ? " (test mode)" : "") + " on platform " + deviceInfo.name() + ", no ads here");
		}

		public static bool isReady(string zoneId) { return false; }

		public static void Show(string zoneId) { Debug.Log("Unity Ads: no ad ready for zone " + (zoneId ?? "default")); }
	}
}

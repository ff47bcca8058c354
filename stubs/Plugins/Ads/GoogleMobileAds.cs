/*
 * Stands in for the Google Mobile Ads plug-in (GoogleMobileAds.Api: AdMob interstitials and
 * banners). Plain: no ad ever loads (IsLoaded is false); each action logs one line.
 */
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public int Width { get; private set; }
		public int Height { get; private set; }
		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdRequest
	{
		AdRequest() { }

		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { Debug.Log("AdMob: interstitial " + adUnitId + " requested (no ads here)"); }
		public bool IsLoaded() { return false; }
		public void Show() { Debug.Log("AdMob: interstitial " + adUnitId + " not loaded, nothing shown"); }
	}

	public class BannerView
	{
		readonly string adUnitId;
		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
			Debug.Log("AdMob: banner " + adUnitId + " " + adSize.Width + "x" + adSize.Height + " at " + position);
		}
		public void LoadAd(AdRequest request) { Debug.Log("AdMob: banner " + adUnitId + " requested (no ads here)"); }
		public void Show() { Debug.Log("AdMob: banner " + adUnitId + " shown (empty)"); }
		public void Hide() { Debug.Log("AdMob: banner " + adUnitId + " hidden"); }
		public void Destroy() { Debug.Log("AdMob: banner " + adUnitId + " destroyed"); }
	}
}

namespace GoogleMobileAds.Common
{
	// The plug-in's shared internals; the game only imports the namespace.
	internal static class CommonPlaceholder { }
}

/*
 * Rotates full-screen ads across AdMob, Vungle, AdColony and Unity Ads, and manages an AdMob
 * bottom banner. Start initializes each network, loads the first interstitial and builds the
 * rotation list, so PlayAd needs Start to have run. PlayAd, ShowBanner and HideBanner do nothing
 * unless isEnabled is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

/// <summary>
/// Pairs an AdColony zone id with its zone type.
/// </summary>
public class ADCVideoZone
{
    public ADCVideoZoneType zoneType;
    public String zoneId = String.Empty;
    public ADCVideoZone(String newZoneId, ADCVideoZoneType newVideoZoneType)
    {
        zoneId = newZoneId;
        zoneType = newVideoZoneType;
    }
}

public class AdManager : MonoBehaviour
{
    public bool isEnabled = false;     // set to true to enable Ads display, default is false

    /// <summary>
    /// Each wrapper returns true only when it started an ad, which ends the rotation in PlayAd.
    /// </summary>
    private delegate bool AdCall();
    private List<AdCall> ads;
    private const int every = 5;                    // play an ad after 5 episodes pass


    public string adMobBannerId;
    public string adMobIntersId;
    public string vungleId;
    public string adColonyId;
    public string adColonyZoneId;
    public string applifierZoneId;

    /// <summary>
    /// current accumulates rates toward every; next is where the following rotation starts and
    /// persists between calls.
    /// </summary>
    private int current;
    private int next;

    public static AdManager instance { get; private set; }

    public enum HouseAdType { Evplay = 1 }     // an ad rate: one play episode

    private InterstitialAd interAd;
    private BannerView bannerView;

    void Awake()
    {
        // instance stays null when ads are disabled, so callers using it must handle null.
        if (isEnabled)
            instance = this;
    }


    // Use this for initialization
    void Start()
    {
        AdColony.Configure("1.1", adColonyId, new string[] { adColonyZoneId });      // init AdColony
        UnityEngine.Advertisements.Advertisement.Initialize(applifierZoneId, false);    // init Applifier
        VungleAndroid.init(vungleId);                                                   // init Vungle
        interAd = new InterstitialAd(adMobIntersId);                                    // request Admom interstitial
        AdRequest request = new AdRequest.Builder().Build();
        interAd.LoadAd(request);

        ads = new List<AdCall>();
        ads.Add(PlayAdMob);
        ads.Add(PlayVungle);
        ads.Add(PlayAdMob);
        ads.Add(PlayAdColony);
        ads.Add(PlayAdMob);
        ads.Add(PlayUnity);
    }

    //play an ad
    public void PlayAd(int rate)
    {
        if (!isEnabled)
            return;     // skip

        // Example: rates of 2 give 2, 4, then 6, and only that third call tries to show an ad.
        current += rate;
        if (current >= every)
        {
            bool wasDisplayed = false;
            int curNext = next;
            // Inside the loop current counts attempts; it is reset afterwards so the next ad waits
            // for a fresh total.
            current = 0;
            do
            {

                wasDisplayed = ads[next].Invoke();
                current++;
                // Wraps from the last index to 0; starting at 0 with AdMob not loaded, Vungle at 1
                // is tried, and if it plays next is left at 2.
                next += next == ads.Count - 1 ? -next : 1;
            }
            while (current <= ads.Count && !wasDisplayed && next != curNext);
            current = 0;
        }
    }

    //play ad mob
    public bool PlayAdMob()
    {
        // After showing, a new interstitial is requested so one is loading for the next turn.
        if (interAd.IsLoaded())
        {
            interAd.Show();
            interAd = new InterstitialAd(adMobIntersId);
            AdRequest request = new AdRequest.Builder().Build();
            interAd.LoadAd(request);
            return true;
        }
        else
        {
            Debug.Log("Admob interstitial is not loaded");
            return false;
        }
    }


    //play Vungle
    public bool PlayVungle()
    {
        if (VungleAndroid.isVideoAvailable())
        {
            VungleAndroid.playModalAd();
            return true;
        }
        else
            return false;
    }

    //play AdColony
    public bool PlayAdColony()
    {
        if (AdColony.IsVideoAvailable(adColonyZoneId))
            return AdColony.ShowVideoAd(adColonyZoneId);
        else
            return false;
    }

    //play Unity
    public bool PlayUnity()
    {
        if (UnityEngine.Advertisements.Advertisement.isReady(null))
        {
            UnityEngine.Advertisements.Advertisement.Show(null);           // play
            return true;
        }
        else
            return false;
    }


    public void ShowBanner()
    {
        if (!isEnabled)
            return;     // skip

        // Any exception from building or loading the banner is swallowed.
        try
        {
            // The old banner is hidden and destroyed first so repeated calls don't stack banners.
            if (bannerView != null) {
                bannerView.Hide();
                bannerView.Destroy();
		    }

		    // Landscape width picks a fixed 32-high size, e.g. a 600-wide screen gets 533 by 32;
		    // portrait uses the standard banner.
		    if (Screen.width > Screen.height) {
                // landscape

                if (Screen.width <= 500) {
                    bannerView = new BannerView(adMobBannerId, new AdSize(480, 32), AdPosition.Bottom);
                } else if (Screen.width <= 680) {
                    bannerView = new BannerView(adMobBannerId, new AdSize(533, 32), AdPosition.Bottom);
                } else {
                    bannerView = new BannerView(adMobBannerId, new AdSize(682, 32), AdPosition.Bottom);
                }
		    } else {
                // portrait
                bannerView = new BannerView(adMobBannerId, AdSize.Banner, AdPosition.Bottom);
		    }

            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
            bannerView.Show();
        }
        catch
        {
        }
        
       
    }

    public void HideBanner()
    {
        if (!isEnabled)
            return;     // skip

        // Hiding keeps the banner object; a later ShowBanner destroys it and builds a new one.
        if(bannerView != null)
            bannerView.Hide();
    }

}

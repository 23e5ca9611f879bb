using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Google Mobile Ads interstitials: one is loaded at Start, and each one shown is replaced by a
/// newly loaded one.
/// </summary>
public class AdMobControl : MonoBehaviour {

	static string INTERSTITIAL_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
	private InterstitialAd interstitial;

	void Start () {
		LoadInterstitial();
	}

	void LoadInterstitial () {
		interstitial = new InterstitialAd(INTERSTITIAL_ID);
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	public void ShowInterstitial () {
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
			interstitial.Destroy();
			LoadInterstitial();
		}
	}
}

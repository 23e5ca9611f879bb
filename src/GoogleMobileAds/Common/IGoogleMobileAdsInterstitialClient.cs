/*
 * Declares what an interstitial client must do: create for an ad unit, load, report readiness,
 * show, destroy.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common {
	internal interface IGoogleMobileAdsInterstitialClient {
		void CreateInterstitialAd(string adUnitId);
		void LoadAd(AdRequest request);
		bool IsLoaded();
		void ShowInterstitial();
		void DestroyInterstitial();
	}
}

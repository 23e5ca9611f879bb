// Stand-in for the Google Mobile Ads plug-in types the game lacks: AdSize, AdRequest and an
// interstitial that loads at once and writes to standard error when shown.
namespace GoogleMobileAds.Api {
	public class AdSize {}

	public class AdRequest {
		public class Builder {
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class InterstitialAd {
		bool loaded;

		public InterstitialAd(string adUnitId) {}

		public void LoadAd(AdRequest request) { loaded = true; }

		public bool IsLoaded() { return loaded; }

		public void Show() {
			UnityEngine.Debug.Log("interstitial shown");
			loaded = false;
		}

		public void Destroy() { loaded = false; }
	}
}

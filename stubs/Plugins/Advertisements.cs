// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements, 1.x): supported, ready once
// initialised; Show writes to standard error and reports the ad as finished.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }
		public static bool allowPrecache { get; set; }

		public static void Initialize(string appId, bool testMode) { isInitialized = true; }

		public static bool isReady() { return isInitialized; }

		public static void Show(string zoneId, ShowOptions options) {
			Debug.Log("video ad shown");
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}

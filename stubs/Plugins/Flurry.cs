// Stand-in for the Flurry analytics plug-in: each call writes its event to standard error.
public static class FlurryAndroid {
	public static void onStartSession(string apiKey, bool a, bool b) { UnityEngine.Debug.Log("flurry: session"); }
	public static void logEvent(string eventName) { UnityEngine.Debug.Log("flurry: " + eventName); }
	public static void logEvent(string eventName, bool timed) { UnityEngine.Debug.Log("flurry: " + eventName); }
	public static void endTimedEvent(string eventName) { UnityEngine.Debug.Log("flurry: end " + eventName); }
}

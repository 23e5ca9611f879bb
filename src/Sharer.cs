/*
 * Shares text on Android through a Java helper object that is built once with the current Unity
 * activity and then cached in a static field. ShareText forwards subject, text and title to it,
 * and any exception is logged instead of thrown.
 */
using UnityEngine;

public class Sharer : MonoBehaviour {

	private static AndroidJavaObject _sharer;
	
	private static AndroidJavaObject sharer {
		get {
			if (_sharer == null) {
				AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				_sharer = new AndroidJavaObject("com.escapefromalcatraz.textsharer.Sharer", activity);
			}
			return _sharer;
		}
	}
	public static void ShareText(string subject, string text, string title) {
		try {
			sharer.Call("shareText", subject, text,title);
		}
		catch (System.Exception e) {
			Debug.LogException(e);
		}
	}
}

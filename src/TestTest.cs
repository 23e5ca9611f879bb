/*
 * Draws a near full-screen GUI box showing a label that gains a marker on every pause and resume.
 */
using UnityEngine;

public class TestTest : MonoBehaviour {

	public string label = string.Empty;
		
	void OnGUI() {
		GUI.Box(new Rect(10, 10, Screen.width - 20, Screen.height - 20), label);
	}
	void OnApplicationPause(bool pause) {
		if(pause) {
			Debug.Log("#FUCK");
			label += "#FUCK";
		}
		else {
			label += "#UNPAUSE";
		}
	}
}

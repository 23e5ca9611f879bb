using UnityEngine;
using System.Collections;

public class ClearButtonRoll : MonoBehaviour {
	
	public float RollTime;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void StartAnimation(){
		StartCoroutine("Roll",RollTime);
	}
	
	/// <summary>
	/// Turns one full circle over the given time; for example, halfway through, the angle is 180
	/// degrees.
	/// </summary>
	IEnumerator Roll(float time){
		float start_time = Time.time;
		while (Time.time - start_time < time){
			float ratio = (Time.time - start_time)/time;
			transform.localEulerAngles = new Vector3(0,0, 360*ratio);
			yield return null;
		}
	}
}

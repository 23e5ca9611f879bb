/*
 * Animates a glow made of the object's sprite renderers. Activate fades them in and starts a
 * rotation loop and a pulsing alpha-and-scale loop. Deactivate fades them out and stops both loops
 * after half of ActivateTime. Every effect is a coroutine started by name, so it can be stopped by
 * name.
 */
using UnityEngine;
using System.Collections;

public class Glow : MonoBehaviour {
	
	public float ActivateTime;
	public float RotationSpeed;
	public float ShinePeriod;
	public float ShineAmplitude;
	public float MinAlpha;
	public float MaxAlpha;
	
	SpriteRenderer[] Lights;
	// Use this for initialization
	void Start () {
		Lights = GetComponentsInChildren<SpriteRenderer>();	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Activate(){
		// Cancels a pending stop from an earlier Deactivate so the loops keep running.
		StopCoroutine("WaitStop");
		StartCoroutine("Activator", true);	
		StartCoroutine("Rotator");
		StartCoroutine("Shine");
	}
	
	public void Deactivate(){
		StartCoroutine("Activator", false);	
		StartCoroutine("WaitStop", ActivateTime/2f);
	}
	
	IEnumerator WaitStop(float time){
		yield return new WaitForSeconds(time);
		StopCoroutine("Rotator");	
		StopCoroutine("Shine");
	}
	
	IEnumerator Activator(bool state){
		float startTime = Time.time;
		float delta = 0;
		// Alpha follows elapsed time over ActivateTime, rising from 0 on fade-in and falling from
		// 1 on fade-out.
		while (delta < ActivateTime){
			float ratio = delta / ActivateTime; 
			foreach (SpriteRenderer spr_rend in Lights){
				Color col = spr_rend.color;
				if (state){
					spr_rend.color = new Color (col.r, col.g, col.b, ratio);
				}else{
					spr_rend.color = new Color (col.r, col.g, col.b, 1 - ratio);	
				}
			}
			delta = Time.time - startTime;
			yield return null;
		}
	}
	
	IEnumerator Rotator(){
		int i = 1;
		while (true){
			foreach (SpriteRenderer spr_rend in Lights){
				// Flipping the sign for each sprite makes neighbouring sprites spin in opposite
				// directions.
				i *= -1;
				spr_rend.transform.Rotate(new Vector3(0,0,i*RotationSpeed));
			}
			yield return null;
		}
	}
	
	IEnumerator Shine()
	{
		float startTime = Time.time;
		float delta = 0;
		float ratio = 0;
		int k = 1;
		
		float alpha_amp = (MaxAlpha - MinAlpha) / 2f;
		while (true){
			ratio = k > 0 ? delta / ShinePeriod : (ShinePeriod - delta) / ShinePeriod; 
			foreach (SpriteRenderer spr_rend in Lights){
				var col = spr_rend.color;
				
				// Sprites named with a positive number follow sine and the others follow cosine,
				// so the two sets pulse out of step.
				var a = int.Parse (spr_rend.name)>0 ?  Mathf.Sin(ratio):Mathf.Cos(ratio);
				
				spr_rend.color = new Color(col.r,col.g, col.b, MinAlpha + alpha_amp + alpha_amp * a);
				spr_rend.transform.localScale = Vector3.one + new Vector3 (a*ShineAmplitude,a*ShineAmplitude, a*ShineAmplitude);
			}
			if (delta > ShinePeriod){
				startTime = Time.time;
				k *= -1; 
			} 
			delta = Time.time - startTime;
			yield return null;
		}
	}
}

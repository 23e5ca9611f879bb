using UnityEngine;

public class ComboBreaker : MonoBehaviour {

	/// <summary>
	/// Text asset assigned in the inspector; this class only holds it.
	/// </summary>
	public TextAsset ComboText;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

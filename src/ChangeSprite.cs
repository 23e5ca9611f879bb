/*
 * Hides the child sprite picked by the saved SOUND preference and shows the rest. Start gathers
 * the children once, and Update reapplies the choice whenever the stored value changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeSprite : MonoBehaviour {

	private int index;
	private List<SpriteRenderer> sprite_renderers = new List<SpriteRenderer>();
	// Use this for initialization
	void Start () 
	{
		index = PlayerPrefs.GetInt("SOUND");
		foreach (SpriteRenderer sprite_renderer in GetComponentsInChildren<SpriteRenderer>())
		{
			// Skips any renderer whose object shares this object's name, which drops the root's
			// own renderer.
			if (sprite_renderer.name != name){
				sprite_renderers.Add (sprite_renderer);
			}
		}
		Change();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (index != PlayerPrefs.GetInt("SOUND"))
		{
			index = PlayerPrefs.GetInt("SOUND");
			Change ();
		}
	}

	public void Change(){
		foreach (SpriteRenderer sr in sprite_renderers){
			sr.enabled = true;
		}
		sprite_renderers[index].enabled = false;
	}
}

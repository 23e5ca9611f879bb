/*
 * At start, assigns the icon, line and text sprites to the child renderers with exactly those
 * names. Other children are left unchanged.
 */
using UnityEngine;

public class Intro : MonoBehaviour {

	public Sprite icon;
	public Sprite line;
	public Sprite text;
	
	// Use this for initialization
	void Start () {
		
		SpriteRenderer[] sprrendlist = gameObject.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer sprrend in sprrendlist)
		{
			if (sprrend.name == "icon")
			{
				sprrend.sprite = icon;
			}
			if (sprrend.name == "line")
			{
				sprrend.sprite = line;
			}
			if (sprrend.name == "text")
			{
				sprrend.sprite = text;
			}
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}

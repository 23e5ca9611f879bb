/*
 * Touch-driven menu button. Touch begin sends Action to MenuController and shifts the button by
 * PressOffset. Touch end restores the position and, for CLEAR while the clear text is hidden,
 * starts the roll animation.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
	
	public string Action;
	
	public Vector3 PressOffset;
	Vector3 StartPosition;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void OnTouchBegin(){
		MenuController.Instance.ButtonPressed(Action);
		StartPosition = transform.position;
		transform.position += PressOffset;
	}
	
	public void OnTouchMove(){
	}
	
	public void OnTouchEnd(){
		if (Action.Equals("CLEAR") && !MenuController.Instance.clear_text.renderer.enabled)
		{
			GetComponentInChildren<ClearButtonRoll>().StartAnimation();
		}
		transform.position = StartPosition;
	}
	
	// Update is called once per frame
	void Update () {
	}
}

/*
 * Menu-scene controller, kept as a singleton set in Start, that turns button Action strings into
 * scene loads, quitting, sound toggling and sharing. The sound setting lives in PlayerPrefs under
 * SOUND, which other scripts also read. Scene changes set the screen fader first, then wait in a
 * coroutine before loading or quitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuController : MonoBehaviour {

	private static MenuController mInstance;
	
	int SoundState;
	
	AudioSource[] bgmusic;
	public TextMesh clear_text;
	
	void Start () {
		mInstance = this;
		
		// On first launch the default 0 is stored. After that the saved value is loaded.
		if (!PlayerPrefs.HasKey("SOUND"))
		{
			PlayerPrefs.SetInt("SOUND", SoundState);
		}else
		{
			SoundState = PlayerPrefs.GetInt("SOUND");
		}
	}
	
	public static MenuController Instance
	{
		get 
		{
			if (null == mInstance)
			{
				mInstance = new GameObject("_MenuController").AddComponent<MenuController>();
			}
			return mInstance;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ButtonPressed(string Action)
	{
		if (SoundState != 0)
		{
			AudioController.Instance.PlayControlClick();
		}
		
		if(Action.Equals("START"))
		{
			ScreenFader.Instance.fadeState =  ScreenFader.FadeState.In;
			WaitAndLoad("GameScreen");
		}
		
		if(Action.Equals("CLOSE"))
		{
			ScreenFader.Instance.fadeState =  ScreenFader.FadeState.Out;
			WaitAndClose();
		}
		
		if (Action.Equals("SOUND"))
		{
			// Toggles between 0 and 1 and saves at once, and ChangeSprite picks up the change on
			// its next Update.
			SoundState = SoundState > 0 ? 0 : 1;
			PlayerPrefs.SetInt("SOUND", SoundState);
		}
		
		if (Action.Equals("SCORES"))
		{
		}
		
		if(Action.Equals("REPLAY"))
		{
			ScreenFader.Instance.fadeState =  ScreenFader.FadeState.In;
			WaitAndLoad ("MenuScreen");
		}
		
		if(Action.Equals("SHARE"))
		{
			string title = "Победа!";
			string desc = "Победа!";
			string caption = "Победа!";
			
			Sharer.ShareText(title, desc, caption);
		}
	}
	
	void WaitAndLoad(string level)
	{
		StartCoroutine("wait_load", level);	
	}
	
	void WaitAndClose()
	{
		StartCoroutine("wait_close");	
	}
	
	IEnumerator wait_load(string level)
	{
		// Loads one second before the fade duration ends.
		yield return  new WaitForSeconds (ScreenFader.Instance.fadeSpeed-1);
		Application.LoadLevel(level);
	}
	
	IEnumerator wait_close()
	{
		yield return  new WaitForSeconds (ScreenFader.Instance.fadeSpeed);
		Application.Quit();
	}
}

/*
 * Plays the game's UI sound effects through one AudioSource on this object, reached through a
 * static instance. Each public Play method starts the Play coroutine with one of the
 * inspector-assigned clips. The AudioSource's mute flag follows the "SOUND" player preference,
 * which is re-read on every frame.
 */
using UnityEngine;
using System.Collections;

public class AudioController : MonoBehaviour
{
	
	public int volumerisetime;
	public AudioClip ElementClickSound;
	public AudioClip ControlClickSound;
	public AudioClip GroupOpenSound;
	public AudioClip GroupCloseSound;
	public AudioClip CombineSuccessSound;
	public AudioClip CombineFailSound;
	public AudioClip NotificationSound;
	public AudioClip MenuOpenSound;
	public AudioClip MenuCloseSound;
	
	
	private static AudioController mInstance; // SINGLETON PATTERN
	private int SoundState;
	
	/// <summary>
	/// Registers this component as the shared instance and sets mute from the preference;
	/// PlayerPrefs.GetInt gives 0 for a missing key, so sound starts muted until "SOUND" is stored
	/// as nonzero.
	/// </summary>
	private void Awake()
	{
		mInstance = this;
		SoundState = PlayerPrefs.GetInt ("SOUND");
		GetComponent<AudioSource>().mute = SoundState==0;
	}
	
	
	public static AudioController Instance // SINGLETON PATTERN
	{
		get 
		{
			if (null == mInstance) 
			{
				// Created on first access when no instance has run Awake yet; the AudioSource is
				// added first, as Awake reads it.
				GameObject audio_object = new GameObject ("_AudioController");
				audio_object.AddComponent<AudioSource>();
				mInstance = audio_object.AddComponent<AudioController>();
			}
			
			return mInstance;
		}
	}
	
	void Start () {	

	}
	
	/// <summary>
	/// Re-reading the preference every frame lets a settings toggle made elsewhere take effect on
	/// the next frame.
	/// </summary>
	void Update () {
		SoundState = PlayerPrefs.GetInt ("SOUND");
		GetComponent<AudioSource>().mute = SoundState==0;
	}
	
	
	void StopIfPlaying()
	{
		if(audio.isPlaying)
		{
			audio.Stop();	
		}
	}
	
	/// <summary>
	/// Stops whatever is playing before swapping the clip, so a new sound cuts off the previous
	/// one.
	/// </summary>
	private IEnumerator Play(AudioClip clip)
	{		
		StopIfPlaying();
		audio.clip = clip;
		audio.Play();

		yield return null;
	}
	
	public void PlayCombineSuccess()
	{
		StartCoroutine ("Play", CombineSuccessSound);	
	}
	
	public void PlayCombineFail()
	{
		StartCoroutine ("Play", CombineFailSound);	
	}
	
	public void PlayElementClick()
	{
		StartCoroutine ("Play", ElementClickSound);	
	}
	
	public void PlayGroupOpen()
	{
		StartCoroutine ("Play", GroupOpenSound);	
	}
	
	public void PlayGroupClose()
	{
		StartCoroutine ("Play", GroupCloseSound);	
	}
	
	public void PlayMenuOpen()
	{
		StartCoroutine ("Play", MenuOpenSound);	
	}
	
	public void PlayMenuClose()
	{
		StartCoroutine ("Play", MenuCloseSound);	
	}
	
	public void PlayNotification()
	{
		StartCoroutine ("Play", NotificationSound);	
	}
	
	
	public void PlayControlClick()
	{
		StartCoroutine ("Play", ControlClickSound);	
	}
	
}

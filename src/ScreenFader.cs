using UnityEngine;

/// <summary>
/// Full-screen sprite over the scene: its alpha goes toward 1 while fading In and toward 0 while
/// fading Out, a whole fade taking fadeSpeed seconds.
/// </summary>
public class ScreenFader : MonoBehaviour {

	public enum FadeState { In, Out }

	public FadeState fadeState;
	public float fadeSpeed = 1f;

	private static ScreenFader mInstance;
	private SpriteRenderer sprite_renderer;

	void Awake () {
		mInstance = this;
		sprite_renderer = GetComponent<SpriteRenderer>();
		if (null == sprite_renderer)
		{
			sprite_renderer = gameObject.AddComponent<SpriteRenderer>();
		}
	}

	public static ScreenFader Instance
	{
		get 
		{
			if (null == mInstance)
			{
				mInstance = new GameObject("_ScreenFader").AddComponent<ScreenFader>();
			}
			return mInstance;
		}
	}

	void Update () {
		Color col = sprite_renderer.color;
		float step = Time.deltaTime / fadeSpeed;
		float alpha = fadeState == FadeState.In ? col.a + step : col.a - step;
		if (alpha > 1f) alpha = 1f;
		if (alpha < 0f) alpha = 0f;
		sprite_renderer.color = new Color(col.r, col.g, col.b, alpha);
	}
}

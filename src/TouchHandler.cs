/*
 * Routes the first touch to MenuButton components. When a touch begins, it picks the button under
 * that point, then sends move and end events to that same button until the touch ends. Input is
 * ignored until Timeout seconds have passed since PrevHitTime. HitButtons follows the same steps
 * with the left mouse button.
 */
using UnityEngine;

public class TouchHandler : MonoBehaviour {

	static TouchHandler mInstance;

	void Awake() {
	}

	void TouchButtons() {
		// With PrevHitTime 10 and Timeout 0.5, touches are skipped until Time.time passes 10.5.
		if(Input.touchCount > 0 && Timeout < Time.time - PrevHitTime) {
			Touch t = Input.GetTouch(0);
			Vector3 worldpt = Camera.main.ScreenToWorldPoint(t.position);
			RaycastHit2D hit = Physics2D.Raycast(worldpt, -Vector3.forward);
			if(t.phase.Equals(TouchPhase.Began)) {
				if(hit)	{
					touched_button = hit.transform.gameObject.GetComponent<MenuButton>();
				}
				if(null!=touched_button)
					touched_button.OnTouchBegin();
			}
			if(t.phase.Equals(TouchPhase.Moved) && null!=touched_button) {
					touched_button.OnTouchMove();
			}
			if(t.phase.Equals(TouchPhase.Ended)) {
				if(null!=touched_button)
					touched_button.OnTouchEnd();
				touched_button = null;
			}
		}
	}

	public float PrevHitTime = 0;
	public float Timeout = 0.5f;
	/// <summary>
	/// Kept between frames so move and end events reach the button that took the start, even after
	/// the finger slides off it.
	/// </summary>
	private MenuButton touched_button;
	void HitButtons() {
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
		if(Timeout < Time.time - PrevHitTime) {
				Vector3 worldpt = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(worldpt, -Vector3.forward);
			if(Input.GetMouseButtonDown(0)) {
				if(hit)
				{
					touched_button = hit.transform.gameObject.GetComponent<MenuButton>();
				}
				if(null!=touched_button)
					touched_button.OnTouchBegin();
			}
			if(Input.GetMouseButton(0)  && null!=touched_button) {
					touched_button.OnTouchMove();
			}
			if(Input.GetMouseButtonUp(0)) {
				if(null!=touched_button)
					touched_button.OnTouchEnd();
				touched_button = null;
			}
		}
		}
	}

	void Start() {
	}
	public static TouchHandler Instance
	{
		get
		{
			if(mInstance == null)
			{
				// Creates a new handler object on first use when none is stored.
				mInstance = new GameObject("_TouchHandler").AddComponent<TouchHandler>();
			}
			return mInstance;
		}
	}
	void Update() {
		TouchButtons();
	}
}

/*
 * Lays out and drives the buttons of an element-combining game screen. Update sends the first
 * touch to Button callbacks through TouchButtons, with the current Mode deciding what each phase
 * does. It calls Refresh whenever the mode or the number of group buttons has changed since the
 * last Refresh. Refresh collects the group buttons from the scene, scales them and the element
 * columns, and PlaceButtons sends every button list to positions computed from named BoxCollider2D
 * zones. GroupOpen, ElementCreated, StopCreating, Back and the Show/Close methods change
 * current_mode and the shared lists, and the next Update redoes the layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IDK;

public class ButtonController : MonoBehaviour{ 
	/// <summary>
	/// Divisor for History spacing: entry i is placed i/HistoryRowCount of the full zone's height
	/// above its bottom.
	/// </summary>
	public int HistoryRowCount;
	/// <summary>
	/// Distance from the world origin that a group button is sent to when its mode moves groups off
	/// screen (see PlaceButtons).
	/// </summary>
	public float KKK;
	public Glow GlowingPrefab;
	/// <summary>
	/// With 4: when one group is open, more than 8 groups use the smallest scale, 2 or fewer use
	/// medium, and 3 to 8 use smaller. In other modes only 2 or fewer differ (medium). The
	/// threshold is halved with integer division.
	/// </summary>
	public int GrScaleThreshold = 4;
	/// <summary>
	/// Each element column is scaled on its own: more than this many uses the smaller scale,
	/// otherwise medium.
	/// </summary>
	public int ElScaleThreshold = 4;
	/// <summary>
	/// Items per horizontal line of the group grid are derived from MaxRow minus the free slots in
	/// PlaceButtons.
	/// </summary>
	public int MaxRow = 6;
	/// <summary>
	/// Compared against sqrMagnitude, so this is a squared distance: 0.05 means about 0.22 world
	/// units.
	/// </summary>
	public float PosAccuracy = .05f;
	[HideInInspector]
	public List<Button> GrButtons, ElButtonsL, ElButtonsR, ElCreated, GrCreated, CombiningElements, BottomButtons, EpButtons, History;
	[HideInInspector]
	public Button[] TitleButtons;
	/// <summary>
	/// Touch input compares it to the per-frame finger delta in pixels. Mouse input compares it to
	/// the offset from begin_pos.
	/// </summary>
	public float DeltaMove;
	private float PrevHitTime;
	private BoxCollider2D PlaceZone_Full, PlaceZone_1Group, PlaceZone_2Group, PlaceZone_Screen, PlaceZone_Left, PlaceZone_Right, PlaceZone_Away, PlaceZone_Bottom, PlaceZone_Episodes;
	private Transform BackLight;
	private float HistoryOffset;
	/// <summary>
	/// GrButtons.Count at the last Refresh. Update relays out when the live count differs.
	/// </summary>
	private int ButtonCountWatcher;
	/// <summary>
	/// Time.time of the last tip. TipTimer and Tip measure the cooldown from it.
	/// </summary>
	private float PreviousTip;
	private static ButtonController mInstance = null;
	private Glow Glowing;

	public Mode current_mode;
	private Mode last_mode;
	/// <summary>
	/// Kept across frames so that the button picked on Began is the one that gets the move and end
	/// calls.
	/// </summary>
	public Button touched_button;
	private Vector3 touch_begin;
	private string debugstr;
	private TextMesh debugtext;
	private Vector3 StartMousePoint;
	/// <summary>
	/// The bottom button whose id is 1, rebound each time ChangeBottom builds a new bottom set.
	/// </summary>
	private Button TipButton;
	/// <summary>
	/// Stays false for the first second after ShowHistory, and while it is false dragging does not
	/// scroll History.
	/// </summary>
	private bool movehistory;
	private Button tutorial;
	public float TipTimeout;
	/// <summary>
	/// GetTipGroups fills this by ref with one element id for each of the two tip groups. Cheat
	/// presses those elements.
	/// </summary>
	private int[] cheat_els = new int[2];

	void Awake() {
		// Set here so that Instance returns this component and does not create a new GameObject.
		mInstance = this;

		// Each zone is found by its object name. If a zone is missing from the scene, Find returns
		// null and this line throws.
		PlaceZone_Full = GameObject.Find("PlaceZone_Full").GetComponent<BoxCollider2D>();
		PlaceZone_1Group = GameObject.Find("PlaceZone_1Group").GetComponent<BoxCollider2D>();
		PlaceZone_2Group = GameObject.Find("PlaceZone_2Group").GetComponent<BoxCollider2D>();
		PlaceZone_Screen = GameObject.Find("PlaceZone_Screen").GetComponent<BoxCollider2D>();
		PlaceZone_Left = GameObject.Find("PlaceZone_ElementsLeft").GetComponent<BoxCollider2D>();
		PlaceZone_Right= GameObject.Find("PlaceZone_ElementsRight").GetComponent<BoxCollider2D>();
		PlaceZone_Away = GameObject.Find("PlaceZone_Away").GetComponent<BoxCollider2D>();
		PlaceZone_Bottom = GameObject.Find("PlaceZone_Bottom").GetComponent<BoxCollider2D>();
		PlaceZone_Episodes = GameObject.Find("PlaceZone_Episodes").GetComponent<BoxCollider2D>();
		// A single Glow for the whole session, centred on the full zone. StopCreating turns it on
		// and DestroyCreated turns it off.
		Glowing = Instantiate(GlowingPrefab, PlaceZone_Full.bounds.center, transform.rotation) as Glow;
		PreviousTip = Time.time;
	}
	
	void OnGUI() {
	}
	
	public static ButtonController Instance {
		get {
			if (null == mInstance) {
				// Used only when Instance is read before any Awake has run. AddComponent runs
				// Awake at once.
				mInstance = new GameObject("_button_controller").AddComponent<ButtonController>();
			}
			return mInstance;
		}
	}

	// Use this for initialization

	void Start () {
		// Slot 0 holds the left group title and slot 1 the right one.
		TitleButtons = new Button[2];
		ResourceLoader.Instance.StartMenu();
	}

	/// <summary>
	/// In the creation modes this just backs out. Otherwise Tip opens the tip groups and sets
	/// cheat_els. The left element is pressed at once and the right one 0.3 seconds later through
	/// CheatButtonPress. The null check covers Tip going to the market or opening fewer than two
	/// groups.
	/// </summary>
	void Cheat() {
		if(current_mode == Mode.ElementCreated || current_mode == Mode.ElementCreating) {
			Back();
		}
		else {
			Tip();
			if(null == TitleButtons[0] || null == TitleButtons[1]) return;
			foreach(Button b in TitleButtons[0].GetComponentsInChildren<Button>()) {
				if(b.id == cheat_els[0]) {
					GameController.Instance.ButtonPress(b);
				}
			}
			foreach(Button b in TitleButtons[1].GetComponentsInChildren<Button>()) {
				if(b.id == cheat_els[1]) {
					StartCoroutine("CheatButtonPress", b);
				}
			}
		}
	}

	void Update () {
		// Input is handled first so that mode changes made by button callbacks are laid out in the
		// same frame.
		TouchButtons();
	// GetKeyDown is true only on the frame the key goes down, so Cheat runs once per press.
	if(Input.GetKeyDown(KeyCode.C)) {
		Cheat();
	}
		if(current_mode != last_mode || ButtonCountWatcher != GrButtons.Count) {
			Refresh();
		}
			// The tip light comes on as soon as either kind of mana is available, whatever the
			// cooldown.
			if(null != TipButton) {
				if(Statistics.Instance.Mana > 0 || Statistics.Instance.unl_mana > 0) {
				TipEnable();
				}
			}
	}

	void TipTimer() {
		// Example with TipTimeout 30: after 12.4 seconds the text shows 18. Once the time runs out
		// the text is cleared and the light is enabled.
		float passed = Time.time - PreviousTip;
		float time = TipTimeout - Mathf.Round(passed);
		if(time > 0) {
			TipButton.Text.text = time.ToString();
		}
		else {
			TipButton.Text.text = string.Empty;
		}
		if(TipTimeout <= passed || Statistics.Instance.unl_mana > 0) {
			TipEnable();
		}
	}

	void TipEnable() {
		// Only switches the light when it is off, so calling this every frame does not restart it.
		if(!TipButton.TipEnabled) {
			TipButton.TipLightEnable(true);
		}
	}

	public void Refresh() {
		ListButtons();
		last_mode = current_mode;
		ButtonCountWatcher = GrButtons.Count;

		BoxCollider2D place_zone;
		// Group select and menu spread the groups over the full zone. One open group uses the zone
		// beside it. Every other mode uses the away zone, which PlaceButtons does not use for a
		// grid.
		switch(current_mode) {
		case Mode.GroupSelectScreen :
			place_zone = PlaceZone_Full;
			break;
		case Mode.MenuScreen:
			place_zone = PlaceZone_Full;
			break;
		case Mode.OpenedLeftGroup :
			place_zone = PlaceZone_1Group;
			break;
		case Mode.OpenedRightGroup :
			place_zone = PlaceZone_2Group;
			break;
		case Mode.OpenedAllGroups :
			place_zone = PlaceZone_Away;
			break;
		case Mode.ElementCreated :
			place_zone = PlaceZone_Away;
			break;
		case Mode.ElementCreating :
			place_zone = PlaceZone_Away;
			break;
		case Mode.History :
			place_zone = PlaceZone_Away;
			break;
		case Mode.HelpScreen :
			place_zone = PlaceZone_Away;
			break;
		default:
			place_zone = PlaceZone_Away;
			break;
		}
		// Scaling comes before placement so the buttons reach their new spots at their new size.
		ScaleGroups();
		ScaleElements();
		PlaceButtons(place_zone);
	}

	void TouchButtons() {
		if(Input.touchCount > 0) {
			// Only the first touch is read. The ray is cast from the touch point along -z and
			// picks the 2D collider under the finger.
			Touch touch = Input.GetTouch(0);
			Vector3 t = Camera.main.ScreenToWorldPoint(touch.position);
			RaycastHit2D hit = Physics2D.Raycast(t, -Vector3.forward);
			// Any new touch during the creation animation ends it at once.
			if(current_mode == Mode.ElementCreating) {
				if(touch.phase.Equals(TouchPhase.Began)) {
					StopCreating();
				}
			}

			if(
				current_mode == Mode.GroupSelectScreen ||
				current_mode == Mode.OpenedAllGroups ||
				current_mode == Mode.OpenedLeftGroup ||
				current_mode == Mode.OpenedRightGroup||
				current_mode == Mode.MenuScreen||
				current_mode == Mode.MarketScreen 
				) {
				// On Began a hit replaces touched_button. A miss leaves the old reference, which
				// Ended has normally set to null already.
				if(touch.phase.Equals(TouchPhase.Began)) {
					if(hit) {
						touched_button = hit.transform.gameObject.GetComponent<Button>();
					}
					if(null != touched_button) {
						touched_button.OnTouchBegin();
					}
				}
				if(touch.phase.Equals(TouchPhase.Moved)) {
					Debug.Log(touch.deltaPosition.magnitude);
					if(null != touched_button) {
						// A move is passed on only when the finger moved more than DeltaMove
						// pixels in this frame, so small jitter does not drag.
						if(touch.deltaPosition.magnitude > DeltaMove)
						{
							touched_button.OnTouchMove(new Vector3(t.x, t.y, 0f));
						}
					}
				}
				if(touch.phase.Equals(TouchPhase.Ended)) {
					if(null != touched_button) {
						touched_button.OnTouchEnd();
					}
					touched_button = null;
				}
			}
			// The store is handled by the block above, so a hit bottom button there gets
			// OnTouchBegin once.
			if(
				current_mode == Mode.ElementCreated ||
				current_mode == Mode.HelpScreen) {
				if(touch.phase.Equals(TouchPhase.Began))
				{
					// While ElementCreated is shown, a tap on a BottomButton triggers that button.
					// A tap on anything else, or on nothing, closes the result through Back.
					if(hit) {
						touched_button = hit.transform.gameObject.GetComponent<Button>();
						if(null != touched_button) {
							if(touched_button.CompareTag("BottomButton")) {
								touched_button.OnTouchBegin();
							}
							else {
								if(current_mode == Mode.ElementCreated) {
									Back();
								}
							}
						}
					}
					else {
						if(current_mode == Mode.ElementCreated) {
							Back();
						}
					}
				}
			}

			if(current_mode == Mode.History) {
				// touched_button is taken again every frame from whatever is under the finger, so
				// Ended acts on the button under the finger at release.
				if(hit) {
					touched_button = hit.transform.gameObject.GetComponent<Button>();
				}
				else {
					touched_button = null;
				}
				if(touch.phase.Equals(TouchPhase.Began)) {
					if(null != touched_button) {
						if((touched_button.CompareTag("BottomButton") || touched_button.CompareTag("MarketButton"))
						)
						{
							touched_button.OnTouchBegin();
						}
					}
				}
				if(touch.phase.Equals(TouchPhase.Moved) && movehistory) {
					// The pixel delta of this frame is clamped to ±0.5 and used directly as a
					// world-space vertical shift.
					HistoryOffset = touch.deltaPosition.y;
					if(HistoryOffset > .5) {
						HistoryOffset = .5f;
					}
					if(HistoryOffset < -.5) {
						HistoryOffset = -.5f;
					}
					if(History.Count > 0) {
						Button b_min = History[0];
						Button b_max = History[History.Count-1];
						// History[0] is lowest and the last entry highest (see PlaceButtons). A
						// downward shift applies only while the top entry is still above the
						// episodes zone, and an upward shift only while the bottom entry is still
						// below it.
						if(
							(b_max.collider2D.bounds.max.y + HistoryOffset > PlaceZone_Episodes.bounds.max.y && HistoryOffset < 0.0f)
								||
								(b_min.collider2D.bounds.min.y + HistoryOffset < PlaceZone_Episodes.bounds.min.y && HistoryOffset > 0.0f)
							) {
							foreach(Button b in History) {
								Vector3 position = b.transform.position + new Vector3(0f, HistoryOffset, 0f);
								b.GoTo(position);
							}
						}
					}
				}
				if(touch.phase.Equals(TouchPhase.Ended)) {
					if(null != touched_button && (touched_button.CompareTag("BottomButton") || touched_button.CompareTag("MarketButton"))) {
						touched_button.OnTouchEnd();
					}
					HistoryOffset = 0f;
				}
			}
			if(current_mode == Mode.MarketScreen) {
				if(touch.phase.Equals(TouchPhase.Moved)) {
					HistoryOffset = touch.deltaPosition.y;
					if(HistoryOffset > .5) {
						HistoryOffset = .5f;
					}
					if(HistoryOffset < -.5) {
						HistoryOffset = -.5f;
					}
						// Dead zone: shifts smaller than 0.1 either way become 0. Example: a delta
						// of 0.07 gives 0, and a delta of 3 is clamped to 0.5.
						if(HistoryOffset >= 0f) {
							if(HistoryOffset < .1) {
								HistoryOffset = 0f;
							}
						}
						if(HistoryOffset < 0f) {
							if(HistoryOffset > -.1) {
							HistoryOffset = 0f;
						}
					}
					if(EpButtons.Count > 0) {
						Button b_min = EpButtons[0];
						Button b_max = EpButtons[EpButtons.Count-1];
						// EpButtons[0] is the topmost button. Shifts are allowed only while the
						// list edge is within 1.5 units of the matching edge of the full zone.
						if(
							(b_min.collider2D.bounds.min.y + HistoryOffset > PlaceZone_Full.bounds.max.y -1.5f && HistoryOffset < 0.0f)
								||
								(b_max.collider2D.bounds.max.y + HistoryOffset < PlaceZone_Full.bounds.min.y +1.5f && HistoryOffset > 0.0f)
							) {
							foreach(Button b in EpButtons) {
								
								Vector3 position = b.transform.position + new Vector3(0f, HistoryOffset, 0f);
								// A button scrolled outside the episodes zone loses its collider,
								// so it cannot be hit while hidden.
								b.GetComponent<BoxCollider2D>().enabled = PlaceZone_Episodes.OverlapPoint(new Vector2(position.x, position.y));
								b.GoTo(position);
							}
						}
					}
				}
				if(touch.phase.Equals(TouchPhase.Ended)) {
					if(null != touched_button) {
						if( touched_button.CompareTag("BottomButton") || touched_button.CompareTag("MarketButton")) {
							touched_button.OnTouchEnd();
						}
					}
					HistoryOffset = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Mouse version of TouchButtons. It reads the left button's down, held and up states in place
	/// of touch phases.
	/// </summary>
	void HitButtons() {
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {

			Vector3 t = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(t, -Vector3.forward);
			Vector3 begin_pos = Input.mousePosition;
			if(Input.GetMouseButtonDown(0)) {
				if(current_mode == Mode.ElementCreating) {
					StopCreating();
				}
			}

			if(
				current_mode == Mode.GroupSelectScreen ||
				current_mode == Mode.OpenedAllGroups ||
				current_mode == Mode.OpenedLeftGroup ||
				current_mode == Mode.OpenedRightGroup||
				current_mode == Mode.MenuScreen||
				current_mode == Mode.MarketScreen
			) {
				if(Input.GetMouseButtonDown(0)) {
					begin_pos = Input.mousePosition;
					if(hit) {
						touched_button = hit.transform.gameObject.GetComponent<Button>();
					}
					if(null != touched_button) {
						touched_button.OnTouchBegin();
					}
				}
				if(Input.GetMouseButton(0)) {
					if((Input.mousePosition - begin_pos).magnitude > DeltaMove) {
						if(null != touched_button) {
							touched_button.OnTouchMove(new Vector3(t.x, t.y, 0f));
						}
					}
				}
				if(Input.GetMouseButtonUp(0)) {
					if(null != touched_button) {
						touched_button.OnTouchEnd();
					}
					touched_button = null;
				}
			}
			if(
				current_mode == Mode.ElementCreated ||
				current_mode == Mode.HelpScreen ||
				current_mode == Mode.MarketScreen
				) {
				if(Input.GetMouseButtonDown(0)) {
					if(hit) {
						touched_button = hit.transform.gameObject.GetComponent<Button>();
						if(null != touched_button) {
							if(touched_button.CompareTag("BottomButton")) {
							touched_button.OnTouchBegin();
							}
							else {
							if(current_mode == Mode.ElementCreated) {
									Back();
								}
							}
						}
					}
					else {
						if(current_mode == Mode.ElementCreated) {
						Back();
						}
					}
				}
			}

				// The same History handling as the touch path. The scroll step is the mouse travel
				// since the last frame.
				if(current_mode == Mode.History) {
						if(hit) {
						touched_button = hit.transform.gameObject.GetComponent<Button>();
						}
						else {
							touched_button = null;
						}
						if(Input.GetMouseButtonDown(0)) {
						if(null != touched_button) {
							if(touched_button.tag.Equals("BottomButton") || touched_button.CompareTag("MarketButton"))
							{
								touched_button.OnTouchBegin();
							}
						}
						StartMousePoint = t;
						}
					if(Input.GetMouseButton(0) && movehistory) {
						// The world-space drag since the last frame times 4. Example: moving 0.1
						// units up gives a shift of 0.4. StartMousePoint is reset after each step
						// so the shift does not build up.
						HistoryOffset = (t.y - StartMousePoint.y) *4f;
						if(History.Count > 0) {
							Button b_min = History[0];
							Button b_max = History[History.Count-1];
						if(
							(b_max.collider2D.bounds.min.y + HistoryOffset > PlaceZone_Full.bounds.max.y + -1.5f && HistoryOffset < 0.0f)
								||
								(b_min.collider2D.bounds.max.y + HistoryOffset < PlaceZone_Full.bounds.min.y + 1.5f && HistoryOffset > 0.0f)
								) {
								foreach(Button b in History) {
									Vector3 position = b.transform.position + new Vector3(0f, HistoryOffset, 0f);
									b.GoTo(position);
								}
							}
							StartMousePoint = t;
						}
						}
					if(Input.GetMouseButtonUp(0)) {
						if(null != touched_button && (touched_button.tag.Equals("BottomButton") || touched_button.CompareTag("MarketButton"))) {
							touched_button.OnTouchEnd();
						}
						HistoryOffset = 0f;
						}
				}

					if(current_mode == Mode.MarketScreen) {
						if(Input.GetMouseButtonDown(0)) {
							if(null != touched_button) {
							if(touched_button.tag.Equals("BottomButton")) {
								touched_button.OnTouchBegin();
							}
						}
							StartMousePoint = t;
					}
				
					if(Input.GetMouseButton(0)) {
							// The same ×4 incremental drag as History, applied to the episode list
							// within 1.5 units of the full zone's edges.
							HistoryOffset = (t.y - StartMousePoint.y) *4f;
					if(EpButtons.Count > 0) {
								Button b_min = EpButtons[0];
								Button b_max = EpButtons[EpButtons.Count-1];
							if(
					(b_min.collider2D.bounds.min.y + HistoryOffset > PlaceZone_Full.bounds.max.y -1.5f && HistoryOffset < 0.0f)
								||
								(b_max.collider2D.bounds.max.y + HistoryOffset < PlaceZone_Full.bounds.min.y +1.5f && HistoryOffset > 0.0f)
							) {
								foreach(Button b in EpButtons) {
						
									Vector3 position = b.transform.position + new Vector3(0f, HistoryOffset, 0f);
								print(b.el_name + PlaceZone_Episodes.OverlapPoint(new Vector2(position.x, position.y)));
									b.GetComponent<BoxCollider2D>().enabled = PlaceZone_Episodes.OverlapPoint(new Vector2(position.x, position.y)+new Vector2(0f, HistoryOffset));
									b.GoTo(position);
								}
							}
								StartMousePoint = t;
							}
						}
					if(Input.GetMouseButtonUp(0)) {
					HistoryOffset = 0f;
					}
				}
		}
	}

	void ScaleGroups() {
		// When one group is open, fewer groups fit before they shrink: the smallest scale starts
		// above twice the threshold.
		if(current_mode == Mode.OpenedLeftGroup || current_mode == Mode.OpenedRightGroup) {
			if(GrButtons.Count > GrScaleThreshold*2) {
				foreach(Button b in GrButtons) {
					if(null != b) {
						b.ScaleSmallest();
					}
				}
			}
			else if(GrButtons.Count <= GrScaleThreshold/2) {
				foreach(Button b in GrButtons) {
					if(null != b) {
						b.ScaleMedium();
					}
				}
			}
			else {
				foreach(Button b in GrButtons) {
					if(null != b) {
						b.ScaleSmaller();
					}
				}
			}
		}
		else {
			if(GrButtons.Count > GrScaleThreshold) {
				foreach(Button b in GrButtons) {
					if(null != b) {
						b.ScaleSmaller();
					}
				}
			}
			else if(GrButtons.Count <= GrScaleThreshold/2) {
				foreach(Button b in GrButtons) {
					if(null != b) {
						b.ScaleMedium();
					}
				}
			}
			else {
				foreach(Button b in GrButtons) {
					if(null != b) {
						b.ScaleSmaller();
					}
				}
			}
			}
	}

	void ScaleElements() {
		// Each button's scale is saved right after it is set.
		if(ElButtonsL.Count > ElScaleThreshold) {
			foreach(Button b in ElButtonsL) {
				if(null != b) {
					b.ScaleSmaller();
					b.SaveScale();
				}
			}
		}
		else {
			foreach(Button b in ElButtonsL) {
				if(null != b) {
					b.ScaleMedium();
					b.SaveScale();
				}
			}
		}
		if(ElButtonsR.Count > ElScaleThreshold) {
			foreach(Button b in ElButtonsR) {
				if(null != b) {
					b.ScaleSmaller();
					b.SaveScale();
				}
			}
		}
		else {
			foreach(Button b in ElButtonsR) {
				if(null != b) {
					b.ScaleMedium();
					b.SaveScale();
				}
			}
		}
	}

	void ListButtons() {
		// GrButtons is rebuilt from every Button in the scene tagged GroupButton. Any that
		// Contains finds already listed is destroyed.
		Button[] buttons = GameObject.FindObjectsOfType<Button>();
		GrButtons.Clear();
		foreach(Button b in buttons) {
			if(b.CompareTag("GroupButton")) {
				if(!GrButtons.Contains(b)) {
					GrButtons.Add(b);
				}
				else {
					b.Destroy(1);
				}
			}
		}
	}

	void PlaceButtons(BoxCollider2D PlaceZone) {
		// One slot per line is reserved when a single group is open, and two otherwise.
		int free = (current_mode == Mode.OpenedLeftGroup || current_mode == Mode.OpenedRightGroup) ? 1 : 2;
		// Example: MaxRow 6, group select (free 2), 10 groups: row_count = 9/4 + 1 = 3 and
		// col_count = 3 + 1 = 4. So i % 3 is the position in a line and i / 3 is the line, giving
		// 3 buttons per line over 4 lines.
		int row_count = Mathf.FloorToInt((GrButtons.Count - 1) / (MaxRow - free))+1;
		int col_count = (GrButtons.Count % row_count > 0) ?  Mathf.FloorToInt(GrButtons.Count/row_count) + 1 : GrButtons.Count/row_count;
		int i = 0;
		Vector3 space;
		foreach(Button b in GrButtons) {
			if(b.CompareTag("GroupButton") && current_mode != Mode.OpenedAllGroups && current_mode != Mode.ElementCreated && current_mode != Mode.ElementCreating && current_mode != Mode.History && current_mode != Mode.HelpScreen && current_mode != Mode.MarketScreen) {
				if(i >= row_count * (col_count-1) && GrButtons.Count % row_count > 0) {
					space = new Vector3(PlaceZone.bounds.size.x/(GrButtons.Count % row_count + 1) * (i % row_count + 1), PlaceZone.bounds.size.y/(col_count + 1) * (Mathf.FloorToInt(i/row_count) + 1));
				}
				else {
					space = new Vector3(PlaceZone.bounds.size.x/(row_count+1) * (i % row_count + 1), PlaceZone.bounds.size.y/(col_count + 1) * (Mathf.FloorToInt(i/row_count) + 1));
				}
				Vector3 pos;
				// Even lines are measured from the zone's top-right corner and odd lines from its
				// left edge, so the order snakes back and forth.
				if(Mathf.FloorToInt(i/row_count) % 2 == 0) {
					pos = PlaceZone.bounds.max - space;
				}
				else {
					pos = new Vector3(PlaceZone.bounds.min.x + space.x, PlaceZone.bounds.max.y - space.y);
				}
				
				// GoTo is called only when the button is farther than the accuracy, so buttons
				// already in place are not sent again.
				if((b.transform.position - pos).sqrMagnitude > PosAccuracy) {
					b.GoTo(pos);
				}
				i++;
			}
				else {
				// The unit vector from the zone centre to the button, scaled by KKK, is used as an
				// absolute target. The button goes to that distance from the world origin.
				Vector3 pos = Vector3.Normalize(-(PlaceZone.bounds.center - b.transform.position));
				b.GoTo(pos*KKK);
			}
		}
		i = 1;
		foreach(Button b in ElButtonsL) {
			// n buttons are evenly spaced in the column: button i sits i/(n+1) of the height above
			// the bottom. For 3 buttons that is the quarter marks.
			space = new Vector3(0f, PlaceZone_Left.bounds.size.y/(ElButtonsL.Count+1))*i;
				Vector3 pos = new Vector3(PlaceZone_Left.bounds.center.x, PlaceZone_Left.bounds.min.y)+space;
					b.GoTo(pos);
				i++;
		}

		i = 1;
				foreach(Button b in ElButtonsR) {
			space = new Vector3(0f, PlaceZone_Right.bounds.size.y/(ElButtonsR.Count+1))*i;
					Vector3 pos = new Vector3(PlaceZone_Right.bounds.center.x, PlaceZone_Right.bounds.min.y)+space;
					b.GoTo(pos);
				i++;
				}

		i = 1;
		foreach(Button b in ElCreated) {
			if(current_mode == Mode.ElementCreated) {
			// Created elements are spread across the full width, 0.25 below the screen centre.
			// Each one brings its group button down above it.
			space = new Vector3(PlaceZone_Full.bounds.size.x/(ElCreated.Count+1), 0f)*i;
					Vector3 pos = new Vector3(PlaceZone_Full.bounds.min.x, PlaceZone_Screen.bounds.center.y-.25f)+space;
					b.GoTo(pos);
					MakeGroups4Created(b, pos);
					
				i++;
			}
		}
				i = 1;
		foreach(Button b in BottomButtons) {
				// Spaced at fifths of the bottom zone's width starting from its left edge, so four
				// buttons fill it.
				space = new Vector3(PlaceZone_Bottom.bounds.size.x/5f, 0f)*i;
					Vector3 pos = new Vector3(PlaceZone_Bottom.bounds.min.x, PlaceZone_Bottom.bounds.center.y)+space;
					b.GoTo(pos);
					b.SetActive(true);
					i++;
		}

		i = 1;
		foreach(Button b in EpButtons) {
			if(current_mode == Mode.MenuScreen) {
					// On the menu, episodes are spaced evenly down from the top of the zone. In
					// other modes they use a fixed sixth of its height, so lists longer than five
					// run past the bottom.
					space = new Vector3(0f, PlaceZone_Episodes.bounds.size.y/(EpButtons.Count+1))*i;
					Vector3 pos = new Vector3(PlaceZone_Episodes.bounds.center.x, PlaceZone_Episodes.bounds.max.y)-space;
					b.GoTo(pos);
				i++;
			}
			else {
				space = new Vector3(0f, PlaceZone_Episodes.bounds.size.y/6f)*i;
				Vector3 pos = new Vector3(PlaceZone_Episodes.bounds.center.x - 1.5f, PlaceZone_Episodes.bounds.max.y)-space;
				// Only buttons that start inside the zone keep a collider, just as when scrolling.
				b.GetComponent<BoxCollider2D>().enabled = PlaceZone_Episodes.OverlapPoint(new Vector2(pos.x, pos.y));
				b.GoTo(pos);
				i++;
			}
		}
		i = 1;
		foreach(Button b in History) {
			// Entries stack upward from the bottom of the full zone, so the last History entry is
			// the highest.
			space = new Vector3(0f, PlaceZone_Full.bounds.size.y/HistoryRowCount)*i;
					Vector3 pos = new Vector3(PlaceZone_Full.bounds.center.x, PlaceZone_Full.bounds.min.y)+space;
					b.GoTo(pos);
				i++;
		}
	}

	public void GroupOpen(Button group_button) {
		if(null != group_button.transform.GetComponentInChildren<Bouncing>()) {
			// The Bouncing child is detached before cloning so that Instantiate, which copies
			// children, does not copy it into the title.
			group_button.transform.GetComponentInChildren<Bouncing>().transform.parent = null;
		}
		// The clone, tagged GroupTitle, becomes the title. The original group button stays in
		// GrButtons.
		Button new_group_title = Instantiate(group_button) as Button;
		new_group_title.ScaleBigger();
		new_group_title.tag = "GroupTitle";
			Vector3 pos = Vector3.zero;
		// The first group opens on the left, and a group opened while only the right is open also
		// goes left. In OpenedAllGroups no branch matches, so the clone moves to the origin and
		// the mode does not change.
		if(current_mode == Mode.GroupSelectScreen) {
			pos = new Vector3(PlaceZone_Screen.bounds.min.x, PlaceZone_Screen.bounds.center.y);
			ElButtonsL = ResourceLoader.Instance.MakeElements4Group(new_group_title, pos);
			TitleButtons[0] = new_group_title;
			current_mode = Mode.OpenedLeftGroup;
		}
		else if(current_mode == Mode.OpenedRightGroup) {
			pos = new Vector3(PlaceZone_Screen.bounds.min.x, PlaceZone_Screen.bounds.center.y);
			ElButtonsL = ResourceLoader.Instance.MakeElements4Group(new_group_title, pos);
			TitleButtons[0] = new_group_title;
			current_mode = Mode.OpenedAllGroups;
		}
		else if(current_mode == Mode.OpenedLeftGroup) {
			pos = new Vector3(PlaceZone_Screen.bounds.max.x, PlaceZone_Screen.bounds.center.y);
			ElButtonsR = ResourceLoader.Instance.MakeElements4Group(new_group_title, pos);
			TitleButtons[1] = new_group_title;
			current_mode = Mode.OpenedAllGroups;
		}
		new_group_title.GoTo(pos);
	}

	public void ChangeBottom() {
			// The old set is destroyed before the new one is built, and TipButton is found again
			// in the new set.
			foreach(Button b in BottomButtons) {
				b.Destroy(0);
			}
			BottomButtons.Clear();
		// Creation modes get the element set. Every mode except menu and market gets the main set.
		if(current_mode == Mode.ElementCreating || current_mode == Mode.ElementCreated) {
			BottomButtons = ResourceLoader.Instance.MakeElementBottomButtons(PlaceZone_Bottom.bounds.center);
		}
		else if(current_mode != Mode.MenuScreen && current_mode != Mode.MarketScreen) {
			BottomButtons = ResourceLoader.Instance.MakeMainBottomButtons(PlaceZone_Bottom.bounds.center);
		}
		else if(current_mode == Mode.MenuScreen) {
			BottomButtons = ResourceLoader.Instance.MakeMenuBottomButtons(PlaceZone_Bottom.bounds.center);
		}
		else {
			BottomButtons = ResourceLoader.Instance.MakeMarketBottomButtons(PlaceZone_Bottom.bounds.center);
		}
		foreach(Button b in BottomButtons) {
			if(b.id == 1) {
				TipButton = b;
			}
		}
	}

	public void ElementCreated(List<Button> elements, List<int> result) {
		CombiningElements = elements;
		// When only one group is open, the group matching TitleButtons[0] is opened again. From
		// OpenedLeftGroup this fills slot 1 before both titles are destroyed below.
		if(current_mode != Mode.OpenedAllGroups) {
			foreach(Button b in GrButtons) {
				if(b.id == TitleButtons[0].id) {
					GroupOpen(b);
				}
			}
		}
		// The combining elements are detached from their titles so they survive DestroyChilds and
		// can circle the centre.
		foreach(Button b in elements) {
			b.transform.parent = null;
						b.Circle(PlaceZone_Full.bounds.center);
					}
		foreach(Button b in TitleButtons) {
			b.DestroyChilds(3);
			b.Destroy(1);
		}
		current_mode = Mode.ElementCreating;
		foreach(int l in result) {
		Button b = ResourceLoader.Instance.MakeElementById(l, PlaceZone_Screen.bounds.center);
			ElCreated.Add(b);
			// One StopCreate is started for each result, each waiting the first element's
			// CircleTime. The mode check in StopCreate stops creation from ending twice. elements
			// must not be empty.
			StartCoroutine("StopCreate", elements[0].CircleTime);
	}
	}

	void StopCreating() {
		string desc = string.Empty;
		foreach(Button b in CombiningElements) {
			if(null != b) {
			b.Destroy();
			}
		}
		foreach(Button b in ElCreated) {
			b.SetActive(true);
			b.ScaleBigger();
				// Descriptions are joined with newlines, one per created element, and passed to
				// Statistics.
				desc += b.desc + "\n";
		}
		Glowing.Activate();
		AudioController.Instance.PlayCombineSuccess();
		current_mode = Mode.ElementCreated;
		ChangeBottom();
		Statistics.Instance.Desc(desc);
		// Refresh is called directly so the created elements and their groups are laid out before
		// the next Update.
		Refresh();
	}

	void MakeGroups4Created(Button b, Vector3 pos) {
		// An existing group button is reused, or a new one is made. It starts 10 units above and
		// moves to 1.25 above the element, so it drops into place.
		Button group_button = FindGrId(ResourceLoader.Instance.GetGroupIdByElementId(b.id));
		if(null == group_button) {
			group_button = ResourceLoader.Instance.MakeGroup4Element(b, pos + new Vector3(0.0f, 10f, 0f));
		}
		else {
			group_button.transform.position = pos + new Vector3(0f, 10f, 0f);
		}
			group_button.ScaleMedium();
		group_button.GoTo(pos + new Vector3(0f, 1.25f, 0f));
	}

	Button FindGrId(int id) {
		foreach(Button b in GrButtons) {
			if(b.id == id) {
				return b;
			}
		}
		return null;
	}

	IEnumerator StopCreate(float t) {
		yield return new WaitForSeconds(t);
		// A tap or Back may already have ended creation, so the delayed call only acts if creation
		// is still running.
		if(current_mode == Mode.ElementCreating) {
			StopCreating();
		}
	}

	IEnumerator MoveHistory() {
		yield return new WaitForSeconds(1f);
		movehistory = true;
	}

	IEnumerator CheatButtonPress(Button b) {
		yield return new WaitForSeconds(.3f);
					GameController.Instance.ButtonPress(b);
	}
	void DestroyCreated() {
		foreach(Button b in ElCreated) {
			if(null != b) {
				b.Destroy(0);
			}
		}
		ElCreated.Clear();
		Glowing.Deactivate();
		// Returns to group select and asks for the main bottom set.
		current_mode = Mode.GroupSelectScreen;
		Statistics.Instance.TextUpdate();
		ChangeBottom();
	}

	public void Back()
	{
		if(current_mode == Mode.MenuScreen)
		{
			ResourceLoader.Instance.ManaSave();
			ScreenFader.Instance.fadeState = ScreenFader.FadeState.In;
			GameController.Instance.MainMenu();
		}
		// These are separate ifs, so each sees the mode left by the ones above it. A win shown
		// from ElementCreated still reaches DestroyCreated below.
		if(ResourceLoader.Instance.GetWin() || ResourceLoader.Instance.GetRevealedElementsCount() == ResourceLoader.Instance.GetElementsCount())
		{
			if(current_mode == Mode.ElementCreated)
			{
				
				ScreenFader.Instance.fadeState = ScreenFader.FadeState.In;
				GameController.Instance.Win();
			}
	}
		if(current_mode == Mode.GroupSelectScreen) {
			GameController.Instance.Menu();
			ResourceLoader.Instance.currentEpisode = string.Empty;
		}
		if(current_mode == Mode.History) {
			HistoryClose();
		}
		if(current_mode == Mode.OpenedAllGroups || current_mode == Mode.OpenedLeftGroup || current_mode == Mode.OpenedRightGroup) {
			// Trace for OpenedAllGroups: the left title (x < 0) clears the left column and the
			// mode becomes OpenedRightGroup, then the right title clears the right column and
			// returns to group select. With one group open, the second slot is null and GroupClose
			// does nothing with it.
			foreach(Button b in TitleButtons) {
				GroupClose(b);
			}
			TitleButtons[0] = null;
			TitleButtons[1] = null;
		}
		if(current_mode == Mode.ElementCreated) {
			DestroyCreated();
		}
		if(current_mode == Mode.ElementCreating) {
			StopCreating();
		}
		if(current_mode == Mode.HelpScreen) {
			CloseHelp();
		}
		if(current_mode == Mode.MarketScreen) {
			CloseMarket();
		}
	}

	public void ShowHistory() {
		if(current_mode != Mode.GroupSelectScreen) {
			Back();
		}
		else {
		// Away from group select this just acts as Back. The entries are appended and then the
		// whole list is reversed.
		Vector3 pos = new Vector3(PlaceZone_Away.bounds.max.y, 0f, 0f);
		List<Button> b_f = ResourceLoader.Instance.GetHistory(pos);
		foreach(Button b in b_f) {
			History.Add(b);
		}
			History.Reverse();
		current_mode = Mode.History;
			StartCoroutine("MoveHistory");
		}
	}

	public void HistoryClose() {
		foreach(Button b in History) {
			b.Destroy();
		}
		History.Clear();
		movehistory = false;
		current_mode = Mode.GroupSelectScreen;
	}

	public void GroupClose(Button groupTitle) {
		if(current_mode == Mode.OpenedLeftGroup) {
			ElButtonsL.Clear();
			current_mode = Mode.GroupSelectScreen;
		}
		if(current_mode == Mode.OpenedRightGroup) {
			ElButtonsR.Clear();
			current_mode = Mode.GroupSelectScreen;
		}
		if(current_mode == Mode.OpenedAllGroups) {
			// With both groups open, the side is chosen by the sign of the title's world x. A
			// title at exactly x = 0 changes nothing.
			if(groupTitle.transform.position.x < 0f)
			{
				ElButtonsL.Clear();
				current_mode = Mode.OpenedRightGroup;
			}
			if(groupTitle.transform.position.x > 0f)
			{
				ElButtonsR.Clear();
				current_mode = Mode.OpenedLeftGroup;
			}
		}
			// A null title, from an empty TitleButtons slot, is skipped here.
			if(null != groupTitle) {
			groupTitle.DestroyChilds(1);
			groupTitle.Destroy(1);
			}
	}

	public void Tip()
	{
		// With no mana of either kind, the tip opens the market.
		if(Statistics.Instance.Mana == 0 && Statistics.Instance.unl_mana <= 0)
		{
			ShowMarket();
			return;
		}
		if(TipTimeout < (Time.time - PreviousTip) || Statistics.Instance.Mana > 0 || Statistics.Instance.unl_mana > 0) {
		// The cooldown restarts and the light turns off before anything else.
		PreviousTip = Time.time;
		TipButton.TipLightEnable(false);
		// Back and Refresh first, so GrButtons holds the groups of the group select screen when
		// they are matched by id below.
		if(current_mode != Mode.GroupSelectScreen) {
			Back();
			Refresh();
		}
		int[] result = ResourceLoader.Instance.GetTipGroups(ref cheat_els);
		if(null != result) {
		// Only the first group button with each id is opened. This fills both title slots when two
		// ids match.
		foreach(int l in result) {
			foreach(Button b in GrButtons) {
				if(l == b.id) {
					GroupOpen(b);
					break;
				}
			}
		}
		}
		}
	}

	public void ShowHelp() {
		if(current_mode != Mode.GroupSelectScreen) {
			Back();
		}
		else {
		// The tutorial prefab is loaded from Resources, spawned at x = 5 and moved to the origin.
		Button tut_btn = Resources.Load<Button>("Prefabs/Tutorial");
		tutorial = Instantiate(tut_btn, new Vector3(5f, 0f, 0f), transform.rotation) as Button;
		if(null != tutorial) {
			tutorial.GoTo(Vector3.zero);
		}
		current_mode = Mode.HelpScreen;
		}
	}

	public void CloseHelp()
	{
		tutorial.Destroy(1);
		current_mode = Mode.GroupSelectScreen;
	}

	public void ShowMarket()
	{
		// Acts as a toggle. Opening clears every current button before the market is built.
		if(current_mode != Mode.MarketScreen) {
			Clear();
			ResourceLoader.Instance.StartMarket();
		}
		else {
			CloseMarket();
		}
	}
	public void CloseMarket()
	{

		FlurryAndroid.endTimedEvent("Market start");
		foreach(Button b in EpButtons)
		{
			if(null != b)
			{
			Destroy(b.gameObject);
			}
		}
		EpButtons.Clear();
		// currentEpisode is emptied when Back leaves group select. With no episode set, closing
		// returns to the start menu.
		if(string.Empty != ResourceLoader.Instance.currentEpisode)
		{
			ResourceLoader.Instance.EpisodeStart(ResourceLoader.Instance.currentEpisode);
		}
		else {
		ResourceLoader.Instance.StartMenu();
		}
	}

	public void Share()
	{
		// Builds a title, a message naming each created element and a footer, and passes them to
		// Sharer.
		string title = "Новый элемент";
		string content = "Я открыл новый элемент в игре \"Побег из тюрьмы\". Это: ";
		string footer = "Побег из тюрьмы";
		int id = 0;
		foreach(Button b in ElCreated) {
		id++;	
		content += b.el_name;
		// Names are joined with " и " and the last one ends with a period.
		if(ElCreated.Count > 1 && id != ElCreated.Count) {
				content += " и ";
			}
			else {
				content += ".";
			}
		}
		Sharer.ShareText(title, content, footer);
	}

	public void Clear()
	{
		// Ends the "Market start" timed event, destroys the objects of the listed buttons and
		// empties every list. Element columns, created elements and combining elements are only
		// removed from their lists, not destroyed.
		FlurryAndroid.endTimedEvent("Market start");
		foreach(Button b in GrButtons)
		{
			if(null != b)
			{
			Destroy(b.gameObject);
			}
		}
		foreach(Button b in TitleButtons)
		{
			if(null != b)
			{
			Destroy(b.gameObject);
			}
		} 
		foreach(Button b in BottomButtons)
		{
			if(null != b)
			{
			Destroy(b.gameObject);
			}			
		}
		foreach(Button b in EpButtons)
		{
			if(null != b)
			{
			Destroy(b.gameObject);
			}
		}
		foreach(Button b in History)
		{
			if(null != b)
			{
			Destroy(b.gameObject);
			}
		}
		GrButtons.Clear();
		ElButtonsL.Clear();
		ElButtonsR.Clear();
		ElCreated.Clear();
		GrCreated.Clear();
		EpButtons.Clear();
		CombiningElements.Clear();
		BottomButtons.Clear();
		EpButtons.Clear();
	}
}

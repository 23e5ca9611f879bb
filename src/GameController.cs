/*
 * Game-screen controller reached through a lazily created singleton. ButtonPress receives button
 * taps, drops any that come within Timeout of the last accepted one, and routes the rest by tag to
 * group, element-combine, market, bottom-bar, episode and intro actions. Update shows
 * interstitials while ads are enabled. Every two seconds it checks the video-ad cooldown, and once
 * a second it refills hints toward three. Two selected elements are combined through
 * ResourceLoader and placed by ButtonController. The video-ad and hint timestamps are public
 * DateTimes saved through ResourceLoader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake. The Instance getter creates a new object only if no controller has woken yet.
	/// </summary>
	private static GameController mInstance;
	public int first_time;
	public int friends;
	
	Tutorial Tutor;
	
	public float Timeout = 0.5f;
	
	TextMesh debugtext2;
	
	/// <summary>
	/// Holds at most two element buttons, because CombineButton clears it as soon as a second one
	/// is added.
	/// </summary>
	List<Button> buttonSelected = new List<Button>();
	
	int a;
	int b;
	
	float prevHitTime = 0;
	
	/// <summary>
	/// Tutorial step from 0 to 6, advanced by TutorStarter. A tap on the wrong target resets it to
	/// 0.
	/// </summary>
	int tutor_num;
	public bool main_episode = false;
	
	/// <summary>
	/// Alternates between 0 and 1, so clearing progress takes two presses.
	/// </summary>
	int clear_count = 0;
	
	public int interstitial_timeout;
	float prev_interstitial_time;
	
	public System.DateTime prev_videoad_time;
	public int videoad_timeout;
	AdMobControl admobcontrol;
	UnityAdsControl unityadscontrol;
	
	public bool videoad_cooldown;
	
	/// <summary>
	/// Market gate: a purchase-type tap clears it, and the billing callbacks, video ad or share set
	/// it again.
	/// </summary>
	public bool previous_buy = true;
	
	public float markettimeout;
	
	public string tip_countdown_string;
	int tip_countdown;
	public int tip_timeout;
	public System.DateTime prev_tip_add_time;
	float prev_market_time;
	
	void OnGUI() {
	}
	
	void Awake()
	{
		mInstance = this;
		// Both ad control objects must exist in the scene under these exact names.
		admobcontrol = GameObject.Find("AdMobControl").GetComponent<AdMobControl>();
		unityadscontrol = GameObject.Find("UnityAdsControl").GetComponent<UnityAdsControl>();
	}
	
	public static GameController Instance
	{
		get 
		{
			if (null == mInstance)
			{
				mInstance = new GameObject("_controller").AddComponent<GameController>();
			}
			return mInstance;
		}
	}

	// Use this for initialization
	void Start () 
	{
		Tutor = FindObjectOfType<Tutorial>();
		
		// Timers start at scene start, so the first interstitial waits a full
		// interstitial_timeout.
		prev_interstitial_time = Time.time;
		viad_cd_upd = Time.time;
		prev_market_time = Time.time;
		tip_timer_update = Time.time;
		
	}

	float viad_cd_upd;
	float tip_timer_update;
	
	// Update is called once per frame
	void Update () 
	{
		if (Statistics.Instance.AdDisabled <= 0)
		{
			ShowInterstitial();
		}
		
		if (Time.time - viad_cd_upd > 2f)
		{
			// The cooldown ends once videoad_timeout minutes have passed since the last video. For
			// example, with a timeout of 30, a view at time t frees it at t plus 30 minutes.
			if (System.DateTime.Compare(prev_videoad_time.AddMinutes(videoad_timeout), System.DateTime.Now) <= 0){
				videoad_cooldown = false;
			
				if (ButtonController.Instance.current_mode == Mode.MarketScreen)
				{
					foreach (GameObject gobj in GameObject.FindGameObjectsWithTag("MarketButton"))
					{
						// Id 1 is the video-ad offer. It turns white again only when the ad
						// service is initialized and ready.
						if (gobj.GetComponent<Button>().id == 1)
						{
							if (UnityEngine.Advertisements.Advertisement.isReady() && UnityEngine.Advertisements.Advertisement.isInitialized)
							{
								gobj.GetComponent<Button>().SetColor(Color.white);
							}
						}
					}
				}
			}else
			{
				videoad_cooldown = true;
			}
			viad_cd_upd = Time.time;
		}
		
		if (Time.time - tip_timer_update > 1f)
		{
			tip_countdown_string = HintTimer();
			tip_timer_update = Time.time;
		}
		
		// On Android the Escape key is the back button, so it runs Back.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ButtonController.Instance.Back();
		}
	}
	
	/// <summary>
	/// Runs on each accepted tap while first_time is set in the main episode. It first removes the
	/// tutorial balloons, then moves on only if the tap hit the expected target: group 13 twice,
	/// then element buttons twice. Any other tap drops back to step 0.
	/// </summary>
	void TutorStarter(Button button)
	{
		Tutor.DestroyBalloons();
		switch (tutor_num)
		{	
			case 0:
				// The tutorial starts only on the group screen while fewer than four elements have
				// been revealed.
				if (ButtonController.Instance.current_mode == Mode.GroupSelectScreen && ResourceLoader.Instance.GetRevealedElementsCount() < 4)
				{
					tutor_num = 1;
					Tutor.StartTutor1();
				}
				break;
			
			case 1:
				if (button.id == 13 && button.CompareTag("GroupButton"))
				{
					Tutor.StartTutor2();
					tutor_num = 2;
				
				}else
				{
					tutor_num = 0;
				}
				break;
			
			case 2:
				if (button.id == 13 && button.CompareTag("GroupButton"))
				{
					Tutor.StartTutor3();
					tutor_num = 3;
				}else
				{
					tutor_num = 0;
				}
				break;
				
			case 3:
				if (button.CompareTag("ElementButton"))
				{
					Tutor.StartTutor4();
					tutor_num = 4;
				}else
				{
					tutor_num = 0;
				}
				break;
				
			case 4:
				if (button.CompareTag("ElementButton"))
				{
					Tutor.StartTutor5();
					tutor_num = 5;
				}else
				{
					tutor_num =0;
				}
				break;
			case 5:
				tutor_num = 6;
				break;
			
			case 6:
				// Clearing first_time stops ButtonPress from calling TutorStarter again.
				first_time = 0;
				ResourceLoader.Instance.TutorOff();
				break;
		}
	}
	
	public void GrOpen(GameObject grbutton)
	{
	}
	
	public int ButtonPress(Button button){
		// Debounce: with Timeout 0.5, a tap 0.3 s after the last accepted tap returns 0 and does
		// nothing.
		if (Timeout < Time.time - prevHitTime)
		{
			if (button.CompareTag("RefreshButton"))
			{
				button.GetComponent<ClearButtonRoll>().StartAnimation();
				// The refresh button sits under an episode button, and that parent's Button is
				// passed to ClearProgress.
				ResourceLoader.Instance.ClearProgress( button.transform.parent.GetComponent<Button>());
			}
			if (button.CompareTag("GroupButton"))
			{
				ButtonController.Instance.GroupOpen(button);
				AudioController.Instance.PlayGroupOpen();
			}
			
			if (button.CompareTag("GroupTitle"))
			{
				
				ButtonController.Instance.GroupClose(button);
				AudioController.Instance.PlayGroupClose();
			}
			
			if (button.CompareTag("ElementButton"))
			{		
				// The click plays only while one button stays selected. A deselect, or a completed
				// pair that CombineButton has cleared, returns 0 and stays silent.
				if ( SelectButton(button) != 0 )
				{
					AudioController.Instance.PlayElementClick();
				}
			}
			
			// Market taps also have their own markettimeout throttle.
			if (button.CompareTag("MarketButton") && Time.time - prev_market_time > markettimeout)
			{
				prev_market_time = Time.time;
				// Id 77 opens the market and always passes, restoring the flag. Any other id needs
				// previous_buy and clears it.
				if (previous_buy || button.id == 77)
				{
					previous_buy = false;
					if (button.id == 77)
					{
						previous_buy = true;
						ButtonController.Instance.ShowMarket();
					}
					if (button.id == 1 && MarketVideoAd())
					{	
						button.Text.color = Color.grey;
					}
		
					if (button.id == 2)
					{
						MarketFriends();
					}
		
					// Any other id above 2 buys the product whose id is stored in the button's
					// desc.
					if (button.id > 2 && button.id != 77)
					{
						BuyManaPack(button.desc);
					}
					AudioController.Instance.PlayControlClick();
				}
			}
			
			if (button.CompareTag("BottomButton"))
			{
				AudioController.Instance.PlayControlClick();
				switch (button.id){
				case 0:
					ButtonController.Instance.Back();
					break;
				case 1:
					// When hints are exactly at 3, the refill clock restarts at this tap.
					if (Statistics.Instance.Mana == 3)
					{
						prev_tip_add_time = System.DateTime.Now;
						ResourceLoader.Instance.SaveTipTime();
					}
					ButtonController.Instance.Tip();
					break;
				case 2:
					ButtonController.Instance.ShowHistory();
					AudioController.Instance.PlayMenuOpen();
					break;
				case 3:
					ButtonController.Instance.ShowHelp();
					AudioController.Instance.PlayMenuOpen();
					break;
				case 6:
					ButtonController.Instance.Share();
					break;
				case 7:
					ClearProgress();
					break;
				default:
					break;
				}
			}
			if (button.CompareTag("EpisodeButton"))
			{
				AudioController.Instance.PlayControlClick();
				ResourceLoader.Instance.IntroStart(button.desc);
			}
			
			if (button.CompareTag("Intro"))
			{
				AudioController.Instance.PlayControlClick();
				button.Destroy(1);
				// Outside the main episode an intro leads into its episode. Inside it, the next
				// intro is started.
				if (!main_episode)
				{
					ResourceLoader.Instance.EpisodeStart(button.desc);
				}else
				{
					ResourceLoader.Instance.IntroStart(button.desc);
				}
			}
			
			if (first_time > 0 && main_episode)
			{
				TutorStarter(button);
			}
			
			// Only accepted taps move the debounce clock.
			prevHitTime = Time.time;
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Toggles selection and returns the count. Adding the second distinct button deselects both
	/// visually and combines them, so the method returns 0.
	/// </summary>
	int SelectButton(Button butt){
		
		if (buttonSelected.Contains(butt))
		{
			buttonSelected.Remove(butt);
			butt.Selected = false;
		}else
		{
			buttonSelected.Add(butt);
			butt.Selected = true;
		}

		if (buttonSelected.Count == 2)
		{
			foreach (Button button in buttonSelected)
			{
				button.Selected = false;
			}
			CombineButton(buttonSelected[0],buttonSelected[1]);
		}
		return buttonSelected.Count;
	}
	
	void CombineButton(Button butt1, Button butt2)
	{
		// A null result means the pair does not combine.
		List<int> newelems = ResourceLoader.Instance.Combine(butt1, butt2);
		if ( newelems == null){
			AudioController.Instance.PlayCombineFail();
			
			butt1.NotCombined();
			butt2.NotCombined();
		}else
		{
			//Place new element to UI
			List<Button> prev = new List<Button>();
			prev.Add(butt1);
			prev.Add(butt2);
			
			ButtonController.Instance.ElementCreated(prev, newelems);
		}
		buttonSelected.Clear();
	}
	
	public void Win()
	{
		WaitAndLoad("WinScreen");
	}	
		
	
	public void Menu()
	{
		ButtonController.Instance.Clear();
		ResourceLoader.Instance.StartMenu();
	}
	
	public void MainMenu()
	{
		WaitAndLoad("MenuScreen");
	}
	
	void WaitAndLoad(string level)
	{
		StartCoroutine("wait_load", level);	
	}
	
	IEnumerator wait_load(string level)
	{
		// Waits for the fade duration so the fade can finish before the scene changes.
		yield return new WaitForSeconds (ScreenFader.Instance.fadeSpeed);
		Application.LoadLevel(level);
	}
	
	/// <summary>
	/// Grants one mana only when the cooldown is over and the ad control reports that an ad was
	/// shown. The new timestamp is saved through ResourceLoader.
	/// </summary>
	bool MarketVideoAd()
	{
		previous_buy = true;
		if (!videoad_cooldown)
		{
			if (unityadscontrol.Show())
			{
				videoad_cooldown = true;
				Statistics.Instance.AddMana(1);
				prev_videoad_time = System.DateTime.Now;
				ResourceLoader.Instance.SaveAdTime();
				return true;
			}
			return false;	
		}else
		{
			return false;
		}
	}
	
	public string GetVideoAdText()
	{
		if (videoad_cooldown)
		{
			// The remaining cooldown is shown as minutes and zero-padded seconds, so 4 min 7 s
			// gives 4:07. Hours are not shown.
			System.TimeSpan delta = prev_videoad_time.AddMinutes(videoad_timeout) - System.DateTime.Now;
			
			string mins = delta.Minutes.ToString();
			string secs = delta.Seconds.ToString("00");
			return "Будет доступно \t\t\t\t\t\t" + mins + ":" + secs;
		}else
		{
			return null;
		}
	}
	
	void BuyManaPack(string inapp_id)
	{
		OnePF.OpenIAB.purchaseProduct(inapp_id, string.Empty);
	}
	
	void MarketFriends()
	{
		previous_buy = true;
		
		string title = "Друзья";
		string desc = "Я играю в \"Побег из тюрьмы\". Присоединяйтесь! ";
		string caption = "Побег из тюрьмы";
		Sharer.ShareText(title, desc, caption);
		// The 15-mana reward is granted only on the first share, and the shared state is stored
		// through ResourceLoader.Friends.
		if (friends <= 0)
		{
			Statistics.Instance.AddMana(15);
			friends = 1;
			ResourceLoader.Instance.Friends();
		}
	}
	
	public void ShowInterstitial()
	{
		if (Time.time - prev_interstitial_time > interstitial_timeout)
		{
			admobcontrol.ShowInterstitial();
			prev_interstitial_time = Time.time;
		}
	}
	
	/// <summary>
	/// Refills hints while there are fewer than three and returns the time to the next one as m:ss.
	/// When hints are full it returns an empty string.
	/// </summary>
	string HintTimer()
	{
		if (Statistics.Instance.Mana < 3)
		{
			if (prev_tip_add_time.AddMinutes (tip_timeout).CompareTo(System.DateTime.Now) < 0)
			{
				System.TimeSpan deltat = System.DateTime.Now - prev_tip_add_time;
				
				Debug.Log ("Tip!!");
				
				System.TimeSpan tip_timeout_delta = new System.TimeSpan(0, tip_timeout, 0);
				int mana_plus = 0;
				
				// Counts whole elapsed intervals. With tip_timeout 10 and 25 minutes elapsed, 25
				// becomes 15 then 5, so mana_plus is 2.
				while (tip_timeout_delta.CompareTo(deltat) < 0)
				{
					deltat -= tip_timeout_delta;
					mana_plus += 1;	
				}
				print (mana_plus);
				// Caps the gain so the total stays at three. With mana at 2, a gain of 2 becomes
				// 1.
				mana_plus = mana_plus + Statistics.Instance.Mana > 3 ? 3 - Statistics.Instance.Mana : mana_plus;
				
				Statistics.Instance.AddMana(mana_plus);
				
				// True only when the count now equals the gain just added, which means the refill
				// started from zero.
				if (Statistics.Instance.Mana == mana_plus)
				{
					AudioController.Instance.PlayNotification();
				}
				// The clock restarts at now, so the minutes left over from a partial interval are
				// not carried forward.
				prev_tip_add_time = System.DateTime.Now;
				ResourceLoader.Instance.SaveTipTime();
			}
			
			System.TimeSpan ts = prev_tip_add_time.AddMinutes (tip_timeout) - System.DateTime.Now;
				
			string mins = ts.Minutes.ToString();
			string secs = ts.Seconds.ToString("00");	
			return mins + ":" + secs;
		}else
		{
			return string.Empty;
		}
	}
	
	void ClearProgress()
	{
		print (clear_count);
		// The first press scales each episode's refresh button to medium. The second press razes
		// them and resets the count.
		if (clear_count == 1)
		{
			foreach (Button button in ButtonController.Instance.EpButtons)
			{
				Button but2 = button.transform.FindChild("refresh").GetComponent<Button>();
				but2.Raze();
			}
			clear_count = 0;
		}else
		{
			foreach (Button button in ButtonController.Instance.EpButtons)
			{
				Button but2 = button.transform.FindChild("refresh").GetComponent<Button>();
				but2.ScaleMedium();	
			}
			clear_count = 1;
		}
	}
}

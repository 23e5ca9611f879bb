/*
 * Keeps the game's content tables and the player's progress in one persistent singleton, and
 * builds the buttons for the menu, market, intro and play screens from them. Awake parses
 * tab-separated tables into the Groups, Elements, Episodes and Market dictionaries. EpisodeStart
 * then reads the quest's own file, which assigns elements to groups and lists combinations,
 * bottom-bar ids and starting elements. Saved progress is merged in after that, and the revealed
 * groups are shown. Combine looks up results in both elements' combination lists, records new
 * discoveries in the history string, and writes everything back to PlayerPrefs under keys suffixed
 * with the quest name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class ResourceLoader : MonoBehaviour
{
	public TextAsset TextElements;
	public TextAsset TextGroups;
	public TextAsset TextEpisodes;
	public TextAsset TextMarket;
	public TextAsset Quest;
	public TextAsset ComboText;
	public Vector2 market_button_shift;
	public Vector2 episode_button_shift;

	
	/// <summary>
	/// Ids of the elements the player has found in the current quest, in the order they were found.
	/// Starting elements come first, then saved ones, then new discoveries. GetTipGroups scans in
	/// this order, and GetWin looks only at the last entry.
	/// </summary>
	private List<int> ElementsIdRevealed = new List<int>();
	private List<int> GroupsIdRevealed = new List<int>();
	
	
	private int ElementsCount;
	private int GroupsCount;
	
	/// <summary>
	/// Element ids for the play-screen bottom bars, filled from the quest file's BOTTOM_MAIN and
	/// BOTTOM_ELEMENT lines without duplicates.
	/// </summary>
	private List<int> BottomMain = new List<int>();
	private List<int> BottomElement = new List<int>();
	
	/// <summary>
	/// Discovered combinations, each stored as "first second result;" (for example "3 5 12;"),
	/// saved per quest and rebuilt into buttons by GetHistory.
	/// </summary>
	private string HistoryString = string.Empty;
	
	public string currentEpisode;
	public int start_mana = 3;
	private int start_elements_count; //for calculating of progress bar

	private static ResourceLoader mInstance;


	/// <summary>
	/// Content tables keyed by the numeric id in each row's first column, filled once in Awake.
	/// </summary>
	private Dictionary<int, Episode> Episodes = new Dictionary<int, Episode>();
	private Dictionary<int, Element> Elements = new Dictionary<int, Element> ();
	private Dictionary<int, Group> Groups = new Dictionary<int, Group>();
	private Dictionary<int, MarketItem> Market = new Dictionary<int, MarketItem>();
	
	/// <summary>
	/// Copy of the inspector-set MenuBottomId array, filled in Awake and used for the menu and
	/// market bottom bars.
	/// </summary>
	private List<int> BottomMenu = new List<int>();
	public int[] MenuBottomId;

	/// <summary>
	/// Last tip result, returned again when GetTipGroups finds no new hint. It starts as two zero
	/// group ids.
	/// </summary>
	private int[] prev_tip_groups = new int[2];
	
	public bool comboclear;
	
	/// <summary>
	/// Number of the next MainIntro prefab to show for the main quest; IntroStart cycles it through
	/// 0, 1 and 2.
	/// </summary>
	private int main_intro_counter = 0;
	private void Awake ()
	{
		// The instance is stored as the singleton and kept across scene loads. The tables are
		// loaded before any other object can ask for them.
		mInstance = this;

		DontDestroyOnLoad (gameObject);

		// Groups, elements, episodes and market items each come from their own TextAsset, so every
		// inspector field must be assigned.
		TableLoad (TextGroups, Entity.Group);
		TableLoad (TextElements, Entity.Element);
		TableLoad (TextEpisodes, Entity.Episode);
		TableLoad (TextMarket, Entity.MarketItem);

		foreach (int id in MenuBottomId) 
		{
			BottomMenu.Add(id);
		}	
	}
	
	public string push1;
	public string push2;
	
	public void OnApplicationQuit ()
	{
		PlayerPrefs.Save ();
	}
	
	public void OnApplicationPause (bool param)
	{
		Debug.Log ("App pause " + param);
	}
	
	private void InitNotifications ()
	{
	}
	
	public void TutorOff ()
	{
		PlayerPrefs.SetInt ("TUTOR", 0);
	}
	
	/// <summary>
	/// Returns the stored instance. If none exists yet, a new GameObject carrying this component is
	/// created.
	/// </summary>
	public static ResourceLoader Instance {
		get {
			if (null == mInstance) {
				mInstance = new GameObject ("_resource_loader").AddComponent<ResourceLoader> ();
			}
			return mInstance;
		}

	}
	
	/// <summary>
	/// Resets the per-quest state before returning to the menu: combos are emptied and both
	/// revealed lists are cleared, so the next quest starts from its own START_ELEMENTS and saved
	/// progress.
	/// </summary>
	public void Clear ()
	{
		ClearCombos();
		ElementsIdRevealed.Clear ();
		GroupsIdRevealed.Clear ();
	}

	/// <summary>
	/// Finds the market item whose description equals the store sku and stores its price string. If
	/// several items match, the last one enumerated wins.
	/// </summary>
	public void PriceAdd(string sku, string price)
	{
		Dictionary<int, MarketItem>.Enumerator e = Market.GetEnumerator ();
		int key = 0;
		MarketItem val = new MarketItem ();
		while(e.MoveNext())
		{
			// The item is written back to Market after the loop, not during it, so the dictionary
			// is not changed while it is being enumerated.
			if (e.Current.Value.description.Equals (sku)) {
				val = e.Current.Value;
				val.price = price;
				key = e.Current.Key;
			}
		}
		// When nothing matched, val is still the freshly made item with no description, and Market
		// is left untouched.
		if (null != val.description)
			Market [key] = val;
	}
	
	public void ClearCombos ()
	{
		// Ids are collected first so that Elements is not assigned to while the foreach is
		// enumerating it.
		List<int> ids = new List<int> ();

		foreach (KeyValuePair<int, Element> elm in Elements) 
		{
			ids.Add (elm.Value.id);
		}

		foreach (int id in ids) 
		{
			Element elm = Elements[id];
			// Each element gets a new empty list. ComboLoad then fills the lists again when a
			// quest is loaded.
			elm.combos = new List<Combination>();

			Elements[id] = elm;
		}
	}
	
	public void Start ()
	{
		// Switches to the menu scene right after startup; this object survives the load because of
		// DontDestroyOnLoad.
		Application.LoadLevel("MenuScreen");

		FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);
	}
	
	private void Update ()
	{
		
	}
	
	
	/// <summary>
	/// Each line is split on tabs, and only rows with at least three columns are used. A row is
	/// skipped when its first column is not a number or its name column is empty. A repeated id
	/// makes Dictionary.Add throw.
	/// </summary>
	private void TableLoad (TextAsset table, Entity e)
	{		
		StringReader reader = new StringReader (table.text);
		
		string line;
		while ((line = reader.ReadLine()) != null) {		
			string[] words = line.Split ("\t".ToCharArray());
			
			if (words.Length > 2 && words [1] != null && words [2] != null) {								

				// Element rows need exactly four columns: id, name, image, description.
				if ((e == Entity.Element) && (words.Length == 4)) 
				{	
					Element el = new Element();
					
					el.name = words [1];
					el.image = words [2].Trim ();				
					el.description = words[3];

					if (int.TryParse (words[0], out el.id) && el.name.Length > 0)
						Elements.Add (el.id, el);
				
				}

				if (e == Entity.Group) 
				{	
					Group gr = new Group (); 
					
					gr.name = words [1];
					gr.image = words [2].Trim ();
					
					// Group ids are parsed as bytes, so they must lie between 0 and 255.
					if (byte.TryParse (words[0], out gr.id) && gr.name.Length > 0)
						Groups.Add (gr.id, gr);
				}
				
				if (e == Entity.Episode) 
				{	
					Episode ep = new Episode (); 
					
					ep.name = words [1];
					ep.image = words [2].Trim ();
					ep.description = words [3];
					
					if (int.TryParse (words[0], out ep.id) && ep.name.Length > 0)
						Episodes.Add (ep.id, ep);			
				}
				
				if (e == Entity.MarketItem) 
				{	
					MarketItem item = new MarketItem (); 
					
					item.name = words [1];
					item.image = words [2].Trim ();
					// The fifth column becomes the description. PriceAdd matches this value
					// against the store sku.
					item.description = words [4];
					
					if (int.TryParse (words[0], out item.id) && item.name.Length > 0)
						Market.Add (item.id, item);	
				}
				
			}
		}
	}
	
	/// <summary>
	/// The menu is rebuilt from a clean state: revealed lists are cleared, episode buttons are
	/// made, and mana is read.
	/// </summary>
	public void StartMenu ()
	{
		Clear ();
		StartEpisodeSelect ();
		LoadMana ();		
		Statistics.Instance.ShowEpisodeText ();
	}
	
	public void  StartMarket()
	{
		FlurryAndroid.logEvent("Market start", true);
		
		ShowMarket ();
		Statistics.Instance.ShowMarketText ();
	}
	
	public void StartEpisodeSelect ()
	{
		Statistics.Instance.ShowMarketButton (true);
		
		Dictionary<int, Episode>.Enumerator e = Episodes.GetEnumerator ();
		
		ButtonController.Instance.current_mode = Mode.MenuScreen;
		while (e.MoveNext()) {
			// EpisodeLoad sets the shared prefab's fields before each Instantiate, so every copy
			// gets its own episode's id, name and icon.
			GameObject episode = Instantiate (EpisodeLoad (e.Current.Key), new Vector3 (episode_button_shift.x, episode_button_shift.y, 0f), transform.rotation) as GameObject;

			int progress = 0;
			// Stored progress is a float percentage truncated to int for display. For example,
			// 37.0 is shown as "37 %".
			if(PlayerPrefs.HasKey("PROGRESS" + e.Current.Value.description))
			   progress = (int)PlayerPrefs.GetFloat ("PROGRESS" + e.Current.Value.description);

			episode.GetComponent<Button>().price = progress.ToString () + " %";
		
			ButtonController.Instance.EpButtons.Add (episode.GetComponent<Button> ());
		}
		ButtonController.Instance.ChangeBottom ();
		ButtonController.Instance.Refresh();
		
	}
	
	public void ShowMarket ()
	{
		Dictionary<int, MarketItem>.Enumerator e = Market.GetEnumerator ();
		
		ButtonController.Instance.current_mode = Mode.MarketScreen;
		while (e.MoveNext()) {
			// Market buttons are placed relative to this object's position, unlike episode
			// buttons, which use episode_button_shift as an absolute position.
			GameObject market_button = Instantiate (MarketItemLoad (e.Current.Key), transform.position+(new Vector3 (market_button_shift.x, market_button_shift.y, 0f)), transform.rotation) as GameObject;
			ButtonController.Instance.EpButtons.Add (market_button.GetComponent<Button> ());
		}
		ButtonController.Instance.ChangeBottom ();
	}
	
	
	public void IntroStart (Button button)
	{
		// The episode's description column holds its quest name, which is used for file names and
		// PlayerPrefs keys.
		string quest = Episodes[button.id].description;
		
		currentEpisode = quest;
		
		Statistics.Instance.ClearText ();
		Statistics.Instance.ShowIntroText (Episodes[button.id].name);
		
		IntroStart(quest);
		
	}
	
	public void IntroStart (string quest)
	{
		MenuClear ();
		
		// GetFloat returns 0 for a missing key, so a never-played or cleared episode shows its
		// intro first and any other starts at once.
		if (PlayerPrefs.GetFloat("PROGRESS" + quest) == 0) {
			Statistics.Instance.ClearText ();
			Statistics.Instance.ShowMarketButton (false);
			Statistics.Instance.ShowManaFlash(false);
			
			
			if (quest == "Quest_main") 
			{
				GameController.Instance.main_episode = true;
				
				// Each call for the main quest shows the next of MainIntro0, MainIntro1 and
				// MainIntro2. The fourth call resets the counter and starts the episode.
				if (main_intro_counter < 3) 
				{
					Instantiate (IntroLoad (quest, main_intro_counter));
					main_intro_counter++;
				}
				else 
				{	
					main_intro_counter = 0;
					EpisodeStart (quest);
				}
				
			} else {
				GameController.Instance.main_episode = false;
				
				Instantiate (IntroLoad (quest));
			 }
			
		} else {
			EpisodeStart (quest);
		}
	}
	
	public void EpisodeStart (Button button)
	{
		// The episode is looked up by the button's id, which EpisodeLoad set to the Episodes key.
		string quest = Episodes [button.id].description;	
		FlurryAndroid.logEvent ("Episode start " + quest);
		currentEpisode = quest;

		EpisodeStart (quest);

	}
	

	public void MenuClear ()
	{
		GameObject[] go = GameObject.FindGameObjectsWithTag ("EpisodeButton");
		
		foreach (GameObject g in go) {
			if (null != g) {
				g.GetComponent<Button> ().Destroy (0);
			}
		}
	}

	public void IntroClear()
	{
		GameObject[] go = GameObject.FindGameObjectsWithTag ("Intro");

		foreach (GameObject g in go) {
			if (null != g) {
				g.GetComponent<Button> ().Destroy (1);
			}
		}
	}
	
	/// <summary>
	/// QuestLoad must run first: it assigns group ids to elements, sets the counts and adds the
	/// starting elements. LoadProgress adds saved elements, and QuestStart then reveals and shows
	/// the groups of all of them.
	/// </summary>
	public void EpisodeStart (string quest)
	{
		ButtonController.Instance.EpButtons.Clear ();
		currentEpisode = quest;
		
		Statistics.Instance.ShowMarketButton (true);
		Statistics.Instance.ShowManaFlash(true);
		
		QuestLoad (quest);
		LoadProgress (quest);
		QuestStart ();
		
		Statistics.Instance.ScoreUpdate ();
		ButtonController.Instance.current_mode = Mode.GroupSelectScreen;
		ButtonController.Instance.ChangeBottom ();
		
		ButtonController.Instance.Refresh ();
	}
	
	/// <summary>
	/// Fields are set on the loaded prefab asset itself, and the caller instantiates it afterwards.
	/// Sprites come from Intro/&lt;quest&gt;/icon, line and text.
	/// </summary>
	private GameObject IntroLoad (string quest)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/Intro");
		
		Sprite icon = Resources.Load<Sprite> ("Intro/" + quest + "/icon");
		Sprite line = Resources.Load<Sprite> ("Intro/" + quest + "/line");
		Sprite text = Resources.Load<Sprite> ("Intro/" + quest + "/text");
		
		Intro btn = prefab.GetComponent<Intro> ();
		Button cmp = prefab.GetComponent<Button> ();
		
		cmp.desc = quest;
		btn.icon = icon;
		btn.line = line;
		btn.text = text;
		
		return prefab;
	}
	
	private GameObject IntroLoad (string quest, int num)
	{
		GameObject prefab = Resources.Load<GameObject>("Prefabs/MainIntro" + num);
		
		return prefab;
	}
	
	private GameObject EpisodeLoad (int id)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/EpisodeButton");
		Sprite icon = Resources.Load<Sprite> ("UI/" + Episodes [id].image);
		prefab.GetComponent<SpriteRenderer> ().sprite = icon;
		Button cmp = prefab.GetComponent<Button> ();		
		cmp.id = id;
		cmp.el_name = Episodes [id].name;
		cmp.desc = Episodes [id].description;
		
		return prefab;
	}
	
	private GameObject MarketItemLoad (int id)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/MarketButton");

		Sprite icon = null;		
		// With an empty image name the prefab's sprite is not set here and keeps whatever sprite
		// it already holds.
		if (Market [id].image != String.Empty) {
			icon = Resources.Load<Sprite> ("480x480/" + Market [id].image);	
			prefab.GetComponent<SpriteRenderer> ().sprite = icon;
		}
		
		Button cmp = prefab.GetComponent<Button> ();
		
		cmp.id = id;
		cmp.el_name = Market [id].name;
		cmp.price = Market [id].price;
		cmp.desc = Market[id].description;
		
		return prefab;
	}
	
	public void ResetMana ()
	{
		Statistics.Instance.Mana = 0;
		PlayerPrefs.SetInt ("MANA", 0);
	}
	
	public void AddMana ()
	{
		// The stored value and the live Statistics value are each raised by 5 separately.
		int mana = PlayerPrefs.GetInt ("MANA");
		mana+=5;
		Statistics.Instance.AddMana (5);
		PlayerPrefs.SetInt ("MANA", mana);
	}
	
	/// <summary>
	/// Resets every saved key of the button's episode and shows 0 progress on it. Clearing the main
	/// quest also turns the tutorial back on.
	/// </summary>
	public void ClearProgress (Button button)
	{
		string quest = Episodes [button.id].description;   
		
		
		PlayerPrefs.SetInt ("SCORE" + quest, 0);
		PlayerPrefs.SetInt ("STARTSCORE" + quest, 0);
		PlayerPrefs.SetString ("ELEMENTS" + quest, String.Empty);
		PlayerPrefs.SetString ("HISTORY" + quest, String.Empty);
		PlayerPrefs.SetFloat ("PROGRESS" + quest, 0);
			
		button.price = "0";
		button.ShowProgress ();
		
		if(quest == "Quest_main")
			PlayerPrefs.SetInt("TUTOR", 1);
	}
	
	
	public void LoadPrefs ()
	{
		// On first run, the ad and tip times are stored as now minus their timeouts, so both count
		// as already elapsed.
		if (!PlayerPrefs.HasKey ("ADTIME")) {
			PlayerPrefs.SetString ("ADTIME", DateTime.Now.AddMinutes (-GameController.Instance.videoad_timeout).ToString ());
		}
		
		if (!PlayerPrefs.HasKey ("TIPTIME")) {
			PlayerPrefs.SetString ("TIPTIME", DateTime.Now.AddMinutes (-GameController.Instance.tip_timeout).ToString ()); 
		}
		
		if (!PlayerPrefs.HasKey ("TOTELEMENTS")) {
			PlayerPrefs.SetInt ("TOTELEMENTS", 0);
		}
		
		if (!PlayerPrefs.HasKey ("UNLIMITED")) {
			PlayerPrefs.SetInt ("UNLIMITED", 0);
		}

		if (!PlayerPrefs.HasKey ("DISABLEADS")) {
			PlayerPrefs.SetInt ("DISABLEADS", 0);
		}

		if (!PlayerPrefs.HasKey ("FRIENDS")) {
			PlayerPrefs.SetInt ("FRIENDS", 0);
		}

		// The tutorial flag defaults to 1 on first run; otherwise the stored value is copied to
		// GameController.
		if (PlayerPrefs.HasKey ("TUTOR")) {
			GameController.Instance.first_time = PlayerPrefs.GetInt ("TUTOR");
		} else
			PlayerPrefs.SetInt ("TUTOR", 1);

		if (PlayerPrefs.HasKey ("FRIENDS")) {
			GameController.Instance.friends = PlayerPrefs.GetInt ("FRIENDS");
		}

		if (PlayerPrefs.HasKey ("UNLIMITED")) {
			Statistics.Instance.unl_mana = PlayerPrefs.GetInt ("UNLIMITED");
		}

		if (PlayerPrefs.HasKey ("DISABLEADS")) {
			Statistics.Instance.AdDisabled = PlayerPrefs.GetInt ("DISABLEADS");
		}
		
		if (PlayerPrefs.HasKey ("TOTELEMENTS")) {
			Statistics.Instance.totalelements = PlayerPrefs.GetInt ("TOTELEMENTS") ;
		}		
		
		if (PlayerPrefs.HasKey ("ADTIME")) {
			GameController.Instance.prev_videoad_time = DateTime.Parse (PlayerPrefs.GetString ("ADTIME"));
		}
		
		if (PlayerPrefs.HasKey ("TIPTIME")) {
			GameController.Instance.prev_tip_add_time = DateTime.Parse (PlayerPrefs.GetString ("TIPTIME"));
		}
	}
	
	public void SaveAdTime ()
	{
		PlayerPrefs.SetString ("ADTIME", GameController.Instance.prev_videoad_time.ToString ());
		PlayerPrefs.Save ();
	}
	
	public void SaveTipTime ()
	{
		PlayerPrefs.SetString ("TIPTIME", GameController.Instance.prev_tip_add_time.ToString ());
		PlayerPrefs.Save ();
	}
	
	private void LoadProgress (string quest)
	{
		// Missing keys are created empty, so later reads find them.
		if (!PlayerPrefs.HasKey ("ELEMENTS" + quest)) {
			PlayerPrefs.SetString ("ELEMENTS" + quest, string.Empty);
		}
		
		if (!PlayerPrefs.HasKey ("HISTORY" + quest)) {
			PlayerPrefs.SetString ("HISTORY" + quest, string.Empty);
		}
		
		if (!PlayerPrefs.HasKey ("SCORE" + quest)) {
			PlayerPrefs.SetInt ("SCORE" + quest, 0);
		}
		
		string elements = string.Empty;
		int score = 0, start_score = 0;
		
		HistoryString = PlayerPrefs.GetString ("HISTORY" + quest);
		
		if (PlayerPrefs.HasKey ("ELEMENTS" + quest))
			elements = PlayerPrefs.GetString ("ELEMENTS" + quest);
		
		if (PlayerPrefs.HasKey ("SCORE" + quest))
			score = PlayerPrefs.GetInt ("SCORE" + quest);
		
		if (PlayerPrefs.HasKey ("STARTSCORE" + quest))
			start_score = PlayerPrefs.GetInt ("STARTSCORE" + quest);

		// The saved string ends in a space, which leaves an empty last token; TryParse rejects it.
		// Ids already added from START_ELEMENTS are not added twice.
		string[] els = elements.Split(new Char [] {' '});
		int id;
		foreach (string id_s in els)
		{
			if(int.TryParse(id_s, out id) && ElementsIdRevealed.Contains(id) == false)
				ElementsIdRevealed.Add(id);
		}

		Statistics.Instance.Score = score;
		Statistics.Instance.StartScore = start_score;
	}
	
	public void Friends ()
	{
		PlayerPrefs.SetInt ("FRIENDS", 1);
	}
	
	private void LoadMana ()
	{
		// On first run the store is seeded with start_mana; after that the stored value wins.
		int mana = start_mana;
		if (!PlayerPrefs.HasKey ("MANA")) {
			PlayerPrefs.SetInt ("MANA", mana);
		} else {
			mana = PlayerPrefs.GetInt ("MANA");
		}
		Statistics.Instance.Mana = mana;
	}
	
	public void SaveUnlMana ()
	{
		PlayerPrefs.SetInt ("UNLIMITED", Statistics.Instance.unl_mana);
		PlayerPrefs.Save ();
	}

	public void SaveDisableAds ()
	{
		PlayerPrefs.SetInt ("DISABLEADS", Statistics.Instance.AdDisabled);
		PlayerPrefs.Save ();
	}
	
	private void SaveProgress (string quest)
	{
		// Ids are joined with a trailing space after each, for example "1 2 5 ", which is the form
		// LoadProgress splits.
		string elements = string.Empty;
		
		foreach (int id in ElementsIdRevealed) {			
			elements += id.ToString () + " ";	
		}
		
		PlayerPrefs.SetString ("ELEMENTS" + quest, elements);
		PlayerPrefs.SetString ("HISTORY" + quest, HistoryString);
		PlayerPrefs.SetInt ("SCORE" + quest, Statistics.Instance.Score);
		
		ManaSave ();
		
		PlayerPrefs.SetInt ("STARTSCORE" + quest, Statistics.Instance.StartScore);
		
		// Starting elements are excluded from both counts. For example, 4 starting, 10 revealed
		// and 20 total give floor((6/16)*100) = 37.
		float rev_items = GetRevealedElementsCount () - start_elements_count;
		float items = GetElementsCount () - start_elements_count;
		
		float number = Mathf.FloorToInt ((rev_items/items)*100);
		PlayerPrefs.SetFloat ("PROGRESS" + quest, number);
		PlayerPrefs.Save ();
	}
	
	public void ManaSave ()
	{
		PlayerPrefs.SetInt ("MANA", Statistics.Instance.Mana);
		PlayerPrefs.Save ();
	}

	private void QuestLoad (string quest)
	{
		// Each quest reads Resources/Text/DoodleDolly - <quest>. Lines start with either a numeric
		// group id or a keyword in the first tab column.
		StringReader reader = new StringReader (Resources.Load<TextAsset> ("Text/DoodleDolly - " + quest).text);
		string line;
		string[] words, items;

		int id = 0;
		
		// Counts and bottom lists are reset for the new quest. ElementsIdRevealed is not reset
		// here; Clear does that.
		ElementsCount = 0;
		GroupsCount = 0;
		start_elements_count = 0;
		BottomMain.Clear ();
		BottomElement.Clear ();
		
		while ((line = reader.ReadLine()) != null) 
		{			
			words = line.Split("\t".ToCharArray());
			
			byte grId;
			
			// A group line gives the group's element ids separated by spaces. Each element's gr_id
			// is set to this group, and each non-empty id is counted.
			if (byte.TryParse (words [0], out grId) && words [1] != null) {

				id = 0;
				items = words [1].Split (" ".ToCharArray ());

				Group gr = Groups [grId];
				gr.elements_id = new int[items.Length];
							
				foreach (string elmsId in items) {
					if (String.Empty != elmsId) {
						int value;
						int.TryParse (elmsId, out value);
						
						gr.elements_id [id] = value;
						
				
						Element elm = Elements [value];
						elm.gr_id = grId;						
						Elements [value] = elm;
						
						ElementsCount++;
					}				
					// The index advances even for empty tokens, so an empty token leaves a 0 in
					// that slot of elements_id.
					id++;
				}
				Groups [grId] = gr;
				
				// Only groups with more than one element are counted in GroupsCount.
				if (gr.elements_id.Length > 1)
					GroupsCount++;
			}
			
			if (words [0] != null) {
				
				//Quest name
				if (words [0].Equals ("NAME")) {
					
				}
				
				
				//Quest combos
				if (words [0].Equals ("COMBOS")) {
					// The combinations come from another text file named in the second column.
					TextAsset file = Resources.Load<TextAsset> ("Text/DoodleDolly - " + words[1]);
					ComboLoad (file);
				}
				
				
				if (words [0].Equals ("BOTTOM_MAIN")) {
					items = words [1].Split (" ".ToCharArray ());
					
					foreach (string elmsId in items) {
						if (elmsId != null) {
							int value;
							int.TryParse (elmsId, out value);
							if (!BottomMain.Contains (value))
								BottomMain.Add (value);
						}
					}
				}				
				
				if (words [0].Equals ("BOTTOM_ELEMENT")) {
					items = words [1].Split (" ".ToCharArray ());
					
					foreach (string elmsId in items) {
						if (elmsId != null) {
							int value;
							int.TryParse (elmsId, out value);
							if (!BottomElement.Contains (value))
								BottomElement.Add (value);
						}
					}
				}
				
				// Starting elements are revealed at once and counted in start_elements_count,
				// which SaveProgress subtracts when computing progress.
				if (words [0].Equals ("START_ELEMENTS")) {
					items = words [1].Split (" ".ToCharArray ());
					
					foreach (string elmsId in items) {
						if (elmsId != null) {
							int value;
							int.TryParse (elmsId, out value);
							if (!ElementsIdRevealed.Contains (value)) {

								ElementsIdRevealed.Add (value);
								start_elements_count++;
							}
						}
					}
				}				
			}
		}
	}
	
	private void ComboLoad (TextAsset combo_text)
	{
		// Each tab-separated line is "element, partner, result": the partner and result ids are
		// added to the element's combo list.
		StringReader reader = new StringReader (combo_text.text);
		
		string line;
		string[] words;
		int id = 0;
		
		Combination comb = new Combination ();							
		
		while ((line = reader.ReadLine()) != null) {			
			words = line.Split ("\t".ToCharArray());			
			if(words[0] != null && words[2] != null && words [1] != null)
		    int.TryParse (words [0], out id);

			Element el = Elements [id];

			if (el.combos == null)
				el.combos = new List<Combination>();
			
			int.TryParse (words [1], out comb.el_id);
			int.TryParse (words [2], out comb.res_id);
			
			el.combos.Add (comb);
			Elements [id] = el;
		}		
	} 
	
	/// <summary>
	/// The prefab is instantiated at pos. The children named el1, el2 and res each get their
	/// element's 80x80 icon and a label with its name.
	/// </summary>
	private Button HistoryButtonsLoad (int el1, int el2, int res, Vector3 pos)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/HistoryButton");
		Sprite icon1 = Resources.Load<Sprite> ("80x80/" + Elements [el1].image);
		Sprite icon2 = Resources.Load<Sprite> ("80x80/" + Elements [el2].image);
		Sprite icon3 = Resources.Load<Sprite> ("80x80/" + Elements [res].image);
		
		Button comp = Instantiate (prefab.GetComponent<Button> (), pos, transform.rotation) as Button;
		
		SpriteRenderer[] icons = comp.GetComponentsInChildren<SpriteRenderer> ();
		
		foreach (SpriteRenderer ico in icons) {
			if (ico.name.Equals ("el1")) {
				ico.sprite = icon1;
				ico.GetComponentInChildren<TextMesh> ().text = Elements [el1].name;
			}
			if (ico.name.Equals ("el2")) {
				ico.sprite = icon2;
				ico.GetComponentInChildren<TextMesh> ().text = Elements [el2].name;
			}
			if (ico.name.Equals ("res")) {
				ico.sprite = icon3;
				ico.GetComponentInChildren<TextMesh> ().text = Elements [res].name;
			}
		}
		
		return comp;
	}
	
	private GameObject ElementLoad (int id)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/ElementButton");
		Sprite icon = Resources.Load<Sprite> ("80x80/" + Elements [id].image);
		
		prefab.GetComponent<SpriteRenderer> ().sprite = icon;
		
		Button cmp = prefab.GetComponent<Button> ();		
		cmp.id = id;
		cmp.el_name = Elements [id].name;
		cmp.desc = Elements [id].description;
		
		return prefab;
	}
	
	private GameObject BottomButtonLoad (int id)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/BottomButton");
		Sprite icon = Resources.Load<Sprite> ("80x80/" + Elements [id].image);
		
		prefab.GetComponent<SpriteRenderer> ().sprite = icon;
		
		Button cmp = prefab.GetComponent<Button> ();		
		cmp.id = id;
		cmp.el_name = Elements [id].name;
		cmp.desc = Elements [id].description;
		
		return prefab;
	}
	
	/// <summary>
	/// Group icons come from the 480x480 folder, element icons from 80x80.
	/// </summary>
	private GameObject GroupLoad (int id)
	{
		GameObject prefab = Resources.Load<GameObject> ("Prefabs/GroupButton");
		string path = "480x480/" + Groups [id].image;
		Sprite icon = Resources.Load<Sprite> (path);
		prefab.GetComponent<SpriteRenderer> ().sprite = icon;
		Button cmp = prefab.GetComponent<Button> ();
		
		cmp.id = id;
		cmp.el_name = Groups [id].name;
		
		return prefab;
	}
	
	private void QuestStart ()
	{
		//check groups
		foreach (int id in ElementsIdRevealed) {
			if (!GroupsIdRevealed.Contains (Elements [id].gr_id)) {
				GroupsIdRevealed.Add (Elements [id].gr_id);
			}
		}
		
		//show groups
		foreach (int groupId in GroupsIdRevealed) {
			Instantiate (GroupLoad (groupId));
		}
		
		
		Statistics.Instance.TextUpdate ();
	}
	
	public int GetElementsCount ()
	{
		return ElementsCount;
	}
	
	public int GetGroupsCount ()
	{
		return GroupsCount;
	}
	
	public int GetRevealedElementsCount ()
	{
		return ElementsIdRevealed.Count;
	}
	
	public int GetRevealedGroupsCount ()
	{
		return GroupsIdRevealed.Count;
	}
	
	public List<Button> MakeMainBottomButtons (Vector3 pos)
	{
		List<Button> ret = new List<Button> ();
		
		foreach (int id in BottomMain) {
			GameObject prefab = BottomButtonLoad (id);
			
			Button comp = Instantiate (prefab.GetComponent<Button> (), pos, transform.rotation) as Button;
			ret.Add (comp);
		}
		
		return ret;
	}
	
	public List<Button> MakeMenuBottomButtons (Vector3 pos)
	{
		List<Button> ret = new List<Button> ();
		
		foreach (int id in BottomMenu) {
			GameObject prefab = BottomButtonLoad (id);
			
			Button comp = Instantiate (prefab.GetComponent<Button> (), pos, transform.rotation) as Button;
			ret.Add (comp);
		}
		
		return ret;
	}
	
	public List<Button> MakeMarketBottomButtons (Vector3 pos)
	{
		List<Button> ret = new List<Button> ();
		
		// Only the menu bottom id 0 gets a button on the market screen.
		foreach (int id in BottomMenu) {
			if (id == 0) {
				GameObject prefab = BottomButtonLoad (id);
				
				Button comp = Instantiate (prefab.GetComponent<Button> (), pos, transform.rotation) as Button;
				ret.Add (comp);
			}
		}
		
		return ret;
	}
	
	public List<Button> MakeElementBottomButtons (Vector3 pos)
	{
		List<Button> ret = new List<Button> ();
		
		foreach (int id in BottomElement) {
			GameObject prefab = BottomButtonLoad (id);
			
			Button comp = Instantiate (prefab.GetComponent<Button> (), pos, transform.rotation) as Button;
			ret.Add (comp);
		}
		
		return ret;
	}
	
	public List<Button> MakeElements4Group (Button titleButton, Vector3 pos)
	{
		List<Button> buttons = new List<Button> ();
		
		// Only revealed elements of the group are shown, each parented to the group's title
		// button.
		foreach (int elementId in Groups[titleButton.id].elements_id) {
			if (ElementsIdRevealed.Contains (elementId)) {
				GameObject prefab = ElementLoad (elementId);
				Button comp = Instantiate (prefab.GetComponent<Button> (), pos, transform.rotation) as Button;
				comp.transform.parent = titleButton.transform;
				buttons.Add (comp);
			}
		}
		
		return buttons;
	}
	
	public Button MakeGroup4Element (Button Element)
	{
		GameObject prefab = GroupLoad (Elements[Element.id].gr_id);
		Button comp = Instantiate (prefab.GetComponent<Button> ()) as Button;
		
		return comp;
	}
	
	public Button MakeGroup4Element (Button Element, Vector3 pos)
	{
		GameObject prefab = GroupLoad (Elements[Element.id].gr_id);
		Button comp = Instantiate (prefab.GetComponent<Button> (), pos, transform.rotation) as Button;
		
		return comp;
	}
	
	/// <summary>
	/// Element buttons are created inactive, so the caller decides when they appear.
	/// </summary>
	public Button MakeElementById (int id)
	{
		GameObject prefab = ElementLoad (id);
		
		GameObject element = Instantiate (prefab) as GameObject;
		element.SetActive (false);
		return element.GetComponent<Button> ();
	}
	
	public Button MakeElementById (int id, Vector3 pos)
	{
		GameObject prefab = ElementLoad (id);
		
		GameObject element = Instantiate (prefab, pos, transform.rotation) as GameObject;
		element.SetActive (false);
		return element.GetComponent<Button> ();
	}
	
	/// <summary>
	/// Finds the first revealed element that has a combination whose partner is revealed and whose
	/// result is not. It returns both group ids and puts the element pair in els. A found hint
	/// costs 1 mana unless unl_mana is positive. If nothing is found, the previous result is
	/// returned and els is left unchanged.
	/// </summary>
	public int[] GetTipGroups (ref int[] els)
	{
		int[] ret = new int[2];
		
		foreach (int elm in ElementsIdRevealed) {
			
			List<Combination> combs;
			
			Element el = Elements [elm];
			combs = el.combos;
			
			if (null != combs) {
				foreach (Combination combination in combs) {
					if (ElementsIdRevealed.Contains (combination.el_id) && !ElementsIdRevealed.Contains (combination.res_id)) {
						
						ret [0] = Elements [elm].gr_id;
						ret [1] = Elements [combination.el_id].gr_id;
						els = new int[] {elm, combination.el_id};
						
						if (Statistics.Instance.unl_mana <= 0) 
							Statistics.Instance.Mana -=1;
						
						ManaSave ();
						prev_tip_groups = ret;
						return ret;
					}
				}
			}
		}		
		
		return prev_tip_groups;
	}
	
	private void ComboBreaker ()
	{
		StringReader reader = new StringReader (ComboText.text);
		StreamWriter sw = new StreamWriter("ComboOut");
		
		string line;
		
		string[] words;
		string [] words1;
		
		
		string e0 = " ";
		string e1 = " ";
		string e2 = " ";
		
		while ((line = reader.ReadLine()) != null) {	
			line = line.ToLower();		
			words = line.Split(",".ToCharArray());		
			
			if (words != null) {
				
				words[0] = words[0].Replace(" ", String.Empty);
				words1 = words[0].Split("+".ToCharArray());
				
				
				Dictionary<int,Element>.Enumerator e = Elements.GetEnumerator();
				
				while(e.MoveNext()) {
					
					string elname = e.Current.Value.name.ToLower().Replace(" ",String.Empty);
					
					if (elname.Equals(words1[0])) {
						e0 = e.Current.Value.id.ToString();
					} 
					
					if (elname.Equals(words1[1])) {
						e1 = e.Current.Value.id.ToString();
					} 
					
					if (elname.Equals(words1[2])) {
						e2 = e.Current.Value.id.ToString();
					} 
				}
				
				string strOut = e0 + "," + e1 + "," + e2;
				sw.WriteLine(strOut);
				
				e0 = "___";
				e1 = "___";
				e2 = "___";
				
			}
			
			
		}
		
		sw.Close();
	}
	
	public int GetGroupIdByElementId (int id)
	{
		return Elements [id].gr_id;
	}
	
	private void PrintElements ()
	{
		foreach (Element el in Elements.Values) {
			print (el.id);
			print (el.name);
			print (el.combos);
			print ("================");
		}
	}
	
	/// <summary>
	/// An element's group is revealed even if the element was already known, but the score updates
	/// only for a new element.
	/// </summary>
	public void NewElement (int id)
	{
		//check if this is a new group
		if (!GroupsIdRevealed.Contains (Elements [id].gr_id)) {
			GroupsIdRevealed.Add (Elements [id].gr_id);
		}
		
		//Check if this is a real new element
		if (!ElementsIdRevealed.Contains (id)) {
			ElementsIdRevealed.Add (id);
			Statistics.Instance.ScoreUpdate ();
		}
	}
	
	public List<Button> GetHistory (Vector3 pos)
	{	
		List<Button> ret = new List<Button> ();
		
		// Splitting "3 5 12;7 2 9;" on ';' gives two entries and a trailing empty one; the empty
		// one has one token and is skipped.
		string[] word = HistoryString.Split (new Char [] {';'});
		
		foreach (string str in word) {

			string[] number = str.Split(new Char [] {' '});
		
			if (number.Length>1)
				ret.Add (HistoryButtonsLoad (int.Parse (number [0]), int.Parse (number [1]), int.Parse (number [2]), pos));
		}

		return ret;		
	}
	
	public bool GetWin ()
	{
		// Only these two episodes can be won, and only when the last element found is id 114.
		if (currentEpisode.Equals("Quest_prisonbreak") || currentEpisode.Equals("Quest_Alkatraz")) {				
			
			if (ElementsIdRevealed[ElementsIdRevealed.Count - 1] == 114)
					return true;
		}
		return false;
		
	}
	
	/// <summary>
	/// Results are looked up in both directions, so a pair defined in either element's list works.
	/// Duplicates are dropped: if element 3 lists (5 gives 12) and element 5 lists (3 gives 12),
	/// the result is [12]. Returns null when there is no result.
	/// </summary>
	public List<int> Combine (Button but1, Button but2)
	{
		List<int> ret = new List<int> ();
		
		List<Combination> combinations, combinations_rev;
		
		Element el = Elements[but1.id];		
		combinations = el.combos;
		
		Element el_rev = Elements[but2.id];		
		combinations_rev = el_rev.combos;
		
		
		//search in the first blank
		if (null != combinations) {	
			foreach (Combination comb in combinations) {				
				
				if (comb.el_id == but2.id) {
					if (!ret.Contains (comb.res_id))
						ret.Add (comb.res_id);
				}
				
			}
		}	
		
		//search in backup blank
		if (null != combinations_rev) {			
			foreach (Combination comb in combinations_rev) {				
				
				if (comb.el_id == but1.id) {
					if (!ret.Contains (comb.res_id))
						ret.Add (comb.res_id);
				}				
			}
		}			
		
		//new elements
		if (ret.Capacity > 0) {
			foreach (int id in ret) {				
				// History is appended before NewElement reveals the id, so only first discoveries
				// are recorded.
				if (!ElementsIdRevealed.Contains (id))
					HistoryString += but1.id.ToString () + " " + but2.id.ToString () + " " + id + ";";
				
				NewElement (id);
				
			}
			
			// Progress is saved after every combination that gives a result.
			SaveProgress (currentEpisode);
			return ret;
		}
		
		return null;
	}
	
	
}

/*
 * Keeps the player's score and mana and shows them, with revealed group and element counts, on
 * TextMesh labels looked up by name in Awake. Counts come from ResourceLoader, and mana and the
 * unlock flags are saved back through it after each change. A label whose text changes is blinked
 * by a coroutine that swaps its color. The shown score is measured from the first non-zero score
 * computed, so it counts up from zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Statistics : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so a Statistics placed in the scene becomes the one Instance returns once it
	/// has awoken.
	/// </summary>
	static Statistics mInstance;
	public int AdDisabled;

	/* TextMesh gameobjects containing the statistics text
	 */
	TextMesh Text_GroupsRevealed;
	TextMesh Text_ElementsRevealed;
	TextMesh Text_Score;
	TextMesh Text_Desc;
	TextMesh Text_EpisodeSelect;
	TextMesh Text_Mana;
	TextMesh Text_Clear;

	public Color BlinkColor;
	public float BlinkPeriod; //in seconds
	public float BlinkCount;

	public int DescStringLength;

	private void Awake()
	{
		mInstance = this;
		// GameObject.Find runs once here, so these labels must exist in the scene before Awake.
		Text_GroupsRevealed = GameObject.Find("text_GroupsRevealed").GetComponent<TextMesh>();
		Text_ElementsRevealed = GameObject.Find("text_ElementsRevealed").GetComponent<TextMesh>();
		Text_Score = GameObject.Find("text_Score").GetComponent<TextMesh>();
		Text_Desc = GameObject.Find("text_DescText").GetComponent<TextMesh>();
		Text_Mana = GameObject.Find("text_Mana").GetComponent<TextMesh>();
	}
	// Use this for initialization
	void Start () {
		ResourceLoader.Instance.LoadPrefs();
	}
	/// <summary>
	/// Returns the registered instance, or builds a new GameObject with a Statistics when none
	/// exists; that new component's Awake still searches the scene for the labels.
	/// </summary>
	public static Statistics Instance
	{
		get
		{
			if(mInstance == null)
			{
				mInstance = new GameObject("Statistics_controller").AddComponent<Statistics>();
			}
			return mInstance;
		}
	}
	/// <summary>
	/// Each Show method empties the three count labels and then reuses the score label for its own
	/// text.
	/// </summary>
	public void ShowEpisodeText() {
		ClearText();
		Text_Score.text = EpisodeText;
	}
	public void ShowEnciclopedyText() {
		ClearText();
		Text_Score.text = EnciclopedyText;
	}
	public void ShowMarketText() {
		ClearText();
		Text_Score.text = MarketText;
	}
    public void ShowIntroText(string text)
    {
        ClearText();
        Text_Score.text = text;
    }
	public int ElementPrice = 40;
	public int GroupPrice = 300;
	
	/// <summary>
	/// Breaks text at the first space found after more than DescStringLength characters since the
	/// last break, keeping the space at the end of the line. With DescStringLength 1, "ab cd"
	/// becomes "ab \ncd": the space is the third character, so "ab " is cut off and counting
	/// restarts at zero. A newline in the input also ends a segment.
	/// </summary>
	public void Desc(string desc_text) {

		string result = string.Empty;
		int i=0, j =0;
		foreach (char c in desc_text) {
			i++;
			if( c==' ' && i>DescStringLength)
			{
				result = result + desc_text.Substring(j, i) + "\n";
				j += i;
				i = 0;
			}
			else if(c=='\n')
			{
				result = result + desc_text.Substring(j, i) + "\n";
				j += i;
				i = 0;
			}
		}
		// The tail is the last i characters, everything after the final break.
		result = result + desc_text.Substring(desc_text.Length-i, i);
		Text_Desc.text = result;
	}

	/// <summary>
	/// With the default prices, 5 revealed elements and 2 revealed groups give 5*40 + 2*300 = 800.
	/// </summary>
	public void ScoreUpdate() {
		Score = ElementPrice * ResourceLoader.Instance.GetRevealedElementsCount()
			+ GroupPrice * ResourceLoader.Instance.GetRevealedGroupsCount();

		// A zero score leaves StartScore unset, so the baseline comes from the first call that
		// yields a non-zero score.
		if(StartScore==0) {
			StartScore = Score;
		}
	}
	public int Score;
	public int StartScore;

	public int Mana;

	public string EpisodeText;
	public string EnciclopedyText;
	public string MarketText;
	public string ElementsText;
	public string GroupsText;
	public string ScoreText;

	public GameObject MarketButton;
	public SpriteRenderer flash_renderer;
	public int unl_mana;
	bool blinking;
	public int totalelements;

	/// <summary>
	/// Hiding also disables the 2D collider, so a hidden button cannot be tapped.
	/// </summary>
	public void ShowMarketButton(bool state) {
		MarketButton.renderer.enabled = state;
		MarketButton.collider2D.enabled = state;
	}
    public void ShowManaFlash(bool state)
    {
       flash_renderer.enabled = state;
    }
	/// <summary>
	/// The old texts are kept so that only labels whose text actually changed get blinked, and
	/// nothing blinks while Score is zero; the description label is cleared last.
	/// </summary>
	public void TextUpdate() {
		string groups_old, elements_old, score_old;
		groups_old = Text_GroupsRevealed.text;
		elements_old = Text_ElementsRevealed.text;
		score_old = Text_Score.text;

		Text_GroupsRevealed.text =		GroupsText + ResourceLoader.Instance.GetRevealedGroupsCount().ToString() + "/" +
										ResourceLoader.Instance.GetGroupsCount().ToString();
		Text_ElementsRevealed.text =	ElementsText + ResourceLoader.Instance.GetRevealedElementsCount().ToString() + "/" +
										ResourceLoader.Instance.GetElementsCount().ToString();
        // Shows points gained since the baseline, e.g. Score 1000 with StartScore 800 shows 200.
        Text_Score.text =				ScoreText + " " + (Score-StartScore).ToString();
		if(Score!=0) {
			if(!Text_GroupsRevealed.text.Equals(groups_old)) {
				BlinkText(Text_GroupsRevealed);
			}
			if(!Text_ElementsRevealed.text.Equals(elements_old)) {
				BlinkText(Text_ElementsRevealed);
			}
			if(!Text_Score.text.Equals(score_old)) {
				BlinkText(Text_Score);
			}
		}
        Text_Desc.text = string.Empty;
	}
	public void ManaUpdate() {
		Text_Mana.text = Mana.ToString();
		BlinkText(Text_Mana);
	}
	public void ClearText() {
		Text_GroupsRevealed.text = string.Empty;
		Text_ElementsRevealed.text = string.Empty;
		Text_Score.text = string.Empty;
	}
	/// <summary>
	/// Blinks are not guarded, so a second blink on a label can run while the first is still going
	/// and both set its color.
	/// </summary>
	void BlinkText(TextMesh text) {
		StartCoroutine("Blink", text);
	}
	/// <summary>
	/// Entries are added the first time a label blinks and are not removed here.
	/// </summary>
	Dictionary<TextMesh, Color> orig_colors = new Dictionary<TextMesh, Color>();
	/// <summary>
	/// Alternates between BlinkColor and the original color each period; an odd BlinkCount leaves
	/// the text in BlinkColor when the loop ends. The original color is the one a label had before
	/// its first blink, so a blink started during another does not take BlinkColor for it.
	/// </summary>
	IEnumerator Blink(TextMesh text) {
		if(!orig_colors.ContainsKey(text)) orig_colors[text] = text.color;
		Color orig_color = orig_colors[text];
		int dir = 1;
		for(int i=0; i<BlinkCount; i++) {
			dir*=-1;
			if(dir<0) 
				text.color = BlinkColor;
			else
				text.color = orig_color;
			yield return new WaitForSeconds(BlinkPeriod);
		}
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Saves the new total but leaves the mana label as it is; ManaUpdate redraws it.
	/// </summary>
	public void AddMana(int count) {
		Mana += count;
        ResourceLoader.Instance.ManaSave();
	}

    public string ManaStr
    {
        get
        {
            // Any positive unl_mana, as set by UnlMana, shows the infinity sign instead of the
            // count.
            if (unl_mana > 0)
                return "∞";
            else
                return Mana.ToString();
        }
    }

    public void DisableAds() {
        AdDisabled = 1;
        ResourceLoader.Instance.SaveDisableAds();
    }

    public void UnlMana()
    {
        unl_mana = 1;
        ResourceLoader.Instance.SaveUnlMana();
    }
}

/*
 * Drives the game through the Play and Player helpers. Each test starts the game or resumes an
 * episode, taps buttons found by tag and id, and then asserts on the text Player.Screen returns,
 * on PlayerPrefs keys and on the state of the singletons. Play.Start can take an action that seeds
 * PlayerPrefs. Play.Resume takes an episode name, a number and a list of known element ids.
 * Several tests start again inside one method, so the later asserts describe only that second run.
 */
using System;
using OnePF;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test for each thing the game does, through the scenes the host builds and the
/// taps a player makes.
/// </summary>
public class GameTests {

	[Fact]
	public void StartReadsTablesAndOpensMenu() {
		Play.Start();
		Assert.Equal("MenuScreen", Engine.scene);
		Assert.Contains("START", Player.Screen());
		// Element 114 must already resolve to its name right after start, so the element tables
		// are read before the menu is used.
		Assert.Equal("Свобода", ResourceLoader.Instance.MakeElementById(114).el_name);
	}

	[Fact]
	public void MenuStartOpensEpisodeList() {
		Play.Start();
		Play.Menu("START");
		Assert.Equal("GameScreen", Engine.scene);
		Assert.Contains("Главный побег | 0 %", Player.Screen());
	}

	[Fact]
	public void SoundOnPlaysClicksAndOffMutes() {
		Play.Start();
		// The expected line carries the id, the label, a position in Vector3.ToString's
		// two-decimal form and the icon; sound starts off.
		Assert.Contains("id=SOUND \"ЗВУК\" (0, -0.5, 0) icon=sound_off\n", Player.Screen());
		Play.Menu("SOUND");
		Assert.Equal(1, PlayerPrefs.GetInt("SOUND"));
		Assert.Contains("id=SOUND \"ЗВУК\" (0, -0.5, 0) icon=sound_on\n", Player.Screen());
		Assert.False(UnityEngine.Object.FindObjectOfType<AudioSource>().mute);
		Play.Episode(1);
		// With sound on, entering episode 1 yields two control_click sounds, matching the "sound:
		// " lines that AudioSource writes.
		Assert.Equal(2, Play.Count("sound: control_click"));

		Play.Start();
		Play.Menu("SOUND");
		// Two presses from the fresh run's off state turn sound on and back off, so SOUND ends at
		// 0 and the source is muted.
		Play.Menu("SOUND");
		Assert.Equal(0, PlayerPrefs.GetInt("SOUND"));
		Assert.Contains("icon=sound_off\n", Player.Screen());
		Assert.True(UnityEngine.Object.FindObjectOfType<AudioSource>().mute);
		Play.Episode(1);
		// While muted, only one sound line is expected in this second run.
		Assert.Equal(1, Play.Count("sound:"));
	}

	[Fact]
	public void CloseQuits() {
		Play.Start();
		Play.Menu("CLOSE");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void EpisodeListShowsProgressAndMenuBarAndGoesBack() {
		// Progress is a float percentage stored per episode key, so 50 is shown as "50 %".
		Play.Start(() => PlayerPrefs.SetFloat("PROGRESSQuest_main", 50));
		Play.Menu("START");
		string screen = Player.Screen();
		Assert.Contains("Главный побег | 50 %", screen);
		Assert.Contains("Побег из тюрьмы | 0 %", screen);
		// The bar holds exactly one BottomButton with id 0, which leads back to the menu, and one
		// with id 7.
		Assert.Single(Play.Buttons("BottomButton", 0));
		Assert.Single(Play.Buttons("BottomButton", 7));
		Play.Bottom(0);
		Assert.Equal("MenuScreen", Engine.scene);
	}

	[Fact]
	public void IntroShownBeforeEpisodeWithoutProgress() {
		Play.Start(() => PlayerPrefs.SetInt("TUTOR", 0));
		Play.Episode(1);
		// Three intro pages, MainIntro0 to MainIntro2, each go away after one tap; group 13
		// appears only after the last page.
		for (int i = 0; i < 3; i++) {
			Assert.Contains("MainIntro" + i + "(Clone)", Player.Screen());
			Assert.Empty(Play.Buttons("GroupButton", 13));
			Play.Tap(Play.One("Intro", 0));
		}
		Assert.Single(Play.Buttons("GroupButton", 13));

		Play.Bottom(0);
		// The second episode's intro carries its quest name in desc and needs only one tap before
		// group 11 shows.
		Play.Tap(Play.One("EpisodeButton", 2));
		Assert.Equal("Quest_prisonbreak", Play.One("Intro", 0).desc);
		Play.Tap(Play.One("Intro", 0));
		Assert.Single(Play.Buttons("GroupButton", 11));
	}

	[Fact]
	public void EpisodeWithProgressStartsAtOnce() {
		Play.Resume("Quest_main", 1, string.Empty);
		Assert.Empty(Play.Buttons("Intro", 0));
		Assert.Single(Play.Buttons("GroupButton", 13));
	}

	[Fact]
	public void GroupsShowCountersOpenLeftThenRightAndCloseByTitle() {
		Play.Resume("Quest_main", 1, string.Empty);
		// A fresh main episode starts with one of three groups and two of six elements revealed.
		Assert.Equal("Группы: 1/3", Play.Text("text_GroupsRevealed"));
		Assert.Equal("Элементы: 2/6", Play.Text("text_ElementsRevealed"));
		// The first tap opens group 13 on the left and the second opens it on the right as well,
		// giving titles at negative and positive x.
		Play.Tap(Play.One("GroupButton", 13));
		Assert.Equal(Mode.OpenedLeftGroup, ButtonController.Instance.current_mode);
		Play.Tap(Play.One("GroupButton", 13));
		Assert.Equal(Mode.OpenedAllGroups, ButtonController.Instance.current_mode);
		Button[] titles = Play.Buttons("GroupTitle", 13);
		Assert.True(titles[0].transform.position.x < 0 && titles[1].transform.position.x > 0);
		// Across both sides, four buttons show elements 130 and 131.
		Assert.Equal(4, Play.Buttons("ElementButton", 130).Length + Play.Buttons("ElementButton", 131).Length);
		// Tapping the left title leaves only the right group open, and its title then empties the
		// right list; reopening the group and closing it by its title returns to group selection.
		Play.Tap(titles[0]);
		Assert.Equal(Mode.OpenedRightGroup, ButtonController.Instance.current_mode);
		Assert.Single(Play.Buttons("GroupTitle", 13));
		Play.Tap(Play.One("GroupTitle", 13));
		Assert.Empty(ButtonController.Instance.ElButtonsR);
		Play.Tap(Play.One("GroupButton", 13));
		Play.Tap(Play.One("GroupTitle", 13));
		Assert.Equal(Mode.GroupSelectScreen, ButtonController.Instance.current_mode);
		Assert.Empty(ButtonController.Instance.ElButtonsL);
	}

	[Fact]
	public void CombineRevealsResultAndSavesIt() {
		Play.Resume("Quest_main", 1, string.Empty);
		// Combining 130 with itself gives 50. History stores "first second result;" and the
		// element list appends "50 " after the two starting ids, giving "130 131 50 "; progress
		// becomes 25.
		Play.Combine(13, 130, 13, 130);
		Assert.Equal(Mode.ElementCreated, ButtonController.Instance.current_mode);
		Assert.Single(Play.Buttons("ElementButton", 50));
		Assert.Contains("[GroupButton] id=5 \"Инструменты\"", Player.Screen());
		Assert.StartsWith("Ложка, заточенная о другую ложку.", Play.Text("text_DescText"));
		Assert.Equal("130 130 50;", PlayerPrefs.GetString("HISTORYQuest_main"));
		Assert.Equal("130 131 50 ", PlayerPrefs.GetString("ELEMENTSQuest_main"));
		Assert.Equal(25f, PlayerPrefs.GetFloat("PROGRESSQuest_main"));
		Assert.Equal(Statistics.Instance.Score, PlayerPrefs.GetInt("SCOREQuest_main"));
		// A tap at (0, 3) comes first; after it the counters read 3/6 and the score reads 340.
		Play.Do("tap", 0, 3);
		Assert.Equal("Элементы: 3/6", Play.Text("text_ElementsRevealed"));
		Assert.Equal("Очки: 340", Play.Text("text_Score"));
	}

	[Fact]
	public void PairWithoutRecipeRevealsNothing() {
		Play.Resume("Quest_main", 1, string.Empty);
		// The pair 130 and 131 has no recipe: the mode stays OpenedAllGroups, not_combine is
		// counted twice and no history is written.
		Play.Combine(13, 130, 13, 131);
		Assert.Equal(Mode.OpenedAllGroups, ButtonController.Instance.current_mode);
		Assert.Equal(2, Play.Count("not_combine"));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("HISTORYQuest_main"));
	}

	[Fact]
	public void DraggingOneElementOntoAnotherCombines() {
		Play.Resume("Quest_main", 1, string.Empty);
		Play.Tap(Play.One("GroupButton", 13));
		Play.Tap(Play.One("GroupButton", 13));
		// One copy of 131 is open on each side; dragging between their world positions combines
		// them into 51.
		Vector3 from = Play.Buttons("ElementButton", 131)[0].transform.position;
		Vector3 to = Play.Buttons("ElementButton", 131)[1].transform.position;
		Play.Do("drag", from.x, from.y, to.x, to.y);
		Assert.Single(Play.Buttons("ElementButton", 51));
		Assert.Equal("130 131 51 ", PlayerPrefs.GetString("ELEMENTSQuest_main"));
	}

	[Fact]
	public void ShareCarriesNewElementName() {
		Play.Resume("Quest_main", 1, string.Empty);
		Play.Combine(13, 130, 13, 130);
		Play.Bottom(6);
		// Bottom button 6 shares, and the logged shareText carries the new element's name.
		Assert.Contains("shareText(Новый элемент, Я открыл новый элемент в игре \"Побег из тюрьмы\". Это: Заточка.", Play.Log.ToString());
	}

	[Fact]
	public void HintSpendsManaAndOpensGroupsOfUnfoundPair() {
		Play.Resume("Quest_main", 1, string.Empty);
		// A hint costs one mana, taking it from 3 to 2, saves that to MANA and opens group 13 on
		// both sides.
		Play.Bottom(1);
		Assert.Equal(2, Statistics.Instance.Mana);
		Assert.Equal(2, Play.Buttons("GroupTitle", 13).Length);
		Assert.Equal(2, PlayerPrefs.GetInt("MANA"));
	}

	[Fact]
	public void HintWithoutManaOpensMarket() {
		Play.Start(() => {
			PlayerPrefs.SetInt("MANA", 0);
			// TIPTIME is set to now, so no mana has grown back when the hint is asked for.
			PlayerPrefs.SetString("TIPTIME", DateTime.Now.ToString());
		});
		Play.Menu("START");
		Play.Tap(Play.One("EpisodeButton", 1));
		Play.Tap(Play.One("Intro", 0));
		Play.Tap(Play.One("Intro", 0));
		Play.Tap(Play.One("Intro", 0));
		Play.Bottom(1);
		Assert.Equal(Mode.MarketScreen, ButtonController.Instance.current_mode);
		// Eight objects tagged MarketButton are expected, counted as seven plus one.
		Assert.Equal(7, UnityEngine.GameObject.FindGameObjectsWithTag("MarketButton").Length - 1);

		// With unlmana marked paid and item 6 bought, a hint still opens both titles while Mana
		// stays 0.
		OpenIAB.MarkPaidForTest("unlmana");
		Play.Tap(Play.One("MarketButton", 77));
		Play.Tap(Play.One("MarketButton", 77));
		Play.Tap(Play.One("MarketButton", 6));
		Play.Bottom(0);
		Play.Bottom(1);
		Assert.Equal(0, Statistics.Instance.Mana);
		Assert.Equal(2, Play.Buttons("GroupTitle", 13).Length);
	}

	[Fact]
	public void ManaGrowsBackOnePerTipTimeoutUpToThree() {
		// A TIPTIME 25 minutes back takes mana from 0 to 2; one 100 minutes back takes it to 3.
		Play.Start(() => {
			PlayerPrefs.SetInt("MANA", 0);
			PlayerPrefs.SetString("TIPTIME", DateTime.Now.AddMinutes(-25).ToString());
		});
		Play.Menu("START");
		Assert.Equal(2, Statistics.Instance.Mana);

		Play.Start(() => {
			PlayerPrefs.SetInt("MANA", 0);
			PlayerPrefs.SetString("TIPTIME", DateTime.Now.AddMinutes(-100).ToString());
		});
		Play.Menu("START");
		Assert.Equal(3, Statistics.Instance.Mana);
	}

	[Fact]
	public void KeyCPressesHintedPair() {
		Play.Resume("Quest_main", 1, string.Empty);
		// Key C combines the hinted pair, here 130 with 130, into 50.
		Play.Do("key c");
		Assert.Single(Play.Buttons("ElementButton", 50));
		Assert.Equal("130 130 50;", PlayerPrefs.GetString("HISTORYQuest_main"));
	}

	[Fact]
	public void HistoryListsCombinationsAndHelpShowsPicture() {
		Play.Start(() => {
			PlayerPrefs.SetFloat("PROGRESSQuest_main", 25);
			PlayerPrefs.SetString("ELEMENTSQuest_main", "50 ");
			PlayerPrefs.SetString("HISTORYQuest_main", "130 130 50;");
			PlayerPrefs.SetInt("TUTOR", 0);
		});
		Play.Episode(1);
		Play.Bottom(2);
		// The saved entry "130 130 50;" appears as the first, second and result names joined by "
		// | ".
		Assert.Contains("HistoryButton(Clone) [HistoryButton] id=0 \"Ложка | Ложка | Заточка\"", Player.Screen());
		Play.Bottom(0);
		Assert.DoesNotContain("HistoryButton", Player.Screen());
		Play.Bottom(3);
		// Help shows a Tutorial clone; going back removes it and returns to GroupSelectScreen.
		Assert.Contains("Tutorial(Clone) [Untagged] id=0 \"Соединяйте элементы", Player.Screen());
		Play.Bottom(0);
		Assert.DoesNotContain("Tutorial(Clone)", Player.Screen());
		Assert.Equal(Mode.GroupSelectScreen, ButtonController.Instance.current_mode);
	}

	[Fact]
	public void MarketVideoAdAndFriendsGiveMana() {
		Play.Start();
		Play.Menu("START");
		// Item 77 opens the market. Item 1 adds one mana, from 3 to 4, and its label then shows
		// the cooldown.
		Play.Tap(Play.One("MarketButton", 77));
		Assert.Contains("\"20 подсказок | 299 руб.\"", Player.Screen());
		Play.Tap(Play.One("MarketButton", 1));
		Assert.Equal(4, Statistics.Instance.Mana);
		Assert.True(GameController.Instance.videoad_cooldown);
		Assert.Contains("Будет доступно", Play.One("MarketButton", 1).Text.text);
		Play.Tap(Play.One("MarketButton", 2));
		// Two taps on item 2 log two friend shares and raise mana from 4 to 19, with FRIENDS set
		// to 1.
		Play.Tap(Play.One("MarketButton", 2));
		Assert.Equal(2, Play.Count("shareText(Друзья"));
		Assert.Equal(19, Statistics.Instance.Mana);
		Assert.Equal(1, PlayerPrefs.GetInt("FRIENDS"));
	}

	[Fact]
	public void PackPurchaseRefusedUnlessTestMarksItPaid() {
		Play.Start();
		Play.Menu("START");
		Play.Tap(Play.One("MarketButton", 77));
		// Before MarkPaidForTest the purchase fails and mana stays at 3; once the item is paid,
		// 3hints adds three, taking mana from 3 to 6.
		Play.Tap(Play.One("MarketButton", 3));
		Assert.Contains("Purchase failed", Play.Log.ToString());
		Assert.Equal(3, Statistics.Instance.Mana);

		OpenIAB.MarkPaidForTest("3hints");
		OpenIAB.MarkPaidForTest("unlmana");
		OpenIAB.MarkPaidForTest("disableads");
		Play.Tap(Play.One("MarketButton", 3));
		Assert.Equal(6, Statistics.Instance.Mana);
		Play.Tap(Play.One("MarketButton", 6));
		// unlmana shows mana as ∞ and sets UNLIMITED; a drag from y -2 to y 2 comes before buying
		// disableads from item 7.
		Assert.Equal("∞", Statistics.Instance.ManaStr);
		Assert.Equal(1, PlayerPrefs.GetInt("UNLIMITED"));
		Play.Do("drag", 0, -2, 0, 2);
		Play.Tap(Play.One("MarketButton", 7));
		Assert.Equal(1, PlayerPrefs.GetInt("DISABLEADS"));
	}

	[Fact]
	public void ClearProgressShowsRefreshButtonsThatResetEpisode() {
		Play.Start(() => {
			PlayerPrefs.SetFloat("PROGRESSQuest_main", 25);
			PlayerPrefs.SetString("ELEMENTSQuest_main", "50 ");
			PlayerPrefs.SetInt("TUTOR", 0);
		});
		Play.Menu("START");
		Button refresh = Play.One("RefreshButton", 0);
		// Refresh buttons start at zero scale and grow past 0.5 after bottom button 7.
		Assert.Equal(0f, refresh.transform.localScale.x);
		Play.Bottom(7);
		Assert.True(refresh.transform.localScale.x > .5f);
		// Tapping episode 1's child named refresh zeroes progress, empties the element list and
		// sets TUTOR to 1; the label then ends in 0 with no percent sign.
		Play.Tap(Play.One("EpisodeButton", 1).transform.FindChild("refresh"));
		Assert.Equal(0f, PlayerPrefs.GetFloat("PROGRESSQuest_main"));
		Assert.Equal(string.Empty, PlayerPrefs.GetString("ELEMENTSQuest_main"));
		Assert.Equal(1, PlayerPrefs.GetInt("TUTOR"));
		Assert.Contains("Главный побег | 0\"", Player.Screen());
	}

	[Fact]
	public void TutorialBalloonsOnMainEpisodeFirstRun() {
		Play.Start();
		Play.Episode(1);
		for (int i = 0; i < 3; i++) Play.Tap(Play.One("Intro", 0));
		// On a first run the goal and group balloons show; after group 13 is opened on both sides,
		// the element balloon shows and neither title keeps the group balloon.
		Assert.Contains("Цель: сбежать из камеры", Player.Screen());
		Assert.Contains("Нажмите на группу", Player.Screen());
		Play.Tap(Play.One("GroupButton", 13));
		Play.Tap(Play.One("GroupButton", 13));
		Assert.Contains("Нажмите на элемент", Player.Screen());
		foreach (Button title in Play.Buttons("GroupTitle", 13)) {
			Assert.DoesNotContain(title.GetComponentsInChildren<TextMesh>(), t => t.text == "Нажмите на группу");
		}
	}

	[Fact]
	public void Element114WinsPrisonbreakAndWinScreenSharesAndReplays() {
		Play.Resume("Quest_prisonbreak", 2, string.Empty);
		// Combining 110 with 111 and then tapping at (0, 3) reaches WinScreen; SHARE logs the
		// victory text and REPLAY returns to the menu.
		Play.Combine(11, 110, 11, 111);
		Play.Do("tap", 0, 3);
		Assert.Equal("WinScreen", Engine.scene);
		Play.Menu("SHARE");
		Assert.Contains("shareText(Победа!, Победа!, Победа!)", Play.Log.ToString());
		Play.Menu("REPLAY");
		Assert.Equal("MenuScreen", Engine.scene);
	}

	[Fact]
	public void AllElementsWinMainEpisode() {
		// With 50, 51 and 60 already known, combining 60 with 51 completes the main episode.
		Play.Resume("Quest_main", 1, "50 51 60 ");
		Play.Combine(6, 60, 5, 51);
		Play.Do("tap", 0, 3);
		Assert.Equal("WinScreen", Engine.scene);
	}

	[Fact]
	public void InterstitialShownEachTimeoutUnlessAdsDisabled() {
		Play.Start();
		Play.Menu("START");
		// A wait of 250 gives two interstitials; with DISABLEADS at 1, a wait of 130 gives none.
		Play.Do("wait", 250);
		Assert.Equal(2, Play.Count("interstitial shown"));

		Play.Start(() => PlayerPrefs.SetInt("DISABLEADS", 1));
		Play.Menu("START");
		Play.Do("wait", 130);
		Assert.Equal(0, Play.Count("interstitial shown"));
	}

	[Fact]
	public void ProgressManaAndTimesReadBackOnNewStart() {
		Play.Resume("Quest_main", 1, string.Empty);
		// One hint and one combine, then quit. The restart must read back mana 2, a TIPTIME under
		// a minute old and an ADTIME over four minutes old, along with progress 25 %, 3/6 elements
		// and a score of 340.
		Play.Bottom(1);
		Play.Tap(Play.Buttons("ElementButton", 130)[0]);
		Play.Tap(Play.Buttons("ElementButton", 130)[1]);
		Play.Do("quit");

		Play.Restart();
		Assert.Equal(2, PlayerPrefs.GetInt("MANA"));
		Assert.True((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("TIPTIME"))).TotalMinutes < 1);
		Assert.True(DateTime.Parse(PlayerPrefs.GetString("ADTIME")) < DateTime.Now.AddMinutes(-4));
		Play.Menu("START");
		Assert.Contains("Главный побег | 25 %", Player.Screen());
		Play.Tap(Play.One("EpisodeButton", 1));
		Assert.Equal("Элементы: 3/6", Play.Text("text_ElementsRevealed"));
		Assert.Equal("Очки: 340", Play.Text("text_Score"));
		Assert.Equal(2, Statistics.Instance.Mana);
	}

	[Fact]
	public void TestTestRecordsPauseAndResume() {
		Play.Start();
		// After a pause and a resume, the screen must list a GUI box with the expected text.
		Play.Do("pause");
		Play.Do("resume");
		Play.Menu("START");
		Assert.Contains("  box \"#FUCK#UNPAUSE\"\n", Player.Screen());
	}
}

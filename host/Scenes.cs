using UnityEngine;

/// <summary>
/// Does Unity's part for the game: builds the prefabs under their Resources paths and the four
/// scenes (Loader first) with the objects and inspector values the scripts look up.
/// </summary>
public static class Scenes {

	public static void Register() {
		Engine.Build(MakePrefabs);
		Engine.RegisterScene("Loader", Loader);
		Engine.RegisterScene("MenuScreen", MenuScreen);
		Engine.RegisterScene("GameScreen", GameScreen);
		Engine.RegisterScene("WinScreen", WinScreen);
	}

	static GameObject glow_prefab, goal_prefab, tap_group_prefab, tap_element_prefab, new_element_prefab;

	static GameObject Obj(string name, float x, float y, Transform parent) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, 0f);
		return g;
	}

	static TextMesh Text(string name, string text, float x, float y, Transform parent) {
		TextMesh t = Obj(name, x, y, parent).AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	static SpriteRenderer Sprite(string name, float x, float y, Transform parent, bool visible) {
		SpriteRenderer s = Obj(name, x, y, parent).AddComponent<SpriteRenderer>();
		s.enabled = visible;
		return s;
	}

	static BoxCollider2D Box(GameObject g, float w, float h) {
		BoxCollider2D box = g.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		return box;
	}

	static Button MakeButton(string name, string tag, float w, float h) {
		GameObject g = Obj(name, 0f, 0f, null);
		g.tag = tag;
		g.AddComponent<SpriteRenderer>();
		Box(g, w, h);
		Button b = g.AddComponent<Button>();
		b.Big = 1.5f;
		b.Medium = 1f;
		b.Small = .8f;
		b.Smallest = .6f;
		b.SpiralCount = 1;
		b.CircleTime = 1.5f;
		b.SelectSpeed = 1f;
		b.SelectAngle = 10f;
		b.NotCombineAmplitude = .1f;
		b.NotCombineSpeed = 2f;
		b.NotCombineTime = .5f;
		b.TouchPeriod = .2f;
		b.TouchScale = 1.2f;
		b.PosAccuracy = .05f;
		return b;
	}

	static Button Labelled(string name, string tag, float w, float h) {
		Button b = MakeButton(name, tag, w, h);
		b.Text = Text("Text", string.Empty, 0f, -.6f, b.transform);
		return b;
	}

	static void MakePrefabs() {
		Button element = Labelled("ElementButton", "ElementButton", .8f, .8f);
		element.GetComponent<BoxCollider2D>().isTrigger = true;
		Sprite("contour_light", 0f, 0f, element.transform, false);
		Engine.Prefab("Prefabs/ElementButton", element.gameObject);

		Engine.Prefab("Prefabs/GroupButton", Labelled("GroupButton", "GroupButton", .8f, .8f).gameObject);

		Button bottom = Labelled("BottomButton", "BottomButton", .8f, .8f);
		bottom.PressOffset = new Vector3(0f, -.1f, 0f);
		bottom.tip_counter = Text("tip_counter", string.Empty, .3f, .3f, bottom.transform);
		bottom.tip_counter.GetComponent<Renderer>().enabled = false;
		Sprite("tip_active", 0f, 0f, bottom.transform, false);
		Engine.Prefab("Prefabs/BottomButton", bottom.gameObject);

		Button episode = Labelled("EpisodeButton", "EpisodeButton", 4f, 1f);
		episode.Text.transform.localPosition = Vector3.zero;
		episode.progress_text = Text("progress", string.Empty, 1.5f, 0f, episode.transform);
		Button refresh = MakeButton("refresh", "RefreshButton", .6f, .6f);
		refresh.transform.parent = episode.transform;
		refresh.transform.localPosition = new Vector3(2.4f, 0f, 0f);
		refresh.transform.localScale = Vector3.zero;
		refresh.DefaultMoveTime = 0f;
		refresh.gameObject.AddComponent<ClearButtonRoll>().RollTime = 1f;
		Engine.Prefab("Prefabs/EpisodeButton", episode.gameObject);

		Button market = Labelled("MarketButton", "MarketButton", 4f, .9f);
		market.Text.transform.localPosition = Vector3.zero;
		market.progress_text = Text("price", string.Empty, 1.5f, 0f, market.transform);
		Engine.Prefab("Prefabs/MarketButton", market.gameObject);

		Button history = MakeButton("HistoryButton", "HistoryButton", 5f, .8f);
		string[] cells = { "el1", "el2", "res" };
		for (int i = 0; i < cells.Length; i++) {
			Text("name", string.Empty, 0f, -.4f, Sprite(cells[i], 1.5f * i - 1.5f, 0f, history.transform, true).transform);
		}
		Engine.Prefab("Prefabs/HistoryButton", history.gameObject);

		Button intro = MakeButton("Intro", "Intro", 5f, 8f);
		intro.gameObject.AddComponent<Intro>();
		Sprite("icon", 0f, 2f, intro.transform, true);
		Sprite("line", 0f, 0f, intro.transform, true);
		Sprite("text", 0f, -2f, intro.transform, true);
		Engine.Prefab("Prefabs/Intro", intro.gameObject);

		for (int i = 0; i < 3; i++) {
			Button main_intro = MakeButton("MainIntro" + i, "Intro", 5f, 8f);
			main_intro.desc = "Quest_main";
			Engine.Prefab("Prefabs/MainIntro" + i, main_intro.gameObject);
		}

		Button help = MakeButton("Tutorial", "Untagged", 5f, 8f);
		Text("caption", "Соединяйте элементы из двух групп, чтобы открыть новые.", 0f, 0f, help.transform);
		Engine.Prefab("Prefabs/Tutorial", help.gameObject);

		Glow glow = Obj("Glow", 0f, 0f, null).AddComponent<Glow>();
		glow.ActivateTime = .5f;
		glow.RotationSpeed = 1f;
		glow.ShinePeriod = 1f;
		glow.ShineAmplitude = .1f;
		glow.MinAlpha = .3f;
		glow.MaxAlpha = 1f;
		Sprite("0", 0f, 0f, glow.transform, true);
		Sprite("1", 0f, 0f, glow.transform, true);
		glow_prefab = Engine.Prefab(null, glow.gameObject);

		goal_prefab = Balloon("Goal", "Цель: сбежать из камеры");
		tap_group_prefab = Balloon("TapGroup", "Нажмите на группу");
		tap_element_prefab = Balloon("TapElement", "Нажмите на элемент");
		new_element_prefab = Balloon("NewElementHere", "Новый элемент здесь");
	}

	static GameObject Balloon(string name, string text) {
		TextMesh t = Text(name, text, 0f, 0f, null);
		t.gameObject.AddComponent<SpriteRenderer>();
		t.gameObject.AddComponent<IDK.Bouncing>();
		return Engine.Prefab(null, t.gameObject);
	}

	static void Loader() {
		ResourceLoader loader = Obj("ResourceLoader", 0f, 0f, null).AddComponent<ResourceLoader>();
		loader.gameObject.AddComponent<TestTest>();
		loader.TextElements = Resources.Load<TextAsset>("Text/Elements");
		loader.TextGroups = Resources.Load<TextAsset>("Text/Groups");
		loader.TextEpisodes = Resources.Load<TextAsset>("Text/Episodes");
		loader.TextMarket = Resources.Load<TextAsset>("Text/Market");
		loader.MenuBottomId = new int[] { 0, 7 };
		loader.start_mana = 3;
		loader.episode_button_shift = new Vector2(0f, 6f);
		loader.market_button_shift = new Vector2(0f, 6f);
		OnePF.OpenIAB.ListPrice(DoodleOpenIABManager.HINT3, "59 руб.");
		OnePF.OpenIAB.ListPrice(DoodleOpenIABManager.HINT7, "119 руб.");
		OnePF.OpenIAB.ListPrice(DoodleOpenIABManager.HINT20, "299 руб.");
		OnePF.OpenIAB.ListPrice(DoodleOpenIABManager.UNLMANA, "379 руб.");
		OnePF.OpenIAB.ListPrice(DoodleOpenIABManager.DISABLEADS, "99 руб.");
		Obj("OpenIAB", 0f, 0f, null).AddComponent<DoodleOpenIABManager>();
	}

	static void Common(ScreenFader.FadeState fade) {
		Obj("Main Camera", 0f, 0f, null).AddComponent<Camera>().tag = "MainCamera";
		ScreenFader fader = Obj("ScreenFader", 0f, 0f, null).AddComponent<ScreenFader>();
		fader.gameObject.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, fade == ScreenFader.FadeState.Out ? 1f : 0f);
		fader.fadeState = fade;
		fader.fadeSpeed = 1.5f;
		GameObject audio = Obj("AudioController", 0f, 0f, null);
		audio.AddComponent<AudioSource>();
		AudioController controller = audio.AddComponent<AudioController>();
		controller.ElementClickSound = Clip("element_click");
		controller.ControlClickSound = Clip("control_click");
		controller.GroupOpenSound = Clip("group_open");
		controller.GroupCloseSound = Clip("group_close");
		controller.CombineSuccessSound = Clip("combine_success");
		controller.CombineFailSound = Clip("combine_fail");
		controller.NotificationSound = Clip("notification");
		controller.MenuOpenSound = Clip("menu_open");
		controller.MenuCloseSound = Clip("menu_close");
	}

	static AudioClip Clip(string name) {
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}

	static MenuButton MenuButton(string action, string label, float y) {
		GameObject g = Obj(action, 0f, y, null);
		Box(g, 3f, 1f);
		MenuButton b = g.AddComponent<MenuButton>();
		b.Action = action;
		b.PressOffset = new Vector3(0f, -.1f, 0f);
		Text("label", label, 0f, 0f, g.transform);
		return b;
	}

	static void Menus() {
		Obj("TouchHandler", 0f, 0f, null).AddComponent<TouchHandler>();
		Obj("MenuController", 0f, 0f, null).AddComponent<MenuController>();
	}

	static void MenuScreen() {
		Common(ScreenFader.FadeState.Out);
		Menus();
		Text("title", "Побег из тюрьмы", 0f, 3f, null);
		MenuButton("START", "СТАРТ", 1f);
		MenuButton sound = MenuButton("SOUND", "ЗВУК", -.5f);
		sound.gameObject.AddComponent<ChangeSprite>();
		// ChangeSprite hides child sprite number SOUND: the first is shown while sound is on.
		Sprite("sound_on", 1f, 0f, sound.transform, true);
		Sprite("sound_off", 1f, 0f, sound.transform, true);
		MenuButton("CLOSE", "ВЫХОД", -2f);
	}

	static void WinScreen() {
		Common(ScreenFader.FadeState.Out);
		Menus();
		Text("title", "Победа!", 0f, 2f, null);
		MenuButton("REPLAY", "ЕЩЁ РАЗ", -1f);
		MenuButton("SHARE", "ПОДЕЛИТЬСЯ", -2.5f);
	}

	static void Zone(string name, float x, float y, float w, float h) {
		GameObject g = Obj(name, x, y, null);
		g.layer = 2;
		Box(g, w, h);
	}

	static void GameScreen() {
		Common(ScreenFader.FadeState.Out);

		Statistics stats = Obj("Statistics", 0f, 0f, null).AddComponent<Statistics>();
		Text("text_GroupsRevealed", string.Empty, -1.8f, 4.6f, null);
		Text("text_ElementsRevealed", string.Empty, .6f, 4.6f, null);
		Text("text_Score", string.Empty, 0f, 4f, null);
		Text("text_DescText", string.Empty, 0f, -2f, null);
		Text("text_Mana", string.Empty, -.6f, -3.8f, null);
		Button market = MakeButton("MarketButton", "MarketButton", .8f, .8f);
		market.transform.position = new Vector3(2.4f, 4.6f, 0f);
		market.id = 77;
		market.DefaultMoveTime = 0f;
		stats.MarketButton = market.gameObject;
		stats.flash_renderer = Sprite("flash", 0f, 0f, market.transform, true);
		stats.EpisodeText = "Выберите эпизод";
		stats.EnciclopedyText = "Энциклопедия";
		stats.MarketText = "Магазин";
		stats.ElementsText = "Элементы: ";
		stats.GroupsText = "Группы: ";
		stats.ScoreText = "Очки:";
		stats.BlinkColor = new Color(1f, 1f, 0f, 1f);
		stats.BlinkPeriod = .2f;
		stats.BlinkCount = 4;
		stats.DescStringLength = 30;

		GameController game = Obj("GameController", 0f, 0f, null).AddComponent<GameController>();
		game.Timeout = .2f;
		game.interstitial_timeout = 120;
		game.videoad_timeout = 5;
		game.markettimeout = .5f;
		game.tip_timeout = 10;
		game.first_time = 1;

		ButtonController buttons = Obj("ButtonController", 0f, 0f, null).AddComponent<ButtonController>();
		buttons.GlowingPrefab = glow_prefab.GetComponent<Glow>();
		buttons.HistoryRowCount = 6;
		buttons.KKK = 10f;
		buttons.MaxRow = 6;
		buttons.TipTimeout = 0f;
		buttons.DeltaMove = .05f;

		Tutorial tutorial = Obj("Tutorial", 0f, 0f, null).AddComponent<Tutorial>();
		tutorial.GoalPrefab = goal_prefab;
		tutorial.TapGroupPrefab = tap_group_prefab;
		tutorial.TapElementPrefab = tap_element_prefab;
		tutorial.NewElementHerePrefab = new_element_prefab;

		Obj("AdMobControl", 0f, 0f, null).AddComponent<AdMobControl>();
		Obj("UnityAdsControl", 0f, 0f, null).AddComponent<UnityAdsControl>();

		Zone("PlaceZone_Full", 0f, .5f, 6f, 7f);
		Zone("PlaceZone_Screen", 0f, 0f, 5f, 10f);
		Zone("PlaceZone_1Group", 1.2f, .5f, 2.6f, 7f);
		Zone("PlaceZone_2Group", -1.2f, .5f, 2.6f, 7f);
		Zone("PlaceZone_ElementsLeft", -1.3f, .5f, 1f, 7f);
		Zone("PlaceZone_ElementsRight", 1.3f, .5f, 1f, 7f);
		Zone("PlaceZone_Away", 0f, 0f, 1f, 1f);
		Zone("PlaceZone_Bottom", 0f, -4.5f, 6f, 1f);
		Zone("PlaceZone_Episodes", 0f, .5f, 5f, 7f);
	}
}

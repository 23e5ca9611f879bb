using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the host does: its scenes, typed taps, keys and frames.
/// </summary>
static class Play {

	public static StringWriter Log;

	// A new start on empty saved values, set by seed first.
	public static void Start(Action seed = null) {
		PlayerPrefs.DeleteAll();
		if (null != seed) seed();
		PlayerPrefs.Save();
		Restart();
	}

	// A new start that reads the saved values back.
	public static void Restart() {
		Log = new StringWriter();
		Console.SetError(Log);
		Player.Start();
	}

	public static void Do(string command, params float[] n) {
		List<string> words = new List<string> { command };
		foreach (float f in n) words.Add(f.ToString(CultureInfo.InvariantCulture));
		Player.Execute(string.Join(" ", words));
	}

	public static void Tap(Component c) { Do("tap", c.transform.position.x, c.transform.position.y); }

	public static Button[] Buttons(string tag, int id) {
		List<Button> found = new List<Button>();
		foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>()) {
			if (b.CompareTag(tag) && b.id == id) found.Add(b);
		}
		found.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
		return found.ToArray();
	}

	public static Button One(string tag, int id) { return Buttons(tag, id)[0]; }

	public static void Menu(string action) {
		foreach (MenuButton b in UnityEngine.Object.FindObjectsOfType<MenuButton>()) {
			if (b.Action == action) Tap(b);
		}
	}

	public static void Bottom(int id) { Tap(One("BottomButton", id)); }

	public static void Episode(int id) {
		Menu("START");
		Tap(One("EpisodeButton", id));
	}

	// Straight to the groups of an episode that has progress, with no tutorial.
	public static void Resume(string quest, int episode, string elements) {
		Start(() => {
			PlayerPrefs.SetFloat("PROGRESS" + quest, 1);
			PlayerPrefs.SetString("ELEMENTS" + quest, elements);
			PlayerPrefs.SetInt("TUTOR", 0);
		});
		Episode(episode);
	}

	// Opens a group on each side and presses an element on each: left first, then right.
	public static void Combine(int left_group, int left, int right_group, int right) {
		Tap(One("GroupButton", left_group));
		Tap(One("GroupButton", right_group));
		Tap(Buttons("ElementButton", left)[0]);
		Button[] r = Buttons("ElementButton", right);
		Tap(r[r.Length - 1]);
	}

	public static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

	public static int Count(string what) {
		string log = Log.ToString();
		int n = 0;
		for (int i = log.IndexOf(what); i >= 0; i = log.IndexOf(what, i + 1)) n++;
		return n;
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Turns typed commands into the touches and keys a player's taps would make, runs the frames,
/// and lists what the screen shows.
/// </summary>
public static class Player {

	public const float CommandSeconds = 3f;

	public static void Start() {
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene("Loader");
		Run(CommandSeconds);
	}

	public static void Run(float seconds) {
		float frames = Mathf.Round(seconds / Time.deltaTime);
		for (int i = 0; i < frames && !Engine.quit; i++) {
			Engine.Frame();
		}
	}

	static void Touch(float x, float y, float dx, float dy, TouchPhase phase) {
		Input.SetTouch(new Vector2(x, y), new Vector2(dx, dy), phase);
		Engine.Frame();
	}

	public static void Tap(float x, float y) {
		Touch(x, y, 0f, 0f, TouchPhase.Began);
		Touch(x, y, 0f, 0f, TouchPhase.Ended);
	}

	// The finger moves in 20 steps, two thirds of a second.
	public static void Drag(float x1, float y1, float x2, float y2) {
		const int steps = 20;
		float dx = (x2 - x1) / steps, dy = (y2 - y1) / steps;
		Touch(x1, y1, 0f, 0f, TouchPhase.Began);
		for (int i = 1; i <= steps; i++) {
			Touch(x1 + dx * i, y1 + dy * i, dx, dy, TouchPhase.Moved);
		}
		Touch(x2, y2, 0f, 0f, TouchPhase.Ended);
	}

	public static void Key(KeyCode key) {
		Input.SetKey(key);
		Engine.Frame();
	}

	/// <summary>
	/// Carries out one command, then runs CommandSeconds of frames; false once the game has quit
	/// or on "quit".
	/// </summary>
	public static bool Execute(string line) {
		string[] w = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		float[] n = new float[w.Length - 1];
		for (int i = 1; i < w.Length; i++) {
			float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1]);
		}
		switch (w[0]) {
		case "tap": Tap(n[0], n[1]); break;
		case "drag": Drag(n[0], n[1], n[2], n[3]); break;
		case "key": Key(w[1] == "c" ? KeyCode.C : KeyCode.Escape); break;
		case "wait": Run(n[0]); break;
		case "pause": Engine.Pause(true); break;
		case "resume": Engine.Pause(false); break;
		case "screen": break;
		case "quit": Application.Quit(); return false;
		default: Console.Error.WriteLine("unknown command: " + line); return true;
		}
		Run(CommandSeconds);
		return !Engine.quit;
	}

	/// <summary>
	/// Each active object with a Button or MenuButton, or with an enabled non-empty TextMesh of its
	/// own: name, tag, id, shown text and position, and a menu button's shown child sprites; then
	/// each GUI box drawn in the last frame whose text is not empty.
	/// </summary>
	public static string Screen() {
		StringBuilder s = new StringBuilder();
		s.AppendFormat(CultureInfo.InvariantCulture, "== {0} t={1:0.0}s ==\n", Engine.scene, Time.time);
		foreach (GameObject g in Engine.Objects()) {
			if (!g.activeInHierarchy) continue;
			Button button = g.GetComponent<Button>();
			MenuButton menu = g.GetComponent<MenuButton>();
			string id = null != button ? button.id.ToString() : null != menu ? menu.Action : null;
			if (null == id && (!Shown(g.GetComponent<TextMesh>()) || InButton(g.transform.parent))) continue;
			List<string> texts = new List<string>();
			foreach (TextMesh t in g.GetComponentsInChildren<TextMesh>()) {
				if (Shown(t)) texts.Add(t.text.Replace("\n", "\\n"));
			}
			string icons = string.Empty;
			if (null != menu) {
				foreach (SpriteRenderer r in g.GetComponentsInChildren<SpriteRenderer>()) {
					if (r.enabled && r.gameObject != g) icons += " icon=" + r.name;
				}
			}
			s.AppendFormat("  {0} [{1}]{2} \"{3}\" {4}{5}{6}\n", g.name, g.tag, null == id ? string.Empty : " id=" + id,
				string.Join(" | ", texts), g.transform.position, g.transform.localScale.x == 0f ? " hidden" : string.Empty, icons);
		}
		foreach (string box in Engine.boxes) {
			if (!string.IsNullOrEmpty(box)) s.AppendFormat("  box \"{0}\"\n", box.Replace("\n", "\\n"));
		}
		return s.ToString();
	}

	static bool Shown(TextMesh t) {
		return null != t && t.GetComponent<Renderer>().enabled && !string.IsNullOrEmpty(t.text);
	}

	static bool InButton(Transform t) {
		for (; null != t; t = t.parent) {
			if (null != t.GetComponent<Button>() || null != t.GetComponent<MenuButton>()) return true;
		}
		return false;
	}

	public static void Main(string[] args) {
		Start();
		Console.Write(Screen());
		string line;
		while (!Engine.quit && null != (line = Console.ReadLine())) {
			if (!Execute(line)) break;
			Console.Write(Screen());
		}
		if (!Engine.quit) Application.Quit();
	}
}

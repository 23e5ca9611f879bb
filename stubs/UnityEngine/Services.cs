// Stand-in for Unity's static services: Time, Input (set by the host for one frame), Physics2D,
// PlayerPrefs (kept in PlayerPrefs.txt in the working directory), Application, Resources, Debug
// (standard error), GUI and Screen, and the Android bridge, which logs its calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Fixed at one thirtieth of a second; Unity gives the measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 30f; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27, C = 99 }

	public struct Touch {
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input {
		static Touch? touch;
		static KeyCode? key;

		// The host's input for the next frame: one touch, one key.
		public static void SetTouch(Vector2 position, Vector2 delta, TouchPhase phase) {
			Touch t = new Touch();
			t.position = position;
			t.deltaPosition = delta;
			t.phase = phase;
			touch = t;
		}

		public static void SetKey(KeyCode pressed) { key = pressed; }

		internal static void Clear() {
			touch = null;
			key = null;
		}

		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
		/// <summary>
		/// The index is ignored here: every index gives the one touch the host set.
		/// </summary>
		public static Touch GetTouch(int index) { return touch.Value; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode k) { return key == k; }
		/// <summary>
		/// Same as GetKey here, true on each frame the host sets the key, whereas Unity's
		/// GetKeyDown is true only on the frame a press begins.
		/// </summary>
		public static bool GetKeyDown(KeyCode k) { return key == k; }
	}

	public struct RaycastHit2D {
		internal Collider2D collider;

		public Transform transform { get { return collider == null ? null : collider.transform; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D {
		/// <summary>
		/// The direction is ignored and no distance applies: Engine.Raycast decides the hit from
		/// the origin alone, unlike Unity's cast along the ray.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
			RaycastHit2D hit = new RaycastHit2D();
			hit.collider = Engine.Raycast(origin);
			return hit;
		}
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt"); } }

		// Values are read from the file at first use.
		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return values;
				foreach (string line in File.ReadAllLines(FilePath)) {
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string v = Uri.UnescapeDataString(p[2]);
					if (p[1] == "int") values[p[0]] = int.Parse(v, CultureInfo.InvariantCulture);
					else if (p[1] == "float") values[p[0]] = float.Parse(v, CultureInfo.InvariantCulture);
					else values[p[0]] = v;
				}
				return values;
			}
		}

		internal static void Unload() { values = null; }

		static T Get<T>(string key, T fallback) {
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : fallback;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static void DeleteAll() { values = new Dictionary<string, object>(); }

		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values) {
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string text = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				lines.Add(kv.Key + "\t" + type + "\t" + Uri.EscapeDataString(text));
			}
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Application {
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void Quit() { Engine.Quit(); }
	}

	// Templates the host registered, text files from Resources/ beside the assemblies, and blank
	// placeholder sprites named after their path (no art ships).
	public static class Resources {
		public static T Load<T>(string path) where T : Object {
			GameObject prefab;
			if (typeof(T) == typeof(GameObject))
				return Engine.prefabs.TryGetValue(path, out prefab) ? prefab as T : null;
			if (typeof(Component).IsAssignableFrom(typeof(T)))
				return Engine.prefabs.TryGetValue(path, out prefab) ? prefab.GetComponent(typeof(T)) as T : null;
			if (typeof(T) == typeof(TextAsset)) {
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
				return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
			}
			if (typeof(T) == typeof(Sprite)) {
				Sprite sprite = new Sprite();
				sprite.name = path;
				return sprite as T;
			}
			return null;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("exception: " + exception); }
	}

	public class YieldInstruction {}

	public class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {}

	// Nothing is drawn: a box's text is kept in Engine.boxes.
	public static class GUI {
		public static void Box(Rect position, string text) { Engine.boxes.Add(text); }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 480 by 800 here; Unity reports the current screen or window size in pixels.
		/// </summary>
		public static int width { get { return 480; } }
		public static int height { get { return 800; } }
	}

	// The phone's Java side: each call is written to standard error.
	public class AndroidJavaObject {
		protected readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T GetStatic<T>(string fieldName) where T : AndroidJavaObject {
			return (T)new AndroidJavaObject(className + "." + fieldName);
		}

		public void Call(string methodName, params object[] args) {
			Debug.Log(className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {}
	}
}

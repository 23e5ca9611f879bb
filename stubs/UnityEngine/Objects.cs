// Stand-in for UnityEngine's object model: Object, GameObject, Transform and the components the
// game's scripts use. Component state that Instantiate copies is held in public fields.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// Unity's null: a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj) { Engine.Keep(obj); }
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, new Quaternion()); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Clone(original, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Component {
			T[] found = FindObjectsOfType<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Component {
			return Engine.Components<T>().ToArray();
		}
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.CompareTag(t); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
		public Renderer renderer { get { return go.renderer; } }
		public Collider2D collider2D { get { return go.collider2D; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Coroutine {}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal List<Engine.Routine> routines = new List<Engine.Routine>();

		public Coroutine StartCoroutine(string methodName) { return Engine.StartRoutine(this, methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) { return Engine.StartRoutine(this, methodName, value); }

		public void StopCoroutine(string methodName) {
			foreach (Engine.Routine r in routines)
				if (r.name == methodName) r.done = true;
		}

		public void StopAllCoroutines() {
			foreach (Engine.Routine r in routines) r.done = true;
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool template, kept;
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf = true;

		public GameObject(string name) : this(name, true) {}

		internal GameObject(string name, bool live) {
			this.name = name;
			Transform t = new Transform();
			t.go = this;
			components.Add(t);
			if (live) Engine.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public bool activeInHierarchy {
			get {
				Transform p = transform.parentTransform;
				return activeSelf && (ReferenceEquals(p, null) || p.go.activeInHierarchy);
			}
		}

		public void SetActive(bool value) {
			if (activeSelf == value) return;
			activeSelf = value;
			Engine.ActiveChanged(this, value);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		internal Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component {
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		// Self first, then the children depth first, skipping inactive objects.
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> found) where T : Component {
			if (!g.activeSelf) return;
			foreach (Component c in g.components)
				if (c is T && !c.destroyed) found.Add((T)c);
			foreach (Transform child in g.transform.children) Collect(child.go, found);
		}

		/// <summary>
		/// Compares the whole name only; Unity's GameObject.Find also accepts a slash-separated
		/// path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.Objects())
				if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		/// <summary>
		/// A tag that no object uses just gives an empty array here; Unity throws for a tag not
		/// defined in its tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject g in Engine.Objects())
				if (g.tag == tag && g.activeInHierarchy) found.Add(g);
			return found.ToArray();
		}
	}

	// Translation only: the world position is the parent's plus the local one.
	public class Transform : Component {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation;

		public Vector3 position {
			get { return ReferenceEquals(parentTransform, null) ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = ReferenceEquals(parentTransform, null) ? value : value - parentTransform.position; }
		}

		public Vector3 localEulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				if (!ReferenceEquals(parentTransform, null)) parentTransform.children.Remove(this);
				parentTransform = value;
				if (!ReferenceEquals(value, null)) value.children.Add(this);
				position = world;
			}
		}

		internal Vector3 lossyScale {
			get {
				Vector3 s = localScale;
				for (Transform p = parentTransform; !ReferenceEquals(p, null); p = p.parentTransform)
					s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
				return s;
			}
		}

		/// <summary>
		/// Adds the angles to the stored Euler angles, while Unity composes the turn as a rotation
		/// in local space; the two agree only for turns about the same single axis.
		/// </summary>
		public void Rotate(float x, float y, float z) { rotation = Quaternion.Euler(rotation.eulerAngles + new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { Rotate(euler.x, euler.y, euler.z); }

		public Transform FindChild(string name) {
			foreach (Transform child in children)
				if (child.name == name) return child;
			return null;
		}
	}

	public class Renderer : Behaviour {
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer {}

	public class TextMesh : Component {
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool OverlapPoint(Vector2 point) { return bounds.Contains2D(point); }
	}

	// Centred on its object; its size is multiplied by the scales up the parents.
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1f, 1f);

		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(size.x * s.x, size.y * s.y, 0f));
			}
		}
	}

	// Plays nothing: each clip played is written to standard error.
	public class AudioSource : Behaviour {
		public bool mute;
		public AudioClip clip;

		/// <summary>
		/// Always false here, even right after Play; Unity reports true while a clip is playing.
		/// </summary>
		public bool isPlaying { get { return false; } }

		public void Play() {
			if (!mute) Debug.Log("sound: " + (clip == null ? "none" : clip.name));
		}

		public void Stop() {}
	}

	// Screen units are world units.
	public class Camera : Behaviour {
		/// <summary>
		/// Takes the first MainCamera-tagged object that has a Camera, without checking enabled;
		/// Unity's Camera.main only returns an enabled camera.
		/// </summary>
		public static Camera main {
			get {
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera")) {
					Camera c = g.GetComponent<Camera>();
					if (c != null) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class AudioClip : Object {}

	public class Sprite : Object {}

	public class TextAsset : Object {
		readonly string content;

		public TextAsset(string text) { content = text; }

		public string text { get { return content; } }
	}
}

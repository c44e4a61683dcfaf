// Stand-in for the Unity engine: only the members that the scripts in src/ call, plus Application.Start (the host's
// scene hook and first level) and Application.RunFrame (one frame: Awake and Start, Update, Invoke and coroutines,
// physics, OnPreRender, OnGUI, then destroyed objects go and a pending level loads).
// What a player would see and hear goes to standard output, a line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

		public static void Destroy(Object o) {
			// Unity keeps a destroyed object findable until the end of the current frame. Here it
			// drops out of Find, GetComponent and its implicit bool at once, and it leaves
			// GameObject.all at the frame's end.
			o.destroyed = true;
			GameObject go = o as GameObject;
			if (go != null) {
				foreach (Component c in go.components) { c.destroyed = true; }
			}
		}

		public static void DontDestroyOnLoad(Object o) {
			Component c = o as Component;
			((GameObject)(c != null ? c.gameObject : o)).kept = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original;
			// The copy is active whatever the source's state, and rotation is ignored. Unity makes
			// an inactive copy from an inactive object; here the inactive Enemy built by Example
			// gives live copies.
			GameObject copy = new GameObject(source.name + "(Clone)", false);
			copy.tag = source.tag;
			foreach (Component c in source.components) {
				// MemberwiseClone copies fields shallowly, so a field that points into the source
				// still points there; Unity remaps such references to the copy. Awake also waits
				// for the next RunFrame, whereas Unity calls it inside Instantiate.
				Component clone = (Component)((Object)c).MemberwiseClone();
				clone.gameObject = copy;
				clone.awoken = clone.started = false;
				copy.components.Add(clone);
			}
			copy.transform.position = position;
			return copy;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true, kept;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, true) {}

		internal GameObject(string name, bool withTransform) {
			this.name = name;
			if (withTransform) { AddComponent<Transform>(); }
			all.Add(this);
		}

		public Transform transform { get { return GetComponent<Transform>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GameObject gameObject { get { return this; } }
		internal bool live { get { return active && !destroyed; } }

		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new() {
			// Awake waits for the next RunFrame, whereas Unity calls it inside AddComponent on an
			// active object.
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			T[] found = GetComponents<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponents<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) { found.Add((T)c); }
			}
			return found.ToArray();
		}

		public void SendMessage(string method) { SendMessage(method, null); }

		public void SendMessage(string method, object value) {
			if (!Call(method, value)) { Debug.Log("SendMessage " + method + " has no receiver!"); }
		}

		// Calls the method by name on every live script of this object; a coroutine is started. False when none has it.
		internal bool Call(string method, object value) {
			bool received = false;
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) {
				received |= b.Call(method, value);
			}
			return received;
		}

		public static GameObject Find(string name) {
			return all.Find(g => g.live && g.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return all.FindAll(g => g.live && g.tag == tag).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		internal bool awoken, started;

		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Coroutine wait;
		internal bool done;

		internal void Step() {
			try {
				done = !owner || !routine.MoveNext();
				wait = done ? null : routine.Current as Coroutine;
			} catch (Exception e) {
				done = true;
				Debug.Log(e);
			}
		}
	}

	public class MonoBehaviour : Component {
		internal static List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine co = new Coroutine { owner = this, routine = routine };
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void Invoke(string method, float seconds) { StartCoroutine(Delayed(method, seconds)); }

		IEnumerator Delayed(string method, float seconds) {
			for (int frames = (int)Math.Ceiling(seconds / Time.deltaTime); frames > 0; frames--) { yield return null; }
			Call(method, null);
		}

		internal bool Call(string method, object value) {
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || m.GetParameters().Length != (value == null ? 0 : 1)) { return false; }
			try {
				IEnumerator routine = m.Invoke(this, value == null ? null : new object[] { value }) as IEnumerator;
				if (routine != null) { StartCoroutine(routine); }
			} catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
			}
			return true;
		}
	}

	public class Transform : Component {
		public Vector3 position;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	// A box of this size centred on the object's position.
	public class Collider : Component {
		public Vector3 size = new Vector3(1, 1, 1);

		internal bool Holds(float x, float y) {
			Vector3 p = transform.position;
			return Math.Abs(x - p.x) <= size.x / 2 && Math.Abs(y - p.y) <= size.y / 2;
		}

		internal bool Overlaps(Collider other) {
			Vector3 d = transform.position - other.transform.position;
			return Math.Abs(d.x) < (size.x + other.size.x) / 2 && Math.Abs(d.y) < (size.y + other.size.y) / 2
				&& Math.Abs(d.z) < (size.z + other.size.z) / 2;
		}
	}

	// An orthographic camera looking along +z; orthographicSize is half the screen's height in world units.
	public class Camera : Component {
		public float orthographicSize = 5;

		public static Camera main {
			get {
				GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
				return cameras.Length > 0 ? cameras[0].GetComponent<Camera>() : null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float unit = orthographicSize / (Screen.height / 2f);
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}

		public Ray ScreenPointToRay(Vector3 p) {
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1));
		}
	}

	public class AudioClip : Object {}

	public class AudioSource : Component {
		public AudioClip clip;

		public void Play() { Debug.Log(name + ": play " + clip.name); }
		public void Stop() { Debug.Log(name + ": stop " + clip.name); }
		public void PlayOneShot(AudioClip oneShot) { Debug.Log(name + ": play " + oneShot.name); }
	}

	public class Texture : Object {}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public Vector3 normalized {
			get { float l = (float)Math.Sqrt(x * x + y * y + z * z); return l > 0 ? this * (1 / l) : zero; }
		}

		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	}

	public struct Quaternion {
		public static Quaternion identity;
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector3 position;
		public TouchPhase phase;
	}

	public static class Input {
		public static List<Touch> touches = new List<Touch>();

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class Physics {
		// The nearest collider box under a ray along +z, within distance.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) {
			hit = new RaycastHit();
			float nearest = distance;
			foreach (GameObject g in GameObject.all.FindAll(o => o.live)) {
				Collider c = g.GetComponent<Collider>();
				if (c == null || !c.Holds(ray.origin.x, ray.origin.y)) { continue; }
				float along = Math.Max(0, g.transform.position.z - c.size.z / 2 - ray.origin.z);
				if (along <= nearest) {
					nearest = along;
					hit.transform = g.transform;
				}
			}
			return hit.transform != null;
		}
	}

	public static class Random {
		// A fixed seed, so that a typed game can be played again the same way.
		static System.Random random = new System.Random(1);

		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Mathf {
		public static float Clamp01(float value) { return Math.Max(0f, Math.Min(1f, value)); }
	}

	public static class Time {
		/// <summary>
		/// Fixed for every frame, unlike Unity's measured frame time, so a frame count stands for a
		/// fixed time: 30 frames are one second.
		/// </summary>
		public static float deltaTime = 1f / 30f;
	}

	public static class Screen {
		public static int width = 640, height = 1136;
	}

	public static class GUI {
		public static Color color;

		public static void DrawTexture(Rect position, Texture image) {}
	}

	public static class Debug {
		public static bool isDebugBuild = false;

		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application {
		static string path, pendingLevel;
		static Action<string> buildScene;
		static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

		public static string persistentDataPath {
			get {
				if (path == null) {
					persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bug-catch");
				}
				return path;
			}
			// Settable, unlike Unity's read-only property, and setting it creates the folder.
			set { path = value; Directory.CreateDirectory(path); }
		}

		public static void LoadLevel(string name) { pendingLevel = name; }

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		// The host's start: every object and script goes, buildScene makes a level's objects, and the first level loads.
		public static void Start(Action<string> sceneBuilder, string level) {
			foreach (GameObject g in GameObject.all) { g.kept = false; }
			MonoBehaviour.coroutines.Clear();
			buildScene = sceneBuilder;
			pendingLevel = level;
			EndFrame();
		}

		public static void RunFrame() {
			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour b in scripts.FindAll(s => !s.awoken)) { b.awoken = true; b.Call("Awake", null); }
			foreach (MonoBehaviour b in scripts.FindAll(s => !s.started && s)) { b.started = true; b.Call("Start", null); }
			foreach (MonoBehaviour b in Scripts()) {
				if (b.started) { b.Call("Update", null); }
			}
			// Newest first, so that a coroutine waiting on a nested one that ends goes on in the same frame.
			Coroutine[] running = MonoBehaviour.coroutines.ToArray();
			for (int i = running.Length - 1; i >= 0; i--) {
				if (!running[i].done && (running[i].wait == null || running[i].wait.done)) { running[i].Step(); }
			}
			MonoBehaviour.coroutines.RemoveAll(co => co.done);
			// Movement and OnTriggerEnter come after Update and coroutines, whereas Unity runs its
			// physics step and trigger calls before Update.
			Physics();
			foreach (MonoBehaviour b in Scripts()) {
				if (b.GetComponent<Camera>() != null) { b.Call("OnPreRender", null); }
			}
			foreach (MonoBehaviour b in Scripts()) { b.Call("OnGUI", null); }
			EndFrame();
			Input.touches.Clear();
		}

		static List<MonoBehaviour> Scripts() {
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (GameObject g in GameObject.all.FindAll(o => o.live)) { scripts.AddRange(g.GetComponents<MonoBehaviour>()); }
			return scripts;
		}

		static void Physics() {
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject g in GameObject.all.FindAll(o => o.live)) {
				Rigidbody body = g.rigidbody;
				if (body != null) { g.transform.position = g.transform.position + body.velocity * Time.deltaTime; }
				colliders.AddRange(g.GetComponents<Collider>());
			}
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					// Any two overlapping colliders count, with neither a Rigidbody nor a trigger
					// flag, both of which Unity requires. A pair already touching in the last
					// frame fires nothing new, and no exit call exists.
					if (colliders[i].Overlaps(colliders[j])) { now.Add(new KeyValuePair<Collider, Collider>(colliders[i], colliders[j])); }
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in now) {
				if (contacts.Contains(pair)) { continue; }
				if (pair.Key.gameObject.live) { pair.Key.gameObject.Call("OnTriggerEnter", pair.Value); }
				if (pair.Value.gameObject.live) { pair.Value.gameObject.Call("OnTriggerEnter", pair.Key); }
			}
			contacts = now;
		}

		static void EndFrame() {
			string level = pendingLevel;
			pendingLevel = null;
			if (level != null) {
				foreach (GameObject g in GameObject.all) {
					if (!g.kept) { Object.Destroy(g); }
				}
			}
			GameObject.all.RemoveAll(g => g.destroyed);
			if (level != null) {
				Debug.Log("LoadLevel " + level);
				buildScene(level);
			}
		}
	}

	public static class PlayerPrefs {
		static string loadedFrom;
		static Dictionary<string, int> prefs;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Prefs() {
			if (loadedFrom != Application.persistentDataPath) {
				loadedFrom = Application.persistentDataPath;
				prefs = new Dictionary<string, int>();
				if (File.Exists(file)) {
					foreach (string line in File.ReadAllLines(file)) {
						string[] pair = line.Split('\t');
						prefs[pair[0]] = int.Parse(pair[1]);
					}
				}
			}
			return prefs;
		}

		public static int GetInt(string key, int defaultValue) {
			int value;
			return Prefs().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { Prefs()[key] = value; }

		/// <summary>
		/// Only this writes the file, one tab-separated key and int per line; Unity also saves on
		/// quit.
		/// </summary>
		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Prefs()) { lines.Add(pair.Key + "\t" + pair.Value); }
			File.WriteAllLines(file, lines.ToArray());
		}
	}

	public class WWWForm {
		StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value) {
			fields.Append((fields.Length > 0 ? "&" : "") + WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }

		public Hashtable headers {
			get { Hashtable h = new Hashtable(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; }
		}
	}

	// A real HTTP POST, done in the constructor: text, or error on any failure.
	public class WWW {
		public string text, error;

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {}

		public WWW(string url, byte[] postData, Hashtable headers) {
			// The request completes inside the constructor and blocks the frame, whereas Unity's
			// WWW runs it in the background and fills text or error later. A failure leaves text
			// null.
			try {
				using (WebClient client = new WebClient()) {
					client.Proxy = null;
					foreach (DictionaryEntry h in headers) { client.Headers[(string)h.Key] = (string)h.Value; }
					text = Encoding.UTF8.GetString(client.UploadData(url, "POST", postData));
				}
			} catch (Exception e) {
				WebException web = e as WebException;
				HttpWebResponse response = web != null ? web.Response as HttpWebResponse : null;
				error = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
			}
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		string shown;

		public string text {
			get { return shown; }
			set {
				if (value != shown) { Debug.Log(name + ": " + value); }
				shown = value;
			}
		}
	}
}

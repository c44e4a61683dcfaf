// The host's part (scenes are not written: this builds each level's objects), and the start:
//	mono bin/Debug/net48/Game.exe SERVER_URL
// then typed commands on standard input: frames N | touch X Y PHASE | click OBJECT METHOD [ARG]
using System;
using System.Text;
using UnityEngine;
using Beltelio.Lobi.SDK;

public static class Example {

	static string serverUrl;

	static void Main(string[] args) {
		// UTF-8 without a byte-order mark, so that non-ASCII text the game logs, such as the
		// Japanese result lines, prints intact and the output starts with no preamble bytes.
		Console.OutputEncoding = new UTF8Encoding(false);
		// The server URL is the one required argument; starting with none throws before any frame
		// runs.
		Setup(args[0]);
		string line;
		while ((line = Console.ReadLine()) != null) {
			Command(line);
		}
	}

	// All the set-up before the first frame: the scene hook, and Start loaded.
	public static void Setup(string server) {
		// Must be set before Application.Start, because Start builds the first level at once, and
		// BuildScene reads this there for the requestClass.
		serverUrl = server;
		Application.Start(BuildScene, "Start");
	}

	public static void Command(string line) {
		// Runs of spaces give no empty words, so a blank or all-space line does nothing.
		string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { return; }
		switch (words[0]) {
		case "frames":
			// Runs N frames one after another; a zero or negative N runs none.
			for (int i = int.Parse(words[1]); i > 0; i--) { Application.RunFrame(); }
			break;
		case "touch":
			// Only one frame sees the touch, because RunFrame clears Input.touches at its end.
			// PHASE must be a TouchPhase name such as Began or Moved.
			Input.touches.Add(new Touch {
				position = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0),
				phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), words[3])
			});
			Application.RunFrame();
			break;
		case "click":
			GameObject target = GameObject.Find(words[1]);
			if (target == null) { Console.WriteLine("no object " + words[1]); break; }
			// Words after the method are joined with single spaces into one string argument, so
			// "click Setup SetTwitterName Ann Lee" sends "Ann Lee". With no extra words, null is
			// sent, and only a method without parameters matches.
			target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words, 3, words.Length - 3) : null);
			break;
		default:
			Console.WriteLine("commands: frames N | touch X Y PHASE | click OBJECT METHOD [ARG]");
			break;
		}
	}

	/// <summary>
	/// Application calls this at each level load, after every object that is not kept has been
	/// destroyed; a level not listed here builds nothing.
	/// </summary>
	static void BuildScene(string level) {
		switch (level) {
		case "Start":
			GameObject setup = new GameObject("Setup");
			setup.AddComponent<requestClass>().dataServer = serverUrl;
			setup.AddComponent<StartUp>();
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("GoogleAnalytics").AddComponent<GoogleAnalytics>());
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("GameFeat").AddComponent<GameFeat>());
			break;
		case "Title":
			Loader();
			Sounds("TitleSoundManager", "title bgm", "button").AddComponent<TitleSoundManager>();
			break;
		case "Stage":
			// The MainCamera tag lets Camera.main find it, and the zero size gives it no collider.
			GameObject camera = Box("Main Camera", "MainCamera", new Vector3(0, 0, -10), Vector3.zero);
			camera.AddComponent<Camera>();
			camera.AddComponent<LobiRecCamera>();
			new GameObject("Flash");
			new GameObject("ExplainPanel");
			new GameObject("ExplainWindow");
			// Because it is built inactive, the Enemy is skipped by Find, by tag searches, by
			// frames and by physics; it is reached only through StageManager.enemy.
			GameObject enemy = Box("Enemy", "Enemy", new Vector3(0, 10, -0.75f), new Vector3(0.5f, 0.5f, 1));
			enemy.AddComponent<Rigidbody>();
			enemy.AddComponent<Enemy>();
			enemy.SetActive(false);
			new GameObject("StageManager").AddComponent<StageManager>().enemy = enemy;
			Sounds("StageSoundManager", "score", "death", "stage bgm").AddComponent<StageSoundManager>();
			Loader();
			Box("Player", "Player", new Vector3(0, -4.3f, 0), new Vector3(1, 1, 2)).AddComponent<TouchDragMove>();
			Box("Bottom", "Bottom", new Vector3(0, -6.5f, 0), new Vector3(1000, 2, 10));
			Label("Score").AddComponent<Score>();
			break;
		case "Result":
			new GameObject("ResultManager").AddComponent<ResultManager>();
			Label("ResultScore").AddComponent<ResultScore>();
			Label("ResultTotalScore").AddComponent<ResultTotalScore>();
			Sounds("ResultSoundManager", "result bgm", "button").AddComponent<ResultSoundManager>();
			Loader();
			break;
		}
	}

	// A tagged object at a place, with a collider box of that size (none for a zero size).
	static GameObject Box(string name, string tag, Vector3 position, Vector3 size) {
		GameObject box = new GameObject(name);
		box.tag = tag;
		box.transform.position = position;
		// Only x is checked, so a size of (0, 5, 5) still gives no collider.
		if (size.x > 0) { box.AddComponent<Collider>().size = size; }
		return box;
	}

	static GameObject Sounds(string name, params string[] clips) {
		GameObject manager = new GameObject(name);
		foreach (string clip in clips) {
			// Adds one AudioSource per clip name, in the order given.
			manager.AddComponent<AudioSource>().clip = new AudioClip { name = clip };
		}
		return manager;
	}

	static GameObject Label(string name) {
		GameObject label = new GameObject(name);
		label.AddComponent<UnityEngine.UI.Text>();
		return label;
	}

	static void Loader() {
		GameObject loader = new GameObject("SceneLoadManager");
		loader.AddComponent<FadeController>().blackTexture = new Texture2D(1, 1);
		loader.AddComponent<SceneLoadManager>();
	}
}

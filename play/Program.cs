// The start: boots the game at Init, runs it to Title, then plays the commands read from
// standard input, one a line, printing what the game logs and what `show` asks:
//   tap NAME [N]        press and release the Nth (from 0) active tk2dUIItem named NAME
//   swipe X Y DIR       swipe the painter on board cell X,Y 100 pixels left/right/up/down
//   key KEY             a KeyCode for one frame (also 0-9 and `)
//   click X Y [right]   a mouse click at screen pixel X,Y (Editor cell x,y: 512+50(x-4), 384+50(y-6))
//   button LABEL        press the GUI button LABEL      field N TEXT   type TEXT into GUI field N
//   push KEY VALUE      a push notification arrives     open SCENE [WORLD LEVEL]   load a scene
//   wait SECONDS        show [NAME]                     quit (or end of input)
// Every command is followed by Game.CommandWait seconds of frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program {
	public static void Main() {
		Game.Boot();
		string line;
		while (!Game.Quit && (line = Console.ReadLine()) != null) {
			Game.Execute(line);
		}
	}
}

/// <summary>
/// The player's side of the game, callable in-process: boot once, then send commands.
/// Every line (game log and command output) goes to Output as it comes and is also
/// returned by the command that produced it.
/// </summary>
public static class Game {
	/// <summary>Where lines go as they come (null: nowhere).</summary>
	public static Action<string> Output = Console.WriteLine;
	/// <summary>Seconds of frames run after each command.</summary>
	public static float CommandWait = 2f;

	/// <summary>Set by the quit command.</summary>
	public static bool Quit;

	static bool booted;
	static readonly StringBuilder captured = new StringBuilder();

	static void Say(string line) {
		captured.AppendLine(line);
		if (Output != null) Output(line);
	}

	static int depth;

	/// <summary>Runs body and returns the lines said meanwhile (commands may call commands).</summary>
	static string Capture(Action body) {
		if (depth == 0) captured.Clear();
		int mark = captured.Length;
		depth++;
		try { body(); }
		finally { depth--; }
		return captured.ToString(mark, captured.Length - mark);
	}

	/// <summary>
	/// Registers the scenes, sets the data folder, builds the prefabs, loads Init and runs until
	/// Title is up. Once per process (the sound manager boots only once); later calls do nothing.
	/// </summary>
	public static string Boot() {
		return Capture(() => {
			if (booted) return;
			booted = true;
			string data = Environment.GetEnvironmentVariable("PAINT_DATA");
			if (string.IsNullOrEmpty(data)) {
				data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Paint");
			}
			Directory.CreateDirectory(data);
			Application.persistentDataPath = data;
			Scenes.LevelEditor = Environment.GetEnvironmentVariable("PAINT_EDITOR") == "1";
			Host.OnLog = Say;
			Scenes.Register();
			Prefabs.Build();
			Application.LoadLevel("Init");
			for (int i = 0; i < 60 * 30 && Application.loadedLevelName != "Title"; i++) Host.Frame();
			Host.Run(1f);
			Say(Application.loadedLevelName == "Title" ? "Title reached" : "Title not reached, in " + Application.loadedLevelName);
		});
	}

	/// <summary>Runs one command line (the commands listed at the top of this file).</summary>
	public static string Execute(string line) {
		return Capture(() => {
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return;
			Say("> " + line.Trim());
			string rest = line.Trim().Substring(w[0].Length).Trim();
			try {
				switch (w[0]) {
					case "tap":
						if (w.Length < 2) throw new FormatException();
						int n;
						if (w.Length > 2 && int.TryParse(w[w.Length - 1], out n)) Tap(rest.Substring(0, rest.LastIndexOf(' ')).Trim(), n);
						else Tap(rest);
						break;
					case "swipe": Swipe(int.Parse(w[1]), int.Parse(w[2]), w[3]); break;
					case "key": Key(rest); break;
					case "click": Click(F(w[1]), F(w[2]), w.Length > 3 && w[3] == "right"); break;
					case "button": Button(rest); break;
					case "field": Field(int.Parse(w[1]), rest.Substring(w[1].Length).Trim()); break;
					case "push": Push(w[1], rest.Substring(w[1].Length).Trim()); break;
					case "open":
						if (w.Length > 3) Open(w[1], int.Parse(w[2]), int.Parse(w[3]));
						else Open(w[1]);
						break;
					case "wait": Wait(F(w[1])); break;
					case "show": Show(w.Length > 1 ? rest : null); break;
					case "quit": Quit = true; break;
					default: Say("unknown command: " + w[0]); break;
				}
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
				Say("bad command: " + line.Trim());
			}
		});
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Runs the game for that many seconds.</summary>
	public static string Wait(float seconds) {
		return Capture(() => {
			Host.Run(seconds);
		});
	}

	/// <summary>
	/// True while the Game scene's full-screen BlockInput object is up: it would catch any touch
	/// meant for a board piece.
	/// </summary>
	public static bool InputBlocked {
		get {
			LevelManager lm = LevelManager.instance;
			return lm != null && lm.BlockInput != null && lm.BlockInput.activeInHierarchy;
		}
	}

	static bool UIOff {
		get { return tk2dUIManager.Instance != null && !tk2dUIManager.Instance.InputEnabled; }
	}

	/// <summary>Press and release the Nth (from 0) active tk2dUIItem named name.</summary>
	public static string Tap(string name, int n = 0) {
		return Capture(() => {
			List<tk2dUIItem> items = Host.Objects.Where(o => o.activeInHierarchy && o.name == name)
				.Select(o => o.GetComponent<tk2dUIItem>()).Where(i => i != null).ToList();
			if (n >= items.Count) {
				Say("no active item " + name + (n > 0 ? " #" + n : ""));
				return;
			}
			tk2dUIItem item = items[n];
			bool piece = item.GetComponent<Painter>() != null || item.GetComponent<Blocker>() != null;
			if (piece && InputBlocked) {
				Say("refused: input is blocked (BlockInput is up)");
				return;
			}
			if (UIOff) Say("(UI input is off: the tap does nothing)");
			item.Press();
			Host.Frame();
			item.Release(true);
			Host.Run(CommandWait);
		});
	}

	/// <summary>
	/// Press the painter on board cell x,y, move the pointer 100 pixels in dir (left, right, up,
	/// down) and release.
	/// </summary>
	public static string Swipe(int x, int y, string dir) {
		return Capture(() => {
			Painter p = Host.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Painter>())
				.FirstOrDefault(c => c != null && c.x == x && c.y == y);
			Vector3 step;
			switch (dir.ToLowerInvariant()) {
				case "left": step = new Vector3(-10, 0, 0); break;
				case "right": step = new Vector3(10, 0, 0); break;
				case "up": step = new Vector3(0, 10, 0); break;
				case "down": step = new Vector3(0, -10, 0); break;
				default: Say("bad direction: " + dir); return;
			}
			if (p == null) {
				Say("no painter at " + x + "," + y);
				return;
			}
			if (InputBlocked) {
				Say("refused: input is blocked (BlockInput is up)");
				return;
			}
			if (UIOff) Say("(UI input is off: the swipe does nothing)");
			tk2dUIItem item = p.GetComponent<tk2dUIItem>();
			Camera cam = Camera.main;
			Vector3 at = cam != null ? cam.WorldToScreenPoint(p.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			Host.MousePosition = new Vector3(at.x, at.y, 0);
			item.Press();
			Host.Frame();
			for (int i = 0; i < 10; i++) {
				Host.MousePosition += step;
				Host.Frame();
			}
			item.Release(false);
			Host.Run(CommandWait);
		});
	}

	/// <summary>Press a key for one frame: a KeyCode name, a digit (Alpha0-9) or ` (BackQuote).</summary>
	public static string Key(string key) {
		return Capture(() => {
			KeyCode code;
			if (key.Length == 1 && char.IsDigit(key[0])) code = (KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + key);
			else if (key == "`") code = KeyCode.BackQuote;
			else code = (KeyCode)Enum.Parse(typeof(KeyCode), key, true);
			Host.Key(code);
			Host.Run(CommandWait);
		});
	}

	/// <summary>A mouse click (left, or right) at screen pixel x,y.</summary>
	public static string Click(float x, float y, bool right = false) {
		return Capture(() => {
			int button = right ? 1 : 0;
			Host.MousePosition = new Vector3(x, y, 0);
			Host.MouseDown(button);
			Host.Frame();
			Host.MouseUp(button);
			Host.Run(CommandWait);
		});
	}

	/// <summary>The screen pixel of board cell x,y in the Editor (9 x 13 board, 50 pixels a cell).</summary>
	public static Vector3 EditorCellPixel(int x, int y) {
		return new Vector3(Screen.width / 2f + (x - 4) * Scenes.PixelsPerUnit, Screen.height / 2f + (y - 6) * Scenes.PixelsPerUnit, 0);
	}

	/// <summary>Press the on-screen GUI button with that label (it must have been drawn last frame).</summary>
	public static string Button(string label) {
		return Capture(() => {
			if (!Host.GuiButtons.Contains(label)) {
				Say("no GUI button \"" + label + "\"");
				return;
			}
			Host.PressButton(label);
			Host.Run(CommandWait);
		});
	}

	/// <summary>Type text into GUI text field n (0-based, in drawing order).</summary>
	public static string Field(int n, string text) {
		return Capture(() => {
			Host.Type(n, text);
			Host.Run(CommandWait);
		});
	}

	/// <summary>A push notification arrives with {key: value}, the app not active.</summary>
	public static string Push(string key, string value) {
		return Capture(() => {
			OneSignal.Deliver("push", new Dictionary<string, object> { { key, value } }, false);
			Host.Run(CommandWait);
		});
	}

	/// <summary>
	/// Sets the world and level (when given) and loads the scene as the level select would,
	/// then runs until the level is in and its intro has played.
	/// </summary>
	public static string Open(string scene, int world = -1, int level = -1) {
		return Capture(() => {
			if (!Host.Scenes.ContainsKey(scene)) {
				Say("no scene " + scene);
				return;
			}
			if (world >= 0) MainController.worldIndex = world;
			if (level >= 0) MainController.levelIndex = level;
			int loads = Scenes.Loads;
			MainController.instance.StartLoad(scene);
			for (int i = 0; i < 60 * 5 && Scenes.Loads == loads; i++) Host.Frame();
			Host.Run(3f);
		});
	}

	/// <summary>
	/// Without a name: the scene, each active text, the GUI drawn last frame and, in a level, its
	/// stored stats. With a name: every active object under it with local position, colour and
	/// sprite.
	/// </summary>
	public static string Show(string name = null) {
		return Capture(() => {
			if (string.IsNullOrEmpty(name)) {
				Say("scene: " + Application.loadedLevelName);
				foreach (GameObject go in Host.Objects.Where(o => o.activeInHierarchy)) {
					tk2dTextMesh t = go.GetComponent<tk2dTextMesh>();
					if (t != null) Say("text " + PathOf(go.transform) + ": \"" + t.text + "\"");
				}
				foreach (string s in Host.GuiLabels) Say("gui label: " + s);
				foreach (string s in Host.GuiButtons) Say("gui button: " + s);
				foreach (string s in Host.GuiFields) Say("gui field: " + s);
				LevelManager lm = LevelManager.instance;
				if (lm != null && string.IsNullOrEmpty(lm.filePath)) {
					string key = "Level-" + MainController.worldIndex + "-" + MainController.levelIndex.ToString("00");
					string entry = SaveManager.LevelStats.Value.Split(';').FirstOrDefault(e => e.StartsWith(key + ":"));
					Say("saved stats: " + (entry ?? "none for " + key));
				}
				return;
			}
			List<GameObject> roots = Host.Objects.Where(o => o.activeInHierarchy && o.name == name).ToList();
			if (roots.Count == 0) Say("no active object " + name);
			foreach (GameObject go in roots) Describe(go.transform, 0);
		});
	}

	static string PathOf(Transform t) {
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static void Describe(Transform t, int depth) {
		if (!t.gameObject.activeInHierarchy) return;
		Vector3 p = t.localPosition;
		StringBuilder s = new StringBuilder(new string(' ', depth * 2) + t.name);
		s.Append(string.Format(CultureInfo.InvariantCulture, " pos=({0:0.##}, {1:0.##}, {2:0.##})", p.x + 0f, p.y + 0f, p.z + 0f));
		Color? c = null;
		Renderer r = t.GetComponent<Renderer>();
		tk2dSprite sp = t.GetComponent<tk2dSprite>();
		tk2dTextMesh tx = t.GetComponent<tk2dTextMesh>();
		tk2dSlicedSprite sl = t.GetComponent<tk2dSlicedSprite>();
		if (sp != null) c = sp.color;
		else if (tx != null) c = tx.color;
		else if (sl != null) c = sl.color;
		else if (r != null) c = r.material.color;
		if (c != null) s.Append(" colour=" + ColourName(c.Value));
		if (sp != null && !string.IsNullOrEmpty(sp.spriteName)) s.Append(" sprite=" + sp.spriteName);
		if (tx != null) s.Append(" text=\"" + tx.text + "\"");
		Say(s.ToString());
		foreach (Transform child in t) Describe(child, depth + 1);
	}

	/// <summary>The game's colour name when it is one of the game's colours, else r,g,b,a.</summary>
	static string ColourName(Color c) {
		for (int i = 0; i < LevelManager.GameColors.Length; i++) {
			if (LevelManager.GameColors[i] == c) return LevelManager.GameColorsString[i];
		}
		return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);
	}
}

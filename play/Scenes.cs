// The scenes and prefabs that Unity's editor would hold, built in code: only the objects,
// names and Inspector fields the scripts look up.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Every scene here is a builder method that Register files under its scene name; each builder
/// creates only the objects the scripts look up, and Prefabs.Build must already have run before
/// Title, Game or Editor is built, because they read Prefabs fields.
/// </summary>
public static class Scenes {
	// Board cameras look straight down: 1 board unit = 50 pixels, board centre at the screen centre.
	public const float PixelsPerUnit = 50f;

	/// <summary>
	/// TitleUIManager.LevelEditor, read when Title is built: true (the editor build, env
	/// PAINT_EDITOR=1) shows the editor button and hides mute/unmute.
	/// </summary>
	public static bool LevelEditor;

	/// <summary>How many scenes have loaded so far.</summary>
	public static int Loads;

	/// <summary>
	/// Only these six names can be loaded, since Game.Open checks Host.Scenes for the name. Levels
	/// and Achievements have empty builders, so loading them still counts in Loads but leaves only
	/// the objects kept across loads.
	/// </summary>
	public static void Register() {
		Add("Init", Init);
		Add("Title", Title);
		Add("Game", GameScene);
		Add("Editor", EditorScene);
		Add("Levels", () => { });
		Add("Achievements", () => { });
	}

	static void Add(string name, Action build) {
		// Loads goes up before build runs, so Game.Open, which waits for Loads to change, sees the
		// load as soon as the builder starts. Adding a name twice replaces the earlier builder.
		Host.Scenes[name] = () => { Loads++; build(); };
	}

	// ---- helpers ----

	public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) {
		// The parent is set before the local values, so x, y and z are relative to it; with a null
		// parent the object sits at the scene root and they are world coordinates.
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	static GameObject Solid(string name, Transform parent, float x = 0, float y = 0, float z = 0) {
		GameObject go = Make(name, parent, x, y, z);
		go.AddComponent<Renderer>();
		return go;
	}

	static tk2dSprite Sprite(string name, Transform parent, float x = 0, float y = 0) {
		return Make(name, parent, x, y).AddComponent<tk2dSprite>();
	}

	static tk2dTextMesh Text(string name, Transform parent, float x = 0, float y = 0, string text = "") {
		tk2dTextMesh t = Make(name, parent, x, y).AddComponent<tk2dTextMesh>();
		t.text = text;
		return t;
	}

	static tk2dUIItem Button(string name, Transform parent, float x = 0, float y = 0) {
		return Make(name, parent, x, y).AddComponent<tk2dUIItem>();
	}

	/// <summary>An end-screen button: the item with Up and Down sprites.</summary>
	static tk2dUIItem EndButton(string name, Transform screen, float x) {
		// End buttons all sit at y = -200 on their screen; only x tells them apart.
		tk2dUIItem b = Button(name, screen, x, -200);
		Sprite("Up", b.transform);
		Sprite("Down", b.transform);
		return b;
	}

	static void UIManager() {
		Make("tk2dUIManager").AddComponent<tk2dUIManager>();
	}

	static Camera BoardCamera() {
		// The camera stands 20 units above the board and is turned 90 degrees about X, so it looks
		// down onto the X-Z plane. The tag lets Camera.main find it, which Game.Swipe uses to turn
		// a painter's position into a screen pixel.
		GameObject go = Make("Main Camera", null, 0, 20, 0);
		go.tag = "MainCamera";
		go.transform.localRotation = Quaternion.Euler(90, 0, 0);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		// Half the screen height in board units: for a 768-pixel screen, 768 * 0.5 / 50 = 7.68
		// units, so one unit spans 50 pixels, as Game.EditorCellPixel assumes.
		cam.orthographicSize = Screen.height * 0.5f / PixelsPerUnit;
		return cam;
	}

	// ---- scenes ----

	static void Init() {
		// Fade starts fully clear, so MainController's first fade begins from alpha 0. All four
		// managers share this one object, which DontDestroyOnLoad keeps through every later scene
		// load.
		GameObject go = Make("Init");
		MainController mc = go.AddComponent<MainController>();
		mc.Fade = Sprite("Fade", go.transform);
		mc.Fade.color = new Color(0, 0, 0, 0);
		go.AddComponent<SaveManager>();
		go.AddComponent<SoundManager>();
		go.AddComponent<AchievementManager>();
		Object.DontDestroyOnLoad(go);
	}

	static void Title() {
		UIManager();
		TitleUIManager ui = Make("TitleUIManager").AddComponent<TitleUIManager>();
		// The flag is copied on each Title build, so changing Scenes.LevelEditor affects the next
		// Title load.
		ui.LevelEditor = LevelEditor;
		ui.NormalUI = Make("NormalUI", ui.transform);
		ui.MoreAppsUI = Make("MoreAppsUI", ui.transform);
		string[] names = { "PlayBtn", "SettingsBtn", "TrophyBtn", "MoreAppsBtn", "MuteBtn", "UnmuteBtn" };
		// Button i sits at y = -100 * i, so MuteBtn, index 4, is at -400. SettingsBtn, MuteBtn and
		// UnmuteBtn below pick items by index, so reordering names breaks them.
		ui.items = names.Select((n, i) => Button(n, ui.MoreAppsUI.transform, 0, -100 * i)).ToArray();
		ui.SettingsBtn = new[] { ui.items[1].gameObject };
		ui.MuteBtn = new[] { ui.items[4].gameObject };
		ui.UnmuteBtn = new[] { ui.items[5].gameObject };
		ui.Tooltip = Text("Tooltip", ui.transform, 0, -340);
		TooltipManager tips = Make("Tooltips", null, 0, -340).AddComponent<TooltipManager>();
		tips.TextPrefab = Prefabs.TooltipText;
		tips.Boundary = Make("Boundary", tips.transform, -1100).transform;
		Make("MoreApps").AddComponent<CuriousMoreApps_Init>();
		// GameCenterBtn is made after items is filled, so it is not among ui.items.
		Button("GameCenterBtn", ui.MoreAppsUI.transform, 400).gameObject.AddComponent<DeactivateIfNotGamecenter>();
	}

	static void GameScene() {
		UIManager();
		Camera board = BoardCamera();
		GameObject uiCam = Make("UICamera");
		Camera ui = uiCam.AddComponent<Camera>();
		ui.orthographic = true;
		// With half the screen height as its size, one UI unit is one pixel, and tk2dCamera's
		// native resolution is set to the same screen size.
		ui.orthographicSize = Screen.height * 0.5f;
		tk2dCamera tk = uiCam.AddComponent<tk2dCamera>();
		tk.nativeResolutionWidth = Screen.width;
		tk.nativeResolutionHeight = Screen.height;
		// The anchor sits at the top edge, so UI placed under it uses negative y to go down: for a
		// 768-pixel screen it is at y = 384.
		Transform top = Make("Anchor (UpperCenter)", uiCam.transform, 0, Screen.height * 0.5f).transform;

		// The level and its UI.
		LevelManager lm = Make("LevelManager").AddComponent<LevelManager>();
		Transform level = Make("Level", lm.transform).transform;
		Make("Container", lm.transform);
		lm.Grid = Prefabs.Grid; lm.Painter = Prefabs.Painter;
		lm.BlockerDown = Prefabs.BlockerDown; lm.BlockerUp = Prefabs.BlockerUp;
		lm.Raiser = Prefabs.Raiser; lm.Seesaw = Prefabs.Seesaw;
		lm.Exit = Prefabs.Exit; lm.Tarpit = Prefabs.Tarpit; lm.Teleporter = Prefabs.Teleporter;
		lm.Rebound = Prefabs.Rebound; lm.PaintGrate = Prefabs.PaintGrate; lm.OneWay = Prefabs.OneWay;
		lm.ExplodeParticle = Prefabs.ExplodeParticle; lm.MixParticle = Prefabs.MixParticle;
		lm.UICamera = ui;
		lm.UISquare = Prefabs.UISquare;
		lm.UIContainer = Make("UIContainer", top).transform;
		// BlockInput starts inactive and is the same object TutorialManager gets;
		// Game.InputBlocked reads whether it is active.
		lm.BlockInput = Make("BlockInput");
		lm.BlockInput.SetActive(false);
		lm.MovesText = Text("MovesText", top, -60, -40);
		lm.MovesTrophy = Sprite("MovesTrophy", top, 0, -40);
		lm.MovesTrophy.gameObject.AddComponent<Renderer>();
		lm.MovesTrophy.gameObject.AddComponent<TrophyAlign>().AlignTarget = lm.MovesText.transform;

		GameObject win = lm.WinScreen = Make("WinScreen");
		GameObject meh = lm.MEHScreen = Make("MEHScreen");
		GameObject lose = lm.LoseScreen = Make("LoseScreen");
		// Each end screen gets the same three children and starts hidden.
		foreach (GameObject s in new[] { win, meh, lose }) {
			Sprite("Title", s.transform, 0, 200);
			Text("LevelText", s.transform, 0, 100);
			Text("MoveText", s.transform, 0, 0);
			s.SetActive(false);
		}
		Sprite("Trophy", win.transform, 0, 50);
		// Both lose-screen extras start hidden inside the hidden lose screen.
		Make("MobiusTitle", lose.transform, 0, 200).AddComponent<tk2dSprite>().gameObject.SetActive(false);
		Make("MobiusIcon", lose.transform, 0, 50).AddComponent<tk2dSprite>().gameObject.SetActive(false);
		var endButtons = new System.Collections.Generic.List<tk2dUIItem>();
		// Win and MEH screens reuse the same button names; because Game.Tap counts only active
		// objects, the hidden screen's buttons do not shift the index N.
		foreach (GameObject s in new[] { win, meh }) {
			endButtons.Add(EndButton("NextEndBtn", s.transform, 150));
			endButtons.Add(EndButton("RestartEndBtn", s.transform, 0));
			endButtons.Add(EndButton("MenuEndBtn", s.transform, -150));
			tk2dUIItem preview = EndButton("PreviewEndBtn", s.transform, 0);
			preview.gameObject.SetActive(false);
			endButtons.Add(preview);
		}
		// The lose screen has only Restart and Menu, at x = 75 and -75.
		endButtons.Add(EndButton("RestartEndBtn", lose.transform, 75));
		endButtons.Add(EndButton("MenuEndBtn", lose.transform, -75));

		// In-game buttons: the hint tab is also the world-coloured sprite that slides in.
		GameUIManager gui = Make("GameUIManager").AddComponent<GameUIManager>();
		tk2dUIItem hint = Button("HintBtn", top, 0, -120);
		gui.hintColor = hint.gameObject.AddComponent<tk2dSprite>();
		// Hint, Quit and Restart come first, then the ten end buttons in the order made: four for
		// win, four for MEH, two for lose.
		gui.items = new[] { hint, Button("QuitBtn", top, -450, -40), Button("RestartBtn", top, 450, -40) }
			.Concat(endButtons).ToArray();
		gui.leveltext = Text("leveltext", top, -350, -40);

		LevelTransition lt = Make("LevelTransition").AddComponent<LevelTransition>();
		lt.Level = level;
		// Both transition pieces hang 5 units above the LevelTransition object and start hidden.
		lt.Transition = Solid("Transition", lt.transform, 0, 5, 0).transform;
		lt.Transition.gameObject.SetActive(false);
		GameObject ending = Solid("TransitionEnding", lt.transform, 0, 5, 0);
		ending.AddComponent<MeshFilter>();
		ending.AddComponent<ShapeDeform>();
		ending.SetActive(false);
		lt.TransitionEnding = ending.transform;
		lt.Sunlight = Make("Sunlight", null, 0, 10, 0).AddComponent<Light>();

		TutorialManager tm = Make("TutorialManager").AddComponent<TutorialManager>();
		tm.BlockInput = lm.BlockInput;
		tm.GameCamera = board;
		tm.UICamera = ui;
		tm.ArrowPrefab = Prefabs.Arrow;
		tm.TutorialPrefab = Prefabs.TutorialCard;
		tm.HintsBtn = hint.transform;

		Text("FPS", top, 450, -740).gameObject.AddComponent<HUDFPS>();
	}

	/// <summary>
	/// The Editor has a board camera but no UI camera; Container and Level are made under
	/// EditorManager, and SavedText and LevelText at the scene root.
	/// </summary>
	static void EditorScene() {
		UIManager();
		BoardCamera();
		EditorManager em = Make("EditorManager").AddComponent<EditorManager>();
		Make("Container", em.transform);
		Make("Level", em.transform);
		em.Colors = Prefabs.Colors; em.Numbers = Prefabs.Numbers;
		em.Rebounds = Prefabs.Rebounds; em.OneWays = Prefabs.OneWays; em.Eraser = Prefabs.Eraser;
		em.Grid = Prefabs.Grid; em.Painter = Prefabs.Painter;
		em.BlockerDown = Prefabs.BlockerDown; em.BlockerUp = Prefabs.BlockerUp;
		em.Raiser = Prefabs.Raiser; em.Seesaw = Prefabs.Seesaw;
		em.Exit = Prefabs.Exit; em.Tarpit = Prefabs.Tarpit; em.Teleporter = Prefabs.Teleporter;
		em.Rebound = Prefabs.Rebound; em.PaintGrate = Prefabs.PaintGrate; em.OneWay = Prefabs.OneWay;
		em.SavedText = Text("SavedText", null, 350, 350);
		em.LevelText = Text("LevelText", null, 0, 350);
		EditorUIManager eui = Make("EditorUIManager").AddComponent<EditorUIManager>();
		eui.items = new[] { Button("QuitBtn", eui.transform, -450, 350) };
	}
}

/// <summary>
/// The prefabs, built once under an inactive holder kept across scene loads, so they never wake;
/// Instantiate gives active copies.
/// </summary>
public static class Prefabs {
	/// <summary>
	/// Each field is null until Build runs; Game.Boot calls Build before loading Init, ahead of any
	/// scene that reads them.
	/// </summary>
	public static GameObject Grid, Painter, BlockerDown, BlockerUp, Raiser, Seesaw, Exit, Tarpit,
		Teleporter, Rebound, PaintGrate, OneWay, ExplodeParticle, MixParticle, UISquare, Arrow,
		TutorialCard, TooltipText, Eraser, Colors, Numbers, Rebounds, OneWays;

	static Transform holder;

	public static void Build() {
		// A second call returns here, so the fields keep the objects from the first call.
		if (holder != null) return;
		GameObject h = new GameObject("Prefabs");
		// The holder is made inactive before any child is added, so no prefab is ever active in
		// the hierarchy.
		h.SetActive(false);
		Object.DontDestroyOnLoad(h);
		holder = h.transform;

		Grid = Solid("Grid");
		Grid.AddComponent<Collider>();

		Painter = Root("Painter");
		Painter.transform.localScale = Vector3.one * 0.9f;
		Painter.AddComponent<tk2dUIItem>();
		Painter.AddComponent<Painter>();
		// The sphere is nested under a Rotator child and carries the MeshFilter that PaintDeform
		// sits beside.
		GameObject sphere = Solid("Sphere_007", Scenes.Make("Rotator", Painter.transform).transform);
		sphere.AddComponent<MeshFilter>();
		sphere.AddComponent<PaintDeform>();

		// The four blocker prefabs are identical apart from their names.
		BlockerDown = Blocker("BlockerDown");
		BlockerUp = Blocker("BlockerUp");
		Raiser = Blocker("Raiser");
		Seesaw = Blocker("Seesaw");

		Exit = Solid("Exit");
		Exit.AddComponent<Exit>();
		// Exit holds a particle, a grate and a hidden Dead child.
		Particle("Paint Particle", Exit.transform);
		Solid("Grate", Exit.transform);
		Dead(Exit.transform);

		Tarpit = Solid("Tarpit");
		Tarpit.AddComponent<Tarpit>();
		Particle("Paint Particle", Tarpit.transform);
		Dead(Tarpit.transform);

		Teleporter = Solid("Teleporter");
		Teleporter.AddComponent<Teleport>();
		Rebound = Solid("Rebound");
		Rebound.AddComponent<Rebound>();

		PaintGrate = Solid("PaintGrate");
		PaintGrate.AddComponent<PaintGrate>();
		Solid("Paint", PaintGrate.transform);
		Particle("Paint Particle", PaintGrate.transform);

		OneWay = Solid("OneWay");
		OneWay ow = OneWay.AddComponent<OneWay>();
		// Enumerable.Range(1, 6) yields 1 to 6, giving Arrow1 to Arrow6 in that order.
		ow.Arrows = Enumerable.Range(1, 6).Select(i => Solid("Arrow" + i, OneWay.transform)).ToArray();
		Scenes.Make("Icon", OneWay.transform).AddComponent<tk2dSprite>();

		// The particle prefabs sit directly under the holder.
		ExplodeParticle = Particle("ExplodeParticle", holder);
		ExplodeParticle.AddComponent<ParticleSystemScuttle>();
		MixParticle = Particle("MixParticle", holder);
		MixParticle.AddComponent<ParticleSystemScuttle>();

		UISquare = Root("UISquare");
		UISquare.AddComponent<tk2dSprite>();
		Scenes.Make("Fill", UISquare.transform).AddComponent<tk2dSprite>();

		Arrow = Solid("Arrow");

		TutorialCard = Root("Tutorial");
		TutorialCard.AddComponent<tk2dSlicedSprite>();
		TutorialCard.AddComponent<tk2dUIItem>();
		Scenes.Make("Title", TutorialCard.transform, 0, 40).AddComponent<tk2dTextMesh>();
		Scenes.Make("Body", TutorialCard.transform, 0, -20).AddComponent<tk2dTextMesh>();
		Transform icon = Scenes.Make("Icon", TutorialCard.transform).transform;
		Scenes.Make("Image", icon).AddComponent<tk2dSprite>();
		Scenes.Make("Color", icon).AddComponent<tk2dSprite>();

		TooltipText = Root("Tooltip");
		TooltipText.AddComponent<tk2dTextMesh>();

		Eraser = Solid("Eraser");
		Colors = Wheel("Colors", "Red", "Blue", "Yellow", "Orange", "Green", "Purple");
		Numbers = Wheel("Numbers", "1", "2", "3", "4", "5", "6");
		Rebounds = Wheel("Rebounds", "LL", "UL", "UR", "LR");
		OneWays = Wheel("OneWays", "Left", "Up", "Right", "Down");
	}

	static GameObject Root(string name) {
		return Scenes.Make(name, holder);
	}

	/// <summary>
	/// A null parent puts the object straight under the holder, so every prefab Build makes stays
	/// inside the inactive holder.
	/// </summary>
	static GameObject Solid(string name, Transform parent = null) {
		GameObject go = Scenes.Make(name, parent ?? holder);
		go.AddComponent<Renderer>();
		return go;
	}

	static GameObject Particle(string name, Transform parent) {
		GameObject go = Solid(name, parent);
		go.AddComponent<ParticleSystem>();
		return go;
	}

	/// <summary>
	/// Dead starts hidden and holds its own Sphere_007.
	/// </summary>
	static void Dead(Transform parent) {
		GameObject dead = Scenes.Make("Dead", parent);
		Solid("Sphere_007", dead.transform);
		dead.SetActive(false);
	}

	static GameObject Blocker(string name) {
		GameObject go = Solid(name);
		go.AddComponent<tk2dUIItem>();
		go.AddComponent<Blocker>();
		// Icon1 to Icon6 match the "Icon" + link names Blocker.Setup switches between, covering
		// links 1 to 6.
		for (int i = 1; i <= 6; i++) {
			Scenes.Make("Icon" + i, go.transform).AddComponent<tk2dSprite>();
		}
		return go;
	}

	/// <summary>A wheel of choices: a root whose children are buttons, laid round the clicked tile.</summary>
	static GameObject Wheel(string name, params string[] choices) {
		GameObject go = Root(name);
		for (int i = 0; i < choices.Length; i++) {
			// Choice i goes at angle 2πi/n on a unit circle in the X-Z plane, one unit up; with
			// four choices that is (0,1,1), (1,1,0), (0,1,-1) and (-1,1,0), give or take rounding.
			double a = 2 * Math.PI * i / choices.Length;
			Scenes.Make(choices[i], go.transform, (float)Math.Sin(a), 1, (float)Math.Cos(a)).AddComponent<tk2dUIItem>();
		}
		return go;
	}
}

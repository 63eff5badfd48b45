/*
 * Plays the game through the Game helpers (Open, Tap, Swipe, Wait, Click, Key, Button, Field) and
 * checks scene names, on-screen texts, save strings, sound state and object transforms after each
 * step. xUnit builds a new JobTests instance for each test and disposes it afterwards. JobBase's
 * field initialisers snapshot the log length and two save strings, and its Dispose restores those
 * strings and checks the log. All tests share the one booted game through the Game collection. Any
 * test that changes a static setting (editor flag, command wait, data path, prices, voice-over
 * callback) therefore puts it back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game's jobs, played through the start as a player would. Each test puts the game where it
/// needs it, puts back the save it touched, and fails on any exception the game logged meanwhile.
/// </summary>
public abstract class JobBase : IDisposable {
	/// <summary>
	/// The initialiser runs as the instance is built, before the test body. Skip(logStart) in
	/// Dispose therefore looks only at lines logged during this test.
	/// </summary>
	readonly int logStart = Host.LogLines.Count;
	/// <summary>
	/// Copied before the test runs so Dispose can write them back. Win11 and the editor and win
	/// tests rewrite LevelStats.
	/// </summary>
	readonly string stats = SaveManager.LevelStats.Value, birdies = SaveManager.Birdies.Value;

	public void Dispose() {
		SaveManager.LevelStats.Value = stats;
		SaveManager.Birdies.Value = birdies;
		// The mute test drives the listener to 0. Later tests, including the mute test's own first
		// check, expect 1.
		AudioListener.volume = 1;
		// A plain substring match, so any new log line naming an exception type
		// (NullReferenceException and the like) fails the test.
		Assert.DoesNotContain(Host.LogLines.Skip(logStart), l => l.Contains("Exception"));
	}

	protected static LevelManager LM { get { return LevelManager.instance; } }

	protected static GameObject Find(string name) {
		// Only active objects count, and the first match in Host.Objects order wins. Returns null
		// when no active object has the name; inactive ones need a direct search of Host.Objects.
		return Host.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
	}

	protected static string Text(string name) {
		// If no active object has the name, Find gives null and this line throws. The test then
		// fails at the lookup rather than at an assert.
		return Find(name).GetComponent<tk2dTextMesh>().text;
	}

	protected static Painter PainterAt(int x, int y) {
		// Looks painters up by grid cell, not by identity. After a swipe, a painter is found at
		// the cell it stopped on; null when the cell is empty.
		return LM.Painters.FirstOrDefault(p => p.x == x && p.y == y);
	}

	/// <summary>Opens level w-l and taps away any tutorial card until the board takes input.</summary>
	protected static void Level(int w, int l) {
		Game.Open("Game", w, l);
		// Game.Open does not dismiss tutorials itself, so Cards runs straight after it.
		Cards();
	}

	protected static void Cards() {
		// At most eight rounds. Each round taps a visible card away or, with input blocked and no
		// card shown, waits a second. The assert below fails if input is still blocked after that.
		for (int i = 0; i < 8 && (Game.InputBlocked || Find("Tutorial") != null); i++) {
			if (Find("Tutorial") != null) Game.Tap("Tutorial");
			else Game.Wait(1);
		}
		Assert.False(Game.InputBlocked);
	}

	/// <summary>Wins level 1-1 from a first-launch save: red (2,4) slides right into the red exit.</summary>
	protected static void Win11() {
		// The last field of each entry is the unlock flag, as the boot test shows: only 1-01 is
		// open. The win then makes it "Level-1-01:1:1:1" and opens 1-02 alone.
		SaveManager.LevelStats.Value = "Level-1-01:0:0:1;Level-1-02:0:0:0;Level-1-03:0:0:0";
		Level(1, 1);
		Game.Swipe(2, 4, "right");
		// Two seconds let the slide and the win check finish before callers read the win screen.
		Game.Wait(2);
	}
}

[Collection("Game")]
public class JobTests : JobBase {
	static JSONNode Economy() {
		// Read through the Resources loader from the Resources folder beside the test binary.
		// These are the values the boot test compares with SaveManager.
		return JSON.Parse(Resources.Load<TextAsset>("economy").text);
	}

	[Fact]
	public void BootReachesTitleWithSaveAndPrices() {
		Assert.Contains("Title reached", GameFixture.Booted);
		Assert.True(SaveManager.ReadyToContinue);
		// Counts the World1 level files shipped with the build, so the check follows the level set
		// instead of a fixed number.
		int shipped = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels", "World1"), "*.txt").Length;
		Assert.Equal(shipped, SaveManager.TotalLevels[1]);
		// What CreateLevels wrote at boot: one entry per shipped level, only level 1 unlocked.
		string[] created = GameFixture.Booted.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Level-")).ToArray();
		// With three files the expected lines are "Level-1-01:0:0:1", "Level-1-02:0:0:0" and
		// "Level-1-03:0:0:0". The zero-padded index comes from ToString("00").
		Assert.Equal(Enumerable.Range(1, shipped).Select(l => "Level-1-" + l.ToString("00") + ":0:0:" + (l == 1 ? 1 : 0)), created);
		Assert.True(SaveManager.FindUnlocked(1, 1));
		JSONNode e = Economy();
		Assert.Equal(e["interstitialplays"].AsInt, SaveManager.InterstitialPlays);
		// Prices are compared as the raw strings from economy, not as numbers.
		Assert.Equal(new[] { e["iap_platform7_price"].Value, e["iap_platform8_price"].Value, e["iap_platform9_price"].Value, e["iap_platformpack1_price"].Value },
			new[] { SaveManager.IAP_Platform7_Price, SaveManager.IAP_Platform8_Price, SaveManager.IAP_Platform9_Price, SaveManager.IAP_PlatformPack1_Price });
	}

	[Fact]
	public void TitleButtonsLoadScenesBlockForMoreAppsAndMute() {
		foreach (var (button, scene) in new[] { ("PlayBtn", "Levels"), ("TrophyBtn", "Achievements") }) {
			Game.Open("Title");
			Game.Tap(button);
			Assert.Equal(scene, Application.loadedLevelName);
		}
		// Scenes.LevelEditor is static and shared, so it is restored in finally. While it is on,
		// Title shows no MuteBtn and SettingsBtn leads to the Editor scene; while it is off,
		// SettingsBtn is absent.
		bool editor = Scenes.LevelEditor;
		try {
			Scenes.LevelEditor = true;
			Game.Open("Title");
			Assert.Null(Find("MuteBtn"));
			Game.Tap("SettingsBtn");
			Assert.Equal("Editor", Application.loadedLevelName);
		}
		finally { Scenes.LevelEditor = editor; }

		Game.Open("Title");
		Assert.Null(Find("SettingsBtn"));
		Game.Tap("MoreAppsBtn");
		// More Apps opening also switches tk2d UI input off, so the PlayBtn tap below raises no
		// event and the scene stays Title. Escape closes the panel and turns input back on.
		Assert.True(CuriousMoreApps_Init.instance.IsOpen);
		Assert.False(tk2dUIManager.Instance.InputEnabled);
		Game.Tap("PlayBtn");
		Assert.Equal("Title", Application.loadedLevelName);
		Game.Key("Escape");
		Assert.True(tk2dUIManager.Instance.InputEnabled);

		float wait = Game.CommandWait;
		try {
			// With CommandWait at 0.1, the mute button swap shows at once but volume stays 1 until
			// the 0.2 wait passes. Unmute brings volume back to 1 immediately.
			Game.CommandWait = 0.1f;
			Game.Tap("MuteBtn");
			Assert.NotNull(Find("UnmuteBtn"));
			Assert.Null(Find("MuteBtn"));
			Assert.Equal(1f, AudioListener.volume);
			Game.Wait(0.2f);
			Assert.Equal(0f, AudioListener.volume);
			Game.Tap("UnmuteBtn");
			Assert.Equal(1f, AudioListener.volume);
			Assert.NotNull(Find("MuteBtn"));
		}
		finally { Game.CommandWait = wait; }
	}

	[Fact]
	public void PushWithIapOpensThatWorldsLevelSelect() {
		Game.Open("Title", 1, 1);
		// An "iap" push with "8" lands on the level select for world 8 and leaves PushLoad empty.
		Game.Push("iap", "8");
		Assert.Equal("Levels", Application.loadedLevelName);
		Assert.Equal(8, MainController.worldIndex);
		Assert.Equal(string.Empty, SaveManager.PushLoad);
	}

	[Fact]
	public void SwipeSlidesPainterToItsStopAndCountsAMove() {
		Level(1, 1);
		// Moves shown as made over the level's par: 0 of 1 before any swipe.
		Assert.Equal("0/1", LM.MovesText.text);
		Painter p = PainterAt(2, 4);
		Game.Swipe(2, 4, "up");
		// In 1-1, the painter at (2,4) swiped up stops at (2,11).
		Assert.Equal((2, 11), (p.x, p.y));
		Vector3 cell = LM.tileMap[2, 11].obj.transform.position;
		// The painter must sit over its target tile in x and z, to two decimals. Its y is not
		// checked.
		Assert.Equal(cell.x, p.transform.position.x, 2);
		Assert.Equal(cell.z, p.transform.position.z, 2);
		Assert.Equal(1, LM.TotalMoves);
		Assert.Equal("1/1", LM.MovesText.text);
		Assert.False(LM.isMoving);
	}

	[Fact]
	public void WinShowsWinScreenSavesAndUnlocksLossShowsLoseScreen() {
		Win11();
		Assert.True(LM.WinScreen.activeSelf);
		Assert.False(LM.LoseScreen.activeSelf);
		Assert.Equal("1/1", LM.WinScreen.transform.Find("MoveText").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("1-01", LM.WinScreen.transform.Find("LevelText").GetComponent<tk2dTextMesh>().text);
		// The two middle fields go from 0 to 1 after the win; the unlock flag stays 1.
		Assert.Contains("Level-1-01:1:1:1", SaveManager.LevelStats.Value);
		Assert.True(SaveManager.FindUnlocked(1, 2));
		Assert.False(SaveManager.FindUnlocked(1, 3));

		Level(1, 1);
		// Recolouring the painter makes the same right swipe that wins 1-1 end on the lose screen
		// instead.
		PainterAt(2, 4).SetColor(3);
		Game.Swipe(2, 4, "right");
		Game.Wait(2);
		Assert.True(LM.LoseScreen.activeSelf);
		Assert.False(LM.WinScreen.activeSelf);
	}

	[Fact]
	public void GameButtonsRestartQuitNextAndHint() {
		Level(1, 1);
		Game.Swipe(2, 4, "up");
		LevelManager old = LM;
		Game.Tap("RestartBtn");
		Cards();
		// Restart builds a new LevelManager, so the old reference no longer matches
		// LevelManager.instance. The move count starts again at 0.
		Assert.True(LM != old && LM != null);
		Assert.Equal(0, LM.TotalMoves);
		Assert.NotNull(PainterAt(2, 4));

		Game.Tap("QuitBtn");
		Assert.Equal("Levels", Application.loadedLevelName);

		Win11();
		Game.Tap("NextEndBtn");
		// The one-second wait lets level 1-2 load before Cards clears any tutorial on it.
		Game.Wait(1);
		Cards();
		Assert.Equal(2, MainController.levelIndex);
		Assert.Equal("1-02", Text("leveltext"));
		Assert.NotNull(PainterAt(2, 2));

		Game.Tap("HintBtn");
		// Hint shows the first tutorial card again and blocks input until Cards taps it away.
		Assert.True(Game.InputBlocked);
		Assert.Equal("Paint Blob", Find("Tutorial").transform.Find("Title").GetComponent<tk2dTextMesh>().text);
		Cards();

		// A click grabs a body with a Rigidbody2D and moves only its x and y; one without is not grabbed.
		GameObject body = Scenes.Make("Body", null, 0.2f, 20, 3), wall = Scenes.Make("Wall", null, 3, 20, 0);
		body.AddComponent<Collider2D>();
		body.AddComponent<Rigidbody2D>();
		wall.AddComponent<Collider2D>();
		// The body starts at x 0.2. A click at the screen centre (world x 0) moves it to (0,20,3),
		// keeping z 3. The wall at x 3 has no Rigidbody2D, so a click 3 units right leaves it
		// where it was.
		Game.Click(Screen.width / 2f, Screen.height / 2f);
		Assert.Equal(new Vector3(0, 20, 3), body.transform.position);
		Game.Click(Screen.width / 2f + 3 * Scenes.PixelsPerUnit, Screen.height / 2f);
		Assert.Equal(new Vector3(3, 20, 0), wall.transform.position);
	}

	[Fact]
	public void TutorialCardShowsForRegisteredTutorialAndTapDismissesIt() {
		// Clearing the three flags makes 1-1 show its cards again. Game.Open is called directly,
		// not Level, so the first card stays up.
		foreach (string id in new[] { "Basic Tutorial 1", "Basic Tutorial 2", "Basic Tutorial 3" }) PlayerPrefsX.SetBool(id, false);
		Game.Open("Game", 1, 1);
		GameObject card = Find("Tutorial");
		Assert.Equal("Paint Blob", card.transform.Find("Title").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(Vector3.one, card.transform.localScale);
		Assert.True(PlayerPrefsX.GetBool("Basic Tutorial 1"));
		// While the card is up, a swipe is refused and the painter does not move.
		Assert.Contains("refused", Game.Swipe(2, 4, "right"));
		Game.Tap("Tutorial");
		// Uses the Object == operator, so a destroyed card compares equal to null. Assert.Null
		// would check only for a null reference.
		Assert.True(card == null);
		Assert.Equal("Exit", Find("Tutorial").transform.Find("Title").GetComponent<tk2dTextMesh>().text);
		Game.Tap("Tutorial");
		Game.Tap("Tutorial");
		// Three taps in all: "Paint Blob", then "Exit", then one more. After that no card is left
		// and input is free.
		Assert.Null(Find("Tutorial"));
		Assert.False(Game.InputBlocked);
	}

	[Fact]
	public void TooltipTickerFillsFromManifestAndScrolls() {
		Game.Open("Title");
		string[] manifest = JSON.Parse(Resources.Load<TextAsset>("Tooltips/TooltipManifest").text)["Tooltips"].AsArray.Select(n => n.Value).ToArray();
		Transform[] tips = Find("Tooltips").transform.Cast<Transform>().Where(t => t.name == "Tooltip").ToArray();
		Assert.Equal(3, tips.Length);
		// Each of the three tooltip texts is a manifest entry followed by five spaces.
		foreach (Transform t in tips) Assert.Contains(manifest, m => t.GetComponent<tk2dTextMesh>().text.StartsWith(m + "     "));
		float x = tips[0].localPosition.x;
		Game.Wait(0.5f);
		// After half a second the first tooltip has moved 125 left, checked to the nearest whole
		// unit.
		Assert.Equal(x - 125f, tips[0].localPosition.x, 0);
	}

	[Fact]
	public void EditorPlacesColoursSetsSavesAndTests() {
		// Grab Screens with no level files, or a screenshot flag left from an earlier run, ends the mode.
		string data = Application.persistentDataPath;
		// Points the data path at a folder with no level files for Grab Screens. It is restored in
		// finally, before the asserts run.
		Application.persistentDataPath = Path.Combine(data, "empty");
		try {
			Game.Open("Editor");
			Game.Button("Grab Screens");
		}
		finally { Application.persistentDataPath = data; }
		Assert.Equal("Editor", Application.loadedLevelName);
		Assert.False(PlayerPrefsX.GetBool("Editor-Screenshots"));
		PlayerPrefsX.SetBool("Editor-Screenshots", true);
		// With the screenshot flag set and ScreenshotFiles null, just opening the Editor clears
		// the flag.
		EditorManager.ScreenshotFiles = null;
		Game.Open("Editor");
		Assert.False(PlayerPrefsX.GetBool("Editor-Screenshots"));

		string file = Application.persistentDataPath + "/World9/level7.txt";
		// Deleting first means the lines read after SAVE come from this run's save only.
		if (File.Exists(file)) File.Delete(file);
		Game.Open("Editor");
		Game.Button("Template");
		Game.Field(0, "9");
		Game.Field(1, "7");
		Game.Field(2, "1");
		Game.Button("CLOSE SETTINGS");
		// Key "2" is placed at (2,4) and key "4" at (6,4). Each cell is then right-clicked and
		// given Red.
		foreach (var (key, x) in new[] { ("2", 2), ("4", 6) }) {
			Game.Key(key);
			Vector3 at = Game.EditorCellPixel(x, 4);
			Game.Click(at.x, at.y);
			Game.Click(at.x, at.y, true);
			Game.Tap("Red");
		}
		Assert.Contains("Editting Level 9-7", Text("LevelText"));
		Game.Button("SAVE");
		Game.Button("YES");
		string[] lines = File.ReadAllLines(file);
		Assert.Contains("par=1", lines);
		int obj = Array.IndexOf(lines, "type=object"), opt = Array.IndexOf(lines, "type=options");
		// Both rows are read ten lines after their section marker. The non-zero entries sit at
		// index 2 and 6, the two clicked columns.
		Assert.Equal("0,0,1,0,0,0,3,0,0,", lines[obj + 2 + 8]);
		Assert.Equal("0,0,2,0,0,0,2,0,0,", lines[opt + 2 + 8]);

		Game.Button("TEST LEVEL");
		Game.Button("YES");
		Cards();
		Assert.Equal("Game", Application.loadedLevelName);
		// The tested level loads from the file just saved, and its label shows "TEST 9-7" instead
		// of the usual level number.
		Assert.Equal(file, LM.filePath);
		Assert.Equal("TEST 9-7", Text("leveltext"));
		Game.Swipe(2, 4, "right");
		Game.Wait(1);
		// Ending a tested level returns to the Editor, not to the level select.
		Assert.Equal("Editor", Application.loadedLevelName);

		// A level name and a par that are not numbers still list and load.
		Game.Button("Template");
		Game.Field(0, "9");
		// The level field "abc" and the par "x" still save, as levelabc.txt. That file is then
		// listed as a button and loads.
		Game.Field(1, "abc");
		Game.Field(2, "x");
		Game.Button("CLOSE SETTINGS");
		Game.Button("SAVE");
		Game.Button("YES");
		Game.Open("Editor");
		Game.Button("levelabc.txt");
		Assert.Contains("Editting Level 9-abc", Text("LevelText"));
	}

	[Fact]
	public void SoundOneShotMusicCrossFadeAndVoiceOverChain() {
		// PlaySound hands back the AudioSource playing the clip. The tap clip has finished by 0.2
		// seconds.
		AudioSource tap = SoundManager.PlaySound("Blop-Tap");
		Assert.True(tap.isPlaying && SoundManager.isPlayingSound("Blop-Tap"));
		Game.Wait(0.2f);
		Assert.False(SoundManager.isPlayingSound("Blop-Tap"));
		SoundManager.PlaySound("Blop-Tap", delay: 0.3f);
		Game.Wait(0.35f);
		// A 0.3-second delay means the clip is playing at 0.35 but was not before.
		Assert.True(SoundManager.isPlayingSound("Blop-Tap"));

		SoundManager sm = SoundManager.Instance;
		sm.PlayMusic("Game-Loop");
		Game.Wait(0.5f);
		try {
			sm.PlayMusic("Game-Win");
			Game.Wait(0.05f);
			// 0.05 seconds into the change, the old loop is partway through fading. After a
			// further second it is silent and stopped, and the new track plays at 0.4.
			Assert.InRange(SoundManager.getVolume("Game-Loop"), 0.05f, 0.35f);
			Game.Wait(1);
			Assert.Equal("Game-Win", SoundManager.currentMusic);
			Assert.Equal(0f, SoundManager.getVolume("Game-Loop"));
			Assert.False(SoundManager.soundObject.Find("Game-Loop").GetComponent<AudioSource>().isPlaying);
			Assert.Equal(0.4f, SoundManager.getVolume("Game-Win"), 3);
			Assert.True(SoundManager.soundObject.Find("Game-Win").GetComponent<AudioSource>().isPlaying);
			sm.PlayMusic("Game-Loop", true);
			Game.Wait(0.5f);
			Assert.Equal(0.4f, SoundManager.getVolume("Game-Loop"), 3);
			Assert.True(SoundManager.soundObject.Find("Game-Loop").GetComponent<AudioSource>().isPlaying);
		}
		finally {
			// Leaves Game-Loop as the current music for later tests.
			sm.PlayMusic("Game-Loop");
			Game.Wait(1);
			SoundManager.soundObject.Find("Game-Win").GetComponent<AudioSource>().loop = false;
		}

		bool done = false;
		SoundManager.OnVOFinishCallback = () => done = true;
		try {
			foreach (bool dontOverride in new[] { false, true }) {
				done = false;
				// The same two-clip chain runs with each dontOverride value. The finish callback
				// has not fired at 0.9 seconds and has fired by 1.5.
				SoundManager.PlayVoiceOverChain(new[] { "Welcome", "Welcome" }, SoundManager.ID_SHARED, 0, dontOverride);
				Game.Wait(0.9f);
				Assert.False(done);
				Game.Wait(0.6f);
				Assert.True(done);
			}
		}
		finally { SoundManager.OnVOFinishCallback = null; }
	}

	[Fact]
	public void PurchasePanelTextForWorldsSevenToNine() {
		// The real prices are kept here and written back in finally. The panel built below is
		// destroyed there too.
		string[] prices = { SaveManager.IAP_Platform7_Price, SaveManager.IAP_Platform8_Price, SaveManager.IAP_Platform9_Price, SaveManager.IAP_PlatformPack1_Price };
		GameObject panel = new GameObject("IAPPanel");
		try {
			SaveManager.IAP_Platform7_Price = "$7"; SaveManager.IAP_Platform8_Price = "$8";
			SaveManager.IAP_Platform9_Price = "$9"; SaveManager.IAP_PlatformPack1_Price = "$79";
			string[] names = { "TryBlock", "TryLevel", "IAPText1", "IAPPrice1", "IAPText2", "IAPPrice2" };
			// Each text child starts as "-" so any field that Setup leaves alone can be seen.
			foreach (string n in names) Scenes.Make(n, panel.transform).AddComponent<tk2dTextMesh>().text = "-";
			tk2dSprite icon = Scenes.Make("Icon", panel.transform).AddComponent<tk2dSprite>();
			IAPTitle iap = panel.AddComponent<IAPTitle>();
			Func<string[]> texts = () => names.Select(n => panel.transform.Find(n).GetComponent<tk2dTextMesh>().text).ToArray();
			iap.Setup(6);
			// Setup with world 6 changes no text and sets no icon.
			Assert.All(texts(), t => Assert.Equal("-", t));
			Assert.Equal("", icon.spriteName);
			var expect = new[] {
				(7, "Boost Block", "$7", "IAP-mech-boostblocks"),
				(8, "Rebound Block", "$8", "IAP-mech-rebound"),
				(9, "Spray Stop", "$9", "IAP-mech-paintstop") };
			foreach (var (w, block, price, sprite) in expect) {
				iap.Setup(w);
				// Expected texts follow the order of names: block name, first level, platform
				// name, its price, pack name, pack price.
				Assert.Equal(new[] { block, "Level " + w + "-1", "Platform " + w, price, "Platform 7-9", "$79" }, texts());
				Assert.Equal(sprite, icon.spriteName);
				Assert.Equal(w, iap.World);
			}
		}
		finally {
			SaveManager.IAP_Platform7_Price = prices[0]; SaveManager.IAP_Platform8_Price = prices[1];
			SaveManager.IAP_Platform9_Price = prices[2]; SaveManager.IAP_PlatformPack1_Price = prices[3];
			Object.Destroy(panel);
		}
	}

	static float MeanX(Vector3[] v) { return v.Average(p => p.x); }

	[Fact]
	public void VisualHelpersMoveScaleRotateRecolourAndRemove() {
		Game.Open("Title");
		// Searches all objects, because Find skips inactive ones and this button is inactive on
		// Title.
		Assert.False(Host.Objects.First(o => o.name == "GameCenterBtn").activeSelf);

		Level(1, 1);
		Game.Wait(0.6f);
		Assert.Equal("60.00 FPS", Text("FPS"));
		Assert.Equal(Color.green, Find("FPS").GetComponent<tk2dTextMesh>().color);

		LM.TotalMoves = 10;
		Game.Wait(0.05f);
		// With 10 moves, the trophy's x after one short wait is 4*20+1-15, that is 66.
		Assert.Equal(4 * 20 + 1 - 15, LM.MovesTrophy.transform.localPosition.x, 2);

		GameObject mix = Object.Instantiate(LM.MixParticle);
		mix.GetComponent<ParticleSystem>().Play();
		Game.Wait(0.5f);
		Assert.True(mix != null);
		Game.Wait(0.7f);
		// The particle object is still alive at 0.5 seconds and destroyed by 1.2.
		Assert.True(mix == null);

		// A painter's blob wobbles up and down at rest, and squashes toward a side it hits.
		Transform sphere = PainterAt(2, 4).transform.Find("Rotator/Sphere_007");
		Vector3[] rest = sphere.GetComponent<MeshFilter>().mesh.vertices;
		Game.Wait(0.3f);
		Vector3[] wobble = sphere.GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(rest.Select(v => v.x), wobble.Select(v => v.x));
		Assert.Contains(rest.Zip(wobble), p => Math.Abs(p.First.y - p.Second.y) > 1e-3);
		sphere.GetComponent<PaintDeform>().DeformMesh("Right");
		Game.Wait(0.05f);
		// After DeformMesh("Right"), the mean vertex x drops by more than 0.1 from the rest shape.
		Assert.True(MeanX(sphere.GetComponent<MeshFilter>().mesh.vertices) < MeanX(rest) - 0.1f);

		GameObject wave = new GameObject("Wave");
		wave.AddComponent<Renderer>();
		Mesh mesh = wave.AddComponent<MeshFilter>().mesh;
		Vector3[] flat = mesh.vertices;
		wave.AddComponent<ShapeDeform>();
		Game.Wait(0.2f);
		Vector3[] waved = wave.GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(flat.Select(v => v.x), waved.Select(v => v.x));
		// ShapeDeform changes vertex y only; every x stays as it was.
		Assert.Contains(flat.Zip(waved), p => Math.Abs(p.First.y - p.Second.y) > 1e-3);

		GameObject sprite = new GameObject("Scaled");
		sprite.AddComponent<tk2dSprite>().nativeSize = new Vector2(50, 25);
		AutoScaleTexture auto = sprite.AddComponent<AutoScaleTexture>();
		auto.originalWidth = 100; auto.originalHeight = 100;
		Game.Wait(0.05f);
		// Scale is original size over native size: 100/50 = 2 in x and 100/25 = 4 in y, with z 1.
		Assert.Equal(new Vector3(2, 4, 1), sprite.GetComponent<tk2dSprite>().scale);

		GameObject spin = new GameObject("Spin"), spinLeft = new GameObject("SpinLeft");
		spin.AddComponent<ConstantRotation>().speed = 60;
		ConstantRotation left = spinLeft.AddComponent<ConstantRotation>();
		left.speed = 60; left.left = true;
		Game.Wait(0.5f);
		Assert.Equal(330f, spin.transform.localRotation.eulerAngles.z, 0);
		// At speed 60 for 0.5 seconds each turns 30 degrees. The default direction reads 330 and
		// left reads 30.
		Assert.Equal(30f, spinLeft.transform.localRotation.eulerAngles.z, 0);

		GameObject circle = new GameObject("Circle");
		Transform m1 = Scenes.Make("Mask1", circle.transform).transform, m2 = Scenes.Make("Mask2", circle.transform).transform;
		CircleProgress bar = circle.AddComponent<CircleProgress>();
		// The rotations are checked right after percent is set, with no wait, so the setter
		// applies them at once. 1.25 gives the same angles as a full circle would.
		foreach (var (percent, z1, z2) in new[] { (0.25f, 270f, 0f), (0.75f, 180f, 270f), (1.25f, 180f, 180f) }) {
			bar.percent = percent;
			Assert.Equal(z1, m1.localRotation.eulerAngles.z, 1);
			Assert.Equal(z2, m2.localRotation.eulerAngles.z, 1);
		}

		// Keeps its children's render bounds centred, away from the origin too: a child moving 2
		// right shifts it 1 left, and it stays there.
		GameObject row = new GameObject("Row");
		Scenes.Make("L", row.transform, 3).AddComponent<Renderer>();
		Transform r = Scenes.Make("R", row.transform, 5).transform;
		r.gameObject.AddComponent<Renderer>();
		row.AddComponent<AlignRenderBounds>();
		Game.Wait(0.05f);
		// The children sit at x 3 and 5, so their middle starts at 4 and the row stays at 0.
		// Moving R to 7 shifts the middle by 1, and one frame later the row is at -1. A second
		// frame leaves it there.
		Assert.Equal(0f, row.transform.localPosition.x, 3);
		r.localPosition = new Vector3(7, 0, 0);
		Host.Frame();
		Assert.Equal(-1f, row.transform.localPosition.x, 3);
		Host.Frame();
		Assert.Equal(-1f, row.transform.localPosition.x, 3);
	}
}

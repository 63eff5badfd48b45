using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SimpleJSON;
using Trollpants.CloudOnce;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the tests' own small levels (tests/data/RuleWorld) as the editor's TEST LEVEL does, then
/// ends them as game levels. Puts back the save, the tutorial flags and the chosen level afterwards, and
/// fails on any exception the game logged meanwhile.
/// </summary>
public abstract class RuleBase : IDisposable {
	static string CloudFile { get { return Path.Combine(Application.persistentDataPath, "cloud.json"); } }
	static readonly List<string> Tutorials = new List<string>();
	readonly string cloudFile = File.Exists(CloudFile) ? File.ReadAllText(CloudFile) : null;
	readonly Dictionary<object, object> cloud = new Dictionary<object, object>();
	readonly Dictionary<string, bool?> seen = new Dictionary<string, bool?>();
	readonly int world = MainController.worldIndex, level = MainController.levelIndex, logStart = Host.LogLines.Count;

	static RuleBase() {
		foreach (JSONNode t in JSON.Parse(Resources.Load<TextAsset>("Tutorials/TutorialManifest").text)["Tutorials"].AsArray) Tutorials.Add(t["ID"].Value);
	}

	protected RuleBase() {
		foreach (FieldInfo f in typeof(SaveManager).GetFields(BindingFlags.Public | BindingFlags.Static)) {
			if (f.FieldType.DeclaringType == typeof(CloudPrefs)) cloud[f.GetValue(null)] = Value(f.GetValue(null)).GetValue(f.GetValue(null));
		}
		foreach (string id in Tutorials) seen[id] = PlayerPrefs.HasKey(id) ? PlayerPrefsX.GetBool(id) : (bool?)null;
	}

	static PropertyInfo Value(object pref) { return pref.GetType().GetProperty("Value"); }

	public void Dispose() {
		if (cloudFile == null) File.Delete(CloudFile);
		else File.WriteAllText(CloudFile, cloudFile);
		Cloud.Provider.Initialize(true);
		foreach (KeyValuePair<object, object> v in cloud) Value(v.Key).SetValue(v.Key, v.Value);
		foreach (KeyValuePair<string, bool?> s in seen) {
			if (s.Value == null) PlayerPrefs.DeleteKey(s.Key);
			else PlayerPrefsX.SetBool(s.Key, s.Value.Value);
		}
		MainController.worldIndex = world;
		MainController.levelIndex = level;
		Assert.DoesNotContain(Host.LogLines.Skip(logStart), l => l.Contains("Exception"));
	}

	/// <summary>
	/// Loads tests/data/RuleWorld/level{name}.txt through the editor's test path, every tutorial
	/// already seen, then clears the file path so the level ends as level w-l of the game.
	/// </summary>
	protected static void Load(string name, int w = 1, int l = 1) {
		foreach (string id in Tutorials) PlayerPrefsX.SetBool(id, true);
		MainController.worldIndex = w;
		MainController.levelIndex = l;
		MainController.editorTransition = true;
		PlayerPrefs.SetString("Editor-LoadLevel", Path.Combine(AppContext.BaseDirectory, "data", "RuleWorld", "level" + name + ".txt"));
		Game.Open("Game");
		Assert.False(Game.InputBlocked);
		LM.filePath = string.Empty;
	}

	protected static LevelManager LM { get { return LevelManager.instance; } }

	/// <summary>The free painter on cell x,y, or null.</summary>
	protected static Painter At(int x, int y) {
		return LM.Painters.FirstOrDefault(p => p.x == x && p.y == y);
	}

	/// <summary>Asserts a free painter rests on x,y, drawn there too, and returns its colour name.</summary>
	protected static string Rests(int x, int y) {
		Painter p = At(x, y);
		Assert.True(p != null, "no painter at " + x + "," + y);
		TileData t = LM.tileMap[x, y];
		Vector3 cell = t.obj.transform.position;
		Assert.Equal(cell.x, p.transform.position.x, 2);
		Assert.Equal(cell.z, p.transform.position.z, 2);
		return ColourOf(p.transform.Find("Rotator/Sphere_007").GetComponent<Renderer>().material.color);
	}

	protected static string ColourOf(Color c) {
		for (int i = 0; i < LevelManager.GameColors.Length; i++) {
			if (LevelManager.GameColors[i] == c) return LevelManager.GameColorsString[i];
		}
		return c.ToString();
	}

	/// <summary>Whether the blocker on x,y is raised, asserting it is drawn at that height.</summary>
	protected static bool Up(int x, int y) {
		Blocker b = LM.tileMap[x, y].obj.GetComponent<Blocker>();
		Assert.Equal(b.isEnabled ? 1f : 0.01f, b.transform.localPosition.y, 2);
		return b.isEnabled;
	}

	/// <summary>Which end screen is up (WinScreen, MEHScreen, LoseScreen), or none.</summary>
	protected static string Screen() {
		if (LM.WinScreen.activeSelf) return "WinScreen";
		if (LM.MEHScreen.activeSelf) return "MEHScreen";
		if (LM.LoseScreen.activeSelf) return "LoseScreen";
		return "none";
	}
}

[Collection("Game")]
public class RuleBoardTests : RuleBase {
	[Fact]
	public void WallsAndBlockers() {
		Load("walls");
		// BlockerDown (3,5), raised: stops; a bump is no move; a tap lowers it for good.
		Game.Swipe(1, 5, "right");
		Rests(2, 5);
		Game.Swipe(2, 5, "right");
		Game.Tap("Painter");
		Assert.Equal(1, LM.TotalMoves);
		Game.Tap("BlockerDown");
		Assert.False(Up(3, 5));
		Game.Tap("BlockerDown");
		Assert.False(Up(3, 5));
		Game.Swipe(2, 5, "right");
		Rests(7, 5);
		// BlockerUp (3,4), lowered: passed; a tap raises it for good.
		Game.Swipe(1, 4, "right");
		Rests(7, 4);
		Game.Tap("BlockerUp");
		Game.Tap("BlockerUp");
		Assert.True(Up(3, 4));
		Game.Swipe(7, 4, "left");
		Rests(4, 4);
		// Raiser (3,3) goes both ways; the wall (6,3) stops.
		Game.Swipe(1, 3, "right");
		Rests(2, 3);
		Game.Tap("Raiser");
		Game.Swipe(2, 3, "right");
		Rests(5, 3);
		Game.Tap("Raiser");
		Game.Swipe(5, 3, "left");
		Rests(4, 3);
		// Seesaws linked 1 at (3,2) up and (5,2) down flip together; the one linked 2 (6,1) stays down.
		Game.Tap("Seesaw-A");
		Assert.Equal(new[] { false, true, false }, new[] { Up(3, 2), Up(5, 2), Up(6, 1) });
		Game.Swipe(1, 2, "right");
		Rests(4, 2);
		Game.Tap("Seesaw-B");
		Assert.Equal(new[] { true, false, false }, new[] { Up(3, 2), Up(5, 2), Up(6, 1) });
		Game.Swipe(4, 2, "right");
		Rests(7, 2);
		Assert.Equal(9, LM.TotalMoves);
		Assert.Equal("none", Screen());
	}

	// Both exits filled, the first while the other is still empty; a wrong colour loses at once,
	// other exit empty or not; right colours with a blob left over lose too.
	[Theory]
	[InlineData("exits", "1 1 right,5 3 left", "WinScreen")]
	[InlineData("exits", "1 1 up", "LoseScreen")]
	[InlineData("spare", "1 1 right,5 3 left", "LoseScreen")]
	public void ExitsTakeTheirOwnColourOnly(string level, string swipes, string screen) {
		Load(level);
		foreach (string s in swipes.Split(',')) {
			string[] w = s.Split(' ');
			Game.Swipe(int.Parse(w[0]), int.Parse(w[1]), w[2]);
		}
		Game.Wait(3);
		Assert.Equal(screen, Screen());
		// A wrong colour oozes its exit; a right one does not.
		Assert.Equal(swipes == "1 1 up", LM.tileMap[1, 3].obj.transform.Find("Dead").gameObject.activeSelf);
		Assert.False(LM.tileMap[1, 3].obj.GetComponent<Exit>().isEnabled);
	}

	[Fact]
	public void TarpitSwallowsAndLoses() {
		Load("tarpit");
		Game.Swipe(1, 1, "right");
		Assert.Empty(LM.Painters);
		Tarpit pit = LM.tileMap[3, 1].obj.GetComponent<Tarpit>();
		Assert.False(pit.isEnabled);
		Assert.True(pit.transform.Find("Dead").gameObject.activeSelf);
		Assert.True(LM.tileMap[5, 1].obj.GetComponent<Exit>().isEnabled);
		Game.Wait(3);
		Assert.Equal("LoseScreen", Screen());
	}

	[Fact]
	public void TeleportersJumpToTheirPartner() {
		Load("teleport");
		// In at (3,3), out at (5,1), on to the wall: one move.
		Game.Swipe(1, 3, "right");
		Assert.Equal("Red", Rests(7, 1));
		Assert.Equal(1, LM.TotalMoves);
		// Out at (5,1) into the border: it stays on the partner, and the next one in mixes with it.
		Game.Swipe(3, 4, "down");
		Assert.Equal("Blue", Rests(5, 1));
		Game.Swipe(3, 2, "up");
		Assert.Equal("Green", Rests(5, 1));
		Assert.Equal(2, LM.Painters.Count);
		Assert.Equal(3, LM.TotalMoves);
	}

	[Fact]
	public void ReboundsTurnFromTwoSidesOnly() {
		Load("rebound");
		// The rebound (3,2) turns Right to Up (and Down to Left); from the right it is a wall.
		Game.Swipe(1, 2, "right");
		Rests(3, 3);
		Game.Swipe(5, 2, "left");
		Rests(4, 2);
		Assert.Equal(2, LM.TotalMoves);
	}

	[Fact]
	public void BoostsRedirectAndPassTheirOwnWay() {
		Load("boost");
		// Down onto a right boost (2,2), through a second right boost (3,2), to the wall.
		Game.Swipe(2, 3, "down");
		Rests(7, 2);
		Assert.Equal(1, LM.TotalMoves);
		Assert.Equal("none", Screen());
	}

	// Two boosts facing each other (2,1)-(6,1); four rebounds in a square (1,1)-(5,5).
	[Theory]
	[InlineData("boost", 4, 1)]
	[InlineData("bounce", 3, 1)]
	public void EndlessLoopPops(string level, int x, int y) {
		Load(level);
		int pops = SaveManager.Pops.Value, painters = LM.Painters.Count;
		SaveManager.Mobius.Value = false;
		Game.Swipe(x, y, "right");
		Game.Wait(3);
		Assert.Equal(painters - 1, LM.Painters.Count);
		Assert.Equal(pops + 1, SaveManager.Pops.Value);
		Assert.Equal("LoseScreen", Screen());
		Assert.True(LM.LoseScreen.transform.Find("MobiusTitle").gameObject.activeSelf);
		Assert.False(LM.LoseScreen.transform.Find("Title").gameObject.activeSelf);
		Assert.True(SaveManager.Mobius.Value);
	}

	[Fact]
	public void GratesPaintWhereTheBlobStops() {
		Load("grate");
		// Red slides over the blue grate (3,2) and stays red.
		Game.Swipe(1, 2, "right");
		Assert.Equal("Red", Rests(7, 2));
		Game.Swipe(7, 2, "up");
		// Yellow stops on the blue grate (5,1), turns blue and fills the blue exit: a win.
		Game.Swipe(1, 1, "right");
		Assert.Equal("Blue", Rests(5, 1));
		Game.Swipe(5, 1, "up");
		Game.Wait(3);
		Assert.Equal("WinScreen", Screen());
	}

	[Fact]
	public void MixingRules() {
		Load("mix");
		SaveManager.Mixed.Value = string.Empty;
		int cannibals = SaveManager.Cannibals.Value, pops = SaveManager.Pops.Value;
		Game.Swipe(1, 5, "right");
		Game.Swipe(1, 4, "right");
		Game.Swipe(1, 3, "right");
		Assert.Equal(new[] { "Purple", "Green", "Orange" }, new[] { Rests(4, 5), Rests(4, 4), Rests(4, 3) });
		Assert.Equal("Purple;Green;Orange", SaveManager.Mixed.Value);
		Assert.Equal(cannibals, SaveManager.Cannibals.Value);
		// Same colour: the target eats the mover and stays yellow.
		Game.Swipe(1, 1, "right");
		Assert.Equal("Yellow", Rests(4, 1));
		Assert.Equal(cannibals + 1, SaveManager.Cannibals.Value);
		Assert.Equal(4, LM.Painters.Count);
		// Two mixed blobs explode and lose.
		Game.Swipe(4, 5, "down");
		Assert.Equal(2, LM.Painters.Count);
		Assert.Equal(pops + 1, SaveManager.Pops.Value);
		Game.Wait(3);
		Assert.Equal("LoseScreen", Screen());
	}
}

using System.IO;
using Trollpants.CloudOnce;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class RuleScoreTests : RuleBase {
	/// <summary>Plays levelpar as w-l: `wasted` moves up (a boost sends the blob back), then into the exit.</summary>
	static void WinPar(int w, int l, int wasted) {
		Load("par", w, l);
		for (int i = 0; i < wasted; i++) Game.Swipe(1, 1, "up");
		Assert.NotNull(At(1, 1));
		Game.Swipe(1, 1, "right");
		Game.Wait(3);
	}

	static string Sprite(GameObject screen, string child) {
		return screen.transform.Find(child).GetComponent<tk2dSprite>().spriteName;
	}

	// Par 2: 1 move is a birdie, 2 exact, 4 over (no trophy), 5 = par + 3 the trash title.
	[Theory]
	[InlineData(0, "WinScreen", "Win_End")]
	[InlineData(1, "WinScreen", "")]
	[InlineData(3, "MEHScreen", "")]
	[InlineData(4, "MEHScreen", "Trash-End")]
	public void ParGradesTheWin(int wasted, string screen, string title) {
		SaveManager.LevelStats.Value = "Level-1-02:0:0:1";
		SaveManager.Birdies.Value = string.Empty;
		WinPar(1, 2, wasted);
		Assert.Equal(screen, Screen());
		GameObject shown = screen == "WinScreen" ? LM.WinScreen : LM.MEHScreen;
		Assert.Equal(title, Sprite(shown, "Title"));
		Assert.Equal((wasted + 1) + "/2", shown.transform.Find("MoveText").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(wasted == 0 ? "END-trophy-birdie" : "", Sprite(LM.WinScreen, "Trophy"));
		Assert.Equal(wasted == 0, SaveManager.FindBirdieEarned(1, 2));
		Assert.Equal(wasted <= 1, SaveManager.FindTrophyEarned(1, 2));
	}

	[Fact]
	public void StatsKeepTheBestAndUnlockTheNextLevel() {
		SaveManager.LevelStats.Value = "Level-1-01:0:3:1;Level-1-02:1:5:0;Level-1-03:0:0:0";
		// Over par: the trophy and the larger score stay; the next level unlocks.
		WinPar(1, 2, 3);
		Assert.Equal("Level-1-01:0:3:1;Level-1-02:1:5:0;Level-1-03:0:0:1", SaveManager.LevelStats.Value);
		// The world's last level: nothing after it to unlock.
		WinPar(1, 3, 0);
		Assert.Equal("Level-1-01:0:3:1;Level-1-02:1:5:0;Level-1-03:1:1:1", SaveManager.LevelStats.Value);
		// Played means a score above 0 (1-02 is still locked); a trophy is a 1.
		Assert.Equal(1f, SaveManager.FindPercentUnlocked(1));
		Assert.Equal(2f / 3f, SaveManager.FindPercentTrophy(1));
		Assert.True(SaveManager.FindBirdieEarned(1, 3));
	}

	/// <summary>A later launch: a fresh SaveManager loads the cloud save and migrates the old one.</summary>
	static void Launch() {
		GameObject go = new GameObject("Relaunch");
		go.AddComponent<SaveManager>();
		Game.Wait(1);
		Assert.True(SaveManager.ReadyToContinue);
		Object.Destroy(go);
	}

	[Fact]
	public void OldPlayerPrefsSaveMigratesOnce() {
		string[] keys = { "LevelStats", "Birdies", "Mixed", "Cannibals", "World1Trophy", "LastWorld" };
		try {
			File.Delete(Path.Combine(Application.persistentDataPath, "cloud.json"));
			PlayerPrefs.SetString("LevelStats", "Level-1-01:1:3:1\nLevel-1-02:0:5:1");
			PlayerPrefs.SetString("Birdies", "1-1");
			PlayerPrefs.SetString("Mixed", "Orange\nGreen");
			PlayerPrefs.SetInt("Cannibals", 2);
			PlayerPrefs.SetInt("World1Trophy", 1);
			PlayerPrefs.SetInt("LastWorld", 2);
			Launch();
			// Migrated entries are kept; the missing level is added after them.
			Assert.Equal("Level-1-01:1:3:1;Level-1-02:0:5:1;Level-1-03:0:0:0", SaveManager.LevelStats.Value);
			Assert.Equal("1-1", SaveManager.Birdies.Value);
			Assert.Equal("Orange;Green", SaveManager.Mixed.Value);
			Assert.Equal(2, SaveManager.Cannibals.Value);
			Assert.Equal(2, SaveManager.LastWorld.Value);
			Assert.True(SaveManager.World1Trophy.Value);
			Assert.False(SaveManager.World2Trophy.Value);
			Assert.True(SaveManager.GameRestored.Value);
			// Once saved to the cloud, the old save is not read again.
			Cloud.Provider.Storage.Save();
			PlayerPrefs.SetInt("Cannibals", 9);
			Launch();
			Assert.Equal(2, SaveManager.Cannibals.Value);
		}
		finally {
			foreach (string k in keys) PlayerPrefs.DeleteKey(k);
		}
	}

	[Fact]
	public void PushWithoutIapIsIgnored() {
		Game.Open("Title", 1, 1);
		Game.Push("level", "4");
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal(1, MainController.worldIndex);
		Assert.Equal(string.Empty, SaveManager.PushLoad);
	}

	/// <summary>
	/// Wins levelpaint as 1-3 at par (red into blue makes purple, purple into its exit) from that
	/// save; gives World1Unlocked, World1Trophy, Birdie, Cannibalism and PaintSet.
	/// </summary>
	static bool[] WinPaint(string stats, string birdies, int cannibals, string mixed) {
		CloudPrefs.CloudBool[] earned = { SaveManager.World1Unlocked, SaveManager.World1Trophy, SaveManager.Birdie, SaveManager.Cannibalism, SaveManager.PaintSet };
		foreach (CloudPrefs.CloudBool a in earned) a.Value = false;
		SaveManager.LevelStats.Value = stats;
		SaveManager.Birdies.Value = birdies;
		SaveManager.Cannibals.Value = cannibals;
		SaveManager.Mixed.Value = mixed;
		Load("paint", 1, 3);
		Game.Swipe(1, 2, "right");
		Game.Swipe(3, 2, "right");
		Game.Wait(3);
		Assert.Equal("WinScreen", Screen());
		return System.Array.ConvertAll(earned, a => a.Value);
	}

	[Fact]
	public void AWinEarnsWhatTheSaveShows() {
		// World 1 all played but 1-01 without its trophy, no birdie, no cannibal, no orange yet.
		Assert.Equal(new[] { true, false, false, false, false }, WinPaint("Level-1-01:0:4:1;Level-1-02:1:1:1;Level-1-03:0:0:1", "", 0, "Green"));
		Assert.Equal(new[] { true, true, true, true, true }, WinPaint("Level-1-01:1:4:1;Level-1-02:1:1:1;Level-1-03:0:0:1", "2-1", 1, "Orange;Green"));
		Assert.False(SaveManager.World2Unlocked.Value);
		// And the cloud save holds them.
		Cloud.Provider.Initialize(true);
		Assert.True(SaveManager.PaintSet.Value);
	}
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the game once for the whole run (SoundManager boots only once a process), with its files
/// in a fresh folder. Every test class joins the "Game" collection, so tests run one after another.
/// </summary>
public class GameFixture {
	/// <summary>What the boot printed (the start says whether Title was reached).</summary>
	public static string Booted;

	public GameFixture() {
		string data = Path.Combine(Path.GetTempPath(), "paint-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PAINT_DATA", data);
		Game.Output = null;
		Booted = Game.Boot();
	}
}

[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection : ICollectionFixture<GameFixture> {
}

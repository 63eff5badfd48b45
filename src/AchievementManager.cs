using UnityEngine;
using System;
using System.Collections.Generic;
using Trollpants.CloudOnce;

/// <summary>
/// Lives on the Init object. Achievements are SaveManager's cloud bools of the same name, so
/// earning one sets that value; the cloud save is written by the callers.
/// </summary>
public class AchievementManager : MonoBehaviour {

	public static AchievementManager instance;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Sets SaveManager's CloudBool named id, e.g. "Mobius", to true.
	/// </summary>
	public void EarnAchievement(string id) {
		CloudPrefs.CloudBool achievement = (CloudPrefs.CloudBool)typeof(SaveManager).GetField(id).GetValue(null);
		if (!achievement.Value) {
			achievement.Value = true;
			print("Achievement earned: " + id);
		}
	}

	/// <summary>
	/// Earns every achievement the save data shows: each world fully played (WorldNUnlocked) and
	/// fully trophied (WorldNTrophy), a birdie, a cannibal mix, and all three mixed colours.
	/// </summary>
	public void CheckAchievements() {
		for (int w = 1; w <= SaveManager.TotalWorlds; w++) {
			if (SaveManager.FindPercentUnlocked(w) == 1f) {
				EarnAchievement("World" + w + "Unlocked");
			}
			if (SaveManager.FindPercentTrophy(w) == 1f) {
				EarnAchievement("World" + w + "Trophy");
			}
		}

		string[] birdies = SaveManager.Birdies.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		if (birdies.Length > 0) {
			EarnAchievement("Birdie");
		}

		if (SaveManager.Cannibals.Value > 0) {
			EarnAchievement("Cannibalism");
		}

		List<string> mixed = new List<string>(SaveManager.Mixed.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
		if (mixed.Contains("Orange") && mixed.Contains("Green") && mixed.Contains("Purple")) {
			EarnAchievement("PaintSet");
		}
	}
}

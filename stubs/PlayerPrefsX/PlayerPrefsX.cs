// Stand-in for PlayerPrefsX (PlayerPrefs helpers): bools and string arrays kept in Unity's PlayerPrefs.
using UnityEngine;

public static class PlayerPrefsX {
    /// <summary>True when the int under key is 1; false when it is anything else or missing.</summary>
    public static bool GetBool(string key) {
        return PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 1;
    }

    /// <summary>Stores 1 or 0 as an int under the same key.</summary>
    public static void SetBool(string key, bool value) {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>The lines of the string under key, one entry a line; empty when missing or empty.</summary>
    public static string[] GetStringArray(string key) {
        if (!PlayerPrefs.HasKey(key)) return new string[0];
        string text = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(text)) return new string[0];
        return text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
    }
}

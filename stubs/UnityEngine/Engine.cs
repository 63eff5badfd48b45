// Stand-in for Unity's engine (UnityEngine): Application, Time, Screen, Input, Debug, SystemInfo, PlayerPrefs, KeyCode, RuntimePlatform, HideInInspector.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        // Loads at the end of the frame: every object not kept by DontDestroyOnLoad goes, then the scene's builder runs.
        public static void LoadLevel(string name) => Host.pendingLevel = name;

        public static string loadedLevelName { get; internal set; } = "";

        // Always a Linux player build (never the editor).
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        // Set by the start and tests.
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");

        public static int targetFrameRate { get; set; } = -1;

        // Nothing is rendered: writes a blank 1 x 1 PNG.
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC"));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static float timeScale { get; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width => 1024;
        public static int height => 768;
    }

    // Fed by Host: MousePosition, MouseDown/MouseUp and Key hold for one frame.
    public static class Input
    {
        public static Vector3 mousePosition => Host.MousePosition;
        public static bool GetMouseButtonDown(int button) => Host.MouseDownNow(button);
        public static bool GetMouseButtonUp(int button) => Host.MouseUpNow(button);
        public static bool GetKeyDown(KeyCode key) => Host.KeyDownNow(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log(message == null ? "Null" : message.ToString());
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "stand-in-device-0001";
    }

    // Kept between runs, as on a player build: <persistentDataPath>/prefs.json, read on first use, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var e in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                        values[e.Key] = e.Value.ValueKind == JsonValueKind.Number ? e.Value.GetInt32() : (object)e.Value.GetString();
                return values;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) =>
            Values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static int GetInt(string key) =>
            Values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96,
        F = 102, G = 103, R = 114, T = 116,
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        LinuxPlayer = 13,
    }

    public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    // Only here for a using; scenes load through Application.LoadLevel.
    public static class SceneManager { }
}

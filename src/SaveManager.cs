/*
 * Acts as the game's persistent save, setup and analytics hub, kept alive across scene loads and
 * read through static members. Start configures analytics, push notifications and debug flags,
 * counts the level assets per world, and then starts the cloud save provider. When the cloud load
 * completes, CloudLoadComplete runs LoadGame, CreateLevels and the LoadPrices coroutine in that
 * order. LoadPrices ends by calling Continue, which raises ReadyToContinue. Per-level progress
 * lives in one delimited string in LevelStats, and every helper splits it, edits or reads an
 * entry, and joins it back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Trollpants.CloudOnce;

public class SaveManager : MonoBehaviour {
    //Flurry Keys
    private const string AnalyticsIOSKey = "YOUR_FLURRY_IOS_KEY";
    private const string AnalyticsAndroidKey = "YOUR_FLURRY_ANDROID_KEY";

    //Save data
    public static int TotalWorlds = 9;
    /// <summary>
    /// Both flags are overwritten in Start: true in the Unity editor, false on any other platform.
    /// </summary>
    public static int CurrentSlot = 0;
    public static bool DebugBuild = true;
    public static bool UnlockAllLevels = true;
    /// <summary>
    /// Level asset counts indexed by world number, filled in Start; index 0 holds the tutorial
    /// count, so world numbers index it directly.
    /// </summary>
    public static int[] TotalLevels;
    public static bool IAPDebug = false;
    /// <summary>
    /// Set false at the start of Start and true only by Continue, after cloud data, levels and
    /// prices are all in place.
    /// </summary>
    public static bool ReadyToContinue = false;
    public static List<string> LevelList;
    /// <summary>
    /// Pending push action such as "iap-7", set by HandleNotification and consumed and cleared by
    /// LoadFromPush.
    /// </summary>
    public static string PushLoad = string.Empty;
    /// <summary>
    /// Filled from the "interstitialplays" field of the economy data in LoadPrices.
    /// </summary>
    public static int InterstitialPlays = 0;

    //CloudOnce values
    public static CloudPrefs.CloudBool GameRestored = new CloudPrefs.CloudBool("GameRestored", false);
    public static CloudPrefs.CloudInt LastWorld = new CloudPrefs.CloudInt("LastWorld", 1);
    public static CloudPrefs.CloudBool Platform7Unlocked = new CloudPrefs.CloudBool("Platform7Unlocked", false);
    public static CloudPrefs.CloudBool Platform8Unlocked = new CloudPrefs.CloudBool("Platform8Unlocked", false);
    public static CloudPrefs.CloudBool Platform9Unlocked = new CloudPrefs.CloudBool("Platform9Unlocked", false);
    /// <summary>
    /// Entries are joined with ';' and each has the form "Level-W-LL:trophy:score:unlocked", for
    /// example "Level-3-02:1:450:1".
    /// </summary>
    public static CloudPrefs.CloudString LevelStats = new CloudPrefs.CloudString("LevelStats", string.Empty);
    /// <summary>
    /// Entries are joined with ';' and hold the strings passed to AddBirdie; FindBirdieEarned looks
    /// for the form "world-level", such as "3-2".
    /// </summary>
    public static CloudPrefs.CloudString Birdies = new CloudPrefs.CloudString("Birdies", string.Empty);
    public static CloudPrefs.CloudInt Cannibals = new CloudPrefs.CloudInt("Cannibals", 0);
    public static CloudPrefs.CloudInt Pops = new CloudPrefs.CloudInt("Pops", 0);
    /// <summary>
    /// Entries are joined with ';' and hold the color strings passed to AddMix, each at most once.
    /// </summary>
    public static CloudPrefs.CloudString Mixed = new CloudPrefs.CloudString("Mixed", string.Empty);
    public static CloudPrefs.CloudBool World1Unlocked = new CloudPrefs.CloudBool("World1Unlocked", false);
    public static CloudPrefs.CloudBool World1Trophy = new CloudPrefs.CloudBool("World1Trophy", false);
    public static CloudPrefs.CloudBool World2Unlocked = new CloudPrefs.CloudBool("World2Unlocked", false);
    public static CloudPrefs.CloudBool World2Trophy = new CloudPrefs.CloudBool("World2Trophy", false);
    public static CloudPrefs.CloudBool World3Unlocked = new CloudPrefs.CloudBool("World3Unlocked", false);
    public static CloudPrefs.CloudBool World3Trophy = new CloudPrefs.CloudBool("World3Trophy", false);
    public static CloudPrefs.CloudBool World4Unlocked = new CloudPrefs.CloudBool("World4Unlocked", false);
    public static CloudPrefs.CloudBool World4Trophy = new CloudPrefs.CloudBool("World4Trophy", false);
    public static CloudPrefs.CloudBool World5Unlocked = new CloudPrefs.CloudBool("World5Unlocked", false);
    public static CloudPrefs.CloudBool World5Trophy = new CloudPrefs.CloudBool("World5Trophy", false);
    public static CloudPrefs.CloudBool World6Unlocked = new CloudPrefs.CloudBool("World6Unlocked", false);
    public static CloudPrefs.CloudBool World6Trophy = new CloudPrefs.CloudBool("World6Trophy", false);
    public static CloudPrefs.CloudBool World7Unlocked = new CloudPrefs.CloudBool("World7Unlocked", false);
    public static CloudPrefs.CloudBool World7Trophy = new CloudPrefs.CloudBool("World7Trophy", false);
    public static CloudPrefs.CloudBool World8Unlocked = new CloudPrefs.CloudBool("World8Unlocked", false);
    public static CloudPrefs.CloudBool World8Trophy = new CloudPrefs.CloudBool("World8Trophy", false);
    public static CloudPrefs.CloudBool World9Unlocked = new CloudPrefs.CloudBool("World9Unlocked", false);
    public static CloudPrefs.CloudBool World9Trophy = new CloudPrefs.CloudBool("World9Trophy", false);
    public static CloudPrefs.CloudBool Birdie = new CloudPrefs.CloudBool("Birdie", false);
    public static CloudPrefs.CloudBool Powerline = new CloudPrefs.CloudBool("Powerline", false);
    public static CloudPrefs.CloudBool Cannibalism = new CloudPrefs.CloudBool("Cannibalism", false);
    public static CloudPrefs.CloudBool Saturation = new CloudPrefs.CloudBool("Saturation", false);
    public static CloudPrefs.CloudBool PaintSet = new CloudPrefs.CloudBool("PaintSet", false);
    public static CloudPrefs.CloudBool Mobius = new CloudPrefs.CloudBool("Mobius", false);
    public static CloudPrefs.CloudBool Cat = new CloudPrefs.CloudBool("Cat", false);

    //IAP Prices
    public static string IAP_Platform7_Price = "$0.99";
    public static string IAP_Platform8_Price = "$0.99";
    public static string IAP_Platform9_Price = "$0.99";
    public static string IAP_PlatformPack1_Price = "$1.99";

    /// <summary>
    /// Runs once on the persistent object; the cloud initialization at the end triggers the rest of
    /// setup through CloudLoadComplete.
    /// </summary>
    void Start() {
        ReadyToContinue = false;
        // Keeps this object and its coroutines alive across scene changes, so LoadPrices can
        // finish and call Continue after a scene switch.
        DontDestroyOnLoad(gameObject);

        //Initialize Analytics
        StartAnalytics();

        //Init push notifications
        OneSignal.Init(
            "YOUR_ONESIGNAL_APP_ID",
            "YOUR_GCM_PROJECT_NUMBER",
            HandleNotification
        );

        // Editor runs get debug behavior, which wipes all saved data in LoadGame and unlocks every
        // newly created level entry.
        if (Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor) {
            DebugBuild = true;
            UnlockAllLevels = true;
        }
        else {
            DebugBuild = false;
            UnlockAllLevels = false;
        }

        //Generate level totals
        TotalLevels = new int[TotalWorlds + 1];
        for (int w = 0; w <= TotalWorlds; w++) {
            //World 0 is tutorial levels, the rest are gameplay levels.
            if (w == 0) {
                // World 0 counts the assets loaded from the "Levels" resource path instead of a
                // "World0" folder.
                TotalLevels[w] = Resources.LoadAll("Levels").Length;
            }
            else {
                // For example, w = 3 counts the assets under "Levels/World3", which gives
                // CreateLevels and UnlockNext the number of levels in that world.
                TotalLevels[w] = Resources.LoadAll("Levels/World" + w).Length;
            }
        }

        // The handler is subscribed before Initialize so that completion of the load reaches
        // CloudLoadComplete.
        Cloud.Provider.OnCloudLoadComplete += CloudLoadComplete;
        Cloud.Provider.Initialize(true);
    }

    /// <summary>
    /// Acts only when isActive is false and the payload has an "iap" key, for example a value of 7,
    /// which gives "iap-7". During the Init and Splash scenes it only stores PushLoad, leaving it
    /// for a later LoadFromPush call.
    /// </summary>
    static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive) {
        if (!isActive) {
            if (additionalData != null && additionalData.ContainsKey("iap")) {
                PushLoad = "iap-" + additionalData["iap"].ToString();
                if (Application.loadedLevelName != "Init" &&
                    Application.loadedLevelName != "Splash") {
                    LoadFromPush();
                }
            }
        }
    }

    /// <summary>
    /// Consumes PushLoad: from "iap-7", splitting on '-' gives "7", so worldIndex becomes 7 before
    /// the "Levels" scene load starts. PushLoad is cleared in every case, so a push acts at most
    /// once.
    /// </summary>
    public static void LoadFromPush() {
        if (!string.IsNullOrEmpty(PushLoad) && PushLoad.Contains("iap")) {
            MainController.worldIndex = int.Parse(PushLoad.Split("-"[0])[1]);
            MainController.instance.StartLoad("Levels", 0.25f, 1.0f, 0);
        }
        PushLoad = string.Empty;
    }

    //Start analytic tracking
    static void StartAnalytics() {
        Prime31.FlurryAnalytics.setUserID(SystemInfo.deviceUniqueIdentifier);
        Prime31.FlurryAnalytics.startSession(AnalyticsAndroidKey, false);
    }

    /// <summary>
    /// Fetches the economy settings, falls back to the bundled "economy" text asset when the
    /// download reports an error, applies the values, and then calls Continue on both paths.
    /// </summary>
    IEnumerator LoadPrices() {
        string url = "https://economy.example/economy.json";
        // A query string built from the current time down to milliseconds makes each request URL
        // different. The "00" format still prints three digits for milliseconds of 100 or more.
        string randomAppend =
                "?" + System.DateTime.Now.Year.ToString("0000") +
                System.DateTime.Now.Month.ToString("00") +
                System.DateTime.Now.Day.ToString("00") +
                System.DateTime.Now.Hour.ToString("00") +
                System.DateTime.Now.Minute.ToString("00") +
                System.DateTime.Now.Second.ToString("00") +
                System.DateTime.Now.Millisecond.ToString("00");
        WWW priceDownload = new WWW(url + randomAppend);
        // Yielding the WWW object suspends the coroutine until the download finishes or fails.
        yield return priceDownload;

        SimpleJSON.JSONNode data;
        if (!string.IsNullOrEmpty(priceDownload.error)) {
            //failed to download
            print("Failed economy download. Falling back to defaults...");
            TextAsset asset = Resources.Load<TextAsset>("economy");
            data = SimpleJSON.JSON.Parse(asset.text);
        }
        else {
            print("Downloaded economy! Parsing economy...");
            data = SimpleJSON.JSON.Parse(priceDownload.text);
        }

        //Parse data
        InterstitialPlays = data["interstitialplays"].AsInt;

        IAP_Platform7_Price = data["iap_platform7_price"].Value;
        IAP_Platform8_Price = data["iap_platform8_price"].Value;
        IAP_Platform9_Price = data["iap_platform9_price"].Value;
        IAP_PlatformPack1_Price = data["iap_platformpack1_price"].Value;

        //Continue to init
        Continue();
    }

    /// <summary>
    /// Unsubscribes first so that a later load-complete event does not repeat setup. The order
    /// matters: CreateLevels appends entries to the LevelStats that LoadGame has just reset or
    /// migrated.
    /// </summary>
    void CloudLoadComplete(bool value) {
        Cloud.Provider.OnCloudLoadComplete -= CloudLoadComplete;
        LoadGame();
        CreateLevels();
        StartCoroutine(LoadPrices());
        return;
    }

    void Continue() {
        ReadyToContinue = true;
        return;
    }

    /// <summary>
    /// Prepares the save: in debug builds it wipes everything, it migrates legacy PlayerPrefs into
    /// cloud values once, and it seeds the tutorial and interstitial keys.
    /// </summary>
    void LoadGame() {

        if (DebugBuild) {
            // Clears the local prefs before resetting the cloud values, so in debug builds the
            // migration below finds no legacy keys to copy.
            PlayerPrefs.DeleteAll();
            GameRestored.Reset();
            LastWorld.Reset();
            Platform7Unlocked.Reset();
            Platform8Unlocked.Reset();
            Platform9Unlocked.Reset();
            LevelStats.Reset();
            Birdies.Reset();
            Cannibals.Reset();
            Pops.Reset();
            Mixed.Reset();
            World1Unlocked.Reset();
            World1Trophy.Reset();
            World2Unlocked.Reset();
            World2Trophy.Reset();
            World3Unlocked.Reset();
            World3Trophy.Reset();
            World4Unlocked.Reset();
            World4Trophy.Reset();
            World5Unlocked.Reset();
            World5Trophy.Reset();
            World6Unlocked.Reset();
            World6Trophy.Reset();
            World7Unlocked.Reset();
            World7Trophy.Reset();
            World8Unlocked.Reset();
            World8Trophy.Reset();
            World9Unlocked.Reset();
            World9Trophy.Reset();
            Birdie.Reset();
            Powerline.Reset();
            Cannibalism.Reset();
            Saturation.Reset();
            PaintSet.Reset();
            Mobius.Reset();
            Cat.Reset();
        }

        // GameRestored is set true before copying, so the migration runs once per save unless a
        // debug build resets it.
        if (!GameRestored.Value) {
            GameRestored.Value = true;
            //Migrate data
            if (PlayerPrefs.HasKey("LastWorld")) {
                LastWorld.Value = PlayerPrefs.GetInt("LastWorld");
            }
            if (PlayerPrefs.HasKey("Platform7Unlocked")) {
                Platform7Unlocked.Value = PlayerPrefsX.GetBool("Platform7Unlocked");
            }
            if (PlayerPrefs.HasKey("Platform8Unlocked")) {
                Platform8Unlocked.Value = PlayerPrefsX.GetBool("Platform8Unlocked");
            }
            if (PlayerPrefs.HasKey("Platform9Unlocked")) {
                Platform9Unlocked.Value = PlayerPrefsX.GetBool("Platform9Unlocked");
            }
            if (PlayerPrefs.HasKey("LevelStats")) {
                // Legacy arrays are joined with ';' to match the cloud string format, for example
                // ["Level-1-01:0:0:1", "Level-1-02:0:0:0"] becomes
                // "Level-1-01:0:0:1;Level-1-02:0:0:0".
                List<string> prefList = new List<string>(PlayerPrefsX.GetStringArray("LevelStats"));
                string newList = string.Empty;
                for (int i = 0; i < prefList.Count; i++) {
                    if (i != 0) {
                        newList += ";";
                    }
                    newList += prefList[i];
                }
                LevelStats.Value = newList;
            }
            if (PlayerPrefs.HasKey("Birdies")) {
                List<string> prefList = new List<string>(PlayerPrefsX.GetStringArray("Birdies"));
                string newList = string.Empty;
                for (int i = 0; i < prefList.Count; i++) {
                    if (i != 0) {
                        newList += ";";
                    }
                    newList += prefList[i];
                }
                Birdies.Value = newList;
            }
            if (PlayerPrefs.HasKey("Mixed")) {
                List<string> prefList = new List<string>(PlayerPrefsX.GetStringArray("Mixed"));
                string newList = string.Empty;
                for (int i = 0; i < prefList.Count; i++) {
                    if (i != 0) {
                        newList += ";";
                    }
                    newList += prefList[i];
                }
                Mixed.Value = newList;
            }
            if (PlayerPrefs.HasKey("Cannibals")) {
                Cannibals.Value = PlayerPrefs.GetInt("Cannibals");
            }
            if (PlayerPrefs.HasKey("Pops")) {
                Pops.Value = PlayerPrefs.GetInt("Pops");
            }
            if (PlayerPrefs.HasKey("World1Unlocked")) {
                World1Unlocked.Value = PlayerPrefsX.GetBool("World1Unlocked");
            }
            if (PlayerPrefs.HasKey("World1Trophy")) {
                World1Trophy.Value = PlayerPrefsX.GetBool("World1Trophy");
            }
            if (PlayerPrefs.HasKey("World2Unlocked")) {
                World2Unlocked.Value = PlayerPrefsX.GetBool("World2Unlocked");
            }
            if (PlayerPrefs.HasKey("World2Trophy")) {
                World2Trophy.Value = PlayerPrefsX.GetBool("World2Trophy");
            }
            if (PlayerPrefs.HasKey("World3Unlocked")) {
                World3Unlocked.Value = PlayerPrefsX.GetBool("World3Unlocked");
            }
            if (PlayerPrefs.HasKey("World3Trophy")) {
                World3Trophy.Value = PlayerPrefsX.GetBool("World3Trophy");
            }
            if (PlayerPrefs.HasKey("World4Unlocked")) {
                World4Unlocked.Value = PlayerPrefsX.GetBool("World4Unlocked");
            }
            if (PlayerPrefs.HasKey("World4Trophy")) {
                World4Trophy.Value = PlayerPrefsX.GetBool("World4Trophy");
            }
            if (PlayerPrefs.HasKey("World5Unlocked")) {
                World5Unlocked.Value = PlayerPrefsX.GetBool("World5Unlocked");
            }
            if (PlayerPrefs.HasKey("World5Trophy")) {
                World5Trophy.Value = PlayerPrefsX.GetBool("World5Trophy");
            }
            if (PlayerPrefs.HasKey("World6Unlocked")) {
                World6Unlocked.Value = PlayerPrefsX.GetBool("World6Unlocked");
            }
            if (PlayerPrefs.HasKey("World6Trophy")) {
                World6Trophy.Value = PlayerPrefsX.GetBool("World6Trophy");
            }
            if (PlayerPrefs.HasKey("World7Unlocked")) {
                World7Unlocked.Value = PlayerPrefsX.GetBool("World7Unlocked");
            }
            if (PlayerPrefs.HasKey("World7Trophy")) {
                World7Trophy.Value = PlayerPrefsX.GetBool("World7Trophy");
            }
            if (PlayerPrefs.HasKey("World8Unlocked")) {
                World8Unlocked.Value = PlayerPrefsX.GetBool("World8Unlocked");
            }
            if (PlayerPrefs.HasKey("World8Trophy")) {
                World8Trophy.Value = PlayerPrefsX.GetBool("World8Trophy");
            }
            if (PlayerPrefs.HasKey("World9Unlocked")) {
                World9Unlocked.Value = PlayerPrefsX.GetBool("World9Unlocked");
            }
            if (PlayerPrefs.HasKey("World9Trophy")) {
                World9Trophy.Value = PlayerPrefsX.GetBool("World9Trophy");
            }
            if (PlayerPrefs.HasKey("Birdie")) {
                Birdie.Value = PlayerPrefsX.GetBool("Birdie");
            }
            if (PlayerPrefs.HasKey("Powerline")) {
                Powerline.Value = PlayerPrefsX.GetBool("Powerline");
            }
            if (PlayerPrefs.HasKey("Cannibalism")) {
                Cannibalism.Value = PlayerPrefsX.GetBool("Cannibalism");
            }
            if (PlayerPrefs.HasKey("Saturation")) {
                Saturation.Value = PlayerPrefsX.GetBool("Saturation");
            }
            if (PlayerPrefs.HasKey("PaintSet")) {
                PaintSet.Value = PlayerPrefsX.GetBool("PaintSet");
            }
            if (PlayerPrefs.HasKey("Mobius")) {
                Mobius.Value = PlayerPrefsX.GetBool("Mobius");
            }
            if (PlayerPrefs.HasKey("Cat")) {
                Cat.Value = PlayerPrefsX.GetBool("Cat");
            }
        }

        //Tutorial completion check
        TextAsset tut = Resources.Load<TextAsset>("Tutorials/TutorialManifest");
        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(tut.text);
        foreach (SimpleJSON.JSONNode item in json["Tutorials"].AsArray) {
            string id = item["ID"].Value;
            if (!PlayerPrefs.HasKey(id)) {
                PlayerPrefsX.SetBool(id, false);
            }
        }

        //Interstitial check
        if (!PlayerPrefs.HasKey("interstitial")) {
            PlayerPrefs.SetInt("interstitial", 1);
        }
    }

    /// <summary>
    /// Makes sure every level of worlds 1 to TotalWorlds has a LevelStats entry, with level 1 of
    /// each world unlocked; for example, world 2 level 5 becomes "Level-2-05".
    /// </summary>
    void CreateLevels() {
        //Create level stuff
        for (int w = 1; w <= TotalWorlds; w++) {
            for (int l = 1; l <= TotalLevels[w]; l++) {
                if (l == 1) {
                    GenerateNewLevel("Level-" + w + "-" + l.ToString("00"), 1);
                }
                else {
                    GenerateNewLevel("Level-" + w + "-" + l.ToString("00"), 0);
                }
            }
        }
    }

    /// <summary>
    /// Appends a "name:0:0:autoUnlock" entry only when no stored entry contains levelName. Existing
    /// entries keep their progress, and UnlockAllLevels affects only new entries.
    /// </summary>
    void GenerateNewLevel(string levelName, int autoUnlock) {
        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        foreach (string level in statList) {
            int found = level.IndexOf(levelName);
            // An existing entry ends the method before anything is written back.
            if (found != -1) {
                return;
            }
        }
        if (UnlockAllLevels) {
            autoUnlock = 1;
        }
        // For example, "Level-1-01" with autoUnlock 1 gives "Level-1-01:0:0:1": no trophy, no
        // score, unlocked.
        string newLevel = levelName + ":" + 0 + ":" + 0 + ":" + autoUnlock;
        statList.Add(newLevel);
        string newList = string.Empty;

        for (int i = 0; i < statList.Count; i++) {
            if (i > 0) {
                newList += ";";
            }
            newList += statList[i];
        }
        LevelStats.Value = newList;
        print(newLevel);
    }

    /// <summary>
    /// Adds the level string to the Birdies set only if it is absent, then writes the set back
    /// joined with ';'.
    /// </summary>
    public static void AddBirdie(string level) {
        string[] levelParts = Birdies.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);
        List<string> birdieList = new List<string>(levelParts);
        if (!birdieList.Contains(level)) {
            birdieList.Add(level);
        }
        string newList = string.Empty;
        for (int i = 0; i < birdieList.Count; i++) {
            if (i != 0) {
                newList += ";";
            }
            newList += birdieList[i];
        }
        Birdies.Value = newList;
    }

    /// <summary>
    /// Keeps Mixed a set: a color that is already present leaves the string unchanged apart from
    /// empty entries dropped by the split.
    /// </summary>
    public static void AddMix(string color) {
        string[] levelParts = Mixed.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);
        List<string> mixedList = new List<string>(levelParts);
        if (!mixedList.Contains(color)) {
            mixedList.Add(color);
        }
        string newList = string.Empty;
        for (int i = 0; i < mixedList.Count; i++) {
            if (i != 0) {
                newList += ";";
            }
            newList += mixedList[i];
        }
        Mixed.Value = newList;
    }

    /// <summary>
    /// Sets the unlock flag of the level after the given one and keeps its trophy and score fields.
    /// </summary>
    public static void UnlockNext(int world, int level) {
        level += 1;
        // With 12 levels in world 2, finishing level 12 asks for 13, which is out of range, so
        // nothing changes.
        if (level > TotalLevels[world]) {
            return;
        }

        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        // If no entry matches, the loop changes nothing and the join below writes back the same
        // entries.
        for (int i = 0; i < statList.Count; i++) {
            if (statList[i].Contains("Level-" + world + "-" + level.ToString("00"))) {
                string[] levelStats = statList[i].Split(":"[0]);
                // For example, "Level-2-04:0:0:0" becomes "Level-2-04:0:0:1".
                statList[i] = levelStats[0] + ":" + levelStats[1] + ":" + levelStats[2] + ":" + 1;
            }
        }
        string newList = string.Empty;
        for (int i = 0; i < statList.Count; i++) {
            if (i != 0) {
                newList += ";";
            }
            newList += statList[i];
        }
        LevelStats.Value = newList;
    }

    /// <summary>
    /// Keeps the best trophy and the best score separately: a stored "1:500" with trophy 0 and
    /// score 700 becomes "1:700", and the unlock field is carried over.
    /// </summary>
    public static void SaveStats(int world, int level, int trophy, int score) {
        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        for (int i = 0; i < statList.Count; i++) {
            if (statList[i].Contains("Level-" + world + "-" + level.ToString("00"))) {
                string[] levelStats = statList[i].Split(":"[0]);
                // int.Parse throws if the stored fields are not integers, and the exception leaves
                // LevelStats unchanged.
                int lastTrophy = int.Parse(levelStats[1]);
                int lastScore = int.Parse(levelStats[2]);
                if (trophy > lastTrophy) {
                    lastTrophy = trophy;
                }
                if (score > lastScore) {
                    lastScore = score;
                }
                statList[i] = levelStats[0] + ":" + lastTrophy + ":" + lastScore + ":" + levelStats[3];
            }
        }
        string newList = string.Empty;
        for (int i = 0; i < statList.Count; i++) {
            if (i != 0) {
                newList += ";";
            }
            newList += statList[i];
        }
        LevelStats.Value = newList;
    }

    /// <summary>
    /// Returns the share of a world's entries whose trophy field is exactly 1; 3 of 12 gives 0.25.
    /// </summary>
    public static float FindPercentTrophy(int world) {
        int Total = 0;
        int Trophied = 0;

        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        foreach (string level in statList) {
            if (level.IndexOf("Level-" + world) != -1) {
                string[] levelStats = level.Split(":"[0]);
                bool trophyEarned = int.Parse(levelStats[1]) == 1;
                if (trophyEarned) {
                    Trophied++;
                }
                Total++;
            }
        }
        // With no matching entries, Total is 0 and float division gives NaN instead of throwing.
        return (float)Trophied / (float)Total;
    }

    /// <summary>
    /// Counts a world's entries as played when their score field is above 0 and returns that count
    /// over the total; a world with no entries gives NaN.
    /// </summary>
    public static float FindPercentUnlocked(int world) {
        int Total = 0;
        int Unlocked = 0;

        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
     StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        foreach (string level in statList) {
            if (level.IndexOf("Level-" + world) != -1) {
                string[] levelStats = level.Split(":"[0]);
                bool play = int.Parse(levelStats[2]) > 0;
                if (play) {
                    Unlocked++;
                }
                Total++;
            }
        }
        return (float)Unlocked / (float)Total;
    }

    /// <summary>
    /// Returns the unlock flag of the first entry containing the padded name, for example
    /// "Level-4-07", and false when none exists.
    /// </summary>
    public static bool FindUnlocked(int world, int level) {
        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
      StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        foreach (string search in statList) {
            if (search.IndexOf("Level-" + world + "-" + level.ToString("00")) != -1) {
                string[] levelStats = search.Split(":"[0]);
                bool unlocked = int.Parse(levelStats[3]) == 1;
                return unlocked;
            }
        }
        return false;
    }

    /// <summary>
    /// Same lookup as FindUnlocked, but reads the trophy field and treats only the value 1 as
    /// earned.
    /// </summary>
    public static bool FindTrophyEarned(int world, int level) {
        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
  StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        foreach (string search in statList) {
            if (search.IndexOf("Level-" + world + "-" + level.ToString("00")) != -1) {
                string[] levelStats = search.Split(":"[0]);
                bool trophy = int.Parse(levelStats[1]) == 1;
                return trophy;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks for the unpadded key "world-level", such as "4-7", so AddBirdie callers must store
    /// that exact form.
    /// </summary>
    public static bool FindBirdieEarned(int world, int level) {
        string[] levelParts = Birdies.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);
        List<string> birdieList = new List<string>(levelParts);
        if (birdieList.Contains(world + "-" + level)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the stored best score of the first matching entry, converted to float, and 0 when
    /// the level has no entry.
    /// </summary>
    public static float FindBestScore(int world, int level) {
        string[] levelParts = LevelStats.Value.Split(new char[] { ';' },
                StringSplitOptions.RemoveEmptyEntries);

        List<string> statList = new List<string>(levelParts);
        foreach (string search in statList) {
            if (search.IndexOf("Level-" + world + "-" + level.ToString("00")) != -1) {
                string[] levelStats = search.Split(":"[0]);
                int score = int.Parse(levelStats[2]);
                return score;
            }
        }
        return 0;
    }

    /// <summary>
    /// A null parameter dictionary selects the logEvent overload without parameters, and isTimed is
    /// passed through in both cases.
    /// </summary>
    public static void LogEvent(string eventName,
            Dictionary<string, string> eventParms = null, bool isTimed = false) {
        if (eventParms == null) {
            Prime31.FlurryAnalytics.logEvent(eventName, isTimed);
        }
        else {
            Prime31.FlurryAnalytics.logEvent(eventName, eventParms, isTimed);
        }
    }
}

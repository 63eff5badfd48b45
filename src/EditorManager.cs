/*
 * Runs the level editor scene. It reads a level text file, or a bundled template when none is
 * found, into the tileMap grid, spawns a scene object for each tile, lets the user place blocks
 * and set per-tile options through pop-up wheels, and writes the grid back as text. Scenes pass
 * requests to each other through PlayerPrefs: Start acts on the Editor-Load request left by the
 * load panel, and the Game scene gets a file path in Editor-LoadLevel for testing or screenshots.
 * OnGUI draws the panels and Update reads input. Open panels and wheels, held in the GUI flags and
 * wheel fields, block both placing and choosing blocks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using DG.Tweening;

/// <summary>
/// Expects child transforms named Level and Container, which receive every spawned tile and
/// preview, and a main camera whose rays can hit the spawned Grid colliders. Unity calls Start
/// once, then Update and OnGUI every frame.
/// </summary>
public class EditorManager : MonoBehaviour
{
	/// <summary>
	/// Setup.
	/// </summary>
	// Block Types.
	public GameObject Colors;
	/// <summary>
	/// The wheel prefabs, Colors and the three after it, are cloned on right-click. Their handlers
	/// switch on each button's object name, so those names must match the cases in HandleColor,
	/// HandleNumbers, HandleRebounds and HandleOneWays.
	/// </summary>
	public GameObject Numbers;
	public GameObject Rebounds;
	public GameObject OneWays;
	/// <summary>
	/// The prefabs from here down are cloned both as the follow-the-mouse preview in ChooseBlock
	/// and as placed tiles in GenerateTile. Grid serves as the floor tile, as the border wall and
	/// as the Wall block.
	/// </summary>
	public GameObject Eraser;
	public GameObject Grid;
	public GameObject Painter;
	public GameObject BlockerDown;
	public GameObject BlockerUp;
	public GameObject Raiser;
	public GameObject Seesaw;
	public GameObject Exit;
	public GameObject Tarpit;
	public GameObject Teleporter;
	public GameObject Rebound;
	public GameObject PaintGrate;
	public GameObject OneWay;

	// GUI.
	public tk2dTextMesh SavedText;
	/// <summary>
	/// Update rewrites both labels every frame. SavedText is also tinted red and scaled up when a
	/// quit or load is asked for with no save in the current minute.
	/// </summary>
	public tk2dTextMesh LevelText;
	public Camera UICamera;
	public GameObject UISquare;
	public Transform UIContainer;
	public GameObject BlockInput;

	// Tile Map.
	[HideInInspector]
	public TileData[,] tileMap;

	// Private Variables.
	private string savedTime = string.Empty;
	/// <summary>
	/// Scroll position of the load list, kept in a field because OnGUI rebuilds the scroll view on
	/// every call.
	/// </summary>
	private Vector2 scroll = Vector2.zero;

	// GUI.
	private bool GUILoad = true;
	/// <summary>
	/// With GUILoad above starting true, the load list shows until a level is loaded. Each
	/// GUIConfirm flag turns its button into a YES/NO prompt from the next OnGUI pass on.
	/// </summary>
	private bool GUIHelp;
	private bool GUISetting;
	private bool GUIConfirmQuit;
	private bool GUIConfirmLoad;
	private bool GUIConfirmSave;
	private bool GUIConfirmTest;
	/// <summary>
	/// World, Level and Par hold the raw strings typed in the settings fields and go straight into
	/// file paths and the saved par line. OnGUI treats only the string "0" in World or Level as
	/// unset, and then it blocks SAVE.
	/// </summary>
	private string World = "0";
	private string Level = "0";
	private string Par = "99";
	private string currentBlock = "None";
	/// <summary>
	/// Read from the width= and height= lines by LoadLevel. GenerateTile uses them to find border
	/// cells and to centre the grid.
	/// </summary>
	private int mapWidth;
	private int mapHeight;
	/// <summary>
	/// Block code of the current selection, using the same codes GenerateTile switches on. A value
	/// of -1 means nothing is selected and makes PlaceBlock do nothing.
	/// </summary>
	private int ChosenInt;
	/// <summary>
	/// Preview clone that Update moves to the snapped grid cell. ChooseBlock destroys and replaces
	/// it on every accepted choice.
	/// </summary>
	private GameObject ChosenBlock;
	/// <summary>
	/// TileInfo of the grid tile under the last right-click. The wheel handlers write their option
	/// into it and copy its data into tileMap.
	/// </summary>
	private TileInfo ChosenData;
	/// <summary>
	/// Open wheel instances. While any of them is set, PlaceBlock does nothing and ChooseBlock
	/// closes the wheels instead of changing the selection.
	/// </summary>
	private GameObject ColorObject;
	private GameObject NumberObject;
	private GameObject ReboundObject;
	private GameObject OneWayObject;
	/// <summary>
	/// Set by LoadLevel. Until then OnGUI hides the test, help, save, load and settings controls,
	/// and Update shows No Level Loaded.
	/// </summary>
	private bool LevelLoaded;

	// Screenshot.
	public static List<FileInfo> ScreenshotFiles;

	// Game colors.
	public static Color[] GameColors = {
		Color.white,
		new Color (242/255f, 107/255f, 76/255f, 1f),
		new Color (104/255f, 216/255f, 195/255f, 1f),
		new Color (232/255f, 207/255f, 86/255f, 1f),
		new Color (255/255f, 153/255f, 77/255f, 1f),
		new Color (177/255f, 234/255f, 104/255f, 1f),
		new Color (196/255f, 131/255f, 234/255f, 1f)
	};

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// Set the frame rate.
		Application.targetFrameRate = 60;

		// Loading level upon Start.
		if (PlayerPrefs.HasKey ("Editor-Load")) {
			// Load a premade template.
			if (PlayerPrefs.GetString ("Editor-Load") == "Template") {
				// A Template request skips the disk and loads the bundled template. World and
				// Level keep their defaults of "0", so saving stays blocked until the settings are
				// changed.
				LoadLevel (true);
			} else if (PlayerPrefs.GetString ("Editor-Load") == "Level") {
				// Load a premade level.
				World = PlayerPrefs.GetString ("Editor-World");
				// World and Level must be set before LoadLevel, because it builds the file path
				// from them.
				Level = PlayerPrefs.GetString ("Editor-Level");
				LoadLevel ();
			}
		}
		// Clearing the request keys means a later entry into this scene starts with the load list
		// unless a panel sets the keys again.
		PlayerPrefs.SetString ("Editor-Load", string.Empty);
		PlayerPrefs.SetString ("Editor-World", string.Empty);
		PlayerPrefs.SetString ("Editor-Level", string.Empty);

		// If Screenshot Mode is enabled retrieve the new strings.
		if (PlayerPrefsX.GetBool ("Editor-Screenshots")) {
			// In screenshot mode the editor is re-entered after each capture in the Game scene;
			// the first entry is the level just shot, so it is dropped before the next one is
			// picked.
			// The list is static only, so after a restart or a run that found no levels it may be
			// missing or empty; the mode then ends here.
			if (ScreenshotFiles != null && ScreenshotFiles.Count > 0) {
				ScreenshotFiles.RemoveAt (0);
			}
			if (ScreenshotFiles != null && ScreenshotFiles.Count > 0) {
				NextScreenshot ();
			} else {
				// Kill Screenshot Mode.
				PlayerPrefsX.SetBool ("Editor-Screenshots", false);
				ScreenshotFiles = null;
			}
		}
	}
	
	/// <summary>
	/// Nexts the screenshot.
	/// </summary>
	private void NextScreenshot ()
	{
		// Marks MainController.editorTransition, passes the full path of the first queued file in
		// Editor-LoadLevel, then switches to the Game scene. The Editor-Load keys are cleared so
		// the return to this scene does not also load a level into the editor.
		MainController.editorTransition = true;
		PlayerPrefs.SetString ("Editor-Load", string.Empty);
		PlayerPrefs.SetString ("Editor-World", string.Empty);
		PlayerPrefs.SetString ("Editor-Level", string.Empty);
		PlayerPrefs.SetString ("Editor-LoadLevel", ScreenshotFiles [0].FullName);
		Application.LoadLevel ("Game");
	}

	/// <summary>
	/// Screenshots all levels.
	/// </summary>
	private void ScreenshotAllLevels ()
	{
		// The Editor-Screenshots flag lives in PlayerPrefs so that Start knows, on each return
		// from the Game scene, to advance the queue.
		PlayerPrefsX.SetBool ("Editor-Screenshots", true);
		// The list is static, so it outlives the scene change; this is how Start finds the
		// remaining levels when the scene is entered again.
		ScreenshotFiles = new List<FileInfo> ();

		// Delete current screenshots.
		if (Directory.Exists (Application.persistentDataPath + "/Screenshots")) {
			// Each subfolder under Screenshots is emptied of files and removed, and then the
			// Screenshots folder itself is removed.
			string[] directories = Directory.GetDirectories (Application.persistentDataPath + "/Screenshots");
			foreach (string directory in directories) {
				string[] files = Directory.GetFiles (directory);
				foreach (string file in files) {
					File.Delete (file);
				}
				Directory.Delete (directory);
			}
			Directory.Delete (Application.persistentDataPath + "/Screenshots");
		}

		// Populate to the list of new screenshots each level.
		for (int w = 1; w <= SaveManager.TotalWorlds; w++) {
			// Worlds run from 1 to SaveManager.TotalWorlds and any missing World folder is
			// skipped. The queue therefore holds world 1's levels first, each world in
			// level-number order.
			if (Directory.Exists (Application.persistentDataPath + "/World" + w)) {
				DirectoryInfo info = new DirectoryInfo (Application.persistentDataPath + "/World" + w);
				// Files are sorted by the number after the second 'l' in the name without
				// extension, so "level10" comes after "level9" rather than after "level1".
				// Splitting "level10" on 'l' gives "", "eve", "10". A name without two 'l's throws;
				// one without a number there sorts first.
				foreach(FileInfo f in info.GetFiles ("*.txt").OrderBy (f => int.TryParse (f.Name.Split ("."[0])[0].Split ("l"[0])[2], out int n) ? n : 0)) {
					ScreenshotFiles.Add (f);
				}
			}
		}

		// Start Screenshot Mode and retrieve first; with no level files there is nothing to shoot.
		if (ScreenshotFiles.Count > 0) {
			NextScreenshot ();
		} else {
			PlayerPrefsX.SetBool ("Editor-Screenshots", false);
		}
	}

	/// <summary>
	/// Draws all the GUI.
	/// </summary>
	void OnGUI ()
	{
		// Options.
		GUILayout.BeginArea (new Rect (10, 100, 175, 550));
		// Controls in this area appear only after LoadLevel. The area is begun and ended either
		// way, so the GUILayout Begin and End calls stay paired.
		if (LevelLoaded) {

			// Test.
			if (File.Exists (Application.persistentDataPath + "/World" + World + "/level" + Level + ".txt")) {
				// TEST LEVEL is offered only when a file exists at the path built from the current
				// World and Level strings.
				GUILayout.BeginHorizontal ();
				if (GUIConfirmTest) {

					GUI.contentColor = Color.black;
					GUILayout.Label ("Are you sure?");
					GUI.contentColor = Color.white;

					if (GUILayout.Button ("YES")) {
						GUIConfirmTest = false;

						// The level is saved before the switch, so the Game scene reads a file
						// that has the current edits. The path is handed over in Editor-LoadLevel.
						ReportSession ();

						PlayerPrefs.SetString ("Editor-Load", string.Empty);
						PlayerPrefs.SetString ("Editor-World", string.Empty);
						PlayerPrefs.SetString ("Editor-Level", string.Empty);
						PlayerPrefs.SetString ("Editor-LoadLevel", Application.persistentDataPath + "/World" + World + "/level" + Level + ".txt");
						Application.LoadLevel ("Game");
					}

					if (GUILayout.Button ("NO")) {
						GUIConfirmTest = false;
					}

				} else {

					if (GUILayout.Button ("TEST LEVEL", GUILayout.Width (125))) {
						GUIConfirmTest = true;
					}

				}
				GUILayout.EndHorizontal ();
			}

			// Current Block Reveal.
			GUILayout.BeginHorizontal ();
			GUI.contentColor = Color.black;
			GUILayout.Label ("Current Block: " + currentBlock);
			GUI.contentColor = Color.white;
			GUILayout.EndHorizontal ();

			// Help
			GUILayout.BeginHorizontal ();
			string helpbut = "OPEN HELP";
			if (GUIHelp) {
				helpbut = "CLOSE HELP";
			}
			if (GUILayout.Button (helpbut, GUILayout.Width (100))) {
				if (GUIHelp) {
					GUIHelp = false;
				} else {
					GUIHelp = true;
				}
			}
			GUILayout.EndHorizontal ();

			// Help GUI.
			if (GUIHelp) {

				GUI.contentColor = Color.black;
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("LMB : Place Block");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("RMB : Open Color Wheel");
				GUILayout.EndHorizontal ();

								GUILayout.BeginHorizontal ();
				GUILayout.Label ("~ : No Selection");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				// The labels name keys, not block codes: Update maps key 6 to code 10 and key 7 to
				// code 5.
				GUILayout.Label ("1 : Eraser");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("2 : Paintball");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("3 : Wall");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("4 : Exit");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("5 : Down Wall");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("6 : Up Wall");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("7 : Up-Down Wall");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("8 : Seesaw Up");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("9 : Seesaw Down");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("0 : Tarpit");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("T : Teleporter");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("R : Rebound");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("G : Paint Grate");
				GUILayout.EndHorizontal ();

				GUILayout.BeginHorizontal ();
				GUILayout.Label ("F : One Way");
				GUILayout.EndHorizontal ();

				GUI.contentColor = Color.white;
			}
		}
		GUILayout.EndArea ();

		// Top Right.
		GUILayout.BeginArea (new Rect (25, 30, 100, 100));
		// The prompt stays up until YES or NO is pressed. YES clears the editor load keys, so a
		// later return to the editor starts with the load list.
		if (GUIConfirmQuit) {
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Are you sure?");
			GUILayout.EndHorizontal ();
			GUILayout.BeginHorizontal ();
			if (GUILayout.Button ("YES")) {
				PlayerPrefs.SetString ("Editor-Load", string.Empty);
				PlayerPrefs.SetString ("Editor-World", string.Empty);
				PlayerPrefs.SetString ("Editor-Level", string.Empty);
				Application.LoadLevel ("Title");
			}
			if (GUILayout.Button ("NO")) {
				GUIConfirmQuit = false;
			}
			GUILayout.EndHorizontal ();
		} else {
			GUILayout.BeginHorizontal ();
			if (GUILayout.Button ("QUIT")) {
				// savedTime holds the clock time of the last save in h:mm tt form, such as 3:05
				// PM. If it matches the current minute, the editor quits at once. Otherwise,
				// including before any save, it flashes the Last Saved label and asks for
				// confirmation. A save at 3:05 PM followed by QUIT at 3:06 PM asks.
				if (savedTime != System.DateTime.Now.ToString ("h:mm tt")) {
					// Stop Texts.
					DOTween.Kill (SavedText, false);
					// Reset Scales.
					SavedText.scale = new Vector3 (.5f, .5f, .5f);
					// Reset Colors.
					SavedText.color = Color.white;
					// Blink Red.
					DOTween.To (() => SavedText.color, x => SavedText.color = x, Color.red, .25f).SetEase (Ease.InOutCubic).SetLoops (2, LoopType.Yoyo);
					// Pop in and out.
					SavedText.transform.DOScale (Vector3.one * .75f, .25f).SetEase (Ease.InOutCubic).SetLoops (2, LoopType.Yoyo);
					// Confirm.
					GUIConfirmQuit = true;
				} else {
					PlayerPrefs.SetString ("Editor-Load", string.Empty);
					PlayerPrefs.SetString ("Editor-World", string.Empty);
					PlayerPrefs.SetString ("Editor-Level", string.Empty);
					Application.LoadLevel ("Title");
				}
			}
			GUILayout.EndHorizontal ();
		}

		GUILayout.BeginHorizontal ();
		// Available whether or not a level is loaded. It deletes the old screenshots and starts
		// the level-by-level run in the Game scene.
		if (GUILayout.Button ("Grab Screens")) {
			ScreenshotAllLevels ();
		}
		GUILayout.EndHorizontal ();
		GUILayout.EndArea ();

		// Top Center
		GUILayout.BeginArea (new Rect ((Screen.width / 2 - 100), 5, 200, 100));
		if (LevelLoaded) {

			// Save
			GUILayout.BeginHorizontal ();
			// Setting Check.
			if (World == "0" || Level == "0") {
				// Only the literal string 0 counts as unset. Any other text, an empty field
				// included, enables saving to a path built from it.
				GUI.contentColor = Color.red;
				GUILayout.Label ("CHANGE SETTINGS TO SAVE.");
				GUI.contentColor = Color.white;
			} else if (GUIConfirmSave) {
				GUILayout.Label ("Are you sure?");
				if (GUILayout.Button ("YES")) {
					GUIConfirmSave = false;
					// YES writes the file and stamps savedTime. That stamp also lets a quit or
					// load in the same minute go through without a prompt.
					ReportSession ();
				}
				if (GUILayout.Button ("NO")) {
					GUIConfirmSave = false;
				}
			} else {
				if (GUILayout.Button ("SAVE")) {
					GUIConfirmSave = true;
				}
			}
			GUILayout.EndHorizontal ();

			// Load
			GUILayout.BeginHorizontal ();
			if (GUIConfirmLoad) {
				GUILayout.Label ("Are you sure?");
				if (GUILayout.Button ("YES")) {
					GUIConfirmLoad = false;
					// Reached from the prompt shown when there is no save this minute; ToggleLoad
					// then opens the list.
					ToggleLoad ();
				}
				if (GUILayout.Button ("NO")) {
					GUIConfirmLoad = false;
				}
			} else {
				string But = "OPEN LOAD LEVEL";
				if (GUILoad) {
					But = "CLOSE LOAD LEVEL";
				}
				if (GUILayout.Button (But)) {
					// Opening the list goes through the same minute check as QUIT; closing it
					// never asks.
					if (!GUILoad) {
						// Menu not open.
						if (savedTime != System.DateTime.Now.ToString ("h:mm tt")) {
							// Stop Texts.
							DOTween.Kill (SavedText, false);
							// Reset Scales.
							SavedText.scale = new Vector3 (.5f, .5f, .5f);
							// Reset Colors.
							SavedText.color = Color.white;
							// Blink Red.
							DOTween.To (() => SavedText.color, x => SavedText.color = x, Color.red, .25f).SetEase (Ease.InOutCubic).SetLoops (2, LoopType.Yoyo);
							// Pop in and out.
							SavedText.transform.DOScale (Vector3.one * .75f, .25f).SetEase (Ease.InOutCubic).SetLoops (2, LoopType.Yoyo);
							// Confirm.
							GUIConfirmLoad = true;
						} else {
							ToggleLoad ();
						}
					} else {
						// Menu open.
						ToggleLoad ();
					}
				}
			}
			GUILayout.EndHorizontal ();

			// Settings.
			GUILayout.BeginHorizontal ();
			string SetBut = "OPEN SETTINGS";
			if (GUISetting) {
				SetBut = "CLOSE SETTINGS";
			}
			if (GUILayout.Button (SetBut)) {
				ToggleSettings ();
			}
			GUILayout.EndHorizontal ();
		}
		GUILayout.EndArea ();
		
		// Load.
		if (GUILoad) {
			// Drawn whenever GUILoad is set, even before any level is loaded, which is how the
			// first level gets picked.
			GUILayout.BeginArea (new Rect (Screen.width / 2 - 50, 100, 100, 200));
			scroll = GUILayout.BeginScrollView (scroll);

			GUILayout.BeginHorizontal ();
			GUI.contentColor = Color.black;
			GUILayout.Label ("Load Level");
			GUI.contentColor = Color.white;
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			if (GUILayout.Button ("Template")) {
				// Assign the Template nonsense.
				PlayerPrefs.SetString ("Editor-Load", "Template");
				// Reloading the Editor scene lets Start read the request, so the current scene's
				// objects are dropped without clearing them by hand.
				Application.LoadLevel ("Editor");
			}
			GUILayout.EndHorizontal ();

			for (int w = 1; w <= SaveManager.TotalWorlds; w++) {
				if (Directory.Exists (Application.persistentDataPath + "/World" + w)) {
					DirectoryInfo info = new DirectoryInfo (Application.persistentDataPath + "/World" + w);
					GUI.contentColor = Color.black;
					GUILayout.Label ("World " + w);
					GUI.contentColor = Color.white;
					// Same numeric ordering as in ScreenshotAllLevels; a level name that is not a
					// number sorts first.
					foreach(FileInfo f in info.GetFiles ("*.txt").OrderBy (f => int.TryParse (f.Name.Split ("."[0])[0].Split ("l"[0])[2], out int n) ? n : 0)) {
						GUILayout.BeginHorizontal ();
						if (GUILayout.Button (f.Name)) {
							// A name such as level12.txt gives s = level12 and l = 12, the third
							// piece after splitting on 'l'. The world number comes from the loop,
							// not from the file name.
							string s = f.Name.Split ("."[0])[0];
							string l = s.Split ("l"[0])[2];
							PlayerPrefs.SetString ("Editor-Load", "Level");
							PlayerPrefs.SetString ("Editor-World", w.ToString ());
							PlayerPrefs.SetString ("Editor-Level", l);
							Application.LoadLevel ("Editor");
						}
						GUILayout.EndHorizontal ();
					}
				}
			}
			GUILayout.EndScrollView ();
			GUILayout.EndArea ();
		}

		// Settings.
		if (GUISetting) {
			GUILayout.BeginArea (new Rect (Screen.width / 2 - 50, 100, 100, 100));
			GUILayout.BeginHorizontal ();
			GUI.contentColor = Color.black;
			GUILayout.Label ("Settings");
			GUI.contentColor = Color.white;
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUI.contentColor = Color.black;
			GUILayout.Label ("World:");
			GUI.contentColor = Color.white;
			// TextField returns the edited string on every pass, so typing changes World, Level
			// and Par at once. The paths used by TEST and SAVE change with them.
			World = GUILayout.TextField (World);
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUI.contentColor = Color.black;
			GUILayout.Label ("Level:");
			GUI.contentColor = Color.white;
			Level = GUILayout.TextField (Level);
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUI.contentColor = Color.black;
			GUILayout.Label ("Par:");
			GUI.contentColor = Color.white;
			Par = GUILayout.TextField (Par);
			GUILayout.EndHorizontal ();

			GUILayout.EndArea ();
		}
	}

	/// <summary>
	/// Toggles the load.
	/// </summary>
	private void ToggleLoad ()
	{
		// The load and settings panels are exclusive, so opening one closes the other. ChooseBlock
		// returns early while GUILoad is still set, so the selection is cleared only when the list
		// is being opened.
		GUISetting = false;

		// Kill selected block if any.
		ChooseBlock (-1);

		// Update GUI.
		if (GUILoad) {
			GUILoad = false;
		} else {
			GUILoad = true;
		}
	}

	/// <summary>
	/// Toggles the settings.
	/// </summary>
	private void ToggleSettings ()
	{
		// Works like ToggleLoad for the settings panel. LoadLevel relies on this call to open the
		// settings panel after a load, since GUISetting starts false.
		GUILoad = false;

		// Kill selected block if any.
		ChooseBlock (-1);

		// Update GUI.
		if (GUISetting) {
			GUISetting = false;
		} else {
			GUISetting = true;
		}
	}

	/// <summary>
	/// Removes emptiness from a string.
	/// </summary>
	/// <returns>The emptiness.</returns>
	/// <param name="s">S.</param>
	private string RemoveEmpties (string s)
	{
		// Builds a copy of s without spaces and, on platforms whose newline is a single character,
		// without that character. A cell such as " 3" becomes "3" before int.TryParse in
		// LoadLevel.
		string x = string.Empty;
		foreach (char o in s) {
			if (o.ToString () != System.Environment.NewLine && o.ToString () != string.Empty && o.ToString () != " ") {
				x = x + o;
			}
		}
		return x;
	}

	/// <summary>
	/// Finds a certain string in a text string.
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="s">The key.</param>
	/// <param name="search">Search.</param>
	private int FindValue (string s, string search)
	{
		// Returns the value after the first '=' on the first line containing the key; 0 when no
		// line matches or the value is not a number.
		using (StringReader reader = new StringReader(search)) {
			// Matching uses Contains, so the first line holding the key anywhere wins. For the
			// line width=9, the piece after '=' is 9.
			string line = string.Empty;
			do {
				line = reader.ReadLine ();
				if (line != null) {
					if (line.Contains (s)) {
						int value;
						int.TryParse (line.Split ("="[0])[1], out value);
						return value;
					}
				}
			} while(line != null);
		}
		return 0;
	}

	/// <summary>
	/// Finds a certain string in a text string.
	/// </summary>
	/// <returns>The value.</returns>
	/// <param name="s">The key.</param>
	/// <param name="search">Search.</param>
	private string FindName (string s, string search)
	{
		// Uses the same scan as FindValue but returns the raw text between the first and second
		// '=' of the first matching line. It returns an empty string when no line matches;
		// name=Cave gives Cave.
		using (StringReader reader = new StringReader(search)) {
			string line = string.Empty;
			do {
				line = reader.ReadLine ();
				if (line != null) {
					if (line.Contains (s)) {
						return line.Split ("="[0])[1];
					}
				}
			} while(line != null);
		}
		return string.Empty;
	}

	/// <summary>
	/// Finds the color of the value.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="s">S.</param>
	private Color FindColor (int s)
	{
		// 0 gives white, and single-digit codes 1 to 7 index GameColors at one less, so 2 gives
		// GameColors[1]. The two-digit codes 23, 34 and 24 pick indexes 6, 5 and 4, the values
		// HandleColor stores for Purple, Green and Orange. Any other code with more than one
		// character, negatives included, leaves Color.clear.
		Color _color = Color.clear;
		if (s.ToString ().Length > 1) {
			// Combination Colors.
			if (s == 23) {
				_color = GameColors [6];
			}
			if (s == 34) {
				_color = GameColors [5];
			}
			if (s == 24) {
				_color = GameColors [4];
			}
		} else {
			// Base Colors.
			if (s == 0) {
				_color = Color.white;
			} else {
				_color = GameColors [s - 1];
			}
		}
		return _color;
	}

	/// <summary>
	/// Loads a level, Defaults to a prebuilt template.
	/// </summary>
	private void LoadLevel (bool overrideName = false)
	{
		// Hides the load list and marks a level as loaded before reading, so OnGUI shows the
		// editing controls from its next pass.
		GUILoad = false;
		LevelLoaded = true;

		string fileReport = string.Empty;
		// overrideName forces the template. Otherwise the file for the current World and Level is
		// read if it exists, and a missing or empty file falls back to
		// Resources/LevelEditor/template.
		if (!overrideName && Directory.Exists (Application.persistentDataPath + "/World" + World) && File.Exists (Application.persistentDataPath + "/World" + World + "/level" + Level + ".txt")) {
			fileReport = File.ReadAllText (Application.persistentDataPath + "/World" + World + "/level" + Level + ".txt");
		}
		// No File.
		if (string.IsNullOrEmpty (fileReport)) {
			TextAsset asset = Resources.Load ("LevelEditor/template") as TextAsset;
			fileReport = asset.text;
		}

		// Get Report Details.
		mapWidth = FindValue ("width=", fileReport);
		mapHeight = FindValue ("height=", fileReport);
		Par = FindValue ("par=", fileReport).ToString ();
		// Width and height come from FindValue, so a missing line gives 0 and an empty tileMap.
		// Par has just been replaced by the file's value, or 0 if the file has none.
		tileMap = new TileData[mapWidth, mapHeight];

		// lineNumber counts from 1, and layerNumber holds the line of the latest [layer] marker,
		// or -1 outside a layer. The line after the marker is type=..., the data= line after that
		// is skipped, and from the third line on each line with a comma is one row.
		int lineNumber = 0;
		int layerNumber = -1;
		using (StringReader reader = new StringReader(fileReport)) {
			string line = string.Empty;
			string layerType = string.Empty;
			int y = 0;
			int x = 0;
			while ((line = reader.ReadLine ()) != null) {
				lineNumber++;
				if (line.Contains ("[layer]")) {
					layerNumber = lineNumber;
				}
				if (lineNumber == (layerNumber + 1) && layerNumber != -1) {
					// Splitting type=object on '=' gives object. Each layer restarts at the top
					// row, y = mapHeight - 1, because rows are stored top first.
					layerType = line.Split (new[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries) [1];
					y = (mapHeight - 1);
					x = 0;
				}
				if (lineNumber >= (layerNumber + 3) && layerNumber != -1) {
					if (line.Contains (",")) {
						// A row yields its cells plus an empty piece after the trailing comma.
						// Pieces that fail to parse still advance x, so for a 9-wide row the cells
						// fill x 0 to 8 and the empty piece only moves x to 9.
						string[] split = line.Split (","[0]);
						foreach (string s in split) {
							int value = 0;
							if (int.TryParse (RemoveEmpties (s), out value)) {
								// A layer type other than object or options stores nothing, though
								// x and y still advance.
								switch (layerType) {
								case "object":
									tileMap [x, y].objectLayer = value;
									break;
								case "options":
									tileMap [x, y].optionsLayer = value;
									break;
								}
								// Each tile records its own coordinates, so later edits can write
								// back to tileMap[data.x, data.y].
								tileMap [x, y].x = x;
								tileMap [x, y].y = y;
							}
							x++;
						}
						x = 0;
						y--;
					} else {
						// The first line without a comma, such as the blank line before the next
						// [layer], ends the layer.
						layerNumber = -1;
					}
				}
			}
		}

		// Generate Level.
		for (int x = 0; x < mapWidth; x++) {
			for (int y = 0; y < mapHeight; y++) {
				TileData _data = tileMap [x, y];
				// Tiles are spawned only after both layers are read, because GenerateTile needs
				// the object and options values together. The object it returns is kept in the
				// tile's obj.
				_data.obj = GenerateTile (_data);
				tileMap [x, y] = _data;
			}
		}

		// Opens the settings panel so World, Level and Par can be checked right after loading.
		ToggleSettings ();
	}

	/// <summary>
	/// Places down object.
	/// </summary>
	private void PlaceBlock ()
	{
		// Do not place.
		if (GUILoad || GUISetting || ColorObject != null || NumberObject != null || ReboundObject != null || OneWayObject != null || ChosenInt == -1) {
			// Nothing is placed while a panel or wheel is open or while nothing is selected
			// (ChosenInt -1).
			return;
		}
		
		// Find grid.
		RaycastHit[] hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		// RaycastAll returns every collider on the mouse ray, and the first one named Grid is
		// used. Border floor tiles lost their collider in GenerateTile, so the ray never picks a
		// border cell here.
		foreach (RaycastHit hit in hits) {
			if (hit.collider != null && hit.collider.name == "Grid") {
				TileInfo info = hit.collider.GetComponent<TileInfo> ();
				TileData data = info.data;
				// Only the object code changes and the option value is kept, so replacing a
				// paintball with an exit keeps its colour code.
				data.objectLayer = ChosenInt;
				hit.collider.GetComponent<TileInfo> ().data = data;

				// Destroy Old Object.
				Destroy (hit.collider.GetComponent<TileInfo> ().dataObject);
				// Exit, Tarpit, Paint Grate and One Way hide the floor tile's renderer, the same
				// four codes GenerateTile hides on load. Every other choice shows it again, the
				// eraser's code 0 included.
				if (ChosenInt == 3 || ChosenInt == 8 || ChosenInt == 12 || ChosenInt == 13) {
					hit.collider.GetComponent<Renderer> ().enabled = false;
				} else {
					hit.collider.GetComponent<Renderer> ().enabled = true;
				}

				// Set New Data.
				tileMap [data.x, data.y] = data;
				// With ignoreGrid set, GenerateTile makes no new floor tile and spawns only the
				// block. For the eraser it spawns nothing and returns null.
				hit.collider.GetComponent<TileInfo> ().dataObject = GenerateTile (data, true);

				// Break the light bulb.
				break;
			}
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// Edit Labels.
		if (LevelLoaded) {
			// The labels are rebuilt every frame from World, Level and savedTime, so edits in the
			// settings fields show at once.
			LevelText.text = "Editting Level " + World + "-" + Level;
			if (string.IsNullOrEmpty (savedTime)) {
				SavedText.text = "Last Saved: Never";
			} else {
				SavedText.text = "Last Saved: " + savedTime;
			}
		} else {
			SavedText.text = string.Empty;
			LevelText.text = "No Level Loaded";
		}

		// Keyboard Input Changing.
		if (Input.GetKeyDown (KeyCode.BackQuote)) {
			// Unchoose.
			ChooseBlock (-1);
		}

		// Keyboard->Categories.
		if (Input.GetKeyDown (KeyCode.Alpha1)) {
			// Key numbers are not block codes: keys 1 to 5 give codes 0 to 4, key 6 gives 10, keys
			// 7 to 0 give 5 to 8, and T, R, G and F give 9, 11, 12 and 13.
			ChooseBlock (0);
		}
		if (Input.GetKeyDown (KeyCode.Alpha2)) {
			ChooseBlock (1);
		}
		if (Input.GetKeyDown (KeyCode.Alpha3)) {
			ChooseBlock (2);
		}
		if (Input.GetKeyDown (KeyCode.Alpha4)) {
			ChooseBlock (3);
		}
		if (Input.GetKeyDown (KeyCode.Alpha5)) {
			ChooseBlock (4);
		}
		if (Input.GetKeyDown (KeyCode.Alpha6)) {
			ChooseBlock (10);
		}
		if (Input.GetKeyDown (KeyCode.Alpha7)) {
			ChooseBlock (5);
		}
		if (Input.GetKeyDown (KeyCode.Alpha8)) {
			ChooseBlock (6);
		}
		if (Input.GetKeyDown (KeyCode.Alpha9)) {
			ChooseBlock (7);
		}
		if (Input.GetKeyDown (KeyCode.Alpha0)) {
			ChooseBlock (8);
		}
		if (Input.GetKeyDown (KeyCode.T)) {
			ChooseBlock (9);
		}
		if (Input.GetKeyDown (KeyCode.R)) {
			ChooseBlock (11);
		}
		if (Input.GetKeyDown (KeyCode.G)) {
			ChooseBlock (12);
		}
		if (Input.GetKeyDown (KeyCode.F)) {
			ChooseBlock (13);
		}

		// Left click (Mouse 0).
		if (Input.GetMouseButtonDown (0)) {
			PlaceBlock ();
		}

		// Right click (Mouse 1).
		if (Input.GetMouseButtonDown (1)) {
			// Unchoose.
			ChooseBlock (-1);
			// Colors.
			ColorWheel ();
			// Numbers.
			NumberWheel ();
			// Rebounds.
			ReboundWheel ();
			// OneWays.
			OneWayWheel ();
		}

		// Move Selected Block.
		if (ChosenBlock != null) {
			// The preview follows the mouse every frame. CheckSnap keeps it on the last cell when
			// the mouse leaves the grid.
			ChosenBlock.transform.position = CheckSnap ();
		}
	}

	/// <summary>
	/// Colors the wheel.
	/// </summary>
	private void ColorWheel ()
	{
		// Do not operate.
		if (GUILoad || GUISetting || ColorObject != null) {
			// Called on right-click just after ChooseBlock(-1). If this wheel was open, that call
			// destroyed it, but Unity carries out Destroy only after the frame's updates.
			// ColorObject therefore still tests non-null here, so the same click does not reopen
			// the wheel.
			return;
		}

		RaycastHit[] hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		foreach (RaycastHit hit in hits) {
			if (hit.collider != null && hit.collider.name == "Grid") {
				// Find respective TileInfo.
				ChosenData = hit.collider.GetComponent<TileInfo> ();
				// See if this is a colorable object.
				if (ChosenData.data.objectLayer == 1 || ChosenData.data.objectLayer == 3 || ChosenData.data.objectLayer == 12) {
					// Instantiate the color menu.
					ColorObject = (GameObject)Instantiate (Colors);
					// Codes 1, 3 and 12 (paintball, exit and paint grate) are the ones HandleColor
					// recolours. The wheel opens at the clicked tile's position.
					ColorObject.name = "Colors";
						
					ColorObject.transform.position = hit.collider.transform.position;
						
					// Add color callbacks.
					foreach (tk2dUIItem button in ColorObject.GetComponentsInChildren<tk2dUIItem>()) {
						// Each button's click is routed to HandleColor, which reads the button's
						// object name.
						button.OnClickUIItem += HandleColor;
					}
				}
				// The loop stops at the first Grid hit whether or not a wheel opened, and
				// ChosenData points at that tile either way.
				break;
			}
		}
	}

	/// <summary>
	/// Numbers the wheel.
	/// </summary>
	private void NumberWheel ()
	{
		// Do not operate.
		if (GUILoad || GUISetting || NumberObject != null) {
			return;
		}

		RaycastHit[] hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		foreach (RaycastHit hit in hits) {
			if (hit.collider != null && hit.collider.name == "Grid") {
				// Find respective TileInfo.
				ChosenData = hit.collider.GetComponent<TileInfo> ();
				// See if this is a numbered object.
				if (ChosenData.data.objectLayer == 6 || ChosenData.data.objectLayer == 7) {
					// Instantiate the number menu.
					NumberObject = (GameObject)Instantiate (Numbers);
					// Seesaw codes 6 and 7 take a number, chosen through HandleNumbers and shown
					// through ChooseIcon.
					NumberObject.name = "Numbers";
								
					NumberObject.transform.position = hit.collider.transform.position;
						
					// Add number callbacks.
					foreach (tk2dUIItem button in NumberObject.GetComponentsInChildren<tk2dUIItem>()) {
						button.OnClickUIItem += HandleNumbers;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Rebounds the wheel.
	/// </summary>
	private void ReboundWheel ()
	{
		// Do not operate.
		if (GUILoad || GUISetting || ReboundObject != null) {
			return;
		}
		
		RaycastHit[] hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		foreach (RaycastHit hit in hits) {
			if (hit.collider != null && hit.collider.name == "Grid") {
				// Find respective TileInfo.
				ChosenData = hit.collider.GetComponent<TileInfo> ();
				// See if this is a rebound object.
				if (ChosenData.data.objectLayer == 11) {
					// Instantiate the rebound menu.
					ReboundObject = (GameObject)Instantiate (Rebounds);
					// Only Rebound tiles, code 11, open this wheel.
					ReboundObject.name = "Rebounds";
									
					ReboundObject.transform.position = hit.collider.transform.position;
						
					// Add rebound callbacks.
					foreach (tk2dUIItem button in ReboundObject.GetComponentsInChildren<tk2dUIItem>()) {
						button.OnClickUIItem += HandleRebounds;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Ones the ways the wheel.
	/// </summary>
	private void OneWayWheel ()
	{
		// Do not operate.
		if (GUILoad || GUISetting || OneWayObject != null) {
			return;
		}
		
		RaycastHit[] hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		foreach (RaycastHit hit in hits) {
			if (hit.collider != null && hit.collider.name == "Grid") {
				// Find respective TileInfo.
				ChosenData = hit.collider.GetComponent<TileInfo> ();
				// See if this is a one way object.
				if (ChosenData.data.objectLayer == 13) {
					// Instantiate the one way menu.
					OneWayObject = (GameObject)Instantiate (OneWays);
					// Only One Way tiles, code 13, open this wheel.
					OneWayObject.name = "OneWays";
									
					OneWayObject.transform.position = hit.collider.transform.position;
						
					// Add one way callbacks.
					foreach (tk2dUIItem button in OneWayObject.GetComponentsInChildren<tk2dUIItem>()) {
						button.OnClickUIItem += HandleOneWays;
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Handles the colors.
	/// </summary>
	/// <param name="clickedItem">Clicked item.</param>
	private void HandleColor (tk2dUIItem clickedItem)
	{
		// Set the data, then redraw the paintable objects.
		switch (clickedItem.name) {
		// Red, Blue and Yellow store 2, 3 and 4, and the mixes store two-digit codes that
		// FindColor resolves, for example 24 to GameColors[4]. An unknown button name leaves the
		// option unchanged but still repaints and closes the wheel's parent object.
		case "Red":
			ChosenData.data.optionsLayer = 2;
			break;
		case "Blue":
			ChosenData.data.optionsLayer = 3;
			break;
		case "Yellow":
			ChosenData.data.optionsLayer = 4;
			break;
		case "Orange":
			ChosenData.data.optionsLayer = 24;
			break;
		case "Green":
			ChosenData.data.optionsLayer = 34;
			break;
		case "Purple":
			ChosenData.data.optionsLayer = 23;
			break;
		}

		// Fix the renderers.
		if (ChosenData.data.objectLayer == 1) {
			// Paintball.
			ChosenData.dataObject.transform.FindChild ("Rotator").FindChild ("Sphere_007").GetComponent<Renderer> ().material.color = FindColor (ChosenData.data.optionsLayer);
		}
		// Each colourable type keeps its paint on a different renderer: the paintball on
		// Sphere_007 under Rotator, the exit on its own renderer, and the grate on its Paint
		// child.
		if (ChosenData.data.objectLayer == 3) {
			// Exit.
			ChosenData.dataObject.GetComponent<Renderer> ().material.color = FindColor (ChosenData.data.optionsLayer);
		}
		if (ChosenData.data.objectLayer == 12) {
			// Paint Gate.
			ChosenData.dataObject.transform.Find ("Paint").GetComponent<Renderer> ().material.color = FindColor (ChosenData.data.optionsLayer);
		}

		// Set Tilemap stuff.
		tileMap [ChosenData.data.x, ChosenData.data.y] = ChosenData.data;
		
		// Halt the callback.
		Destroy (clickedItem.transform.parent.gameObject);
	}

	/// <summary>
	/// Handles the numbers.
	/// </summary>
	/// <param name="clickedItem">Clicked item.</param>
	private void HandleNumbers (tk2dUIItem clickedItem)
	{
		// Set the data, then redraw the paintable objects.
		switch (clickedItem.name) {
		// Button names 1 to 6 become the same option value, which ChooseIcon turns into the active
		// child Icon1 to Icon6.
		case "1":
			ChosenData.data.optionsLayer = 1;
			break;
		case "2":
			ChosenData.data.optionsLayer = 2;
			break;
		case "3":
			ChosenData.data.optionsLayer = 3;
			break;
		case "4":
			ChosenData.data.optionsLayer = 4;
			break;
		case "5":
			ChosenData.data.optionsLayer = 5;
			break;
		case "6":
			ChosenData.data.optionsLayer = 6;
			break;
		}
		
		// Set Tilemap stuff.
		tileMap [ChosenData.data.x, ChosenData.data.y] = ChosenData.data;

		// Fix GFX.
		ChooseIcon (ChosenData.dataObject.transform, ChosenData.data.optionsLayer);
		
		// Halt the callback.
		Destroy (clickedItem.transform.parent.gameObject);
	}

	/// <summary>
	/// Handles the rebounds.
	/// </summary>
	/// <param name="clickedItem">Clicked item.</param>
	private void HandleRebounds (tk2dUIItem clickedItem)
	{
		// Set the data, then redraw the paintable objects.
		switch (clickedItem.name) {
		// Corner names map to option values 0 to 3. Rebound.Setup receives the value both here and
		// in GenerateTile on load.
		case "LL":
			ChosenData.data.optionsLayer = 0;
			break;
		case "UL":
			ChosenData.data.optionsLayer = 1;
			break;
		case "UR":
			ChosenData.data.optionsLayer = 2;
			break;
		case "LR":
			ChosenData.data.optionsLayer = 3;
			break;
		}
		
		// Set Tilemap stuff.
		tileMap [ChosenData.data.x, ChosenData.data.y] = ChosenData.data;

		// Change scale.
		ChosenData.dataObject.GetComponent<Rebound> ().Setup (ChosenData.data.optionsLayer);
		
		// Halt the callback.
		Destroy (clickedItem.transform.parent.gameObject);
	}

	/// <summary>
	/// Handles the one ways.
	/// </summary>
	/// <param name="clickedItem">Clicked item.</param>
	private void HandleOneWays (tk2dUIItem clickedItem)
	{
		// Set the data, then redraw the paintable objects.
		switch (clickedItem.name) {
		// Left, Up, Right and Down map to 0 to 3. OneWay.Setup receives the value here and again
		// on load.
		case "Left":
			ChosenData.data.optionsLayer = 0;
			break;
		case "Up":
			ChosenData.data.optionsLayer = 1;
			break;
		case "Right":
			ChosenData.data.optionsLayer = 2;
			break;
		case "Down":
			ChosenData.data.optionsLayer = 3;
			break;
		}
		
		// Set Tilemap stuff.
		tileMap [ChosenData.data.x, ChosenData.data.y] = ChosenData.data;
		
		// Change scale.
		ChosenData.dataObject.GetComponent<OneWay> ().Setup (ChosenData.data.optionsLayer);
		
		// Halt the callback.
		Destroy (clickedItem.transform.parent.gameObject);
	}
	
	/// <summary>
	/// Checks if the chosen item will be inside a grid.
	/// </summary>
	/// <returns>The snapped position, or the current position if no grid is hit.</returns>
	private Vector3 CheckSnap ()
	{
		// Snaps to the x and z of the first Grid collider under the mouse. The height is 0.01 for
		// the Seesaw-B preview, matching its placed height, and 1 for every other preview.
		RaycastHit[] hits = Physics.RaycastAll (Camera.main.ScreenPointToRay (Input.mousePosition));
		foreach (RaycastHit hit in hits) {
			if (hit.collider != null && hit.collider.name == "Grid") {
				if (ChosenBlock.name == "Seesaw-B") {
					return new Vector3 (hit.collider.transform.position.x, .01f, hit.collider.transform.position.z);
				} else {
					return new Vector3 (hit.collider.transform.position.x, 1, hit.collider.transform.position.z);
				}
			}
		}
		// With no Grid under the mouse, the preview stays where it was.
		return ChosenBlock.transform.position;
	}

	/// <summary>
	/// Chooses the block.
	/// </summary>
	/// <param name="blockType">Block type.</param>
	private void ChooseBlock (int blockType)
	{
		// Stop if you're editting.
		if (GUILoad || GUISetting || ColorObject != null || NumberObject != null || ReboundObject != null || OneWayObject != null) {
			// Check if close window.
			if (ColorObject != null) {
				// While a panel or wheel is open, any choice, -1 included, only closes the open
				// wheels and keeps the current selection and ChosenInt.
				Destroy (ColorObject);
			}
			if (NumberObject != null) {
				Destroy (NumberObject);
			}
			if (ReboundObject != null) {
				Destroy (ReboundObject);
			}
			if (OneWayObject != null) {
				Destroy (OneWayObject);
			}
			return;
		}
		
		// Every accepted choice replaces the preview, so at most one preview exists at a time.
		if (ChosenBlock != null) {
			Destroy (ChosenBlock);
			ChosenBlock = null;
		}
		// -1[None].
		// 0[Eraser].
		// 1[Painter].
		// 2[Grid].
		// 3[Exit].
		// 4[BlockerDown].
		// 5[Raiser].
		// 6[Seesaw-A].
		// 7[Seesaw-B].
		// 8[Tarpit].
		// 9[Teleporter].
		// 10[BlockerUp].
		// 11[Rebounds].
		// 12[PaintGrate].
		// 13[OneWay].
		ChosenInt = blockType;
		switch (blockType) {
		case -1:
			currentBlock = "None";
			break;
		case 0:
			ChosenBlock = (GameObject)Instantiate (Eraser);
			ChosenBlock.name = "Eraser";
			ChosenBlock.transform.parent = transform.Find ("Level");
			currentBlock = "Erase";
			break;
		case 1:
			ChosenBlock = (GameObject)Instantiate (Painter);
			ChosenBlock.name = "Painter";
			ChosenBlock.transform.parent = transform.Find ("Level");
			// Gameplay components are removed from the clone: Painter here, and Blocker on the
			// blocker, raiser and seesaw previews. GenerateTile does the same for placed tiles.
			Destroy (ChosenBlock.GetComponent<Painter> ());
			currentBlock = "Paintball";
			break;
		case 2:
			ChosenBlock = (GameObject)Instantiate (Grid);
			ChosenBlock.name = "Wall";
			ChosenBlock.transform.parent = transform.Find ("Level");
			currentBlock = "Wall";
			break;
		case 3:
			ChosenBlock = (GameObject)Instantiate (Exit);
			ChosenBlock.name = "Exit";
			ChosenBlock.transform.parent = transform.Find ("Container");
			currentBlock = "Exit";
			break;
		case 4:
			ChosenBlock = (GameObject)Instantiate (BlockerDown);
			ChosenBlock.name = "BlockerDown";
			ChosenBlock.transform.parent = transform.Find ("Level");
			Destroy (ChosenBlock.GetComponent<Blocker> ());
			currentBlock = "Blocker Down Only";
			break;
		case 5:
			ChosenBlock = (GameObject)Instantiate (Raiser);
			ChosenBlock.name = "Raiser";
			ChosenBlock.transform.parent = transform.Find ("Level");
			Destroy (ChosenBlock.GetComponent<Blocker> ());
			currentBlock = "Blocker Up and Down";
			break;
		case 6:
			ChosenBlock = (GameObject)Instantiate (Seesaw);
			// Both seesaw codes clone the same prefab and differ only in name. CheckSnap uses the
			// Seesaw-B name to drop the preview to 0.01.
			ChosenBlock.name = "Seesaw-A";
			ChosenBlock.transform.parent = transform.Find ("Level");
			Destroy (ChosenBlock.GetComponent<Blocker> ());
			currentBlock = "Seesaw Up";
			break;
		case 7:
			ChosenBlock = (GameObject)Instantiate (Seesaw);
			ChosenBlock.name = "Seesaw-B";
			ChosenBlock.transform.parent = transform.Find ("Level");
			Destroy (ChosenBlock.GetComponent<Blocker> ());
			currentBlock = "Seesaw Down";
			break;
		case 8:
			ChosenBlock = (GameObject)Instantiate (Tarpit);
			ChosenBlock.name = "Tarpit";
			ChosenBlock.transform.parent = transform.Find ("Container");
			// The tarpit preview gets the same grey that GenerateTile gives placed tarpits.
			ChosenBlock.GetComponent<Renderer> ().material.color = new Color (102 / 255f, 102 / 255f, 102 / 255f, 1f);
			currentBlock = "Tarpit";
			break;
		case 9:
			ChosenBlock = (GameObject)Instantiate (Teleporter);
			ChosenBlock.name = "Teleporter";
			ChosenBlock.transform.parent = transform.Find ("Level");
			currentBlock = "Teleporter";
			break;
		case 10:
			ChosenBlock = (GameObject)Instantiate (BlockerUp);
			ChosenBlock.name = "BlockerUp";
			ChosenBlock.transform.parent = transform.Find ("Level");
			Destroy (ChosenBlock.GetComponent<Blocker> ());
			currentBlock = "Blocker Up Only";
			break;
		case 11:
			ChosenBlock = (GameObject)Instantiate (Rebound);
			ChosenBlock.name = "Rebound";
			ChosenBlock.transform.parent = transform.Find ("Level");
			currentBlock = "Rebound";
			break;
		case 12:
			ChosenBlock = (GameObject)Instantiate (PaintGrate);
			ChosenBlock.name = "PaintGrate";
			ChosenBlock.transform.parent = transform.Find ("Container");
			currentBlock = "Paint Grate";
			break;
		case 13:
			ChosenBlock = (GameObject)Instantiate (OneWay);
			ChosenBlock.name = "OneWay";
			ChosenBlock.transform.parent = transform.Find ("Level");
			currentBlock = "One Way";
			break;
		}
	}

	/// <summary>
	/// Chooses the icon.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="_seesawLink">_seesaw link.</param>
	private void ChooseIcon (Transform target, int _seesawLink = 0)
	{
		// A value of 0 leaves every child as it is. Any other n activates the child named Icon
		// plus n and deactivates all other children, so 3 shows only Icon3; a value with no
		// matching child hides them all.
		if (_seesawLink != 0) {
			foreach (Transform child in target) {
				if (child.name == "Icon" + _seesawLink) {
					child.gameObject.SetActive (true);
				} else {
					child.gameObject.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Generates the editor tile.
	/// </summary>
	private GameObject GenerateTile (TileData data, bool ignoreGrid = false)
	{
		// Without ignoreGrid, this spawns a floor tile named Grid carrying a TileInfo, then a wall
		// on border cells, then the block for the object code. tile ends as the last object made,
		// which is returned and, for non-zero codes, stored as the TileInfo's dataObject.
		GameObject tile = null;
		TileInfo tileInfo = null;

		// Generate Grid.
		if (!ignoreGrid) {
			tile = (GameObject)Instantiate (Grid);
			tile.name = "Grid";
			tile.transform.parent = transform.Find ("Container");
			tile.transform.localPosition = new Vector3 (data.x, 0, data.y);
			// Positions are centred on the parent: cell (x, y) goes to x - (width - 1)/2 and y -
			// (height - 1)/2 on the floor plane. With a 9 by 13 map, cell (0, 0) lands at (-4, -6)
			// and cell (8, 12) at (4, 6).
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			tile.isStatic = true;
			// Renderer.
			if (data.objectLayer == 3 || data.objectLayer == 8 || data.objectLayer == 12 || data.objectLayer == 13) {
				// Auto-Disable meshRenderers.
				tile.GetComponent<Renderer> ().enabled = false;
			}
			// Attach the info.
			tileInfo = tile.AddComponent<TileInfo> ();
			tileInfo.data = data;
		}

		// Generate walls.
		if (data.x == 0 || data.y == 0 || data.x == (mapWidth - 1) || data.y == (mapHeight - 1)) {
			// On the outer ring the floor tile loses its collider, so the Grid raycasts in
			// PlaceBlock and the wheels never reach a border cell, and a wall is stacked on it at
			// height 1. For a 9 by 13 map that is every cell with x of 0 or 8, or y of 0 or 12.
			Destroy (tile.GetComponent<Collider> ());

			tile = (GameObject)Instantiate (Grid);
			tile.name = "Wall";
			tile.transform.parent = transform.Find ("Container");
			tile.transform.localPosition = new Vector3 (data.x, 1, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			tile.isStatic = true;
		}

		// Codes match the ChooseBlock list; 0 and unknown codes add nothing. Each block sits at a
		// type-specific height, from -0.5 for exits and tarpits up to 1, with the same centring
		// offset as the floor.
		switch (data.objectLayer) {
		case 1:
			// Paintball.
			tile = (GameObject)Instantiate (Painter);
			tile.name = "Painter";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, 1, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));

			// Set Color.
			tile.transform.FindChild ("Rotator").FindChild ("Sphere_007").GetComponent<Renderer> ().material.color = FindColor (data.optionsLayer);

			// The Painter component is removed from the placed copy, as the Blocker is on the
			// blocker, raiser and seesaw types.
			Destroy (tile.GetComponent<Painter> ());
			break;
		case 2:
			// Wall.
			tile = (GameObject)Instantiate (Grid);
			tile.name = "Wall";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, 1, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			break;
		case 3:
			// Exit.
			tile = (GameObject)Instantiate (Exit);
			tile.name = "Exit";
			tile.transform.parent = transform.Find ("Container");
			tile.transform.localPosition = new Vector3 (data.x, -.5f, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			// Set Color.
			tile.GetComponent<Renderer> ().material.color = FindColor (data.optionsLayer);
			break;
		case 4:
			// BlockerDown.
			tile = (GameObject)Instantiate (BlockerDown);
			tile.name = "BlockerDown";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, 1, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));

			Destroy (tile.GetComponent<Blocker> ());
			break;
		case 5:
			// Raiser.
			tile = (GameObject)Instantiate (Raiser);
			tile.name = "Raiser";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, 1, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));

			Destroy (tile.GetComponent<Blocker> ());
			break;
		case 6:
			// Seesaw-A.
			tile = (GameObject)Instantiate (Seesaw);
			tile.name = "Seesaw-A";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, 1, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));

			Destroy (tile.GetComponent<Blocker> ());
			// Seesaws show the icon matching their option number.
			ChooseIcon (tile.transform, data.optionsLayer);
			break;
		case 7:
			// Seesaw-B.
			tile = (GameObject)Instantiate (Seesaw);
			tile.name = "Seesaw-B";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, .01f, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));

			Destroy (tile.GetComponent<Blocker> ());
			ChooseIcon (tile.transform, data.optionsLayer);
			break;
		case 8:
			// Tarpit.
			tile = (GameObject)Instantiate (Tarpit);
			tile.name = "Tarpit";
			tile.transform.parent = transform.Find ("Container");
			tile.transform.localPosition = new Vector3 (data.x, -.5f, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			// Set Color.
			tile.GetComponent<Renderer> ().material.color = new Color (102 / 255f, 102 / 255f, 102 / 255f, 1f);
			break;
		case 9:
			// Teleporter.
			tile = (GameObject)Instantiate (Teleporter);
			tile.name = "Teleporter";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, .75f, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			break;
		case 10:
			// BlockerUp.
			tile = (GameObject)Instantiate (BlockerUp);
			tile.name = "BlockerUp";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, .01f, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			
			Destroy (tile.GetComponent<Blocker> ());
			break;
		case 11:
			// Rebounds.
			tile = (GameObject)Instantiate (Rebound);
			tile.name = "Rebound";
			tile.transform.parent = transform.Find ("Level");
			tile.transform.localPosition = new Vector3 (data.x, 1, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			// Flip depending on type.
			tile.GetComponent<Rebound> ().Setup (data.optionsLayer);
			break;
		case 12:
			// PaintGrate
			tile = (GameObject)Instantiate (PaintGrate);
			tile.name = "PaintGrate";
			tile.transform.parent = transform.Find ("Container");
			tile.transform.localPosition = new Vector3 (data.x, 0, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			// Color.
			tile.transform.Find ("Paint").GetComponent<Renderer> ().material.color = FindColor (data.optionsLayer);
			break;
		case 13:
			// OneWay
			tile = (GameObject)Instantiate (OneWay);
			tile.name = "OneWay";
			tile.transform.parent = transform.Find ("Container");
			tile.transform.localPosition = new Vector3 (data.x, 0, data.y);
			tile.transform.localPosition += (Vector3.left * ((mapWidth - 1) * .5f) + Vector3.back * ((mapHeight - 1) * .5f));
			tile.GetComponent<OneWay> ().Setup (data.optionsLayer);
			break;
		}

		// With ignoreGrid set, no TileInfo was made here, and PlaceBlock stores the returned
		// object itself. Code 0 leaves dataObject unset.
		if (!ignoreGrid && data.objectLayer != 0) {
			tileInfo.dataObject = tile;
		}
		return tile;
	}

	/// <summary>
	/// Reports the session.
	/// </summary>
	private void ReportSession ()
	{
		// The save time is stamped first. The quit and load prompts compare it with the current
		// minute.
		savedTime = System.DateTime.Now.ToString ("h:mm tt");
		
		// Stop Editting.
		ChooseBlock (-1);

		string file = string.Empty;
		string obj = string.Empty;
		string opt = string.Empty;
		// The world folder is created on the first save. The file name is level plus the Level
		// string, as LoadLevel and the load list expect.
		if (!Directory.Exists (Application.persistentDataPath + "/World" + World)) {
			Directory.CreateDirectory (Application.persistentDataPath + "/World" + World);
		}

		Debug.Log ("Saved To: " + Application.persistentDataPath);

		// Path for this save. File.WriteAllText at the end replaces any file already at that path.
		string n = Application.persistentDataPath + "/World" + World + "/level" + Level + ".txt";
		// Writes a 9 by 13 grid with rows from y 12 down to 0, top row first, matching LoadLevel,
		// which fills from y = height - 1 downward. Each cell is followed by a comma, so a row
		// reads like 0,0,2,0,0,0,0,0,0, and then ends with a newline. The indexing reaches
		// tileMap[8, 12].
		for (int y = 12; y >= 0; y--) {
			for (int x = 0; x < 9; x++) {
				obj = obj + tileMap [x, y].objectLayer + ",";
				opt = opt + tileMap [x, y].optionsLayer + ",";
			}
			obj = obj + "\n";
			opt = opt + "\n";
		}
		
		// Header.
		file = file + "[header]";
		file = file + "\n";
		// Name.
		file = file + "name=";
		// The header holds what LoadLevel reads: width and height fixed at 9 and 13, par from the
		// settings text, and an empty name line.
		file = file + "\n";
		// Width.
		file = file + "width=9";
		file = file + "\n";
		// Height.
		file = file + "height=13";
		file = file + "\n";
		// Par.
		file = file + "par=" + Par;
		file = file + "\n";
		
		// New Layers.
		file = file + "\n";
		// The blank line before each [layer] has no comma, so it ends the previous layer when
		// LoadLevel parses. The type and data lines follow, and the rows start on the third line
		// after the marker.
		file = file + "[layer]";
		file = file + "\n";
		file = file + "type=object";
		file = file + "\n";
		file = file + "data=";
		file = file + "\n";
		file = file + obj;
		
		// Options Layers.
		file = file + "\n";
		file = file + "[layer]";
		file = file + "\n";
		file = file + "type=options";
		file = file + "\n";
		file = file + "data=";
		file = file + "\n";
		file = file + opt;

		// Write DEM FILES.
		File.WriteAllText (n, file);
		Debug.Log ("Saved Report");
	}
}

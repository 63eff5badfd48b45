/*
 * Loads a grid puzzle level from a text file or a Resources asset, builds the scene objects for
 * each tile, and then runs the end of play: judging the exits, picking the win, above-par or lose
 * screen, saving results and fading that screen in. Start finds the level source, and LoadLevel
 * parses width, height, par and the layer grids into tileMap. GenerateTile then spawns every tile
 * and fills Painters, Exits and the UI squares that CheckExits reads later. CheckExits and
 * CheckTarpit start the CheckWin or LoseGame coroutines, which block input and set isWin,
 * ChosenScreen and isMobius before ContinueEnding runs through ShowAd. Awake publishes the static
 * instance so other components can reach this manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using DG.Tweening;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// Prefabs spawned by GenerateTile; Grid is reused for floor tiles, border walls and interior
	/// wall tiles alike.
	/// </summary>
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
	public GameObject ExplodeParticle;
	public GameObject MixParticle;
	/// <summary>
	/// Slid down to local y -165 when a level ends and back to zero when a level starts, with the
	/// end screens and the hint colour moving alongside it.
	/// </summary>
	public Camera UICamera;
	/// <summary>
	/// One UISquare is instantiated per exit tile under UIContainer, coloured like its exit.
	/// </summary>
	public GameObject UISquare;
	public Transform UIContainer;
	/// <summary>
	/// Active while an intro transition or an end sequence runs; StartGame turns it off once the
	/// intro move completes.
	/// </summary>
	public GameObject BlockInput;
	public GameObject WinScreen;
	public GameObject LoseScreen;
	public GameObject MEHScreen;
	public tk2dTextMesh MovesText;
	public tk2dSprite MovesTrophy;
	[HideInInspector]
	public string filePath = string.Empty;
	[HideInInspector]
	public bool isMoving;
	[HideInInspector]
	public List<Painter> Painters = new List<Painter>();
	[HideInInspector]
	public List<Renderer> Exits = new List<Renderer>();
	[HideInInspector]
	public TileData[,] tileMap;
	private int mapWidth;
	private int mapHeight;
	/// <summary>
	/// Set by CheckWin to WinScreen or MEHScreen and read by ContinueEnding; it stays null until a
	/// win.
	/// </summary>
	private GameObject ChosenScreen;
	/// <summary>
	/// Both are written by the end coroutines just before ShowAd, so ContinueEnding sees the
	/// outcome of the latest coroutine.
	/// </summary>
	private bool isWin = false;
	private bool isMobius = false;
	private int totalMoves = 0;
	[HideInInspector]
	public int TotalMoves {
		get { return totalMoves; }
		set { totalMoves = value;
			MovesText.text = totalMoves + "/" + parMoves; }
	}
	private int parMoves = 0;
	[HideInInspector]
	public int ParMoves {
		get { return parMoves; }
		set { parMoves = value;
			MovesText.text = totalMoves + "/" + parMoves; }
	}
	/// <summary>
	/// Index 0 is white; FindColor reaches indices 0 to 6 through code-1 and the mixed codes.
	/// GameColorsString keeps the same order, so both arrays must change together.
	/// </summary>
	public static Color[] GameColors = new Color[] { Color.white, new Color(242/255f,107/255f,76/255f,1f), new Color(104/255f,216/255f,195/255f,1f), new Color(232/255f,207/255f,86/255f,1f), new Color(255/255f,153/255f,77/255f,1f), new Color(177/255f,234/255f,104/255f,1f), new Color(196/255f,131/255f,234/255f,1f) };
	public static string[] GameColorsString = new string[] { "White", "Red", "Blue", "Yellow", "Orange", "Green", "Purple" };
	private static LevelManager _instance = null;
	public static LevelManager instance {
		get { return _instance; }
	}

	void Awake() {
		// Each Awake overwrites the reference, so with several managers the last one woken is the
		// one other code sees.
		_instance = this;
	}

	void OnEnable () {
	}

	void OnDisable () {
	}

	/// <summary>
	/// Goes straight on to ContinueEnding; both end coroutines call it only after isWin, isMobius
	/// and ChosenScreen are set.
	/// </summary>
	private void ShowAd () {
		ContinueEnding();
	}

	void Start () {
		// Level select
		if (MainController.previewMode) {
			WinScreen.transform.Find ("NextEndBtn").gameObject.SetActive (false);
			WinScreen.transform.Find ("RestartEndBtn").gameObject.SetActive (false);
			WinScreen.transform.Find ("MenuEndBtn").gameObject.SetActive (false);
			WinScreen.transform.Find ("PreviewEndBtn").gameObject.SetActive (true);
			MEHScreen.transform.Find ("NextEndBtn").gameObject.SetActive (false);
			MEHScreen.transform.Find ("RestartEndBtn").gameObject.SetActive (false);
			MEHScreen.transform.Find ("MenuEndBtn").gameObject.SetActive (false);
			MEHScreen.transform.Find ("PreviewEndBtn").gameObject.SetActive (true);
		}

		Application.targetFrameRate = 60;
		TotalMoves = 0;
		// 99 is only shown until LoadLevel reads par=; a level without a par line ends up with 0,
		// because FindValue returns 0 for a missing key.
		ParMoves = 99;

		// An editor level path is handed over through PlayerPrefs. The key is emptied right after
		// reading, so a later Start without a new handoff loads from Resources.
		if (PlayerPrefs.HasKey("Editor-LoadLevel") && string.IsNullOrEmpty(PlayerPrefs.GetString("Editor-LoadLevel")) == false) {
			filePath = PlayerPrefs.GetString("Editor-LoadLevel");
		}
		PlayerPrefs.SetString("Editor-LoadLevel", string.Empty);

		// The "level"+index name is used only when filePath is empty; otherwise LoadLevel reads
		// filePath.
		LoadLevel("level"+MainController.levelIndex);

		// Screenshot mode: a path ending ".../World1/level3.txt" with par 7 writes
		// Screenshots/World1/level3-Par7.png under persistentDataPath and then returns to the
		// Editor scene. filePath must contain at least one '/' so that the second-to-last split
		// entry exists.
		if (PlayerPrefsX.GetBool("Editor-Screenshots") == true) {
			string[] filePathSplit = filePath.Split("/"[0]);

			if (Directory.Exists(Application.persistentDataPath+"/Screenshots") == false) {
				Directory.CreateDirectory(Application.persistentDataPath+"/Screenshots");
			}

			if (Directory.Exists(Application.persistentDataPath+"/Screenshots/"+filePathSplit[filePathSplit.Length-2]) == false) {
				Directory.CreateDirectory(Application.persistentDataPath+"/Screenshots/"+filePathSplit[filePathSplit.Length-2]);
			}

			Application.CaptureScreenshot(Application.persistentDataPath+"/Screenshots/"+filePathSplit[filePathSplit.Length-2]+"/"+filePathSplit[filePathSplit.Length-1].Split("."[0])[0]+"-Par"+ParMoves+".png");
			Application.LoadLevel("Editor");
		}
	}

	/// <summary>
	/// Keeps every character except spaces and characters whose string equals Environment.NewLine,
	/// so " 12 " becomes "12" before int.TryParse.
	/// </summary>
	private string RemoveEmpties(string s) {
		string gather = string.Empty;
		foreach (char c in s.ToCharArray()) {
			if (c.ToString() != System.Environment.NewLine && c.ToString() != string.Empty && c.ToString() != " ") {
				gather += c.ToString();
			}
		}
		return gather;
	}

	/// <summary>
	/// Reads line by line and the first line containing the key wins, so a key that also occurs
	/// inside an earlier line would pick up that line's value.
	/// </summary>
	private int FindValue(string s, string search) {
		using (System.IO.StringReader reader = new System.IO.StringReader(search)) {
			string line = null;
			while ((line = reader.ReadLine()) != null) {
				if (line.Contains(s)) {
					// Returns the integer after the first "=" on the first line containing the
					// key, 0 for a non-numeric value; a line that contains the key but no "="
					// throws.
					int value;
					int.TryParse(line.Split("="[0])[1], out value);
					return value;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the text between the first and second "=" of the first line containing s, or an
	/// empty string when no line contains it.
	/// </summary>
	private string FindName(string s, string search) {
		using (System.IO.StringReader reader = new System.IO.StringReader(search)) {
			string line = null;
			while ((line = reader.ReadLine()) != null) {
				if (line.Contains(s)) {
					return line.Split("="[0])[1];
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Maps a tile colour code to a Color: 0 gives white, and a single digit n gives
	/// GameColors[n-1], so 3 gives GameColors[2] (blue) and 1 also gives white. The two-digit codes
	/// 23, 34 and 24 pair Red(2)+Blue(3), Blue(3)+Yellow(4) and Red(2)+Yellow(4) and give Purple,
	/// Green and Orange. Any other code whose decimal text is longer than one character, including
	/// negatives because of the minus sign, keeps Color.clear.
	/// </summary>
	public Color FindColor(int s) {
		Color color = Color.clear;
		if (s.ToString().Length > 1) {
			if (s == 23) {
				color = GameColors[6];
			}
			if (s == 34) {
				color = GameColors[5];
			}
			if (s == 24) {
				color = GameColors[4];
			}
		}
		else {
			if (s == 0) {
				color = Color.white;
			}
			else {
				color = GameColors[s-1];
			}
		}
		return color;
	}

	/// <summary>
	/// Same code mapping as FindColor, but returning the GameColorsString name, with "Clear"
	/// wherever FindColor would give Color.clear.
	/// </summary>
	public string FindColorString(int s) {
		string str = "Clear";
		if (s.ToString().Length > 1) {
			if (s == 23) {
				str = GameColorsString[6];
			}
			if (s == 34) {
				str = GameColorsString[5];
			}
			if (s == 24) {
				str = GameColorsString[4];
			}
		}
		else {
			if (s == 0) {
				str = "White";
			}
			else {
				str = GameColorsString[s-1];
			}
		}
		return str;
	}

	void LoadLevel(string name) {
		// Reset before parsing because GenerateTile registers the tutorials again for the new
		// tiles.
		if (TutorialManager.instance != null) {
			TutorialManager.instance.ResetTutorials();
		}

		string text = string.Empty;
		// An editor path takes priority over the asset Levels/World{worldIndex}/{name} in
		// Resources.
		if (string.IsNullOrEmpty(filePath) == false) {
			text = File.ReadAllText(filePath);
		}
		else {
			TextAsset file = Resources.Load("Levels/World"+MainController.worldIndex+"/"+name) as TextAsset;
			text = file.text;
		}

		mapWidth = FindValue("width=", text);
		mapHeight = FindValue("height=", text);
		ParMoves = FindValue("par=", text);
		// Sized from the header values before any layer is read; a layer with more rows or columns
		// than height or width indexes past the array and throws.
		tileMap = new TileData[mapWidth, mapHeight];
		
		// layerLine holds the line number of the latest "[layer]" header, or -1 while outside a
		// layer.
		int lineNum = 0;
		int layerLine = -1;
		using (System.IO.StringReader reader = new System.IO.StringReader(text)) {
			string line = string.Empty;
			string currLayer = string.Empty;
			int currY = 0;
			int currX = 0;
			while ((line = reader.ReadLine()) != null) {
				lineNum += 1;
				if (line.Contains("[layer]")) {
					layerLine = lineNum;
				}
				// The line right after the header names the layer; the text after "=" selects
				// "object" or "options", and filling restarts at the top-left cell.
				if (lineNum == layerLine+1 && layerLine != -1) {	// Name line
					currLayer = line.Split(new string[] {"="}, StringSplitOptions.RemoveEmptyEntries)[1];
					currY = mapHeight-1;
					currX = 0;
				}
				// The second line after the header is skipped. From the third line on, each line
				// containing a comma is one row of the grid.
				if (lineNum >= layerLine+3 && layerLine != -1) {	// Object lines
					if (line.Contains(",")) {
						string[] split = line.Split(","[0]);
						foreach (string s in split) {
							int obj = 0;
							// Entries that fail to parse, such as the empty one after a trailing
							// comma, still advance currX: "1,0,3," fills x 0 to 2 and skips a
							// fourth slot. Only parsed cells get x and y recorded.
							if (int.TryParse(RemoveEmpties(s), out obj)) {
								switch (currLayer) {
								case "object":
									tileMap[currX,currY].objectLayer = obj;
									break;
								case "options":
									tileMap[currX,currY].optionsLayer = obj;
									break;
								}
								tileMap[currX,currY].x = currX;
								tileMap[currX,currY].y = currY;
							}
							currX += 1;
						}
						// After each row the column returns to 0 and the next row goes one step
						// lower, so the first row read lands at y = mapHeight-1.
						currX = 0;
						currY -= 1;
					}
					else {	// End lines
						// The first comma-free line closes the layer, and later lines are ignored
						// until the next "[layer]" header.
						layerLine = -1;
					}
				}
			}
		}

		// Runs as a second pass so GenerateTile sees each cell's objectLayer and optionsLayer
		// together, whichever layer the file lists first.
		for (int x = 0; x < mapWidth; x += 1) {
			for (int y = 0; y < mapHeight; y += 1) {
				TileData d = tileMap[x,y];
				d.obj = GenerateTile(d);
				// The cell is read, given its spawned object, and stored back into the array.
				tileMap[x,y] = d;
			}
		}

		// Setup level UI
		int spacing = 125;
		int gridCount = 0;
		foreach (Transform child in UIContainer) {
			child.localPosition = new Vector3(spacing*gridCount,-80,0);
			gridCount += 1;
		}
		UIContainer.localPosition = (Vector3.left*(spacing*(gridCount-1)))*0.5f;

		// A normal entry slides the UI camera up from -165 and the hint colour in from x -200 over
		// 1s; with ignoreTransition the intro takes 0.5s instead. Either way StartGame runs when
		// the camera move completes.
		if (MainController.ignoreTransition == false) {
			BlockInput.SetActive(true);
			UICamera.transform.localPosition = new Vector3(0f, -165f, 0f);
			UICamera.transform.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.OutCubic).OnComplete(StartGame);
			GameUIManager.instance.hintColor.transform.localPosition = new Vector3(-200f, GameUIManager.instance.hintColor.transform.localPosition.y, GameUIManager.instance.hintColor.transform.localPosition.z);
			GameUIManager.instance.hintColor.transform.DOKill();
			GameUIManager.instance.hintColor.transform.DOLocalMoveX(0f, 1f).SetEase(Ease.OutCubic);
			LevelTransition.instance.TransitionIn(1f);
		}
		else {
			BlockInput.SetActive(true);
			LevelTransition.instance.TransitionIn(0.5f);
			UICamera.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutCubic).OnComplete(StartGame);
		}
		// editorTransition also starts a zero-length camera move and transition on top of the
		// branch above.
		if (MainController.editorTransition == true) {
			BlockInput.SetActive(true);
			LevelTransition.instance.TransitionIn(0f);
			UICamera.transform.DOLocalMove(Vector3.zero, 0f).SetEase(Ease.OutCubic).OnComplete(StartGame);
		}
		
		// Both flags are cleared so they affect this load only.
		MainController.ignoreTransition = false;
		MainController.editorTransition = false;
	}

	void StartGame() {
		// Lifting the input block here ties the start of play to the end of the intro camera move.
		BlockInput.SetActive(false);
		if (TutorialManager.instance != null) {
			TutorialManager.instance.CheckTutorials(false);
		}
	}

	/// <summary>
	/// Spawns a tile's floor, its border wall and its object at a position centred on the map,
	/// registers tutorials and painters or exits, and returns subObj1, the last object made. For a
	/// painter tile that is the floor or wall, because the painter itself is held in mainObj.
	/// </summary>
	GameObject GenerateTile(TileData data) {
		GameObject mainObj = null;
		GameObject subObj1 = null;
		float painterHeight = 0;
		float teleporterHeight = 0f;
		float exitHeight = -0.5f;
		float tarpitHeight = -0.5f;
		float blockerHeight = 0.01f;
		float reboundHeight = 0.01f;

		// No floor tile for exit, tarpit, paint grate and one-way cells (codes 3, 8, 12, 13),
		// which place their own objects at floor level in Container.
		if (data.objectLayer != 3 && data.objectLayer != 8 && data.objectLayer != 12 && data.objectLayer != 13) {
			subObj1 = Instantiate(Grid) as GameObject;
			subObj1.name = "Grid";
			subObj1.transform.parent = transform.Find("Container");
			subObj1.transform.localPosition = new Vector3(data.x, 0f, data.y);
			// Centring offset of -(w-1)/2 along x and -(h-1)/2 along z: with width 5, x 0 lands at
			// -2 and x 4 at +2.
			subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
			subObj1.isStatic = true;
			subObj1.GetComponent<Renderer>().material.color = new Color(0.88f,0.88f,0.88f,1f);
		}

		// Border cells also get a wall cube at height 1 on top of whatever object the cell holds.
		if (data.x == 0 || data.y == 0 || data.x == mapWidth-1 || data.y == mapHeight-1) {
			subObj1 = Instantiate(Grid) as GameObject;
			subObj1.name = "Wall";
			subObj1.transform.parent = transform.Find("Container");
			subObj1.transform.localPosition = new Vector3(data.x, 1f, data.y);
			subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
			subObj1.isStatic = true;
		}

		if (TutorialManager.instance != null) {
			// Registered once per tile, with no target object.
			TutorialManager.instance.AddTutorial("Basic Tutorial 3", null);
		}

		switch(data.objectLayer) {
			case 1:		// Painter
				mainObj = Instantiate(this.Painter) as GameObject;
				mainObj.name = "Painter";
				mainObj.transform.parent = transform.Find("Level");
				mainObj.transform.localPosition = new Vector3(data.x, painterHeight, data.y);
				mainObj.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				mainObj.GetComponent<Painter>().Setup(data.x, data.y, data.optionsLayer);
				// Painters registered here are the ones CheckExits counts when deciding a win.
				Painters.Add(mainObj.GetComponent<Painter>());
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Basic Tutorial 1", mainObj);
				}
			break;
			case 2:		// Wall
				subObj1 = Instantiate(Grid) as GameObject;
				subObj1.name = "Wall";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, painterHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
			break;
			case 3:		// Exit
				subObj1 = Instantiate(Exit) as GameObject;
				subObj1.name = "Exit";
				subObj1.transform.parent = transform.Find("Container");
				subObj1.transform.localPosition = new Vector3(data.x, exitHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				// The exit's colour comes from the options layer through FindColor, and its
				// particle copies that colour.
				subObj1.GetComponent<Renderer>().material.color = FindColor(data.optionsLayer);
				subObj1.transform.Find("Paint Particle").GetComponent<Renderer>().material.color = subObj1.GetComponent<Renderer>().material.color;
				Exits.Add(subObj1.GetComponent<Renderer>());
				foreach (Renderer r in subObj1.transform.Find("Grate").GetComponentsInChildren<Renderer>()) {
					r.material.color = new Color(0.88f,0.88f,0.88f,1f);
				}
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Basic Tutorial 2", subObj1);
				}

				// One UI square per exit, coloured like the exit; its Fill sprite is stored in the
				// exit's LinkedUI.
				GameObject uiObj = Instantiate(UISquare) as GameObject;
				uiObj.name = "UI-Fill";
				uiObj.transform.parent = UIContainer;
				uiObj.transform.localPosition = Vector3.zero;
				uiObj.GetComponent<tk2dSprite>().color = subObj1.GetComponent<Renderer>().material.color;
				uiObj.transform.Find("Fill").GetComponent<tk2dSprite>().color = subObj1.GetComponent<Renderer>().material.color;
				subObj1.GetComponent<Exit>().LinkedUI =  uiObj.transform.Find("Fill").GetComponent<tk2dSprite>();
			break;
			case 4:		// BlockerDown
				subObj1 = Instantiate(BlockerDown) as GameObject;
				subObj1.name = "BlockerDown";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, painterHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.GetComponent<Blocker>().Setup(data.x, data.y, false, true, 0, true);
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Blocker Tutorial 1", subObj1);
				}
			break;
			case 5:		// Raiser
				subObj1 = Instantiate(Raiser) as GameObject;
				subObj1.name = "Raiser";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, painterHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.GetComponent<Blocker>().Setup(data.x, data.y, true, true, 0, true);
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Raiser Tutorial 1", subObj1);
				}
			break;
			case 6:		// Seesaw
				subObj1 = Instantiate(Seesaw) as GameObject;
				subObj1.name = "Seesaw-A";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, painterHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				// Both seesaw variants pass optionsLayer to Setup. Variant A sits at painterHeight
				// with a tutorial; variant B sits at blockerHeight, has no tutorial and passes
				// false as the last Setup argument.
				subObj1.GetComponent<Blocker>().Setup(data.x, data.y, true, true, data.optionsLayer, true);
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Seesaw Tutorial 1", subObj1);
				}
			break;
			case 7:		// Seesaw
				subObj1 = Instantiate(Seesaw) as GameObject;
				subObj1.name = "Seesaw-B";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, blockerHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.GetComponent<Blocker>().Setup(data.x, data.y, true, true, data.optionsLayer, false);
			break;
			case 8:		// Tarpit
				subObj1 = Instantiate(Tarpit) as GameObject;
				subObj1.name = "Tarpit";
				subObj1.transform.parent = transform.Find("Container");
				subObj1.transform.localPosition = new Vector3(data.x, tarpitHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.GetComponent<Renderer>().material.color = new Color(0.4f,0.4f,0.4f,1f);
				subObj1.transform.Find("Paint Particle").GetComponent<Renderer>().material.color = subObj1.GetComponent<Renderer>().material.color;
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Tarpit Tutorial 1", subObj1);
				}
			break;
			case 9:		// Teleporter
				subObj1 = Instantiate(Teleporter) as GameObject;
				subObj1.name = "Teleporter";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, teleporterHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Teleporter Tutorial 1", subObj1);
				}
			break;
			case 10:	// SuperBlocker
				subObj1 = Instantiate(BlockerUp) as GameObject;
				subObj1.name = "BlockerUp";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, blockerHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.GetComponent<Blocker>().Setup(data.x, data.y, true, false, 0, false);
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Blocker Tutorial 1", subObj1);
				}
			break;
			case 11:	// Rebound
				subObj1 = Instantiate(Rebound) as GameObject;
				subObj1.name = "Rebound";
				subObj1.transform.parent = transform.Find("Level");
				subObj1.transform.localPosition = new Vector3(data.x, reboundHeight, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.GetComponent<Rebound>().Setup(data.optionsLayer);
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Rebound Tutorial 1", subObj1);
				}
			break;
			case 12:	// Paint Grate
				subObj1 = Instantiate(PaintGrate) as GameObject;
				subObj1.name = "PaintGrate";
				subObj1.transform.parent = transform.Find("Container");
				subObj1.transform.localPosition = new Vector3(data.x, 0f, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.transform.Find("Paint").GetComponent<Renderer>().material.color = FindColor(data.optionsLayer);
				subObj1.transform.Find("Paint Particle").GetComponent<Renderer>().material.color = FindColor(data.optionsLayer);
				// Stores the raw colour code rather than a Color, so a mixed code such as 23 stays
				// 23.
				subObj1.GetComponent<PaintGrate>().paintColor = data.optionsLayer;
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Painter Tutorial 1", subObj1);
				}
			break;
			case 13:	// One Way
				subObj1 = Instantiate(OneWay) as GameObject;
				subObj1.name = "OneWay";
				subObj1.transform.parent = transform.Find("Container");
				subObj1.transform.localPosition = new Vector3(data.x, 0f, data.y);
				subObj1.transform.localPosition += (Vector3.left*((mapWidth-1)*0.5f))+(Vector3.back*((mapHeight-1)*0.5f));
				subObj1.GetComponent<OneWay>().Setup(data.optionsLayer);
				if (TutorialManager.instance != null) {
					TutorialManager.instance.AddTutorial("Boost Tutorial 1", subObj1);
				}
			break;
		}
		return subObj1;
	}

	/// <summary>
	/// A tarpit always ends the level as an ordinary, non-Mobius loss.
	/// </summary>
	public void CheckTarpit() {
		StartCoroutine(LoseGame(false));
	}

	/// <summary>
	/// Checks each exit for a painter child whose "Rotator/Sphere_007" colour matches the exit
	/// colour: a mismatch oozes the exit and a match shows the grate. It then either starts
	/// CheckWin, starts LoseGame, or does nothing so play continues.
	/// </summary>
	public void CheckExits() {
		bool hasSlappedAllExits = true;
		bool isWinning = true;
		foreach (Renderer r in Exits) {
			if (r.transform.Find("Painter")) {
				if (r.material.color != r.transform.Find("Painter").Find("Rotator").Find("Sphere_007").GetComponent<Renderer>().material.color) {
					isWinning = false;
					r.GetComponent<Exit>().Ooze();
					
				}
				else {
					r.GetComponent<Exit>().Grate();
				}
			}
			else {
				// An exit without a painter child means not every exit is covered yet.
				hasSlappedAllExits = false;
			}
		}

		// Every exit covered and matched still counts as a loss while Painters holds any entry.
		if (isWinning && hasSlappedAllExits && Painters.Count > 0) {
			isWinning = false;
		}

		// Check world state
		if (isWinning) {
			if (hasSlappedAllExits) {
				StartCoroutine(CheckWin());
			}
		}
		else {
			StartCoroutine(LoseGame(false));
		}
	}

	/// <summary>
	/// Finishes a win: editor levels wait 2s and return to the Editor scene. Otherwise it unlocks
	/// the next level, scores the move count against par, saves stats, waits 2s, slides the UI out,
	/// plays the win sound, and 1s later shows the chosen screen through ShowAd.
	/// </summary>
	public IEnumerator CheckWin() {
		if (string.IsNullOrEmpty(filePath) == false) {	// Editor level
			BlockInput.SetActive(true);
			yield return new WaitForSeconds(2f);

			Application.LoadLevel("Editor"); yield break;
		}

		SaveManager.UnlockNext(MainController.worldIndex, MainController.levelIndex);

		string winSFX = string.Empty;

		int didEarnTrophy = 1;

		ChosenScreen = WinScreen;
		// With par 5: 8 or more moves shows the above-par screen with the "Trash-End" title, 6 or
		// 7 shows it with its default title, 5 earns the trophy and fewer than 5 the birdie.
		if (totalMoves > parMoves) {
			winSFX = "Game-Win";

			Dictionary<string,string> AnalyticsParms = new Dictionary<string,string>();
			AnalyticsParms.Add("Level", MainController.worldIndex+"-"+MainController.levelIndex);
			SaveManager.LogEvent("Won Level Above Par", AnalyticsParms);
			
			ChosenScreen = MEHScreen;
			didEarnTrophy = 0;
			if (totalMoves >= parMoves+3) {
				tk2dSprite titleSprite = MEHScreen.transform.Find("Title").GetComponent<tk2dSprite>();
				titleSprite.SetSprite("Trash-End");
			}
		}
		else if (totalMoves < parMoves) {
			winSFX = "Game-WinBirdie";

			Dictionary<string,string> AnalyticsParms = new Dictionary<string,string>();
			AnalyticsParms.Add("Level", MainController.worldIndex+"-"+MainController.levelIndex);
			SaveManager.LogEvent("Won Level Below Par", AnalyticsParms);

			SaveManager.AddBirdie(MainController.worldIndex+"-"+MainController.levelIndex);

			tk2dSprite titleSprite = WinScreen.transform.Find("Title").GetComponent<tk2dSprite>();
			tk2dSprite trophySprite = WinScreen.transform.Find("Trophy").GetComponent<tk2dSprite>();
			titleSprite.SetSprite("Win_End");
			trophySprite.SetSprite("END-trophy-birdie");
		}
		else {
			winSFX = "Game-WinTrophy";
			
			Dictionary<string,string> AnalyticsParms = new Dictionary<string,string>();
			AnalyticsParms.Add("Level", MainController.worldIndex+"-"+MainController.levelIndex);
			SaveManager.LogEvent("Won Level Exact Par", AnalyticsParms);
		}
		// didEarnTrophy is 1 for par or better and 0 above par.
		SaveManager.SaveStats(MainController.worldIndex, MainController.levelIndex, didEarnTrophy, totalMoves);
		BlockInput.SetActive(true);

		yield return new WaitForSeconds(2f);
		UICamera.transform.DOLocalMove(new Vector3(0f, -165f, 0f), 1f).SetEase(Ease.OutCubic);
		GameUIManager.instance.hintColor.transform.DOKill();
		GameUIManager.instance.hintColor.transform.DOLocalMoveX(-200f, 1f).SetEase(Ease.OutCubic);
		LevelTransition.instance.TransitionOut(1f);
		SoundManager.PlaySound(winSFX, true, true, 0f, 1f, 1f);
		// Set before ShowAd because ContinueEnding branches on it.
		isWin = true;
		yield return new WaitForSeconds(1f);
		ShowAd();
	}

	void ContinueEnding () {
		// Game win
		if (isWin) {
			foreach (Transform child in ChosenScreen.transform) {
				if (child.name.IndexOf("Btn") != -1) {
					tk2dSprite spriteUp = child.Find("Up").GetComponent<tk2dSprite>();
					tk2dSprite spriteDown = child.Find("Down").GetComponent<tk2dSprite>();
					spriteUp.color = new Color(1f, 1f, 1f, 0f);
					spriteDown.color = new Color(1f, 1f, 1f, 0f);
					AnimateSpriteIn(spriteUp);
					AnimateSpriteIn(spriteDown);
				}
				if (child.GetComponent<tk2dSprite>()) {
					tk2dSprite sprite = child.GetComponent<tk2dSprite>();
					sprite.color = new Color(1f, 1f, 1f, 0f);
					AnimateSpriteIn(sprite);
				}
				if (child.GetComponent<tk2dTextMesh>()) {
					tk2dTextMesh text = child.GetComponent<tk2dTextMesh>();
					if (child.name == "LevelText") {
						// The "00" format pads the level number: world 2, level 5 reads "2-05".
						text.text = MainController.worldIndex+"-"+MainController.levelIndex.ToString("00");
					}
					if (child.name == "MoveText") {
						text.text = totalMoves+"/"+parMoves;
					}
					text.color = new Color(1f, 1f, 1f, 0f);
					AnimateTextIn(text);
				}
			}
			ChosenScreen.SetActive(true);
			if (AchievementManager.instance != null) {
				AchievementManager.instance.CheckAchievements();
			}
			Trollpants.CloudOnce.Cloud.Provider.Storage.Save();
		}
		// Game lose
		else {
			// A Mobius loss swaps the lose title for the Mobius title and icon, earns the Mobius
			// achievement, and saves cloud storage.
			if (isMobius) {
				LoseScreen.transform.Find("Title").gameObject.SetActive(false);
				LoseScreen.transform.Find("MobiusTitle").gameObject.SetActive(true);
				LoseScreen.transform.Find("MobiusIcon").gameObject.SetActive(true);
				AchievementManager.instance.EarnAchievement("Mobius");
				Trollpants.CloudOnce.Cloud.Provider.Storage.Save();
			}
			foreach (Transform child in LoseScreen.transform) {
				if (child.name.IndexOf("Btn") != -1) {
					tk2dSprite spriteUp = child.Find("Up").GetComponent<tk2dSprite>();
					tk2dSprite spriteDown = child.Find("Down").GetComponent<tk2dSprite>();
					spriteUp.color = new Color(1f, 1f, 1f, 0f);
					spriteDown.color = new Color(1f, 1f, 1f, 0f);
					AnimateSpriteIn(spriteUp);
					AnimateSpriteIn(spriteDown);
				}
				if (child.GetComponent<tk2dSprite>()) {
					tk2dSprite sprite = child.GetComponent<tk2dSprite>();
					sprite.color = new Color(1f, 1f, 1f, 0f);
					AnimateSpriteIn(sprite);
				}
				if (child.GetComponent<tk2dTextMesh>()) {
					tk2dTextMesh text = child.GetComponent<tk2dTextMesh>();
					if (child.name == "LevelText") {
						text.text = MainController.worldIndex+"-"+MainController.levelIndex.ToString("00");
					}
					if (child.name == "MoveText") {
						text.text = totalMoves+"/"+parMoves;
					}
					text.color = new Color(1f, 1f, 1f, 0f);
					AnimateTextIn(text);
				}
			}
			LoseScreen.SetActive(true);
		}
	}

	/// <summary>
	/// Finishes a loss: editor levels wait 2s and return to the Editor scene. Otherwise it logs the
	/// loss, blocks input, waits 2s, slides the UI out, plays the lose sound, records isWin and
	/// isMobius, and 1s later shows LoseScreen through ShowAd.
	/// </summary>
	public IEnumerator LoseGame(bool mobius = false) {
		if (string.IsNullOrEmpty(filePath) == false) {	// Editor level
			BlockInput.SetActive(true);
			yield return new WaitForSeconds(2f);
			
			Application.LoadLevel("Editor"); yield break;
		}

		Dictionary<string,string> AnalyticsParms = new Dictionary<string,string>();
		AnalyticsParms.Add("Level", MainController.worldIndex+"-"+MainController.levelIndex);
		SaveManager.LogEvent("Lost Level", AnalyticsParms);

		BlockInput.SetActive(true);

		yield return new WaitForSeconds(2f);
		UICamera.transform.DOLocalMove(new Vector3(0f, -165f, 0f), 1f).SetEase(Ease.OutCubic);
		GameUIManager.instance.hintColor.transform.DOKill();
		GameUIManager.instance.hintColor.transform.DOLocalMoveX(-200f, 1f).SetEase(Ease.OutCubic);
		LevelTransition.instance.TransitionOut(1f);
		SoundManager.PlaySound("Game-Lose", true, true, 0f, 1f, 1f);
		isWin = false;
		// Stored here rather than passed on, because ContinueEnding reads it from the field.
		isMobius = mobius;
		yield return new WaitForSeconds(1f);
		ShowAd();
	}

	void AnimateTextIn(tk2dTextMesh txt) {
		// The four helpers tween a colour toward opaque or transparent white over 1s with
		// OutCubic, reading and writing it through the getter and setter lambdas, so any tint is
		// replaced by white.
		DOTween.To(()=> txt.color, x=> txt.color = x, new Color(1f, 1f, 1f, 1f), 1f).SetEase(Ease.OutCubic);
	}

	void AnimateSpriteIn(tk2dSprite sprite) {
		DOTween.To(()=> sprite.color, x=> sprite.color = x, new Color(1f, 1f, 1f, 1f), 1f).SetEase(Ease.OutCubic);
	}

	void AnimateTextOut(tk2dTextMesh txt) {
		DOTween.To(()=> txt.color, x=> txt.color = x, new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.OutCubic);
	}
	
	void AnimateSpriteOut(tk2dSprite sprite) {
		DOTween.To(()=> sprite.color, x=> sprite.color = x, new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.OutCubic);
	}
	
	public void FadeScreens (float animTime = 0.5f) {
		// Zeroes the ending shape's scale and noise and sets its ramp speed to 5 before fading
		// every element of all three end screens to transparent.
		LevelTransition.instance.TransitionEnding.GetComponent<ShapeDeform>().scale = 0f;
		LevelTransition.instance.TransitionEnding.GetComponent<ShapeDeform>().noiseStrength = 0f;
		LevelTransition.instance.TransitionEnding.GetComponent<ShapeDeform>().rampSpeed = 5f;
		foreach (Transform child in WinScreen.transform) {
			if (child.name.IndexOf("Btn") != -1) {
				tk2dSprite spriteUp = child.Find("Up").GetComponent<tk2dSprite>();
				tk2dSprite spriteDown = child.Find("Down").GetComponent<tk2dSprite>();
				AnimateSpriteOut(spriteUp);
				AnimateSpriteOut(spriteDown);
			}
			if (child.GetComponent<tk2dSprite>()) {
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				AnimateSpriteOut(sprite);
			}
			if (child.GetComponent<tk2dTextMesh>()) {
				tk2dTextMesh text = child.GetComponent<tk2dTextMesh>();
				AnimateTextOut(text);
			}
		}
		foreach (Transform child in LoseScreen.transform) {
			if (child.name.IndexOf("Btn") != -1) {
				tk2dSprite spriteUp = child.Find("Up").GetComponent<tk2dSprite>();
				tk2dSprite spriteDown = child.Find("Down").GetComponent<tk2dSprite>();
				AnimateSpriteOut(spriteUp);
				AnimateSpriteOut(spriteDown);
			}
			if (child.GetComponent<tk2dSprite>()) {
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				AnimateSpriteOut(sprite);
			}
			if (child.GetComponent<tk2dTextMesh>()) {
				tk2dTextMesh text = child.GetComponent<tk2dTextMesh>();
				AnimateTextOut(text);
			}
		}
		foreach (Transform child in MEHScreen.transform) {
			if (child.name.IndexOf("Btn") != -1) {
				tk2dSprite spriteUp = child.Find("Up").GetComponent<tk2dSprite>();
				tk2dSprite spriteDown = child.Find("Down").GetComponent<tk2dSprite>();
				AnimateSpriteOut(spriteUp);
				AnimateSpriteOut(spriteDown);
			}
			if (child.GetComponent<tk2dSprite>()) {
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				AnimateSpriteOut(sprite);
			}
			if (child.GetComponent<tk2dTextMesh>()) {
				tk2dTextMesh text = child.GetComponent<tk2dTextMesh>();
				AnimateTextOut(text);
			}
		}
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Lives on the Init object for the whole run: holds the chosen world and level and the
/// transition flags read by the Game scene, and loads scenes behind a full-screen fade.
/// </summary>
public class MainController : MonoBehaviour {

	public static int worldIndex = 1;
	public static int levelIndex = 1;
	public static bool ignoreTransition = false;
	public static bool editorTransition = false;
	public static bool previewMode = false;
	/// <summary>
	/// One colour per world, indexed by world number; world 0 holds the tutorial levels, and worlds 1
	/// to 6 take the game's paint colours.
	/// </summary>
	public static Color[] WorldColors = new Color[] {
		new Color(120/255f,144/255f,156/255f,1f),
		LevelManager.GameColors[1],
		LevelManager.GameColors[2],
		LevelManager.GameColors[3],
		LevelManager.GameColors[4],
		LevelManager.GameColors[5],
		LevelManager.GameColors[6],
		new Color(92/255f,168/255f,232/255f,1f),
		new Color(240/255f,120/255f,170/255f,1f),
		new Color(94/255f,110/255f,200/255f,1f)
	};

	public static MainController instance;

	public tk2dSprite Fade;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		StartCoroutine(WaitForSave());
	}

	/// <summary>
	/// Moves on to the title once SaveManager has loaded the save and prices. One frame is waited
	/// first so SaveManager's own Start has run.
	/// </summary>
	IEnumerator WaitForSave() {
		yield return null;
		while (!SaveManager.ReadyToContinue) {
			yield return null;
		}
		StartLoad("Title");
	}

	/// <summary>
	/// A newer load replaces one still running, so two fades never fight over Fade.
	/// </summary>
	public void StartLoad(string scene, float delay = 0f, float fadeOut = 0.5f, float fadeIn = 0.5f) {
		StopAllCoroutines();
		StartCoroutine(Load(scene, delay, fadeOut, fadeIn));
	}

	/// <summary>
	/// Waits delay, covers the screen with Fade over fadeOut, loads the scene, then uncovers it over
	/// fadeIn once the new scene is in.
	/// </summary>
	IEnumerator Load(string scene, float delay, float fadeOut, float fadeIn) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		yield return StartCoroutine(FadeTo(1f, fadeOut));

		Application.LoadLevel(scene);
		yield return null;

		yield return StartCoroutine(FadeTo(0f, fadeIn));
	}

	IEnumerator FadeTo(float alpha, float duration) {
		float from = Fade.color.a;
		float time = 0f;
		while (time < duration) {
			time += Time.deltaTime;
			SetFadeAlpha(Mathf.Lerp(from, alpha, time / duration));
			yield return null;
		}
		SetFadeAlpha(alpha);
	}

	void SetFadeAlpha(float alpha) {
		Color c = Fade.color;
		c.a = alpha;
		Fade.color = c;
	}
}

/*
 * Keeps one persistent audio object whose children each hold one AudioSource per clip under
 * Resources/Sounds, found by name with FindChild. Start registers the instance, builds silent
 * looping music sources and SFX sources, then loads the shared voiceover set; the static methods
 * need Start to have run, because they search soundObject and voiceover. Music crossfades in
 * coroutines keyed on currentMusic. Voiceovers play through PlaySound using paths like
 * "VoiceOver/gameID/clip", and timePlaying holds start times so that non-looping clips count as
 * playing until their length has passed. Chains queue lines that Update plays one at a time before
 * calling OnVOFinishCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SoundManager : MonoBehaviour {

	public delegate void VOFinishCallback();
	public delegate void VOLoadFinishCallback();
	public const string ID_SHARED = "All";
	public const string ID_LOGIC = "Logic";
	public const string ID_MEMORY = "Memory";
	public const string ID_NAVIGATION = "Navigation";
	public const string ID_REFLEXES = "Reflexes";

	public static SoundManager Instance;
	public static Transform soundObject;
	public static List<string> music = new List<string>();
	public static List<string> sfx = new List<string>();
	public static List<string> vo = new List<string>();
	/// <summary>
	/// Start time for each sound key; SFX keys are clip names, while voiceover keys are
	/// "VoiceOver/gameID/clip" paths that match where those sources sit in the hierarchy.
	/// </summary>
	public static Dictionary<string, float> timePlaying = new Dictionary<string, float>();
	/// <summary>
	/// Volume that music fades up to and settles at.
	/// </summary>
	private static float MusicVolume = .4f;
	/// <summary>
	/// Extra seconds added to a voiceover's length before it counts as finished, which leaves a
	/// pause between chained lines.
	/// </summary>
	private static float voiceoverGap = 0.5f;

	/// <summary>
	/// Volume step per frame, so a fade from 0.4 to 0 takes about 8 frames.
	/// </summary>
	private float fadeSpeed = .05f;
	public static string currentMusic = string.Empty;
	public static bool isFading = false;

	public static bool musicMuted = false;
	public static bool sfxMuted = false;

	public static bool forceDuck = false;

	public static VOFinishCallback OnVOFinishCallback {get; set;}
	public static VOLoadFinishCallback OnVOLoadFinishCallback {get; set;}
	public static List<AudioSource> ambientSounds;

	private static GameObject voiceover;
	private static AudioSource currentVoiceOver;
	/// <summary>
	/// Each entry holds the clip name, gameID, delay and dontOverride as strings, which Update
	/// parses back.
	/// </summary>
	private static List<string[]> voiceoverChain;

	private static bool isPlayingChain = false;
	private static bool isVoiceoverPlaying = false;

	// Use this for initialization
	void Start () {
		// Static methods reach the audio children through soundObject and voiceover, which are
		// only set here.
		Instance = this;
		DontDestroyOnLoad(gameObject);
		gameObject.AddComponent<AudioListener>();
		soundObject = transform;
		
		//Voiceover Master
		voiceover = new GameObject("VoiceOver");
		// Voiceover sources live under this child, so their path from soundObject is
		// "VoiceOver/gameID/clip", the name that PlaySound receives.
		voiceover.transform.parent = transform;

		//Load Music
		Object[] tempMusic = Resources.LoadAll("Sounds/Music");
		foreach (Object m in tempMusic) {
			music.Add(m.name);
		}
		
		//Load SFX
		Object[] tempSFX = Resources.LoadAll("Sounds/SFX");
		foreach (Object f in tempSFX) {
			sfx.Add(f.name);
			// Dictionary.Add throws on a key that is already present, so two SFX assets with the
			// same name stop Start here.
			timePlaying.Add(f.name, 0);
		}

		//Create Music Audiosources
		foreach (string s in music) {
			GameObject audioPrefab = new GameObject(s);
			audioPrefab.transform.parent = transform;
			audioPrefab.AddComponent<AudioSource>();
			audioPrefab.GetComponent<AudioSource>().playOnAwake = false;
			audioPrefab.GetComponent<AudioSource>().loop = true;
			audioPrefab.GetComponent<AudioSource>().clip = Resources.Load("Sounds/Music/"+s) as AudioClip;
			audioPrefab.GetComponent<AudioSource>().volume = 0f;
			audioPrefab.GetComponent<AudioSource>().priority = 126;
		}
		//Create SFX Audioobjects
		foreach (string s in sfx) {
			GameObject audioPrefab = new GameObject(s);
			audioPrefab.transform.parent = transform;
			audioPrefab.AddComponent<AudioSource>();
			audioPrefab.GetComponent<AudioSource>().playOnAwake = false;
			audioPrefab.GetComponent<AudioSource>().clip = Resources.Load("Sounds/SFX/"+s) as AudioClip;
			audioPrefab.GetComponent<AudioSource>().priority = 127;
		}

		//Create VO Audioobjects
		LoadVoiceOver(ID_SHARED);
	}

	public static bool isLoopingSound(string name) {
		if (name != string.Empty) {
			return soundObject.FindChild(name).GetComponent<AudioSource>().loop;
		} else {
			return false;
		}
	}

	public static void UnMuteLoopingSounds() {
		unmuteSound("rolling_loop");
		unmuteSound("stankmask_loop");
	}

	public static void MuteLoopingSounds() {
		muteSound("rolling_loop");
		muteSound("stankmask_loop");
	}

	public static void StopLoopingSounds() {
		StopSound("rolling_loop");
		StopSound("stankmask_loop");
	}

	/// <summary>
	/// A non-looping clip counts as playing for clip.length seconds after its timePlaying entry, so
	/// a 2 s clip started at 10 s is playing until 12 s; a looping clip uses isPlaying instead.
	/// </summary>
	public static bool isPlayingSound(string name) {
		if (name != string.Empty) {
			if (!soundObject.FindChild(name).GetComponent<AudioSource>().loop) {
				if (Time.time - timePlaying[name] >= soundObject.FindChild(name).GetComponent<AudioSource>().clip.length) {
					return false;
				} else {
					return true;
				}
			} else {
				return soundObject.FindChild(name).GetComponent<AudioSource>().isPlaying;
			}
		} else {
			return false;
		}
	}

	public static float getVolume(string name) {
		if (name != string.Empty) {
			return soundObject.FindChild(name).GetComponent<AudioSource>().volume;
		} else {
			return 0;
		}
	}

	public static void changeVolume(string name, float vol = 1) {
		soundObject.FindChild(name).GetComponent<AudioSource>().volume = vol;
	}

	/// <summary>
	/// Returns null when no child has the name; a name containing slashes searches nested children,
	/// which is how voiceovers are reached.
	/// </summary>
	public static AudioSource PlaySound(string name, bool oneshot = true, bool loop = true, float delay = 0, float volume = 1, float pitch = 1) {
		if (!soundObject.FindChild(name)) {
			print("Cannot find sound: "+name);
			return null;
		}

		AudioSource sound = soundObject.FindChild(name).GetComponent<AudioSource>();
		sound.spatialBlend = 0;
		sound.pitch = pitch;
		
		// One-shot plays skip the is-playing check, so repeats can overlap; only the undelayed
		// path uses the volume argument, through PlayOneShot, while the delayed path restarts the
		// source.
		if (oneshot) {
			if (delay > 0) {
				sound.PlayDelayed(delay);
				// Storing the start as Time.time + delay makes isPlayingSound measure clip length
				// from when the clip actually starts, after the delay.
				timePlaying[name] = Time.time + delay;
			} else {
				sound.PlayOneShot(sound.clip, volume);
				timePlaying[name] = Time.time;
			}
		} else {
			// Non-one-shot plays start only when isPlayingSound reports idle, and set loop first;
			// music enters here from xFadeMusic.
			if (!isPlayingSound(name)) {
				sound.loop = loop;
				sound.PlayDelayed(delay);
				timePlaying[name] = Time.time + delay;
			}
		}

		return sound;
	}

	public static void StopSound(string name) {
		if (name != string.Empty) {
			soundObject.FindChild(name).GetComponent<AudioSource>().Stop();
		}
	}

	public static void muteSound(string name) {
		soundObject.FindChild(name).GetComponent<AudioSource>().mute = true;
	}

	public static void unmuteSound(string name) {
		soundObject.FindChild(name).GetComponent<AudioSource>().mute = false;
	}

	public static void MuteSFX(bool mute) {
		sfxMuted = mute;
		foreach (string s in sfx) {
			soundObject.FindChild(s).GetComponent<AudioSource>().mute = sfxMuted;
		}
	}

	public static void MuteMusic(bool mute) {
		musicMuted = mute;
		foreach (string s in music) {
			soundObject.FindChild(s).GetComponent<AudioSource>().mute = musicMuted;
		}
	}

	/// <summary>
	/// Static callers reach this through Instance, since coroutines need a live MonoBehaviour.
	/// </summary>
	public void PlayMusic(string name, bool dontFadeIn = false) {
		StartCoroutine(xFadeMusic(name, dontFadeIn));
	}

	/// <summary>
	/// Fades the current track down by fadeSpeed each frame and stops it, then starts name and
	/// fades it up to MusicVolume; with dontFadeIn it jumps straight there. Requesting the track
	/// that is already current ends at once.
	/// </summary>
	public IEnumerator xFadeMusic (string name, bool dontFadeIn = false) {
		if (currentMusic == name) {
			isFading = false;
			yield break;
		}

		if (currentMusic != string.Empty) {
			while (getVolume(currentMusic) > 0) {
				changeVolume(currentMusic, getVolume(currentMusic) - fadeSpeed);
				yield return null;
			} 
			// Setting exact end values after each loop keeps the final volume independent of step
			// rounding.
			changeVolume(currentMusic, 0);
			StopSound(currentMusic);
		}

		currentMusic = name;
		// oneshot is false here, so the looping source starts with PlayDelayed at the volume it
		// was left at, which is 0 after Start or after the fade-out.
		PlaySound(currentMusic, false);
		if (!dontFadeIn) {
			while (getVolume(currentMusic) < MusicVolume) {
				changeVolume(currentMusic, getVolume(currentMusic) + fadeSpeed);
				yield return null;
			}
		}
		changeVolume(currentMusic, MusicVolume);

		isFading = false;
	}

	/// <summary>
	/// Works on currentMusic, stepping by fadeSpeed each frame and then landing exactly on vol;
	/// raiseVolume mirrors it upward.
	/// </summary>
	public IEnumerator lowerVolume (string name, float vol) {
		if (currentMusic != string.Empty) {
			while (getVolume(currentMusic) > vol) {
				changeVolume(currentMusic, getVolume(currentMusic) - fadeSpeed);
				yield return null;
			} 
			changeVolume(currentMusic, vol);
		}
	}

	public IEnumerator raiseVolume (string name, float vol) {
		if (currentMusic != string.Empty) {
			while (getVolume(currentMusic) < vol) {
				changeVolume(currentMusic, getVolume(currentMusic) + fadeSpeed);
				yield return null;
			}
			changeVolume(currentMusic, vol);
		}
	}

	/// <summary>
	/// Builds a container named gameID only once; a repeat call for an ID that is already loaded
	/// skips the loading but still fires OnVOLoadFinishCallback.
	/// </summary>
	public static void LoadVoiceOver(string gameID) {
		if (voiceover.transform.Find(gameID) == null) {
			//Create game container
			GameObject go = new GameObject(gameID);
			go.transform.parent = voiceover.transform;

			Object[] tempVOfile = Resources.LoadAll("Sounds/VoiceOver/"+gameID);
			foreach (Object g in tempVOfile) {
				vo.Add(g.name);
				string timePath = "VoiceOver/"+gameID+"/"+g.name;
				// This key matches the hierarchy path that PlaySound uses, so isPlayingVoiceover
				// can read the start time.
				timePlaying.Add(timePath, 0);
				string loadPath = "Sounds/VoiceOver/"+gameID+"/"+g.name;

				GameObject vop = new GameObject(g.name);
				vop.transform.parent = go.transform;
				vop.AddComponent<AudioSource>();
				vop.GetComponent<AudioSource>().playOnAwake = false;
				vop.GetComponent<AudioSource>().clip = Resources.Load(loadPath) as AudioClip;
			}
		}

		if (OnVOLoadFinishCallback != null) {
			OnVOLoadFinishCallback();
		}
	}

	/// <summary>
	/// Loads one clip from gameIDLoad's folder but files it under gameID's existing container;
	/// nothing happens if that container is missing.
	/// </summary>
	public static void LoadVoiceOverSpecific (string gameID, string gameIDLoad, string specificName) {
		if (voiceover.transform.Find(gameID) != null) {
			GameObject go = voiceover.transform.Find(gameID).gameObject;

			Object g = Resources.Load("Sounds/VoiceOver/"+gameIDLoad+"/"+specificName);
			vo.Add(g.name);
			string timePath = "VoiceOver/"+gameID+"/"+g.name;
			timePlaying.Add(timePath, 0);
			string loadPath = "Sounds/VoiceOver/"+gameIDLoad+"/"+g.name;

			print("Loading: "+loadPath);

			GameObject vop = new GameObject(g.name);
			vop.transform.parent = go.transform;
			vop.AddComponent<AudioSource>();
			vop.GetComponent<AudioSource>().playOnAwake = false;
			vop.GetComponent<AudioSource>().clip = Resources.Load(loadPath) as AudioClip;
		}
	}

	/// <summary>
	/// Drops the container's names from vo along with their timing keys and destroys the container;
	/// it asks Unity to free unreferenced assets even when gameID was never loaded.
	/// </summary>
	public static void UnloadVoiceOver(string gameID) {
		Transform gameVO = voiceover.transform.FindChild(gameID);
		if (gameVO != null) {
			foreach (Transform v in gameVO) {
				vo.Remove(v.name);
				string path = "VoiceOver/"+gameID+"/"+v.name;
				if (timePlaying.ContainsKey(path)) {
					timePlaying.Remove(path);
				}
			}
			Destroy(gameVO.gameObject);
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Without dontOverride, stops any current line while keeping the chain, then plays the new
	/// one. With dontOverride, a direct call starts only when currentVoiceOver is null or has
	/// finished, including its gap. Returns currentVoiceOver, which is the older line if nothing
	/// new started, or null if PlaySound found no clip.
	/// </summary>
	public static AudioSource PlayVoiceOver(string name, string gameID, float delay = 0, bool dontOverride = false, bool isChain = false) {
		if (!isChain) {
			// A direct call resets the chain guard; the chain's own lines pass it.
			isVoiceoverPlaying = false;
		}
		if (dontOverride) {
			if (!isVoiceoverPlaying || isChain) {
				if (currentVoiceOver == null) {
					StopVoiceOver(true);
					// oneshot is true, so a delay above 0 uses PlayDelayed and timing starts after
					// the delay.
					currentVoiceOver = PlaySound("VoiceOver/"+gameID+"/"+name, true, false, delay);
				} else {
					// The current source's name and its parent's name are the clip and the gameID,
					// which rebuilds its timing key.
					if (!isPlayingVoiceover(currentVoiceOver.name, currentVoiceOver.transform.parent.name)) {
						StopVoiceOver(true);
						currentVoiceOver = PlaySound("VoiceOver/"+gameID+"/"+name, true, false, delay);
					}
				}
			}
		} else {
			StopVoiceOver(true);
			currentVoiceOver = PlaySound("VoiceOver/"+gameID+"/"+name, true, false, delay);
		}

		return currentVoiceOver;
	}

	/// <summary>
	/// Passing true keeps the queued chain and leaves isPlayingChain set; the default false clears
	/// both.
	/// </summary>
	public static void StopVoiceOver(bool stopChain = false) {
		if (currentVoiceOver != null) {
			currentVoiceOver.Stop();
		}
		currentVoiceOver = null;
		isPlayingChain = stopChain;
		if (!isPlayingChain) {
			voiceoverChain = null;
		}
	}

	/// <summary>
	/// Uses the same timing rule as isPlayingSound plus voiceoverGap, so a 3 s line started at 10 s
	/// counts as playing until 13.5 s.
	/// </summary>
	public static bool isPlayingVoiceover(string name, string gameID) {
		if (name != string.Empty) {
			if (!voiceover.transform.FindChild(gameID+"/"+name).GetComponent<AudioSource>().loop) {
				if (Time.time - timePlaying["VoiceOver/"+gameID+"/"+name] >= voiceover.transform.FindChild(gameID+"/"+name).GetComponent<AudioSource>().clip.length + voiceoverGap) {
					return false;
				} else {
					return true;
				}
			} else {
				return voiceover.transform.FindChild(gameID+"/"+name).GetComponent<AudioSource>().isPlaying;
			}
		} else {
			return false;
		}
	}

	public static void PlayVoiceOverRandom(string[] name, string gameID, float delay = 0, bool dontOverride = false) {
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
		// be picked.
		PlayVoiceOver(name[Random.Range(0,name.Length)],gameID, delay, dontOverride);
	}

	/// <summary>
	/// Only queues the lines, each with the same delay and dontOverride; Update starts the first
	/// one on its next run, because isPlayingChain is cleared here.
	/// </summary>
	public static void PlayVoiceOverChain(string[] name, string gameID, float delay = 0, bool dontOverride = false) {
		isVoiceoverPlaying = true;
		isPlayingChain = false;
		voiceoverChain = new List<string[]>();
		for (int i=0; i<name.Length; i++) {
			voiceoverChain.Add(new string[] {name[i], gameID, delay.ToString(), dontOverride.ToString()});
		}
	}

	/// <summary>
	/// Each frame, if no chain line is in progress it starts the first entry with isChain true;
	/// otherwise, once that entry stops counting as playing, it is removed so the next frame starts
	/// the following one. After the last entry, it clears isVoiceoverPlaying and fires
	/// OnVOFinishCallback.
	/// </summary>
	void Update () {
		if (voiceoverChain != null && voiceoverChain.Count > 0) {
			if (!isPlayingChain) {
				isPlayingChain = true;
				PlayVoiceOver(voiceoverChain[0][0],voiceoverChain[0][1], float.Parse(voiceoverChain[0][2]), bool.Parse(voiceoverChain[0][3]), true);
			} else {
				// Checks the head entry by its own name and gameID, even if another line has since
				// replaced currentVoiceOver.
				if (!isPlayingVoiceover(voiceoverChain[0][0], voiceoverChain[0][1])) {
					voiceoverChain.RemoveAt(0);
					isPlayingChain = false;
					if (voiceoverChain.Count <= 0) {
						isVoiceoverPlaying = false;
						if (OnVOFinishCallback != null) {
							OnVOFinishCallback();
						}
					}
				}
			}
		}
	}
}

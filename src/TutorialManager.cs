/*
 * Shows queued tutorial panels one at a time over the game, each with an arrow pointing at a scene
 * object. Callers reset and register candidate tutorials, then CheckTutorials compares them with a
 * JSON manifest and saved flags to fill the queue. CallTutorial shows the queue's first entry with
 * an opening DOTween sequence and blocks input. A tap runs a closing sequence whose completion
 * calls CallTutorial again, so panels chain until the queue empties, which unblocks input and
 * slides the hints button back. The seq field serves as a busy flag that keeps taps and new checks
 * from cutting into a running animation.
 */
using UnityEngine;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using System;

public class TutorialManager : MonoBehaviour {

    public GameObject BlockInput;
    /// <summary>
    /// IDs waiting to be shown, mapped to the object each one's arrow points at.
    /// </summary>
    private Dictionary<string, GameObject> TutorialQueue = new Dictionary<string, GameObject>();
    private List<string> ViewableTutorials;
    public Camera GameCamera;
    public Camera UICamera;
    public GameObject ArrowPrefab;
    public GameObject TutorialPrefab;
    public Transform HintsBtn;
    private GameObject arrow;
    private GameObject obj;
    private float arrowHeightOffset = 2f;
    /// <summary>
    /// The sequence currently opening or closing a panel.
    /// </summary>
    private Sequence seq;
    private float animTime = 0.3f;
    public Dictionary<string, GameObject> AvailableTutorials;
    private Tweener movesTextTween;
    private Tweener movesTrophyTween;

    /// <summary>
    /// The last instance to run Awake becomes the one returned by instance.
    /// </summary>
    private static TutorialManager _instance = null;
    public static TutorialManager instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// This must run before AddTutorial, which otherwise reads a null dictionary.
    /// </summary>
    public void ResetTutorials() {
        AvailableTutorials = new Dictionary<string, GameObject> ();
    }

    /// <summary>
    /// A repeated ID is ignored, so the first object registered for it is kept.
    /// </summary>
    public void AddTutorial(string value, GameObject obj) {
        if (!AvailableTutorials.ContainsKey (value)) {
            AvailableTutorials.Add (value, obj);
        }
    }

    public void CheckTutorials(bool forceTutorials = false) {

        // In debug builds, tutorials appear only when forced.
        if (!forceTutorials && SaveManager.DebugBuild) {
            return;
        }

        TutorialQueue = new Dictionary<string, GameObject> ();
        ViewableTutorials = new List<string> ();

        //Load Tutorial Manifest
        TextAsset TutorialFiles = Resources.Load<TextAsset>("Tutorials/TutorialManifest");
        JSONNode DATA = JSON.Parse(TutorialFiles.text);

        foreach (JSONNode node in DATA["Tutorials"].AsArray) {
            string id = node["ID"].Value;
            if (AvailableTutorials.ContainsKey (id)) {
                // An entry is marked as seen as soon as it is queued, before it is shown, so a
                // queued tutorial is not offered again by later checks. Forcing queues it even if
                // already seen.
                if (!PlayerPrefsX.GetBool (id) || forceTutorials) {
                    PlayerPrefsX.SetBool (id, true);
                    // Add throws if the manifest lists the same ID twice while that ID is queued.
                    TutorialQueue.Add (id, AvailableTutorials[id]);
                }
                ViewableTutorials.Add (id);
            }
        }

        if (TutorialQueue.Count > 0) {
            // If a sequence is playing, the queue is left as is; the CallTutorial reached through
            // the closing sequence's OnComplete picks it up.
            if (seq == null || !seq.IsPlaying ()) {
                CallTutorial ();
            }
        }
    }

    /// <summary>
    /// Reloads and parses the manifest on each call and returns the first entry whose ID matches,
    /// or null when none does.
    /// </summary>
    JSONNode FindTutorialData(string id) {

        TextAsset TutorialFiles = Resources.Load<TextAsset>("Tutorials/TutorialManifest");
        JSONNode DATA = JSON.Parse(TutorialFiles.text);

        foreach (JSONNode node in DATA["Tutorials"].AsArray) {

            if (node ["ID"].Value == id) {
                return node;
            }
        }
        return null;
    }

    private void HandleClick(tk2dUIItem clickedItem)
    {

        // Taps are ignored while a panel is still opening or closing. seq is always set by
        // CallTutorial before the handler is attached.
        if (seq.IsPlaying ()) {
            return;
        }
        SoundManager.PlaySound ("Button-Click");

        tk2dSlicedSprite bg = obj.GetComponent<tk2dSlicedSprite> ();
        tk2dTextMesh title = obj.transform.Find ("Title").GetComponent<tk2dTextMesh> ();
        tk2dTextMesh body = obj.transform.Find ("Body").GetComponent<tk2dTextMesh> ();
        Transform icon = obj.transform.Find ("Icon");

        // Plays the opening in reverse over 0.9 s: body, then title, fold to zero height, then the
        // panel narrows to 283 while the icon returns to −10 and the arrow shrinks, and finally
        // the whole panel scales to zero.
        seq = DOTween.Sequence ();
        seq.Append (body.transform.DOScaleY (0, animTime*0.5f).SetEase (Ease.OutCubic));
        seq.Append (title.transform.DOScaleY (0, animTime*0.5f).SetEase (Ease.OutCubic));
        seq.Append (DOTween.To (()=> bg.dimensions, x => bg.dimensions = x, new Vector2 (283, bg.dimensions.y), animTime).SetEase (Ease.OutCubic));
        seq.Join (icon.DOLocalMoveX (-10, animTime).SetEase (Ease.OutCubic));
        seq.Join (arrow.transform.DOScaleX (0, animTime).SetEase (Ease.OutCubic));
        seq.Join (arrow.transform.DOScaleY (0, animTime).SetEase (Ease.OutCubic));
        seq.Append (obj.transform.DOScale (Vector3.zero, animTime).SetEase (Ease.InBack));
        seq.OnComplete (CallTutorial);
        seq.Play ();
    }

    private void ShowHints()
    {
        // Killing first stops an earlier slide on the button from fighting the new one.
        DOTween.Kill (HintsBtn);
        HintsBtn.DOLocalMoveX (0, 0.5f).SetEase (Ease.OutCubic);
    }

    private void HideHints()
    {
        DOTween.Kill (HintsBtn);
        HintsBtn.DOLocalMoveX (-200, 0.5f).SetEase (Ease.OutCubic);
    }

    public void CallTutorial ()
    {
        // The previous panel and arrow are removed first, since only one of each is shown at a
        // time.
        if (arrow != null) {
            Destroy (arrow);
        }
        if (obj != null) {
            Destroy (obj);
        }

        Color col = new Color (0.4901961f, 0.4901961f, 0.4901961f, 1);

        // This grey fade runs on every call, so it also stops the endless white pulse started for
        // Basic Tutorial 3.
        movesTextTween.Kill ();
        movesTextTween = DOTween.To (() => LevelManager.instance.MovesText.color, x => LevelManager.instance.MovesText.color = x, col, 1).SetEase (Ease.OutCubic);
        movesTrophyTween.Kill ();
        movesTrophyTween = DOTween.To (() => LevelManager.instance.MovesTrophy.color, x => LevelManager.instance.MovesTrophy.color = x, col, 1).SetEase (Ease.OutCubic);

        // With nothing left to show, the hints come back and input is released.
        if (TutorialQueue.Count <= 0) {
            ShowHints ();

            BlockInput.SetActive (false);
            return;
        }

        HideHints ();

        BlockInput.SetActive (true);

        // The first key the dictionary enumerates is shown next, and it is removed before the
        // layout below.
        string k = TutorialQueue.Keys.ToArray () [0];

        Vector3 arrowOrigin = Vector3.zero;
        // The arrow sits 2 units above the registered object. If no object is given, Basic
        // Tutorial 1 uses the first painter, and any other ID stays at the origin.
        if (TutorialQueue [k] != null) {
            arrowOrigin = TutorialQueue [k].transform.position + Vector3.up * arrowHeightOffset;
        } else if (k == "Basic Tutorial 1") {
            arrowOrigin = LevelManager.instance.Painters [0].transform.position + Vector3.up * arrowHeightOffset;
        }
        // Maps the game-world point to screen space and then into the UI camera's world.
        Vector3 screenOrigin = UICamera.ScreenToWorldPoint (GameCamera.WorldToScreenPoint (arrowOrigin));
        JSONNode data = FindTutorialData (k);
        TutorialQueue.Remove (k);

        //Bounding for the safe area
        float ratio = (float)UICamera.GetComponent<tk2dCamera> ().nativeResolutionHeight / (float)UICamera.GetComponent<tk2dCamera> ().nativeResolutionWidth;
        // resRatio scales offsets from native to target aspect. Example: native 2048/1536 ≈ 1.333
        // and target 2436/1125 ≈ 2.165 give about 1.62, so the panel sits about 447 above the
        // arrow.
        float unitMult = UICamera.GetComponent<tk2dCamera> ().TargetResolution.y / UICamera.GetComponent<tk2dCamera> ().TargetResolution.x;
        float resRatio = unitMult / ratio;

        float tutHeight = 275;
        float posY = screenOrigin.y + tutHeight * resRatio;
        // If the panel's top edge, half of 275 above posY, would pass the upper-center anchor, it
        // moves below the arrow instead, with 50 more spacing.
        if (posY + tutHeight * 0.5f > UICamera.transform.Find ("Anchor (UpperCenter)").position.y) {
            posY = screenOrigin.y - tutHeight * resRatio - 50;
        }
        arrow = Instantiate (ArrowPrefab) as GameObject;
        arrow.name = "Arrow";
        arrow.transform.position = arrowOrigin;
        // The arrow starts with zero width and height and grows in the opening sequence.
        arrow.transform.localScale = new Vector3 (0, 0, 1);

        if (k == "Basic Tutorial 3") {
            arrow.GetComponent<Renderer> ().enabled = false;
        }
        obj = Instantiate (TutorialPrefab) as GameObject;
        obj.name = "Tutorial";
        obj.transform.parent = transform;
        obj.transform.localPosition = new Vector3 (0, posY, 0);

        // Basic Tutorial 3 has a hidden arrow, and its panel is pinned 275 below the upper-center
        // anchor instead.
        if (k == "Basic Tutorial 3") {
            obj.transform.position = new Vector3 (obj.transform.position.x, UICamera.transform.Find ("Anchor (UpperCenter)").position.y - 275, obj.transform.position.z);
        }

        tk2dSlicedSprite bg = obj.GetComponent<tk2dSlicedSprite> ();
        tk2dTextMesh title = obj.transform.Find ("Title").GetComponent<tk2dTextMesh> ();
        tk2dTextMesh body = obj.transform.Find ("Body").GetComponent<tk2dTextMesh> ();
        title.text = data ["Title"].Value;
        body.text = data ["Body"].Value;

        Transform icon = obj.transform.Find ("Icon");
        tk2dSprite image = obj.transform.Find ("Icon/Image").GetComponent<tk2dSprite> ();
        image.SetSprite (data ["Image"].Value);

        tk2dSprite color = obj.transform.Find ("Icon/Color").GetComponent<tk2dSprite> ();
        // World 0 uses a white swirl icon with a grey title, and other worlds tint both with that
        // world's colour.
        if (MainController.worldIndex == 0) {
            color.SetSprite ("ACH-circle-swirl");
            color.color = Color.white;
            title.color = new Color (0.3921569f, 0.3921569f, 0.3921569f, 1);
        } else {
            color.SetSprite ("ACH-circle-single");
            color.color = MainController.WorldColors [MainController.worldIndex];
            title.color = MainController.WorldColors [MainController.worldIndex];
        }

        tk2dUIItem btn = obj.GetComponent<tk2dUIItem>();
        btn.OnDownUIItem += HandleClick;

        // The panel starts in the same collapsed state that HandleClick ends in, so the opening
        // plays the close in reverse.
        bg.dimensions = new Vector2 (283, bg.dimensions.y);
        icon.localPosition = new Vector3 (-10, icon.localPosition.y, icon.localPosition.z);
        title.transform.localScale = new Vector3 (1, 0, 1);
        body.transform.localScale = new Vector3 (1, 0, 1);
        obj.transform.localScale = Vector3.zero;

        SoundManager.PlaySound ("Game-Tutorial");

        // Over 0.9 s: the panel pops to full scale, widens to 1283 while the icon moves to −510
        // and the arrow grows, then the title unfolds, then the body.
        seq = DOTween.Sequence ();
        seq.Append (obj.transform.DOScale (Vector3.one, animTime).SetEase(Ease.OutBack));
        seq.Append (DOTween.To (()=> bg.dimensions, x => bg.dimensions = x, new Vector2 (1283, bg.dimensions.y), animTime).SetEase (Ease.OutCubic));
        seq.Join (icon.DOLocalMoveX (-510, animTime).SetEase (Ease.OutCubic));
        seq.Join (arrow.transform.DOScaleX (1, animTime).SetEase (Ease.OutCubic));
        seq.Join (arrow.transform.DOScaleY (1, animTime).SetEase (Ease.OutCubic));
        seq.Append (title.transform.DOScaleY (1, animTime * 0.5f).SetEase (Ease.OutCubic));
        seq.Append (body.transform.DOScaleY (1, animTime * 0.5f).SetEase (Ease.OutCubic));
        seq.Play ();

        if (k == "Basic Tutorial 3") {
            movesTextTween.Kill ();
            // These pulses loop forever between white and the current colour until the next
            // CallTutorial replaces them with the grey fade.
            movesTextTween = DOTween.To (() => LevelManager.instance.MovesText.color, x => LevelManager.instance.MovesText.color = x, Color.white, 1).SetEase (Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
            movesTrophyTween.Kill ();
            movesTrophyTween = DOTween.To (() => LevelManager.instance.MovesTrophy.color, x => LevelManager.instance.MovesTrophy.color = x, Color.white, 1).SetEase (Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
        }
    }
}

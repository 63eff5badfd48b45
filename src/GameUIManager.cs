/*
 * Runs the in-level HUD: it tints and animates the hint button, routes clicks from the items array
 * by GameObject name, refreshes the level label every frame and lets the pointer drag physics
 * bodies. Each button first checks LevelManager's filePath. A non-empty path sends control back to
 * the Editor scene or reloads Game directly. Otherwise the button logs an analytics event and
 * starts a fade, a coroutine and a LevelTransition callback chain that ends in
 * MainController.StartLoad. Dragging shares the grabbedObject field across GrabObject, MoveObject
 * and ReleaseObject, which Update calls in press, hold and release order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class GameUIManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, so it stays null until an instance wakes, and the most recent Awake wins if
    /// several exist.
    /// </summary>
    private static GameUIManager _instance = null;
    public static GameUIManager instance {
        get
        {
            return _instance;
        }
    }
    void Awake(){
        _instance = this;
    }
    /// <summary>
    /// Each item is subscribed in OnEnable and removed in OnDisable, so re-enabling does not add a
    /// second handler.
    /// </summary>
    public tk2dUIItem[] items;

    public tk2dTextMesh leveltext;
    public tk2dSprite hintColor;

    void Start()
    {
        // worldIndex must be a valid index into WorldColors.
        hintColor.color = MainController.WorldColors[MainController.worldIndex];

        // hintColor must carry a tk2dUIItem; these handlers are added once here and never removed.
        hintColor.GetComponent<tk2dUIItem>().OnDownUIItem += HandleDown;
        hintColor.GetComponent<tk2dUIItem>().OnUpUIItem += HandleUp;
        
    }

    void OnEnable()
    {
        foreach(tk2dUIItem item in items)
        {
            item.OnClickUIItem += HandleClick; 
        }
    }

    void OnDisable()
    {
        foreach(tk2dUIItem item in items)
        {
            item.OnClickUIItem -= HandleClick; 
        }
    }

    void HandleDown(tk2dUIItem clickedItem) {
        // Killing the running tween first stops the press and release slides from fighting: a
        // release halfway through the slide to -25 eases back to 0 from wherever the button is.
        DOTween.Kill(clickedItem.transform);
        clickedItem.transform.DOLocalMoveX (-25f, 0.25f).SetEase (Ease.OutCubic);
    }

    void HandleUp(tk2dUIItem clickedItem) {
        DOTween.Kill(clickedItem.transform);
        clickedItem.transform.DOLocalMoveX (0f, 0.25f).SetEase (Ease.OutCubic);
    }

    void HandleClick(tk2dUIItem clickedItem)
    {
        SoundManager.PlaySound("Button-Click", true, true, 0f, 1f, 1f);
        // Routing depends on exact GameObject names; an item with any other name only plays the
        // click sound.
        switch(clickedItem.name){
            case "HintBtn":
                // The hint is shown only while the level is not moving and a TutorialManager
                // exists.
                if(!LevelManager.instance.isMoving && TutorialManager.instance != null){
                    TutorialManager.instance.CheckTutorials(true);
                }
            break;
            case "QuitBtn":
                if(!string.IsNullOrEmpty(LevelManager.instance.filePath)){
                    Application.LoadLevel("Editor");
                }else{
                    Dictionary<string, string> customParams = new Dictionary<string, string>();
                    customParams.Add("Level", MainController.worldIndex + "-" +MainController.levelIndex);
                    SaveManager.LogEvent("Quit Level", customParams, false);

                    MainController.instance.StartLoad("Levels",0.25f,1f,0f);
                }
            break;
            case "RestartBtn":
                if(!string.IsNullOrEmpty(LevelManager.instance.filePath)){
                    // The test level's path is stored for the reloaded Game scene, and transitions
                    // are skipped.
                    PlayerPrefs.SetString("Editor-LoadLevel", LevelManager.instance.filePath);
                    MainController.ignoreTransition = true;
                    Application.LoadLevel("Game");
                }else{
                    Dictionary<string, string> customParams = new Dictionary<string, string>();
                    customParams.Add("Level", MainController.worldIndex + "-" +MainController.levelIndex);
                    SaveManager.LogEvent("Restart Level", customParams, false);

                    // Input is blocked for the transition, and old callbacks are cleared so that
                    // LoadGameScreen is the only one run; it then unsubscribes itself.
                    tk2dUIManager.Instance.InputEnabled = false;
                    LevelTransition.instance.CleanAllCallbacks();
                    LevelTransition.instance.OnTransitionOutCallback += LoadGameScreen;
                    LevelTransition.instance.TransitionOut(0.5f);
                }
            break;
            case "NextEndBtn":
                if(!string.IsNullOrEmpty(LevelManager.instance.filePath)){
                    Application.LoadLevel("Editor");
                }else{
                    // Calling OnDisable directly unhooks every item, so further clicks are ignored
                    // while the 0.5 s fade and the coroutine's matching 0.5 s wait run.
                    OnDisable();
                    LevelManager.instance.FadeScreens(0.5f);
                    StartCoroutine(NextGame());
                }
            break;
            case "RestartEndBtn":
                if(!string.IsNullOrEmpty(LevelManager.instance.filePath)){
                    Application.LoadLevel("Editor");
                }else{
                    Dictionary<string, string> customParams = new Dictionary<string, string>();
                    customParams.Add("Level", MainController.worldIndex + "-" +MainController.levelIndex);
                    SaveManager.LogEvent("Restart Level", customParams, false);

                    OnDisable();
                    LevelManager.instance.FadeScreens(0.5f);
                    StartCoroutine(RestartGame());
                }
            break;
            case "MenuEndBtn":
            case "PreviewEndBtn":
                if(!string.IsNullOrEmpty(LevelManager.instance.filePath)){
                    Application.LoadLevel("Editor");
                }else{
                    OnDisable();
                    LevelManager.instance.FadeScreens(0.5f);
                    StartCoroutine(MenuGame());
                }
            break;
        }
    }

    /// <summary>
    /// Same as LoadGameScreen except that it clears ignoreTransition instead of setting it.
    /// </summary>
    void LoadGameScreenEnd()
    {
        LevelTransition.instance.OnTransitionOutCallback -= LoadGameScreenEnd;
        MainController.ignoreTransition = false;
        MainController.instance.StartLoad("Game",0f,0f,0f);
    }

    void LoadGameScreen()
    {
        LevelTransition.instance.OnTransitionOutCallback -= LoadGameScreen;
        MainController.ignoreTransition = true;
        MainController.instance.StartLoad("Game",0f,0f,0f);
    }

    IEnumerator NextGame()
    {
        yield return new WaitForSeconds(0.5f);

        // The index is raised before the check. With TotalLevels[w] = 20, finishing level 20 gives
        // 21 > 20, which returns to the Levels screen; level 19 moves on to 20.
        MainController.levelIndex++;

        if(MainController.levelIndex > SaveManager.TotalLevels[MainController.worldIndex]){
            MainController.instance.StartLoad("Levels",0.25f,1f,0f);
        }else{
            tk2dUIManager.Instance.InputEnabled = false;
            LevelTransition.instance.CleanAllCallbacks();
            LevelTransition.instance.OnTransitionOutCallback += LoadGameScreenEnd;
            LevelTransition.instance.TransitionOut(1f);
        }
    }

    IEnumerator RestartGame()
    {
        yield return new WaitForSeconds(0.5f);
        tk2dUIManager.Instance.InputEnabled = false;
        LevelTransition.instance.CleanAllCallbacks();
        LevelTransition.instance.OnTransitionOutCallback += LoadGameScreenEnd;
        LevelTransition.instance.TransitionOut(1f);
    }

    IEnumerator MenuGame()
    {
        yield return new WaitForSeconds(0.5f);
        MainController.instance.StartLoad("Levels",0.25f,1f,0f);
    }

    void Update()
    {
        if(!string.IsNullOrEmpty(LevelManager.instance.filePath)){
            // The label is built from the last two path segments. For ".../world3/level12.txt",
            // "world3" split on 'd' gives "3". "level12" split on 'l' gives ["", "eve", "12"], so
            // element 2 is "12" and the label reads "TEST 3-12".
            string[] pathData = LevelManager.instance.filePath.Split("/"[0]);
            string world = pathData[pathData.Length-2].Split("d"[0])[1];
            string level = pathData[pathData.Length-1].Split("."[0])[0].Split("l"[0])[2];
            leveltext.text = "TEST " + world + "-" + level;
        }else{
            // Only the level is zero-padded: world 3, level 5 shows "3-05".
            leveltext.text = MainController.worldIndex + "-" +MainController.levelIndex.ToString("00");
        }

        if(Input.GetMouseButtonDown(0)){
            GrabObject(Camera.main.ScreenToWorldPoint( Input.mousePosition ));
        }
        if(Input.GetMouseButtonUp(0)){
            ReleaseObject();
        }
        if(grabbedObject != null){
            MoveObject();
        }
    }
    /// <summary>
    /// Holds the body being dragged; it is null when nothing is held.
    /// </summary>
    GameObject grabbedObject;

    void GrabObject(Vector3 pos){
        // A zero-direction ray hits only colliders that lie under the pointer; only a body with a
        // Rigidbody2D is grabbed.
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
        if(hit.collider != null && hit.collider.GetComponent<Rigidbody2D>() != null){
            grabbedObject = hit.collider.gameObject;
            // The body is made kinematic so that physics does not fight the direct position writes
            // in MoveObject; ReleaseObject restores it.
            grabbedObject.GetComponent<Rigidbody2D>().isKinematic = true;
        }
    }
    void ReleaseObject(){
        if(grabbedObject != null){
            grabbedObject.GetComponent<Rigidbody2D>().isKinematic = false;
            grabbedObject = null;
        }
    }
    void MoveObject(){
        // The object keeps its own z; only x and y follow the pointer.
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        grabbedObject.transform.position = new Vector3(pos.x, pos.y, grabbedObject.transform.position.z);
    }
}

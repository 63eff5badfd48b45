/*
 * Drives the title screen: on start it saves cloud storage, starts the music, sets which settings,
 * mute and unmute buttons show, and shortly after loads pushed save data. Clicks from the listed
 * UI items all go to one handler, which uses the clicked object's name to load a scene, open the
 * more-apps panel or switch the global audio volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Trollpants.CloudOnce;

#pragma warning disable 618

public class TitleUIManager : MonoBehaviour
{
    public bool LevelEditor;

    public tk2dUIItem[] items;
    public tk2dTextMesh Tooltip;

    public GameObject[] SettingsBtn, MuteBtn, UnmuteBtn;

    public GameObject MoreAppsUI, NormalUI;

    /// <summary>
    /// Holds the pending delayed mute so that a later mute or unmute can stop it before it sets the
    /// volume.
    /// </summary>
    Coroutine volumeRoutine;

    void Start()
    {
        Cloud.Provider.Storage.Save();
        SoundManager.Instance.PlayMusic("Game-Loop");

        PlayerPrefsX.SetBool("Editor-Screenshots", false);

        // Initial state set:
        if (LevelEditor)
        {
            foreach (var go in SettingsBtn) go.SetActive(true);
            foreach (var go in MuteBtn) go.SetActive(false);
            foreach (var go in UnmuteBtn) go.SetActive(false);
        }
        else
        {
            foreach (var go in SettingsBtn) go.SetActive(false);
            // Only a volume of exactly 1 counts as on, so any other value, such as 0.5, shows the
            // unmute buttons.
            if (AudioListener.volume == 1)
            {
                // Audio is on:
                foreach (var go in MuteBtn) go.SetActive(true);
                foreach (var go in UnmuteBtn) go.SetActive(false);
            }
            else
            {
                // Audio is off:
                foreach (var go in MuteBtn) go.SetActive(false);
                foreach (var go in UnmuteBtn) go.SetActive(true);
            }
        }

        MoreAppsUI.SetActive(true);
        NormalUI.SetActive(false);

        StartCoroutine(PushDelay());
    }

    IEnumerator PushDelay()
    {
        yield return new WaitForSeconds(0.25f); // This delay makes sure that all the cloud stuff is performed already.
        SaveManager.LoadFromPush();
    }


    #region Listeners
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps each item at one handler when the
    /// object is disabled and re-enabled.
    /// </summary>
    void OnEnable()
    {
        foreach (var item in items)
        {
            item.OnClickUIItem += HandleClick;
        }
    }
    void OnDisable()
    {
        foreach (var item in items)
        {
            item.OnClickUIItem -= HandleClick;
        }
    }
    #endregion

    #region Handlers
    void HandleClick(tk2dUIItem clickedItem)
    {
        // Items whose names match no case are ignored.
        switch (clickedItem.name)
        {
            case "PlayBtn":
                SoundManager.PlaySound("PlayButton-Click");
                MainController.instance.StartLoad("Levels");
                break;
            case "SettingsBtn":
                SoundManager.PlaySound("Button-Click");
                MainController.instance.StartLoad("Editor");
                break;
            case "TrophyBtn":
                SoundManager.PlaySound("Button-Click");
                MainController.instance.StartLoad("Achievements");
                break;
            case "MoreAppsBtn":
                SoundManager.PlaySound("Button-Click");
                // Input stays off until CloseMoreApps runs from the close callback, which also
                // unsubscribes itself.
                tk2dUIManager.Instance.InputEnabled = false;

                CuriousMoreApps_Init.instance.CleanAllCallbacks();
                CuriousMoreApps_Init.OnCloseCallback += CloseMoreApps;

                CuriousMoreApps_Init.instance.Open();
                break;
            case "MuteBtn":
                SoundManager.PlaySound("Button-Click", volume:0.66f);
                foreach (var go in MuteBtn) go.SetActive(false);
                foreach (var go in UnmuteBtn) go.SetActive(true);
                if (volumeRoutine != null) StopCoroutine(volumeRoutine);
                // The 0.25 second delay lets the click sound be heard before the global volume
                // drops to 0.
                volumeRoutine = StartCoroutine(SetVolume(0));
                break;
            case "UnmuteBtn":
                SoundManager.PlaySound("Button-Click");
                foreach (var go in MuteBtn) go.SetActive(true);
                foreach (var go in UnmuteBtn) go.SetActive(false);
                // Stopping a pending mute first keeps it from setting the volume to 0 after it has
                // been set back to 1.
                if (volumeRoutine != null) StopCoroutine(volumeRoutine);
                AudioListener.volume = 1;
                break;
        }
    }

    private void CloseMoreApps()
    {
        CuriousMoreApps_Init.OnCloseCallback -= CloseMoreApps;
        tk2dUIManager.Instance.InputEnabled = true;
    }

    IEnumerator SetVolume(float vol)
    {
        yield return new WaitForSeconds(0.25f);
        AudioListener.volume = vol;
    }
    #endregion
}

// Stand-in for the CuriousMoreApps plugin (cross-promotion panel): a panel that opens and is closed by the back key.
using System;
using UnityEngine;

public class CuriousMoreApps_Init : MonoBehaviour {
    public static CuriousMoreApps_Init instance;

    /// <summary>Called when the panel closes.</summary>
    public static event Action OnCloseCallback;

    /// <summary>True while the panel is shown.</summary>
    public bool IsOpen { get; private set; }

    void Awake() {
        instance = this;
    }

    public void CleanAllCallbacks() {
        OnCloseCallback = null;
    }

    public void Open() {
        IsOpen = true;
        Debug.Log("MoreApps: opened");
    }

    void Update() {
        // Escape is the device's back button.
        if (IsOpen && Input.GetKeyDown(KeyCode.Escape)) {
            Close();
        }
    }

    void Close() {
        IsOpen = false;
        Debug.Log("MoreApps: closed");
        if (OnCloseCallback != null) OnCloseCallback();
    }
}

// Stand-in for 2D Toolkit (tk2d): tk2dUIManager, the one-per-scene UI input manager.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour {
    /// <summary>The manager of the current scene, set in Awake.</summary>
    public static tk2dUIManager Instance { get; private set; }

    /// <summary>While false, no tk2dUIItem fires any event. A new scene's manager starts with true.</summary>
    public bool InputEnabled = true;

    void Awake() {
        Instance = this;
    }
}

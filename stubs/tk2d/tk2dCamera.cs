// Stand-in for 2D Toolkit (tk2d): tk2dCamera, the UI camera's resolution settings.
using UnityEngine;

public class tk2dCamera : MonoBehaviour {
    /// <summary>The resolution the UI was laid out for.</summary>
    public int nativeResolutionWidth = 1024;
    public int nativeResolutionHeight = 768;

    /// <summary>The resolution drawn to: the screen's.</summary>
    public Vector2 TargetResolution {
        get { return new Vector2(Screen.width, Screen.height); }
    }
}

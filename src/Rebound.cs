/*
 * Orients a rebound piece from a code of 0–3 and builds a two-entry table pairing direction names
 * for that orientation. Setup must run before Directions is read, because the table is created
 * only there, and each call replaces it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using SimpleJSON;

public class Rebound : MonoBehaviour {

    public Dictionary<string, string> Directions;

    /// <summary>
    /// Sets up the rebound orientation, 0: Down, 1: Up, 2: Left, 3: Right.
    /// </summary>
    /// <param name="options">Options.</param>
    public void Setup(int options)
    {
        // FindRotation turns the code into a yaw in 90° steps, and the −90 X tilt is applied
        // whatever the code.
        transform.localRotation = Quaternion.Euler (-90, FindRotation (options), 0);
        Directions = new Dictionary<string, string> ();
        // A code outside 0–3 matches no case, which leaves Directions empty and the yaw at 0.
        switch (options)
        {
            case 0:
                Directions.Add ("Down", "Right");
                Directions.Add ("Left", "Up");
            break;

            case 1:
                Directions.Add ("Up", "Right");
                Directions.Add ("Left", "Down");
                break;

            case 2:
                Directions.Add ("Right", "Down");
                Directions.Add ("Up", "Left");
                break;

            case 3:
                Directions.Add ("Right", "Up");
                Directions.Add ("Down", "Left");
                break;
        }
    }

    /// <summary>
    /// Example: code 2 gives 180, and any value outside 0–3 gives 0.
    /// </summary>
    private float FindRotation(int value)
    {
        float rot = 0;
        switch (value)
        {
            case 0:
                rot = 0;
                break;
            case 1:
                rot = 90;
                break;
            case 2:
                rot = 180;
                break;
            case 3:
                rot = 270;
                break;
        }
        return rot;
    }
}

/*
 * Keeps this object placed after a tk2d text: each frame its local x becomes the text's estimated
 * width plus this renderer's width minus 15, with y and z kept.
 */
using UnityEngine;

public class TrophyAlign : MonoBehaviour {

    public Transform AlignTarget;
    tk2dTextMesh TargetBounds;
    Bounds Bounds;
    private float space = -15.0f;

	// Use this for initialization
	void Start () {
        TargetBounds = AlignTarget.GetComponent<tk2dTextMesh>();
        // These bounds are read once, so later size changes of this renderer are ignored.
        Bounds = GetComponent<Renderer>().bounds;
	}
	
	// Update is called once per frame
	void Update () {
        transform.localPosition = new Vector3(TargetBounds.GetEstimatedMeshBoundsForString(TargetBounds.text).size.x + Bounds.size.x + space, transform.localPosition.y, transform.localPosition.z);
    }
}

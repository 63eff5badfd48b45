using UnityEngine;

/// <summary>
/// Shifts this object on x each frame so its children's combined render bounds stay centred where
/// they were at Start.
/// </summary>
public class AlignRenderBounds : MonoBehaviour {

    Vector3 centerX;
    Vector3 centerOffset;

    // Use this for initialization
    void Start () {
        centerX = transform.localPosition;
        // A default Bounds holds the origin, so the box always includes it as well as the child
        // renderers.
        Bounds bounds = new Bounds();
        foreach (Renderer childRenderer in gameObject.transform.GetComponentsInChildren<Renderer>(true))
        {
            bounds.Encapsulate(childRenderer.bounds);
        }

        centerOffset = bounds.center - transform.position;

    }
	
	// Update is called once per frame
	void Update () {

        Bounds bounds = new Bounds();
        foreach (Renderer childRenderer in gameObject.transform.GetComponentsInChildren<Renderer>(true))
        {
            bounds.Encapsulate(childRenderer.bounds);
        }

        // Render bounds are in world space, so they are measured from this object's own position;
        // this lines up with the local position only when the parent has no scale or rotation.
        Vector3 moveValue = centerX - (bounds.center - transform.position - centerOffset);
        transform.localPosition = new Vector3 (moveValue.x, transform.localPosition.y, transform.localPosition.z);
	}
}

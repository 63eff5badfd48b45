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
        // The box starts from the first renderer's bounds, so it holds the child renderers alone
        // and not the world origin too.
        Renderer[] renderers = gameObject.transform.GetComponentsInChildren<Renderer>(true);
        Bounds bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();
        foreach (Renderer childRenderer in renderers)
        {
            bounds.Encapsulate(childRenderer.bounds);
        }

        centerOffset = bounds.center - transform.position;

    }
	
	// Update is called once per frame
	void Update () {

        Renderer[] renderers = gameObject.transform.GetComponentsInChildren<Renderer>(true);
        Bounds bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();
        foreach (Renderer childRenderer in renderers)
        {
            bounds.Encapsulate(childRenderer.bounds);
        }

        // Render bounds are in world space, so they are measured from this object's own position;
        // this lines up with the local position only when the parent has no scale or rotation.
        Vector3 moveValue = centerX - (bounds.center - transform.position - centerOffset);
        transform.localPosition = new Vector3 (moveValue.x, transform.localPosition.y, transform.localPosition.z);
	}
}

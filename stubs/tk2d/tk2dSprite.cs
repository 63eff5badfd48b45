// Stand-in for 2D Toolkit (tk2d): tk2dSprite, a sprite with colour, scale and a named frame.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
    public Color color = Color.white;
    public Vector3 scale = new Vector3(1f, 1f, 1f);
    /// <summary>Name of the frame shown (set by SetSprite); for display only.</summary>
    public string spriteName = string.Empty;
    /// <summary>Size of the frame at scale 1.</summary>
    public Vector2 nativeSize = new Vector2(1f, 1f);

    public void SetSprite(string name) {
        spriteName = name;
    }

    /// <summary>Local bounds: the native size times scale, centred on the object.</summary>
    public Bounds GetBounds() {
        return new Bounds(Vector3.zero, new Vector3(nativeSize.x * scale.x, nativeSize.y * scale.y, 0f));
    }
}

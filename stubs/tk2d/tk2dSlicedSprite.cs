// Stand-in for 2D Toolkit (tk2d): tk2dSlicedSprite, a nine-sliced sprite sized by dimensions.
using UnityEngine;

public class tk2dSlicedSprite : MonoBehaviour {
    public Color color = Color.white;
    /// <summary>Width and height in sprite units.</summary>
    public Vector2 dimensions = new Vector2(50f, 50f);
}

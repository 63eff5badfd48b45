/*
 * Component carrying a tile's data and its linked object, both hidden in the Inspector.
 */
using UnityEngine;

public class TileInfo : MonoBehaviour {

    [HideInInspector]
    public TileData data;
    [HideInInspector]
    public GameObject dataObject;

}

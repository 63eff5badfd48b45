using UnityEngine;

/// <summary>
/// One board cell: its grid position, the object and options codes read from the level file, and
/// the object generated for it. A struct, so callers write fields in place in the tile array.
/// </summary>
public struct TileData {
	public int x, y;
	public int objectLayer;
	public int optionsLayer;
	public GameObject obj;
}

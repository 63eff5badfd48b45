/*
 * Stores an integer paint color value on its object.
 */
using UnityEngine;

public class PaintGrate : MonoBehaviour {

	public int paintColor;
}

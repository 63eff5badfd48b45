/*
 * Scales this object's tk2dSprite to a target width and height, on Start unless ScaleOnStart is
 * off.
 */
using UnityEngine;

public class AutoScaleTexture : MonoBehaviour {

	public float originalWidth;
	public float originalHeight;
	public bool ScaleOnStart = true;

	void Start () {
		if (ScaleOnStart) {
			ScaleTexture(originalWidth, originalHeight);
		}
	}

	public void ScaleTexture(float oW, float oH) {
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();

		// The scale factor is the target size over the sprite's current bounds size, for example
		// 200 over 100 gives 2.
		float scaleX = oW / sprite.GetBounds().size.x;
		float scaleY = oH / sprite.GetBounds().size.y;

		sprite.scale = new Vector3(scaleX,scaleY,1);
	}
}

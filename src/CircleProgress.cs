/*
 * Drives a circular progress bar from percent, which is clamped to 0..1 and turns two child masks:
 * Mask1 covers the first half and Mask2 the second.
 */
using UnityEngine;

public class CircleProgress : MonoBehaviour {

	[HideInInspector]
	public float percent
	{
		get { return _percent; }
		set { _percent = value; UpdateBar(); }
	}
	
	private float _percent;

	void UpdateBar()
	{
		// Assigning through the property runs UpdateBar again with the clamped value before this
		// call continues.
		if (percent < 0) percent = 0;
		if (percent > 1) percent = 1;
		
		GameObject mask1 = transform.FindChild("Mask1").gameObject;
		GameObject mask2 = transform.FindChild("Mask2").gameObject;

		// For example, 0.75 takes the else branch, so Mask1 stays at 180 degrees and Mask2 turns
		// to -90.
		if (percent >= 0 && percent <= 0.5f)
		{
			mask1.transform.localRotation = Quaternion.Euler(0, 0, 360 * -percent);
			mask2.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
		else
		{
			mask1.transform.localRotation = Quaternion.Euler(0, 0, 180);
			mask2.transform.localRotation = Quaternion.Euler(0, 0, 360 * -(percent - 0.5f));
		}

	}
}

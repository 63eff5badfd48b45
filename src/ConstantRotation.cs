using UnityEngine;

public class ConstantRotation : MonoBehaviour {

	public float speed = 500;
	public bool left;

	// Update is called once per frame
	void Update () {
		if (!left) {
			// Speed is in degrees per second; by default a negative z turn goes clockwise.
			transform.Rotate(new Vector3(0,0,-speed)*Time.deltaTime);
		} else {
			transform.Rotate(new Vector3(0,0,speed)*Time.deltaTime);
		}
	}
}

/*
 * Turns its own GameObject off on Awake, with no condition checked.
 */
using UnityEngine;

public class DeactivateIfNotGamecenter : MonoBehaviour {

	void Awake () {
		gameObject.SetActive(false);
	}
}

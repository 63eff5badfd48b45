using UnityEngine;

public class ParticleSystemScuttle : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		// Removes the object once its particles stop playing, so a looping system is never
		// removed.
		if (!GetComponent<ParticleSystem>().isPlaying)
			Destroy(gameObject);
	}
}

using UnityEngine;
using DG.Tweening;

/// <summary>
/// A pit that swallows the first painter to slide into it; Painter disables it and calls Ooze.
/// </summary>
public class Tarpit : MonoBehaviour {

	[HideInInspector]
	public bool isEnabled = true;

	/// <summary>
	/// Same rise as Exit.Ooze: the "Dead" child starts below centre and comes up to 0.5 after 0.75
	/// seconds.
	/// </summary>
	public void Ooze() {
		SoundManager.PlaySound("Blop-Tarpit");

		transform.Find("Dead").localPosition = new Vector3(0, -.5f, 0);
		transform.Find("Dead").gameObject.SetActive(true);

		transform.Find("Dead").DOLocalMove(new Vector3(0, .5f, 0), 1).SetEase(Ease.OutBack).SetDelay(.75f);
	}
}

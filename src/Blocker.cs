using UnityEngine;
using DG.Tweening;

/// <summary>
/// A block that stops a sliding painter while raised and is passed over while lowered. Tapping it
/// raises or lowers it within its rules; seesaws sharing a link number move the other way. The
/// caller places the object; LevelTransition brings it to its starting height.
/// </summary>
public class Blocker : MonoBehaviour {

	// Local heights, the same LevelTransition uses.
	private const float raisedHeight = 1f;
	private const float loweredHeight = 0.01f;

	[HideInInspector]
	public int x, y;
	[HideInInspector]
	public bool canRaise, canLower;
	[HideInInspector]
	public int link;
	[HideInInspector]
	public bool isEnabled;

	public void Setup(int _x, int _y, bool _canRaise, bool _canLower, int _link, bool _raised) {
		x = _x;
		y = _y;
		canRaise = _canRaise;
		canLower = _canLower;
		link = _link;
		isEnabled = _raised;

		// Seesaws show the icon of their link number, as the editor does.
		if (link > 0) {
			foreach (Transform child in transform) {
				if (child.name.StartsWith("Icon")) {
					child.gameObject.SetActive(child.name == "Icon" + link);
				}
			}
		}
	}

	void OnEnable() {
		GetComponent<tk2dUIItem>().OnClickUIItem += HandleClick;
	}

	void OnDisable() {
		GetComponent<tk2dUIItem>().OnClickUIItem -= HandleClick;
	}

	/// <summary>
	/// A toggle is not a move, so TotalMoves is left alone.
	/// </summary>
	void HandleClick(tk2dUIItem clickedItem) {
		if (LevelManager.instance.isMoving)
			return;

		if (isEnabled && canLower) {
			SetRaised(false);
		}
		else if (!isEnabled && canRaise) {
			SetRaised(true);
		}
		else {
			return;
		}

		// Every other blocker with the same link goes the other way.
		if (link > 0) {
			foreach (TileData t in LevelManager.instance.tileMap) {
				if (t.obj == null || t.obj == gameObject)
					continue;

				Blocker other = t.obj.GetComponent<Blocker>();
				if (other != null && other.link == link) {
					other.SetRaised(!isEnabled);
				}
			}
		}
	}

	void SetRaised(bool raised) {
		isEnabled = raised;

		transform.DOKill();
		transform.DOLocalMoveY(raised ? raisedHeight : loweredHeight, 0.25f).SetEase(Ease.OutCubic);
	}
}

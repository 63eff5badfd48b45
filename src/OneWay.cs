/*
 * Configures and animates a one-way boost block: Setup turns an option index into a direction, the
 * matching icon sprite and a set of visible arrows, and AnimateBlock later reads that direction to
 * tip the block and flash its icon. Start records the icon's color, which each flash returns to.
 */
using UnityEngine;
using DG.Tweening;

public class OneWay : MonoBehaviour
{
	// Assignables
	public string Direction;

	Color startColor;

	public GameObject[] Arrows;

	// Use this for initialization
	void Start ()
	{
		startColor = transform.Find("Icon").GetComponent<tk2dSprite>().color;
	}

	/// <summary>
	/// Arrows needs at least six entries: options 0 and 2 show arrows 0 to 3, and options 1 and 3
	/// show 0, 2, 4 and 5. Any other value leaves Direction empty and changes nothing else.
	/// </summary>
	public void Setup(int options)
	{
		Direction = string.Empty;
		switch (options) 
		{
			case 0:
				Direction = "Left";
				foreach (Transform obj in transform)
				{
					if (obj.name == "Icon")
					{
						tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
						sprite.SetSprite("mech-boost-left");
					}
				}

				Arrows[0].SetActive(true);
				Arrows[1].SetActive(true);
				Arrows[2].SetActive(true);
				Arrows[3].SetActive(true);
				Arrows[4].SetActive(false);
				Arrows[5].SetActive(false);
				break;
			case 1:
				Direction = "Up";
				foreach (Transform obj in transform)
				{
					if (obj.name == "Icon")
					{
						tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
						sprite.SetSprite("mech-boost-up");
					}
				}

				Arrows[0].SetActive(true);
				Arrows[1].SetActive(false);
				Arrows[2].SetActive(true);
				Arrows[3].SetActive(false);
				Arrows[4].SetActive(true);
				Arrows[5].SetActive(true);
				break;
			case 2:
				Direction = "Right";
				foreach (Transform obj in transform)
				{
					if (obj.name == "Icon")
					{
						tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
						sprite.SetSprite("mech-boost-right");
					}
				}

				Arrows[0].SetActive(true);
				Arrows[1].SetActive(true);
				Arrows[2].SetActive(true);
				Arrows[3].SetActive(true);
				Arrows[4].SetActive(false);
				Arrows[5].SetActive(false);
				break;
			case 3:
				Direction = "Down";
				foreach (Transform obj in transform)
				{
					if (obj.name == "Icon")
					{
						tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
						sprite.SetSprite("mech-boost-down");
					}
				}

				Arrows[0].SetActive(true);
				Arrows[1].SetActive(false);
				Arrows[2].SetActive(true);
				Arrows[3].SetActive(false);
				Arrows[4].SetActive(true);
				Arrows[5].SetActive(true);
				break;
			default:
				break;
		}
	}

	public void AnimateBlock(Color c)
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

		float z = 0.0f;
		float x = 0.0f;
		// An empty or unknown Direction keeps both angles at 0, so the block only resets upright.
		switch (Direction)
		{
			case "Left":
				x = 90f;
				break;
			case "Right":
				x = -90f;
				break;
			case "Up":
				z = 90f;
				break;
			case "Down":
				z = -90f;
				break;
			default:
				break;

		}

		// The first vector component is the x-axis angle, so Up gives (90, 0, 0) and Left gives
		// (0, 0, 90).
		transform.DOLocalRotate(new Vector3(z, 0, x), 0.5f, RotateMode.Fast).SetEase(Ease.OutCubic);

		foreach (Transform obj in transform)
		{
			if (obj.name == "Icon")
			{
				tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
				sprite.color = startColor;
				// A 0.25 second tween to c, looped once as a yoyo, brings the icon back to
				// startColor after 0.5 seconds.
				DOTween.To(()=> sprite.color, col=> sprite.color = col, c, 0.25f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo);
			}
		}
	}
}

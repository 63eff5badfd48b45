/*
 * Animates a level in and out: a colored Transition object scales across the view while the
 * Level's children sink or rise and the sunlight's shadow strength eases, and an optional callback
 * fires when each tween finishes. One instance is exposed statically, and both panels take the
 * current world's color at Start. TransitionOut ends with TransitionEnding shown; TransitionIn
 * ends with both panels hidden.
 */
using UnityEngine;
using DG.Tweening;

public class LevelTransition : MonoBehaviour
{
	// Instance
	private static LevelTransition _instance = null;

	public static LevelTransition instance
	{
		get
		{
			return _instance;
		}
	}

	// Assignables
	public Transform Level;
	public Transform Transition;
	public Transform TransitionEnding;
	public Light Sunlight;

	/// <summary>
	/// Both callbacks are read only when their tween completes, so handlers added any time before
	/// then still fire, and they stay attached across transitions until CleanAllCallbacks removes
	/// them.
	/// </summary>
	public delegate void TransitionInCallback();
	public TransitionInCallback OnTransitionInCallback { get; set; }

	public delegate void TransitionOutCallback();
	public TransitionOutCallback OnTransitionOutCallback { get; set; }

	// Use this for initialization
	void Awake ()
	{
		_instance = this;
	}
	
	void Start()
	{
		Transition.GetComponent<Renderer>().material.color = MainController.WorldColors[MainController.worldIndex];
		TransitionEnding.GetComponent<Renderer>().material.color = MainController.WorldColors[MainController.worldIndex];
	}

	public void CleanAllCallbacks()
	{
		if (OnTransitionInCallback != null)
		{
			if (OnTransitionInCallback.GetInvocationList() != null)
			{
				// GetInvocationList returns a separate array, so removing handlers inside the loop
				// is allowed, and afterwards the delegate is null.
				foreach (LevelTransition.TransitionInCallback callback in OnTransitionInCallback.GetInvocationList())
				{
					OnTransitionInCallback -= callback;
				}
			}
		}

		if (OnTransitionOutCallback != null)
		{
			if (OnTransitionOutCallback.GetInvocationList() != null)
			{
				foreach (LevelTransition.TransitionOutCallback callback in OnTransitionOutCallback.GetInvocationList())
				{
					OnTransitionOutCallback -= callback;
				}
			}
		}
	}

	public void TransitionOut(float speed = 1.0f)
	{
		Sunlight.shadowStrength = 0.75f;
		Sunlight.DOShadowStrength(1, speed).SetEase(Ease.InOutCubic);

		// Only direct children of Level are tweened, and all of them sink to local y 0 in half the
		// transition time.
		foreach (Transform obj in Level)
		{
			obj.DOLocalMoveY(0, speed * 0.5f).SetEase(Ease.InOutCubic);
		}

		Transition.localPosition = new Vector3(Transition.localPosition.x, Transition.localPosition.y, 7.0f);
		Transition.localScale = new Vector3(Transition.localScale.x, 0.0f, Transition.localScale.z);

		Transition.gameObject.SetActive(true);
		Transition.DOScaleY(4f, speed).SetEase(Ease.InOutCubic).OnComplete(TransitionOutComplete);
	}

	void TransitionOutComplete()
	{
		Transition.gameObject.SetActive(false);
		TransitionEnding.gameObject.SetActive(true);

		if (OnTransitionOutCallback != null)
		{
			OnTransitionOutCallback();
		}
	}

	public void TransitionIn(float speed = 1.0f)
	{
		Sunlight.shadowStrength = 1.0f;
		Sunlight.DOShadowStrength(0.75f, speed).SetEase(Ease.InOutCubic);

		foreach (Transform obj in Level)
		{
			if (obj.name == "BlockerUp")
			{
				obj.DOLocalMoveY(0.01f, speed * 0.5f).SetEase(Ease.InOutCubic);
			}
			else if (obj.name == "Seesaw-B")
			{
				obj.DOLocalMoveY(0.01f, speed * 0.5f).SetEase(Ease.InOutCubic);
			}
			else if (obj.name == "Teleporter")
			{
				obj.DOLocalMoveY(0.75f, speed * 0.5f).SetEase(Ease.InOutCubic);
			}
			else
			{
				obj.DOLocalMoveY(1.0f, speed * 0.5f).SetEase(Ease.InOutCubic);
			}
		}

		SoundManager.PlaySound("Game-Start", true);

		Transition.localPosition = new Vector3(Transition.localPosition.x, Transition.localPosition.y, -7.0f);
		Transition.localScale = new Vector3(Transition.localScale.x, -4.0f, Transition.localScale.z);

		Transition.gameObject.SetActive(true);
		// With speed 2 the blocks rise during the first second, and the panel waits 1 second, then
		// shrinks from -4 to 0 over 2 seconds, so OnTransitionInCallback runs about 3 seconds
		// after the call.
		Transition.DOScaleY(0f, speed).SetEase(Ease.InOutCubic).SetDelay(speed * 0.5f).OnComplete(TransitionInComplete);
	}

	void TransitionInComplete()
	{
		Transition.gameObject.SetActive(false);
		TransitionEnding.gameObject.SetActive(false);

		if (OnTransitionInCallback != null)
		{
			OnTransitionInCallback();
		}
	}
}

using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupDialog : MonoBehaviour
{
	// Invoked by result index when the dialog is deactivated
	public UnityEvent[] onResult;


	Animator animator;
	int animId_closed;
	int result = 0;
	bool closing = false;

	public Button firstSelected;

	event Action<int> onClosed;

	/// <summary>
	/// When true and an animator is present, onClosed is reported as soon as a result is chosen instead of on deactivation.
	/// </summary>
	public bool immediateResult = false;


	protected void Awake()
	{
		animator = GetComponent<Animator>();
		animId_closed = Animator.StringToHash("Closed");
	}

	/// <summary>
	/// Runs on every deactivation. It fires the per-index UnityEvent, then onClosed, then clears
	/// the callbacks so a later Show starts fresh.
	/// </summary>
	protected void OnDisable()
	{
		// Current buttons are zero-based index from left. No buttons;  default button zero always.
		if (result >= 0 && onResult != null && result < onResult.Length && onResult[result] != null)
		{
			onResult[result].Invoke();
		}
		if (onClosed != null)
		{
			onClosed(this.result);
		}
		onClosed = null;
		closing = false;
	}

	protected void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || Gamepad.GetButtonDown(Gamepad.Button.BACK))
		{
			Dismiss();
		}
	}

	/// <summary>
	/// Animation event. Not intended for external use.
	/// </summary>
	protected void DisableSelf()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Dismiss system alert.  Same as clicking on left-most button.
	/// </summary>
	public void Dismiss()
	{
		// Unlike DismissWithResult, this is not ignored while closing, and it resets the result to
		// zero.
		result = 0;
		closing = true;

		if (animator != null && animator.runtimeAnimatorController != null)
		{
			animator.SetBool(animId_closed, true);
		}
		else
		{
			// Missing or old non-animator version
			DisableSelf();
		}
	}

	/// <summary>
	/// Sets 'result' and closes the dialog; with an animator and 'immediateResult' set, onClosed is reported at once.
	/// Ignored while the dialog is already closing.
	/// </summary>
	/// <param name="result"></param>
	public void DismissWithResult(int result)
	{
		if (closing)
		{
			return;
		}
		this.result = result;

		if (animator != null && animator.runtimeAnimatorController != null)
		{
			animator.SetBool(animId_closed, true);
			closing = true;
			// onClosed is cleared before it is called, so OnDisable will not report it a second
			// time. onResult still fires on deactivation.
			if (immediateResult)
			{
				if (onClosed != null)
				{
					Action<int> callback = onClosed;
					onClosed = null;
					callback(result);
				}
			}
		}
		else
		{
			// Missing or old non-animator version
			DisableSelf();
		}
	}

	/// <summary>
	/// Default result is left-most button.  After animation and deativation, onResult[result] invoked.
	/// BOTH onClosed and OnResult[n] try to fire.
	/// </summary>
	/// <param name="onClosedCallback"></param>
	public void Show(Action<int> onClosedCallback = null)
	{
		if (onClosedCallback != null)
		{
			// Callbacks accumulate when Show is called more than once before the dialog closes.
			onClosed += onClosedCallback;
		}

		gameObject.SetActive(true);
		if (animator != null)
		{
			animator.SetBool(animId_closed, false);
		}
		if (firstSelected != null)
		{
			firstSelected.Select();
		}
	}
}

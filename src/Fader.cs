/*
 * Fades an overlay image by its alpha: FadeOut moves it to 1 and FadeIn to 0, over a number of
 * seconds in scaled or unscaled time, then runs an optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Fader : MonoBehaviour
{
	public static Fader instance;
	public Image overlay;

	void Awake()
	{
		instance = this;
	}

	public void SetFadeLevel(float level)
	{
		Color c = overlay.color;
		c.a = level;
		overlay.color = c;
	}

	public void FadeIn(float seconds, bool unscaledTime, Action onComplete)
	{
		StartCoroutine(Fade(0f, seconds, unscaledTime, onComplete));
	}

	public void FadeOut(float seconds, bool unscaledTime, Action onComplete)
	{
		StartCoroutine(Fade(1f, seconds, unscaledTime, onComplete));
	}

	IEnumerator Fade(float target, float seconds, bool unscaledTime, Action onComplete)
	{
		float start = overlay.color.a;
		// Lerps from the current alpha: from 0.2 to 1 over 2 s, the level at t = 1 is 0.6. With 0
		// seconds the loop is skipped and the target is set at once.
		for (float t = 0f; t < seconds; t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime)
		{
			SetFadeLevel(Mathf.Lerp(start, target, t / seconds));
			yield return null;
		}
		SetFadeLevel(target);
		if (onComplete != null)
			onComplete();
	}
}

/*
 * GoToScreen activates the child named after the chosen Screen value and deactivates the children
 * named after all the others.
 */
using System;
using UnityEngine;

public class HUDManager : MonoBehaviour
{
	public enum Screen { Start, Game, Settings, Missions }

	public static HUDManager instance;

	void Awake()
	{
		instance = this;
	}

	public void GoToScreen(Screen screen)
	{
		foreach (Screen s in (Screen[])Enum.GetValues(typeof(Screen)))
			transform.Find(s.ToString()).gameObject.SetActive(s == screen);
	}
}

/*
 * Reads the back button (Escape or joystick button 1). It counts a gamepad as present when any
 * joystick name is non-empty, and only then does SetFirstButtonForNavigation select the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Gamepad
{
	public enum Button { BACK }

	public static bool bListenForDraranorSecretCode;

	public static bool GetButtonDown(Button button)
	{
		return button == Button.BACK && (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1));
	}

	public static bool UsingGamepad()
	{
		foreach (string name in Input.GetJoystickNames())
			if (!string.IsNullOrEmpty(name))
				return true;
		return false;
	}

	public static GameObject GetCurrentlySelected()
	{
		return EventSystem.current.currentSelectedGameObject;
	}

	public static void SetFirstButtonForNavigation(Selectable button)
	{
		if (UsingGamepad())
			button.Select();
	}
}

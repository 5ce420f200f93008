// Stand-in for the sign-in widget: records whether it takes input.
using UnityEngine;

public static class PlayGamesWidget
{
	public static void EnableInteraction(bool enable) { Host.Log("PlayGamesWidget.EnableInteraction " + enable); }
}

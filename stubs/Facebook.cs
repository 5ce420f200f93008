// Stand-in for the sign-in/social SDK: registers no deep-link handlers.
using UnityEngine;

public static class Facebook
{
	public static void RegisterDeeplinkHandlers() { Host.Log("Facebook.RegisterDeeplinkHandlers"); }
}

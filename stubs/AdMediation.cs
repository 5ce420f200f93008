// Stand-in for the ad mediation service: a rewarded video plays at once, pays the host-set reward and closes.
using System;
using UnityEngine;

public static class AdMediation
{
	public static bool videoAvailable = true;
	public static int rewardAmount = 1;

	public static bool IsRewardedVideoAvailable() { return videoAvailable; }

	public static void ShowRewardedVideo(Action<string, int> onResult, Action onClosed, string placement)
	{
		Host.Log("ShowRewardedVideo " + placement);
		onResult?.Invoke("reward", rewardAmount);
		onClosed?.Invoke();
	}
}

// Stand-in for the missions service SDK (DraranorCompass): the host plays the server with Grant and EndSession.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DraranorCompass : MonoBehaviour
{
	public enum NotificationType { None, All }

	public static event Action<string, int> onGrantDigitalProductItem;
	public static event Action onGrantDigitalProductItemFinalize;
	public static event Action onApplySessionStats;
	public static Dictionary<string, int> stats = new Dictionary<string, int>();

	public static void Init(string version, string appId, string[] zoneIds, object options) { Host.Log("DraranorCompass.Init " + appId); }

	public static void SetNotificationsAllowed(NotificationType type) { Host.Log("SetNotificationsAllowed " + type); }

	public static void IncrementStat(string name, int amount)
	{
		int value;
		stats.TryGetValue(name, out value);
		stats[name] = value + amount;
	}

	public static void Grant(string product, int quantity)
	{
		onGrantDigitalProductItem?.Invoke(product, quantity);
		onGrantDigitalProductItemFinalize?.Invoke();
	}

	public static void EndSession() { onApplySessionStats?.Invoke(); }
}

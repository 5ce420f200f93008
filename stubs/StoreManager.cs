// Stand-in for the billing service: records the call, grants nothing.
using UnityEngine;

public static class StoreManager
{
	public static void EnableAppReceiptRefresh() { Host.Log("EnableAppReceiptRefresh"); }
}

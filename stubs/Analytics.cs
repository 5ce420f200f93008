// Stand-in for the analytics service: records the events it is sent.
using UnityEngine;

public static class Analytics
{
	public static void xPromoResponded(bool accepted, string promo) { Host.Log("xPromoResponded " + accepted + " " + promo); }
}

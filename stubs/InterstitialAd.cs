// Stand-in for the interstitial ad service: one shows only while the host sets `showing`.
public static class InterstitialAd
{
	public static bool showing = false;

	public static bool IsClosed() { return !showing; }
}

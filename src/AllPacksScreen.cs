/*
 * On Awake, "pack" deep links raise onPackDeeplink with their id; GoToPack shows the pack whose
 * product ID matches and ignores unknown ids.
 */
using System;
using UnityEngine;

public class AllPacksScreen : MonoBehaviour
{
	public static event Action<string> onPackDeeplink;
	public PackScreen packScreen;

	void Awake()
	{
		DeepLinks.RegisterHandler("pack", id => {
			if (onPackDeeplink != null)
				onPackDeeplink(id);
		});
	}

	public void GoToPack(string id)
	{
		PurchasePacks.Pack pack = PurchasePacks.GetPackFromPackProductID(id);
		if (pack != null)
			packScreen.Show(pack);
	}
}

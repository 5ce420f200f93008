/*
 * Attaches the DraranorCompass component to the global object, initialises it with app and zone
 * ids, and routes its callbacks into game data. A granted coin item adds mission coins and raises
 * onAddMissionCoins, and the finalize callback saves GameData. At session end, local play
 * statistics are sent as stat increments.
 */
using System;
using UnityEngine;

public class DraranorCompassWrapper
{
	public static event Action<int> onAddMissionCoins;

	public static void Setup() {
		// The component must exist before Init and before the event subscriptions that follow.
		Global.instance.gameObject.AddComponent<DraranorCompass>();

		DraranorCompass.Init("1.0", "YOUR_APP_ID", new string[]{
			"YOUR_IOS_ZONE_ID", // Faily Rider IOS Rewarded Video
			"YOUR_ANDROID_ZONE_ID" // Faily Rider Android Rewarded Video
		}, null);
		DraranorCompass.onGrantDigitalProductItem += HandleGrantDigitalProductItem;
		DraranorCompass.onGrantDigitalProductItemFinalize += HandleGrantDigitalProductItemFinalize;
		DraranorCompass.onApplySessionStats += HandleSyncCompassStats;
	}

	static void HandleGrantDigitalProductItem (string product, int quantity) {
		// Only the product "coins" is handled; other products are ignored.
		if (product.CompareTo("coins") == 0) {
			GameData.AddMissionCoins(quantity);
			if (onAddMissionCoins != null)
				onAddMissionCoins(quantity);
		}
	}

	static void HandleGrantDigitalProductItemFinalize () {
		GameData.Save();
	}

	// Example session stats once a session has ended
	static void HandleSyncCompassStats() {

		// Example of number stats
		DraranorCompass.IncrementStat("distance_travelled", (int)(GameData.travelledDistance * 1000));
		// Like the distance stat above, each distance value is scaled by 1000 and truncated to a
		// whole number, so 12.3456 becomes 12345.
		DraranorCompass.IncrementStat("distance_thrown", (int)(GameData.thrownDistance * 1000));
		DraranorCompass.IncrementStat("height_thrown", (int)(GameData.thrownHeight * 1000));
		DraranorCompass.IncrementStat("car_flips", GameData.carFlips);
		DraranorCompass.IncrementStat("trees_hit", GameData.treesHit);
		DraranorCompass.IncrementStat("coins_collected", GameData.coinsCollected);

		// Example end of session stat
		string[] theme_ids = new string[] { "Nevada", "FailyFields", "FrostyPeaks", "Christmas" };
		// An index outside the name list gives an empty id, so the stat is recorded as
		// "theme_runs_" with no suffix.
		string theme_id = ThemeInfo.currentIndex < theme_ids.Length && ThemeInfo.currentIndex >= 0
			? theme_ids[ThemeInfo.currentIndex] : string.Empty;
		DraranorCompass.IncrementStat("theme_runs_"+theme_id, 1);
	}
}

/*
 * Static player state loaded from and saved to PlayerPrefs: driver, vehicle, vehicle promo,
 * mission coins, and two costume lists stored as comma-separated ints. Load must run before the
 * getters give saved values. It also applies the theme preference and then raises gameLoaded.
 * Changes stay in memory until Save writes them all. Run stats such as distances and counts are
 * plain public fields that are not saved here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameData
{
	public static event Action gameLoaded;

	public static float travelledDistance, thrownDistance, thrownHeight;
	public static int carFlips, treesHit, coinsCollected;

	static bool loaded;
	static int driver, vehicle, vehiclePromo = -1, missionCoins;
	static List<int> costumes = new List<int>();
	static List<int> unlockedCostumes = new List<int>();

	public static void Load()
	{
		driver = PlayerPrefs.GetInt("driver", 0);
		vehicle = PlayerPrefs.GetInt("vehicle", 0);
		vehiclePromo = PlayerPrefs.GetInt("vehiclePromo", -1);
		missionCoins = PlayerPrefs.GetInt("missionCoins", 0);
		costumes = ReadList("costumes");
		unlockedCostumes = ReadList("unlockedCostumes");
		loaded = true;
		ThemeInfo.ApplyThemePreference();
		if (gameLoaded != null)
			gameLoaded();
	}

	public static bool IsLoaded()
	{
		return loaded;
	}

	public static void Save()
	{
		PlayerPrefs.SetInt("driver", driver);
		PlayerPrefs.SetInt("vehicle", vehicle);
		PlayerPrefs.SetInt("vehiclePromo", vehiclePromo);
		PlayerPrefs.SetInt("missionCoins", missionCoins);
		PlayerPrefs.SetString("costumes", string.Join(",", costumes));
		PlayerPrefs.SetString("unlockedCostumes", string.Join(",", unlockedCostumes));
		PlayerPrefs.Save();
	}

	static List<int> ReadList(string key)
	{
		var list = new List<int>();
		// An empty or missing key gives an empty list; an entry that is not a number throws from
		// int.Parse.
		foreach (var s in PlayerPrefs.GetString(key, "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			list.Add(int.Parse(s));
		return list;
	}

	public static void AddMissionCoins(int amount)
	{
		missionCoins += amount;
	}

	public static int GetDriver()
	{
		return driver;
	}

	public static void SetDriver(int id)
	{
		driver = id;
	}

	// A driver's default costume has the driver's id.
	public static int GetCostume(int driverId)
	{
		// A driver beyond the saved list gets its own id: with 2 entries, driver 5 gets costume 5.
		return driverId < costumes.Count ? costumes[driverId] : driverId;
	}

	public static void SetCostume(int driverId, int costume)
	{
		// Pads the list with each index's default costume: the list [0] with driver 3 grows to
		// [0,1,2,3], then entry 3 is set.
		while (costumes.Count <= driverId)
			costumes.Add(costumes.Count);
		costumes[driverId] = costume;
	}

	public static void SetCostumeUnlocked(int costume)
	{
		if (!unlockedCostumes.Contains(costume))
			unlockedCostumes.Add(costume);
	}

	public static void SetVehicle(int id)
	{
		vehicle = id;
	}

	public static int GetVehiclePromo()
	{
		return vehiclePromo;
	}

	public static void SetVehiclePromo(int id)
	{
		vehiclePromo = id;
	}

	// The saved next-present time is in UTC ticks.
	public static TimeSpan TimeToNextPresent()
	{
		long ticks;
		// A missing or unreadable saved value gives zero, and so does a time already passed.
		if (!long.TryParse(PlayerPrefs.GetString("nextPresent", ""), out ticks))
			return TimeSpan.Zero;
		var left = new DateTime(ticks, DateTimeKind.Utc) - DateTime.UtcNow;
		return left > TimeSpan.Zero ? left : TimeSpan.Zero;
	}

	public static bool IsTrialComplete()
	{
		return PlayerPrefs.GetInt("trialComplete", 0) == 1;
	}
}

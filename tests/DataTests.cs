/*
 * Checks the saved-data layer from a fresh start each time, since SceneTest clears PlayerPrefs and
 * reloads the start scene before every test. Seasons are driven by calling Update directly while
 * counting their callbacks and watching their PlayerPrefs key; the Christmas case relies on one
 * Host frame instead. Compass grants and session stats, replay metadata parsing and the Save/Load
 * round trip of driver, costume, vehicle, coins and theme are each checked through the values and
 * text the code produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class DataTests : SceneTest
{
	[Fact]
	public void SeasonStartsOncePerDeviceSetsUpAndEndsOnce()
	{
		int starts = 0, ends = 0, setups = 0, teardowns = 0;
		var end = DateTime.Now.AddMilliseconds(500);
		// Every season made here is named Own, which is also the PlayerPrefs key checked below, so
		// separate instances share one stored record. The start and end callbacks count and then
		// call done at once.
		Func<Seasons.Season> makeSeason = () => new Seasons.Season("Own", DateTime.Now.AddDays(-1), end, false, done => { starts++; done(); }, done => { ends++; done(); }, () => setups++, () => teardowns++);
		var season = makeSeason();
		season.Update();
		season.Update();
		Assert.True(season.active && PlayerPrefs.HasKey("Own"));
		makeSeason().Update();
		// Three Updates over two instances: the start callback ran once although a second instance
		// was updated, while setup ran once per instance, giving 1 0 2 0.
		Assert.Equal("1 0 2 0", $"{starts} {ends} {setups} {teardowns}");
		// Waits past the end time, 500 ms after the season was built, so the following Updates see
		// the season as over.
		while (DateTime.Now < end)
			Thread.Sleep(10);
		season.Update();
		season.Update();
		makeSeason().Update();
		Assert.False(season.active || PlayerPrefs.HasKey("Own"));
		// After the end, the first season ended and tore down once and the key is gone; the third
		// instance's Update added no start, setup, end or teardown, giving 1 1 2 1.
		Assert.Equal("1 1 2 1", $"{starts} {ends} {setups} {teardowns}");
	}

	[Fact]
	public void ChristmasEndsThroughGlobal()
	{
		PlayerPrefs.SetInt("Christmas", 1);
		ThemeInfo.SetThemePreference(3);
		GameData.SetDriver(0);
		GameData.SetCostume(0, 61);
		GameData.Save();
		// One frame is enough: on Load the saved theme preference 3 and driver 0's costume 61 come
		// back as -1 and 0, and the Christmas key and both season flags are cleared.
		Host.Frame();
		GameData.Load();
		Assert.Equal(-1, ThemeInfo.GetThemePreference());
		Assert.Equal(0, GameData.GetCostume(0));
		Assert.False(PlayerPrefs.HasKey("Christmas") || Seasons.isSeasonActive || Seasons.usingPresents);
	}

	[Fact]
	public void CompassGrantsCoinsAndSendsStats()
	{
		StartScene.Load();
		int got = 0;
		Action<int> handler = quantity => got += quantity;
		DraranorCompassWrapper.onAddMissionCoins += handler;
		// Only the coins grant reaches onAddMissionCoins and the missionCoins pref; the gems grant
		// adds nothing to either.
		DraranorCompass.Grant("coins", 5);
		DraranorCompass.Grant("gems", 3);
		DraranorCompassWrapper.onAddMissionCoins -= handler;
		Assert.Equal(5, got);
		Assert.Equal(5, PlayerPrefs.GetInt("missionCoins"));
		// StartScene.Load has run twice by now, once in SceneTest, yet Global holds a single
		// compass.
		Assert.Single(Global.instance.GetComponentsInChildren<DraranorCompass>());
		DraranorCompass.stats.Clear();
		GameData.travelledDistance = 1.5f;
		GameData.thrownDistance = 2;
		GameData.thrownHeight = .25f;
		GameData.carFlips = 3;
		GameData.treesHit = 4;
		GameData.coinsCollected = 6;
		ThemeInfo.SetTheme(2);
		DraranorCompass.EndSession();
		// Distances and height are sent multiplied by 1000, so 1.5 becomes 1500 and .25 becomes
		// 250; counts pass unchanged, and theme 2 yields the key theme_runs_FrostyPeaks.
		Assert.Equal("distance_travelled=1500 distance_thrown=2000 height_thrown=250 car_flips=3 trees_hit=4 coins_collected=6 theme_runs_FrostyPeaks=1",
			string.Join(" ", DraranorCompass.stats.Select(stat => stat.Key + "=" + stat.Value)));
	}

	[Fact]
	public void ReplayMetaParses()
	{
		var meta = new Dictionary<string, object> { { "_id", "r1" }, { "data", "http://127.0.0.1/r1" }, { "user", new Dictionary<string, object> { { "name", "Ann" } } },
			{ "score", 12999L }, { "theme", 4L }, { "vehicle", 44L }, { "driver", 1L }, { "costume", 62L } };
		var replay = new ReplayMetaData();
		// Rank 2 prints as 3., and score 12999 as 12m: 12999 / 1000 = 12.999 is cut down to 12,
		// not rounded. Numeric fields are given as long values.
		replay.Parse(2, meta);
		Assert.Equal("r1 http://127.0.0.1/r1 Ann 3. 12m Vehicle 44 Costume 62 Sin City",
			string.Join(" ", replay.id, replay.dataURL, replay.GetName(), replay.GetRank(), replay.GetDistance(), replay.GetVehicle(), replay.GetCostume(), replay.GetTheme()));
		meta.Remove("user");
		meta["theme"] = -1L;
		replay = new ReplayMetaData();
		// ParseMeta alone, with no rank and no user, leaves name and rank empty, and theme -1
		// reads as Random.
		replay.ParseMeta(meta);
		Assert.Equal("|Random", replay.GetName() + replay.GetRank() + "|" + replay.GetTheme());
		meta.Remove("costume");
		// A missing costume field makes ParseMeta throw KeyNotFoundException rather than fall back
		// to a default.
		Assert.Throws<KeyNotFoundException>(() => replay.ParseMeta(meta));
	}

	[Fact]
	public void SavedDataComesBackOnLoad()
	{
		GameData.SetDriver(1);
		GameData.SetCostume(1, 62);
		GameData.SetCostumeUnlocked(61);
		GameData.SetVehicle(7);
		GameData.SetVehiclePromo(44);
		GameData.AddMissionCoins(9);
		ThemeInfo.SetThemePreference(2);
		GameData.Save();
		// Changes after Save must not survive, because Load reads back only what Save wrote.
		GameData.SetDriver(0);
		GameData.SetCostume(1, 1);
		GameData.SetCostumeUnlocked(5);
		GameData.SetVehicle(0);
		GameData.SetVehiclePromo(-1);
		GameData.AddMissionCoins(1);
		GameData.Load();
		// A theme preference of 2 also sets the current theme index to 2 on load.
		Assert.Equal("1 62 44 2 2", string.Join(" ", GameData.GetDriver(), GameData.GetCostume(1), GameData.GetVehiclePromo(), ThemeInfo.GetThemePreference(), ThemeInfo.currentIndex));
		GameData.Save();
		// Saving again writes the reloaded state: costume 5, unlocked after the first Save, and
		// the 1 coin added after it are gone, leaving unlockedCostumes 61 and missionCoins 9.
		Assert.Equal("61 7 9", string.Join(" ", PlayerPrefs.GetString("unlockedCostumes"), PlayerPrefs.GetInt("vehicle"), PlayerPrefs.GetInt("missionCoins")));
		// An unknown key translates to itself; Format fills in hours and minutes, so 3 and 7 give
		// 3h 7m.
		Assert.Equal("no.such.key", Translation.Get("no.such.key"));
		Assert.Equal("Next present in 3h 7m", Translation.Format("gameoverscreen.tillnextpresent", 3, 7));
	}
}

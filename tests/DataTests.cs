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
		int st = 0, en = 0, su = 0, td = 0;
		var end = DateTime.Now.AddMilliseconds(500);
		Func<Seasons.Season> mk = () => new Seasons.Season("Own", DateTime.Now.AddDays(-1), end, false, c => { st++; c(); }, c => { en++; c(); }, () => su++, () => td++);
		var a = mk();
		a.Update();
		a.Update();
		Assert.True(a.active && PlayerPrefs.HasKey("Own"));
		mk().Update();
		Assert.Equal("1 0 2 0", $"{st} {en} {su} {td}");
		while (DateTime.Now < end)
			Thread.Sleep(10);
		a.Update();
		a.Update();
		mk().Update();
		Assert.False(a.active || PlayerPrefs.HasKey("Own"));
		Assert.Equal("1 1 2 1", $"{st} {en} {su} {td}");
	}

	[Fact]
	public void ChristmasEndsThroughGlobal()
	{
		PlayerPrefs.SetInt("Christmas", 1);
		ThemeInfo.SetThemePreference(3);
		GameData.SetDriver(0);
		GameData.SetCostume(0, 61);
		GameData.Save();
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
		Action<int> h = q => got += q;
		DraranorCompassWrapper.onAddMissionCoins += h;
		DraranorCompass.Grant("coins", 5);
		DraranorCompass.Grant("gems", 3);
		DraranorCompassWrapper.onAddMissionCoins -= h;
		Assert.Equal(5, got);
		Assert.Equal(5, PlayerPrefs.GetInt("missionCoins"));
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
		Assert.Equal("distance_travelled=1500 distance_thrown=2000 height_thrown=250 car_flips=3 trees_hit=4 coins_collected=6 theme_runs_FrostyPeaks=1",
			string.Join(" ", DraranorCompass.stats.Select(p => p.Key + "=" + p.Value)));
	}

	[Fact]
	public void ReplayMetaParses()
	{
		var d = new Dictionary<string, object> { { "_id", "r1" }, { "data", "http://127.0.0.1/r1" }, { "user", new Dictionary<string, object> { { "name", "Ann" } } },
			{ "score", 12999L }, { "theme", 4L }, { "vehicle", 44L }, { "driver", 1L }, { "costume", 62L } };
		var m = new ReplayMetaData();
		m.Parse(2, d);
		Assert.Equal("r1 http://127.0.0.1/r1 Ann 3. 12m Vehicle 44 Costume 62 Sin City",
			string.Join(" ", m.id, m.dataURL, m.GetName(), m.GetRank(), m.GetDistance(), m.GetVehicle(), m.GetCostume(), m.GetTheme()));
		d.Remove("user");
		d["theme"] = -1L;
		m = new ReplayMetaData();
		m.ParseMeta(d);
		Assert.Equal("|Random", m.GetName() + m.GetRank() + "|" + m.GetTheme());
		d.Remove("costume");
		Assert.Throws<KeyNotFoundException>(() => m.ParseMeta(d));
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
		GameData.SetDriver(0);
		GameData.SetCostume(1, 1);
		GameData.SetCostumeUnlocked(5);
		GameData.SetVehicle(0);
		GameData.SetVehiclePromo(-1);
		GameData.AddMissionCoins(1);
		GameData.Load();
		Assert.Equal("1 62 True False 7 44 9 2 2", string.Join(" ", GameData.GetDriver(), GameData.GetCostume(1), GameData.IsCostumeUnlocked(61),
			GameData.IsCostumeUnlocked(5), GameData.GetVehicle(), GameData.GetVehiclePromo(), GameData.GetMissionCoins(), ThemeInfo.GetThemePreference(), ThemeInfo.currentIndex));
		Assert.Equal("no.such.key", Translation.Get("no.such.key"));
		Assert.Equal("Next present in 3h 7m", Translation.Format("gameoverscreen.tillnextpresent", 3, 7));
	}
}

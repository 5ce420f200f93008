/*
 * Exercises signature checks, the cloud config, the download cache, purchase packs, the pack deep
 * link and achievements. Asynchronous work is driven by Pump, which runs Host frames until a
 * condition holds. Downloads come from file URLs written into a per-test temporary folder, or from
 * a one-request HTTP listener on loopback. Files the services read under
 * Application.persistentDataPath are written and deleted by the tests themselves. Packs added to
 * PurchasePacks are removed again, so the static pack lists do not carry over into other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : SceneTest, IDisposable
{
	/// <summary>
	/// The persistent data path is where the services keep their files, so the tests place and
	/// remove fixtures under it.
	/// </summary>
	static string data = Application.persistentDataPath;
	/// <summary>
	/// xUnit builds one instance per test and calls Dispose after it, so each test gets its own
	/// temporary folder, deleted with all its contents.
	/// </summary>
	string tmp = Directory.CreateTempSubdirectory("services").FullName;

	public void Dispose() { Directory.Delete(tmp, true); }

	/// <summary>
	/// Runs frames until done holds or ten seconds pass, then asserts done, so a result that never
	/// arrives fails the test instead of hanging it.
	/// </summary>
	static void Pump(Func<bool> done)
	{
		for (var end = DateTime.UtcNow.AddSeconds(10); !done() && DateTime.UtcNow < end; Thread.Sleep(5))
			Host.Frame();
		Assert.True(done());
	}

	static string Get(DownloadCache cache, string name, string url)
	{
		// A question mark marks that no result has arrived, because a callback may legitimately
		// deliver null, as the failed fetch below does.
		string result = "?";
		cache.FetchText(name, url, text => result = text);
		Pump(() => result != "?");
		return result;
	}

	/// <summary>
	/// Each call writes the bytes to a new GUID-named file and returns a file URL to it, so the
	/// cache fetches local files without a server.
	/// </summary>
	string Url(params byte[] bytes)
	{
		string path = Path.Combine(tmp, Guid.NewGuid().ToString());
		File.WriteAllBytes(path, bytes);
		return "file://" + path;
	}

	/// <summary>
	/// Builds a 24-byte file whose size fields hold width and height as single bytes, so each is
	/// limited to 0 to 255; the tests read only the sprite's size back.
	/// </summary>
	string Png(byte width, byte height) { return Url(0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, width, 0, 0, 0, height); }

	/// <summary>
	/// A fixed seed gives the same 256 bytes on every call, used as a signature that no check
	/// accepts.
	/// </summary>
	static byte[] Signature() { var bytes = new byte[256]; new System.Random(5).NextBytes(bytes); return bytes; }

	static PurchasePacks.Pack Pack(string productId, params string[] items) { return new PurchasePacks.Pack { productID = productId, productIDs = items, title = "T" + productId }; }

	[Fact]
	public void SignaturesFailUnderPlaceholderKey()
	{
		string signature = Convert.ToBase64String(Signature());
		// Empty data and an empty signature give false, while a malformed base64 signature throws
		// FormatException and a well-formed one under this key throws a CryptographicException.
		Assert.False(AppKey.Verify("", signature));
		Assert.False(AppKey.Verify("{}", ""));
		Assert.Throws<FormatException>(() => AppKey.Verify("{}", "no base64!"));
		Assert.ThrowsAny<CryptographicException>(() => AppKey.Verify("{}", signature));
		// GetVerifiedString takes a signature, a newline and the payload; for null, a missing
		// newline, an empty payload, bad base64 or a failing check, it returns null rather than
		// throwing.
		foreach (string text in new[] { null, "{}", signature + "\n", "no base64!\n{}", signature + "\n{}" })
			Assert.Null(DraranorKey.GetVerifiedString(text));
	}

	[Fact]
	public void CloudConfigRejectsUnsignedSettings()
	{
		string dir = Path.Combine(data, "config"), master = Path.Combine(dir, "master"), uid = Path.Combine(dir, "user_id");
		Directory.CreateDirectory(dir);
		File.Delete(uid);
		// An unsigned master config with a share text is written first; every query below must
		// ignore it.
		File.WriteAllText(master, "{\"imageShareText\":\"x\"}");
		var results = new object[5];
		int calls = 0;
		CloudConfig.GetCurrent(config => { results[0] = config; calls++; });
		// GetCurrent's callback has not run yet when it returns, so results are only read after
		// Pump.
		Assert.Equal(0, calls);
		CloudConfig.CheckUpdateRequired(required => { results[1] = required; calls++; });
		CloudConfig.GetReplaySubmitAvailable(available => { results[2] = available; calls++; });
		CloudConfig.GetReplaySubmitUri(1, new byte[16], uri => { results[3] = uri; calls++; });
		CloudConfig.GetReplayFetchUri("r", uri => { results[4] = uri; calls++; });
		Pump(() => calls == 5);
		// Each query falls back to null or false, and the master file is left on disk unchanged.
		Assert.Equal(new object[] { null, false, false, null, null }, results);
		Assert.Null(CloudConfig.GetImageShareText());
		Assert.Equal("{\"imageShareText\":\"x\"}", File.ReadAllText(master));
		File.Delete(master);
		// GetUserId answers from the user_id file before it returns, giving null when the file is
		// missing; that is why the file can be deleted before the assert.
		var cfg = new CloudConfig("anything");
		string userId = "?";
		cfg.GetUserId(got => userId = got);
		Assert.Null(userId);
		File.WriteAllText(uid, "user1");
		cfg.GetUserId(got => userId = got);
		File.Delete(uid);
		Assert.Equal("user1", userId);
	}

	[Fact]
	public void DownloadCacheStoresExpiresAndEvicts()
	{
		string name = "download" + Guid.NewGuid().ToString("N");
		// Binding port 0 on loopback lets the OS choose a free port, which is then released and
		// reused for the HTTP listener.
		var port = new TcpListener(IPAddress.Loopback, 0);
		port.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
		port.Stop();
		var server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		try
		{
			// The listener answers only one request, with the body hi and a one-hour Cache-Control
			// lifetime.
			server.GetContextAsync().ContinueWith(request => {
				var response = request.Result.Response;
				response.Headers["Cache-Control"] = "max-age=3600";
				response.OutputStream.Write(Encoding.UTF8.GetBytes("hi"));
				response.Close();
			});
			var cache = new DownloadCache(name, false, -1, true);
			Assert.Equal("hi", Get(cache, "a", url));
			// A one-hour max-age sets the expiry about 60 minutes ahead, checked with a minute of
			// margin either way.
			Assert.InRange(cache.GetFileInfo("a").expiry, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
			// A failed fetch delivers null but leaves the cached copy, which FetchCachedText still
			// hands back before it returns.
			Assert.Null(Get(cache, "a", "file://" + tmp + "/none"));
			string got = null;
			cache.FetchCachedText("a", text => got = text);
			Assert.Equal("hi", got);
			Sprite sprite = null;
			cache.FetchSprite(Png(3, 5), fetched => sprite = fetched);
			Pump(() => sprite != null);
			Assert.Equal(new[] { 3, 5 }, new[] { sprite.texture.width, sprite.texture.height });
			var lru = new DownloadCache(name + "/lru", false, 2, false);
			// Each step sleeps 20 ms so the files get distinct times. Marking a as used after b is
			// fetched makes b the least recently used, so fetching c into a cache limited to 2
			// evicts b, leaving a and c.
			foreach (string file in new[] { "a", "b", "used", "c" })
			{
				Thread.Sleep(20);
				if (file == "used")
					lru.SetFileUsed("a");
				else
					Assert.Equal(file, Get(lru, file, Url(Encoding.UTF8.GetBytes(file))));
			}
			Assert.Equal(new[] { "a", "c" }, lru.FileNames.Select(Path.GetFileName).OrderBy(file => file));
			// Entries in this cache get DateTime.MaxValue as expiry, so c never expires.
			Assert.Equal(DateTime.MaxValue, lru.GetFileInfo("c").expiry);
		}
		finally
		{
			server.Close();
			Directory.Delete(Path.Combine(data, name), true);
		}
	}

	[Fact]
	public void PacksRefuseCacheAndKeepIndexes()
	{
		string cached = Path.Combine(data, "PurchasePacks", "cached");
		Directory.CreateDirectory(Path.GetDirectoryName(cached));
		// The cached pack is 256 signature bytes followed by its JSON; LoadAllFromCache rejects
		// it, so no pack is loaded.
		File.WriteAllBytes(cached, Signature().Concat(Encoding.UTF8.GetBytes("{\"productID\":\"cached\",\"items\":[\"i\"]}")).ToArray());
		try
		{
			PurchasePacks.LoadAllFromCache();
			Assert.Null(PurchasePacks.GetPackFromPackProductID("cached"));
			Assert.Empty(PurchasePacks.GetAllPacks());
			var now = DateTime.UtcNow;
			PurchasePacks.Pack open = Pack("a", "i1", "i2"), dated = Pack("b", "i2"), old = Pack("old", "i3");
			dated.SetValidPeriod(now.AddDays(-1), now.AddDays(1));
			old.SetValidPeriod(now.AddDays(-2), now.AddDays(-1));
			foreach (var pack in new[] { open, dated, old })
				PurchasePacks.AddPack(pack);
			// Adding a second pack with an existing product ID throws ArgumentException.
			Assert.Throws<ArgumentException>(() => PurchasePacks.AddPack(Pack("a", "i4")));
			// An unknown bundled item yields null, not an empty list.
			Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("i4"));
			Assert.Equal(new[] { open, dated }, PurchasePacks.GetPacksFromBundledItemProductID("i2"));
			// The pack whose period ended yesterday is left out of the valid packs.
			Assert.Equal(new[] { open, dated }, PurchasePacks.GetAllValidPacks());
			// Both ends of a period are excluded: the exact start and end give false, while one
			// tick before the end gives true.
			Assert.False(dated.isValidOn(now.AddDays(-1)) || dated.isValidOn(now.AddDays(1)));
			Assert.True(dated.isValidOn(now.AddDays(1).AddTicks(-1)));
			// Removing a pack also drops it from the bundled-item index: i1 belonged only to it
			// and now gives null, while i2 keeps the other pack.
			PurchasePacks.RemovePack(open);
			Assert.Null(PurchasePacks.GetPackFromPackProductID("a"));
			Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("i1"));
			Assert.Equal(new[] { dated }, PurchasePacks.GetPacksFromBundledItemProductID("i2"));
		}
		finally
		{
			File.Delete(cached);
			// Reloading after deleting the fixture resets the pack lists for the tests that
			// follow.
			PurchasePacks.LoadAllFromCache();
		}
	}

	[Fact]
	public void PackLinkOpensPackScreenWithImage()
	{
		var pack = Pack("p1");
		pack.spriteUrl = Png(4, 2);
		PurchasePacks.AddPack(pack);
		try
		{
			// The link opens the pack screen within two frames, titled from the pack, while the
			// image loads from spriteUrl later, so Pump waits for the sprite.
			DeepLinks.HandleDeepLink("failyrider://pack/p1");
			Host.Frames(2);
			Assert.True(Find("PackScreen").gameObject.activeSelf);
			Assert.Equal("Tp1", Find("PackScreen/Title").GetComponent<Text>().text);
			var img = Find("PackScreen/Image").GetComponent<Image>();
			Pump(() => img.sprite != null);
			Assert.Equal(4, img.sprite.texture.width);
		}
		finally
		{
			PurchasePacks.RemovePack(pack);
		}
	}

	[Fact]
	public void AchievementsReportMarkedAndRefreshFromPlatform()
	{
		Achievements.Reset();
		Social.reported.Clear();
		var names = new[] { "first_run", "car_flip", "tree_hit", "nope" };
		Achievements.SetProgress("first_run", true);
		Achievements.SetProgress("car_flip", .5f);
		Achievements.SetProgress("car_flip", .5f);
		// Progress is set, not accumulated: .5 twice stays .5, and 2 of 4 followed by 1 of 4
		// leaves .25; an unknown name reads 0.
		Achievements.SetProgress("tree_hit", 2, 4);
		Achievements.SetProgress("tree_hit", 1, 4);
		Achievements.SetProgress("nope", true);
		Assert.Equal(new[] { 1, .5f, .25f, 0 }, names.Select(Achievements.GetProgress));
		Achievements.ReportAll();
		// Only first_run and car_flip are reported, as percentages 100 and 50; tree_hit and the
		// unknown name produce no report.
		Assert.Equal(new[] { "ReportProgress CgkI_placeholder_1 100", "ReportProgress CgkI_placeholder_2 50" }, Host.log);
		StartScene.Load();
		Host.Frames(2);
		// After a scene load and two frames, tree_hit reads 0 while first_run and car_flip keep
		// their values, and a second ReportAll logs no progress.
		Assert.Equal(new[] { 1, .5f, 0, 0 }, names.Select(Achievements.GetProgress));
		Host.log.Clear();
		Achievements.ReportAll();
		Assert.DoesNotContain(Host.log, line => line.StartsWith("ReportProgress"));
		Assert.Equal(1, Achievements.GetAchievementFromGPGSID("CgkI_placeholder_2").id);
		Assert.Equal(2, Achievements.GetAchievementFromGCID("gc_placeholder_3").id);
		// Each lookup matches only its own platform's IDs, so a GPGS ID passed to the GC lookup
		// gives null.
		Assert.Null(Achievements.GetAchievementFromGCID("CgkI_placeholder_1"));
		Achievements.Show();
		Assert.Equal("ShowAchievementsUI", Host.log.Last());
	}
}

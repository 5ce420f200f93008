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
	static string data = Application.persistentDataPath;
	string tmp = Directory.CreateTempSubdirectory("t5").FullName;

	public void Dispose() { Directory.Delete(tmp, true); }

	static void Pump(Func<bool> done)
	{
		for (var end = DateTime.UtcNow.AddSeconds(10); !done() && DateTime.UtcNow < end; Thread.Sleep(5))
			Host.Frame();
		Assert.True(done());
	}

	static string Get(DownloadCache c, string name, string url)
	{
		string r = "?";
		c.FetchText(name, url, t => r = t);
		Pump(() => r != "?");
		return r;
	}

	string Url(params byte[] b)
	{
		string p = Path.Combine(tmp, Guid.NewGuid().ToString());
		File.WriteAllBytes(p, b);
		return "file://" + p;
	}

	string Png(byte w, byte h) { return Url(0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, w, 0, 0, 0, h); }

	static byte[] Sig() { var b = new byte[256]; new System.Random(5).NextBytes(b); return b; }

	static PurchasePacks.Pack Pack(string id, params string[] items) { return new PurchasePacks.Pack { productID = id, productIDs = items, title = "T" + id }; }

	[Fact]
	public void SignaturesFailUnderPlaceholderKey()
	{
		string s = Convert.ToBase64String(Sig());
		Assert.False(AppKey.Verify("", s));
		Assert.False(AppKey.Verify("{}", ""));
		Assert.Throws<FormatException>(() => AppKey.Verify("{}", "no base64!"));
		Assert.ThrowsAny<CryptographicException>(() => AppKey.Verify("{}", s));
		foreach (string t in new[] { null, "{}", s + "\n", "no base64!\n{}", s + "\n{}" })
			Assert.Null(DraranorKey.GetVerifiedString(t));
	}

	[Fact]
	public void CloudConfigRejectsUnsignedSettings()
	{
		string dir = Path.Combine(data, "config"), master = Path.Combine(dir, "master"), uid = Path.Combine(dir, "user_id");
		Directory.CreateDirectory(dir);
		File.Delete(uid);
		File.WriteAllText(master, "{\"imageShareText\":\"x\"}");
		var r = new object[5];
		int n = 0;
		CloudConfig.GetCurrent(c => { r[0] = c; n++; });
		Assert.Equal(0, n);
		CloudConfig.CheckUpdateRequired(b => { r[1] = b; n++; });
		CloudConfig.GetReplaySubmitAvailable(b => { r[2] = b; n++; });
		CloudConfig.GetReplaySubmitUri(1, new byte[16], u => { r[3] = u; n++; });
		CloudConfig.GetReplayFetchUri("r", u => { r[4] = u; n++; });
		Pump(() => n == 5);
		Assert.Equal(new object[] { null, false, false, null, null }, r);
		Assert.Null(CloudConfig.GetImageShareText());
		Assert.Equal("{\"imageShareText\":\"x\"}", File.ReadAllText(master));
		File.Delete(master);
		var cfg = new CloudConfig("anything");
		string id = "?";
		cfg.GetUserId(u => id = u);
		Assert.Null(id);
		File.WriteAllText(uid, "u5");
		cfg.GetUserId(u => id = u);
		File.Delete(uid);
		Assert.Equal("u5", id);
	}

	[Fact]
	public void DownloadCacheStoresExpiresAndEvicts()
	{
		string name = "t5" + Guid.NewGuid().ToString("N");
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
		l.Stop();
		var h = new HttpListener();
		h.Prefixes.Add(url);
		h.Start();
		try
		{
			h.GetContextAsync().ContinueWith(t => {
				var o = t.Result.Response;
				o.Headers["Cache-Control"] = "max-age=3600";
				o.OutputStream.Write(Encoding.UTF8.GetBytes("hi"));
				o.Close();
			});
			var c = new DownloadCache(name, false, -1, true);
			Assert.Equal("hi", Get(c, "a", url));
			Assert.InRange(c.GetFileInfo("a").expiry, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
			Assert.Null(Get(c, "a", "file://" + tmp + "/none"));
			string got = null;
			c.FetchCachedText("a", t => got = t);
			Assert.Equal("hi", got);
			Sprite sp = null;
			c.FetchSprite(Png(3, 5), s => sp = s);
			Pump(() => sp != null);
			Assert.Equal(new[] { 3, 5 }, new[] { sp.texture.width, sp.texture.height });
			var d = new DownloadCache(name + "/lru", false, 2, false);
			foreach (string f in new[] { "a", "b", "used", "c" })
			{
				Thread.Sleep(20);
				if (f == "used")
					d.SetFileUsed("a");
				else
					Assert.Equal(f, Get(d, f, Url(Encoding.UTF8.GetBytes(f))));
			}
			Assert.Equal(new[] { "a", "c" }, d.FileNames.Select(Path.GetFileName).OrderBy(f => f));
			Assert.Equal(DateTime.MaxValue, d.GetFileInfo("c").expiry);
		}
		finally
		{
			h.Close();
			Directory.Delete(Path.Combine(data, name), true);
		}
	}

	[Fact]
	public void PacksRefuseCacheAndKeepIndexes()
	{
		string f = Path.Combine(data, "PurchasePacks", "t5");
		Directory.CreateDirectory(Path.GetDirectoryName(f));
		File.WriteAllBytes(f, Sig().Concat(Encoding.UTF8.GetBytes("{\"productID\":\"t5\",\"items\":[\"i\"]}")).ToArray());
		try
		{
			PurchasePacks.LoadAllFromCache();
			Assert.Null(PurchasePacks.GetPackFromPackProductID("t5"));
			Assert.Empty(PurchasePacks.GetAllPacks());
			var now = DateTime.UtcNow;
			PurchasePacks.Pack a = Pack("a", "i1", "i2"), b = Pack("b", "i2"), old = Pack("old", "i3");
			b.SetValidPeriod(now.AddDays(-1), now.AddDays(1));
			old.SetValidPeriod(now.AddDays(-2), now.AddDays(-1));
			foreach (var p in new[] { a, b, old })
				PurchasePacks.AddPack(p);
			Assert.Throws<ArgumentException>(() => PurchasePacks.AddPack(Pack("a", "i4")));
			Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("i4"));
			Assert.Equal(new[] { a, b }, PurchasePacks.GetPacksFromBundledItemProductID("i2"));
			Assert.Equal(new[] { a, b }, PurchasePacks.GetAllValidPacks());
			Assert.False(b.isValidOn(now.AddDays(-1)) || b.isValidOn(now.AddDays(1)));
			Assert.True(b.isValidOn(now.AddDays(1).AddTicks(-1)));
			PurchasePacks.RemovePack(a);
			Assert.Null(PurchasePacks.GetPackFromPackProductID("a"));
			Assert.Null(PurchasePacks.GetPacksFromBundledItemProductID("i1"));
			Assert.Equal(new[] { b }, PurchasePacks.GetPacksFromBundledItemProductID("i2"));
		}
		finally
		{
			File.Delete(f);
			PurchasePacks.LoadAllFromCache();
		}
	}

	[Fact]
	public void PackLinkOpensPackScreenWithImage()
	{
		var p = Pack("t5");
		p.spriteUrl = Png(4, 2);
		PurchasePacks.AddPack(p);
		try
		{
			DeepLinks.HandleDeepLink("failyrider://pack/t5");
			Host.Frames(2);
			Assert.True(Find("PackScreen").gameObject.activeSelf);
			Assert.Equal("Tt5", Find("PackScreen/Title").GetComponent<Text>().text);
			var img = Find("PackScreen/Image").GetComponent<Image>();
			Pump(() => img.sprite != null);
			Assert.Equal(4, img.sprite.texture.width);
		}
		finally
		{
			PurchasePacks.RemovePack(p);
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
		Achievements.SetProgress("tree_hit", 2, 4);
		Achievements.SetProgress("tree_hit", 1, 4);
		Achievements.SetProgress("nope", true);
		Assert.Equal(new[] { 1, .5f, .25f, 0 }, names.Select(Achievements.GetProgress));
		Achievements.ReportAll();
		Assert.Equal(new[] { "ReportProgress CgkI_placeholder_1 100", "ReportProgress CgkI_placeholder_2 50" }, Host.log);
		StartScene.Load();
		Host.Frames(2);
		Assert.Equal(new[] { 1, .5f, 0, 0 }, names.Select(Achievements.GetProgress));
		Host.log.Clear();
		Achievements.ReportAll();
		Assert.DoesNotContain(Host.log, l => l.StartsWith("ReportProgress"));
		Assert.Equal(1, Achievements.GetAchievementFromGPGSID("CgkI_placeholder_2").id);
		Assert.Equal(2, Achievements.GetAchievementFromGCID("gc_placeholder_3").id);
		Assert.Null(Achievements.GetAchievementFromGCID("CgkI_placeholder_1"));
		Achievements.Show();
		Assert.Equal("ShowAchievementsUI", Host.log.Last());
	}
}

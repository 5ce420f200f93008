using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class StartScreenTests : SceneTest
{
	const string M = "Start/Main/", R = M + "BannerSlot/Root/";
	static readonly string[] N = { "Nevada", "Faily Fields", "Frosty Peaks" };

	public StartScreenTests() { Menu(); }

	static void Menu() { if (On("Start/Splash")) Screen().EnterMain(); }
	static void Reload() { Host.log.Clear(); StartScene.Load(); Host.Frames(30); Menu(); }
	static bool On(string p) { return Find(p).gameObject.activeSelf; }
	static string T(string p) { return Find(p).GetComponent<Text>().text; }
	static bool Live(string b) { return Find(M + b).GetComponent<Button>().interactable; }
	static string Icon() { return Find(M + "ThemeButton/Icon").GetComponent<SdfImage>().sprite.name; }
	static void Pick(string b) { Click(M + "ThemeButton"); Click(M + "ThemeMenu/" + b + "/Button"); }
	static void Link(string l) { DeepLinks.HandleDeepLink(l); Host.Frame(); }
	static bool Home() { return Host.log.Exists(l => l.Contains("startActivity")); }
	static void Taps(int n) { for (int i = 0; i < n; i++) Host.Tap(640, 360); Host.Frames(2 * n); }

	static string Run(string s)
	{
		var p = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory.Replace("/tests/bin/", "/example/bin/"), "Example.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true });
		var o = p.StandardOutput.ReadToEndAsync();
		p.StandardInput.Write(s + "\nquit\n");
		p.StandardInput.Close();
		bool done = p.WaitForExit(60000);
		if (!done) p.Kill(true);
		Assert.True(done);
		return o.Result;
	}

	[Fact] // jobs 1 and 4: present line, tap to enter (not on the promo box, the open promo dialog or a challenge), promo Yes/No
	public void Splash()
	{
		string o = Run("tap 1100 100\nclick Start/Splash/XPromoButton\ntap 300 600\nclick DynamicDialog/Buttons/Button1\nclick Start/Splash/XPromoButton\nclick DynamicDialog/Buttons/Button0\ntap 300 600\nshow");
		int i = 0;
		foreach (string m in new[] { "Splash/Present/Text \"Ready!\"", "xPromoResponded False", "xPromoResponded True", "OpenURL https://example.com/xpromo", "OpenMain", "Main/StartButton [button]" })
			Assert.True((i = o.IndexOf(m, i)) >= 0, m);
		Assert.DoesNotContain("! ", o);
		Assert.Equal(2, o.Split("OpenURL").Length);
		Assert.Equal(2, o.Split("OpenMain").Length);
		o = Run("link failyrider://challenge/42\ntap 300 600\nshow");
		Assert.Contains("ChallengeScreen/Content \"42\"", o);
		Assert.DoesNotContain("OpenMain", o);
		PlayerPrefs.SetString("nextPresent", DateTime.UtcNow.AddMinutes(120.5).Ticks.ToString());
		StartScene.Load();
		Assert.Equal("Next present in 2h 0m", T("Start/Splash/Present/Text"));
	}

	[Fact] // job 2
	public void MenuButtons()
	{
		foreach (var (b, s) in new[] { ("Settings", "Settings"), ("Compass", "Missions") })
		{
			Reload();
			Click(M + b + "Button");
			Assert.True(On(s) && !On("Start"));
		}
		foreach (string b in new[] { "Vehicle", "Costume" })
		{
			Reload();
			Click(M + b + "Button");
			Assert.Contains("LoadScene " + b + "Selection", Host.log);
			Assert.False(Live("StartButton"));
		}
		Reload();
		Click(M + "StartButton");
		Assert.False(Live("StartButton") || On("Game"));
		Host.Frames(30);
		Assert.True(On("Game") && GameManager.instance.inIntro);
	}

	[Fact] // job 3
	public void ThemeMenu()
	{
		Click(M + "ThemeButton");
		Assert.True(On(M + "ThemeMenu") && !On(M + "BannerSlot"));
		Click(M + "ThemeButton");
		Assert.False(On(M + "ThemeMenu"));
		Click(M + "ThemeButton");
		Host.Tap(100, 100);
		Host.Frames(2);
		Assert.True(!On(M + "ThemeMenu") && On(M + "BannerSlot"));
		int c = ThemeInfo.currentIndex, o = (c + 1) % 3;
		Assert.Equal("UI/RandomThemeIcon", Icon());
		Pick("Theme" + c);
		Assert.Equal(ThemeInfo.current.themeIcon.name, Icon());
		Assert.Equal(N[c], T(M + "ThemeName/Text"));
		Assert.DoesNotContain("LoadScene Start", Host.log);
		Pick("Theme" + o);
		Assert.Equal(o, ThemeInfo.GetThemePreference());
		Assert.Contains("LoadScene Start", Host.log);
		Host.Frames(30);
		Assert.Equal(N[o], T(M + "ThemeName/Text"));
		Pick("Random");
		Assert.Equal(-1, ThemeInfo.GetThemePreference());
		Host.Frames(30);
		Assert.InRange(ThemeInfo.currentIndex, 0, 2);
		Assert.Equal("UI/RandomThemeIcon", Icon());
		Seasons.Season x = Seasons.Christmas;
		ThemeInfo.themeOverride = 1;
		Seasons.Christmas = new Seasons.Season("T", DateTime.MinValue, DateTime.MaxValue, false, f => f(), f => f());
		Seasons.Christmas.Update();
		try
		{
			Reload();
			Assert.False(Live("ThemeButton"));
			Assert.Equal("Themes/ChristmasIcon", Find(M + "ThemeMenu/Theme2/Button").GetComponent<SdfImage>().sprite.name);
		}
		finally { ThemeInfo.themeOverride = -1; Seasons.Christmas = x; }
	}

	[Fact] // job 4: custom message, non-English opens at once; in English it is asked
	public void PromoCustom()
	{
		XPromo.instance.xPromoCustomMessage = "M";
		Translation.bEnglish = false;
		UnityEvent e = Find("Start/Splash/XPromoButton").GetComponent<Button>().onClick;
		try
		{
			e.Invoke();
			Assert.Contains("OpenURL https://example.com/xpromo", Host.log);
			Assert.False(On("DynamicDialog"));
			Translation.bEnglish = true;
			Host.log.Clear();
			e.Invoke();
			Assert.True(On("DynamicDialog") && T("DynamicDialog/Message") == "M" && !Host.log.Exists(l => l.StartsWith("OpenURL")));
		}
		finally { XPromo.instance.xPromoCustomMessage = null; }
	}

	[Fact] // job 5
	public void Banners()
	{
		string b = R + (On(R + "LMGAdBanner") ? "LMG" : "Shield") + "AdBanner";
		Assert.True(On(b));
		Click(b);
		Assert.Contains("ShowRewardedVideo Home_Screen", Host.log);
		Assert.False(AudioListener.pause);
		Assert.True(GameManager.instance.playerVehicle.abilityManager.IsAdReady(b.Contains("LMG") ? Vehicle.Ability.LMG : Vehicle.Ability.Shield));
		Assert.True(On(b + "/Reward") && !On(b + "/Ready"));
		AdMediation.videoAvailable = false;
		Reload();
		Assert.True(On(b + "/Reward") && !On(b + "/Ready"));
		PlayerPrefs.DeleteAll();
		Reload();
		Assert.False(On(R + "LMGAdBanner") || On(R + "ShieldAdBanner"));
	}

	[Fact] // job 6
	public void EasterEgg()
	{
		int n = 0;
		Action h = () => n++;
		StartScreen.onEasterEggHatched += h;
		try
		{
			Taps(6);
			Host.Frames(20);
			Taps(6);
			Assert.Equal(0, n);
			Taps(1);
			Assert.Equal(1, n);
		}
		finally { StartScreen.onEasterEggHatched -= h; }
	}

	[Fact] // job 7
	public void Back()
	{
		DraranorMessages.ShowPopup(new DraranorMessages.Popup { buttonLabels = new string[0] });
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.False(Home());
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.True(Home());
		Host.log.Clear();
		Click(M + "VehicleButton");
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.False(Home());
	}

	[Fact] // job 8
	public void StartUp()
	{
		PlayerPrefs.SetInt("trialComplete", 1);
		Reload();
		Assert.Contains("LoadScene VehicleSelection", Host.log);
		BrakesReplayManager.bReplayNext = true;
		try
		{
			Reload();
			Assert.DoesNotContain("LoadScene VehicleSelection", Host.log);
		}
		finally { BrakesReplayManager.bReplayNext = false; }
		PlayerPrefs.DeleteKey("trialComplete");
		InterstitialAd.showing = true;
		Reload();
		Assert.True(AudioListener.pause && Fader.instance.overlay.color.a == 1);
		InterstitialAd.showing = false;
		Host.Frames(30);
		Assert.False(AudioListener.pause || Fader.instance.overlay.color.a > 0);
		GameManager.instance.Restart(false, false, true);
		Host.Frames(30);
		Assert.True(On("Game") && GameManager.instance.inIntro);
	}

	[Fact] // job 9
	public void Links()
	{
		var p = new PurchasePacks.Pack { productID = "p1", productIDs = new string[0], title = "T" };
		PurchasePacks.AddPack(p);
		try
		{
			Link("other://vehicle/1");
			Link("failyrider://pack/none");
			Assert.False(On("PackScreen") || Host.log.Exists(l => l.StartsWith("LoadScene")));
			Link("failyrider://costume/3");
			Link("failyrider://vehicle/2");
			Assert.Contains("LoadScene CostumeSelection", Host.log);
			Assert.Contains("LoadScene VehicleSelection", Host.log);
			Link("failyrider://challenge/42");
			Assert.True(On("ChallengeScreen/Content") && T("ChallengeScreen/Content") == "42");
			Link("failyrider://pack/p1");
			Assert.True(On("PackScreen") && T("PackScreen/Title") == "T");
		}
		finally { PurchasePacks.RemovePack(p); }
	}

	[Fact] // job 10
	public void Notifications()
	{
		DraranorMessages.AddNotification(new DraranorMessages.Notification { id = "n", title = "t9n:common.ready", onTap = () => DraranorMessages.ShowPopup(new DraranorMessages.Popup { head = "t9n:popup.okay", body = "B", buttonLabels = new[] { "t9n:startscreen.xPromotion.yes" } }) });
		Host.Frame();
		Assert.Equal("Ready!", T(M + "NotificationArea/Button/Text"));
		Click(M + "NotificationArea/Button");
		string d = M + "NotificationDialog/";
		Assert.Equal("Okay B Yes", T(d + "Title") + " " + T(d + "Message") + " " + T(d + "Buttons/Button0/Text"));
		Assert.False(On(d + "Buttons/Button1"));
		Click(d + "Buttons/Button0");
		Assert.False(On(M + "NotificationDialog"));
	}

	[Fact] // job 11
	public void Popup()
	{
		string r = "";
		var g = new GameObject("P");
		var d = g.AddComponent<PopupDialog>();
		d.onResult = new[] { new UnityEvent(), new UnityEvent() };
		d.onResult[0].AddListener(() => r += "e0");
		d.onResult[1].AddListener(() => r += "e1");
		d.Show(i => r += i);
		d.DismissWithResult(1);
		foreach (KeyCode k in new[] { KeyCode.Escape, KeyCode.JoystickButton1 })
		{
			d.Show(i => r += i);
			Host.Key(k);
			Host.Frame();
		}
		Assert.Equal("e11e00e00", r);
		Assert.False(g.activeSelf);
		g = new GameObject("A");
		Animator a = g.AddComponent<Animator>();
		a.runtimeAnimatorController = new RuntimeAnimatorController();
		d = g.AddComponent<PopupDialog>();
		d.immediateResult = true;
		d.onResult = new[] { new UnityEvent(), new UnityEvent() };
		d.onResult[1].AddListener(() => r += "e1");
		r = "";
		d.Show(i => r += i);
		d.DismissWithResult(1);
		Assert.True(r == "1" && g.activeSelf && a.GetBool("Closed"));
		g.SetActive(false);
		Assert.Equal("1e1", r);
	}
}

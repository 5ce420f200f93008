/*
 * Drives the start scene through its splash, main menu, theme menu, ad banners, easter egg, back
 * key, deep links, notifications and popup dialogs. Most tests work in-process, clicking canvas
 * paths, stepping Host frames and then reading the Host log and object state. The constructor runs
 * after SceneTest's and leaves the splash, so each test starts on the main menu. Splash instead
 * runs the separate Example program with typed commands and searches its text output in order.
 * Tests that swap static state such as the Christmas season, the promo message, the replay flag or
 * purchase packs put it back in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class StartScreenTests : SceneTest
{
	const string MainMenu = "Start/Main/", BannerRoot = MainMenu + "BannerSlot/Root/";
	/// <summary>
	/// Indexed by ThemeInfo's theme index, 0 to 2.
	/// </summary>
	static readonly string[] ThemeNames = { "Nevada", "Faily Fields", "Frosty Peaks" };

	public StartScreenTests() { Menu(); }

	static void Menu() { if (IsShown("Start/Splash")) Screen().EnterMain(); }
	/// <summary>
	/// Clearing the log first means asserts see only this load's lines; 30 frames let the scene
	/// settle before the menu is entered.
	/// </summary>
	static void Reload() { Host.log.Clear(); StartScene.Load(); Host.Frames(30); Menu(); }
	static bool IsShown(string path) { return Find(path).gameObject.activeSelf; }
	static string TextAt(string path) { return Find(path).GetComponent<Text>().text; }
	static bool IsLive(string button) { return Find(MainMenu + button).GetComponent<Button>().interactable; }
	static string Icon() { return Find(MainMenu + "ThemeButton/Icon").GetComponent<SdfImage>().sprite.name; }
	static void Pick(string theme) { Click(MainMenu + "ThemeButton"); Click(MainMenu + "ThemeMenu/" + theme + "/Button"); }
	static void Link(string url) { DeepLinks.HandleDeepLink(url); Host.Frame(); }
	/// <summary>
	/// Going home is recognised by a startActivity line in the Host log.
	/// </summary>
	static bool Home() { return Host.log.Exists(line => line.Contains("startActivity")); }
	/// <summary>
	/// All taps land at the same point before any frame runs, then two frames pass per tap.
	/// </summary>
	static void Taps(int count) { for (int i = 0; i < count; i++) Host.Tap(640, 360); Host.Frames(2 * count); }

	static string Run(string commands)
	{
		// The Example program's path comes from this test's output folder with /tests/bin/
		// replaced by /example/bin/, so both projects must be built side by side.
		var process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory.Replace("/tests/bin/", "/example/bin/"), "Example.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true });
		// Reading starts before the commands are written, so output filling the pipe cannot block
		// the child process.
		var output = process.StandardOutput.ReadToEndAsync();
		// Quit is appended and the input is closed so the program ends by itself; after 60 s it is
		// killed and the test fails.
		process.StandardInput.Write(commands + "\nquit\n");
		process.StandardInput.Close();
		bool done = process.WaitForExit(60000);
		if (!done) process.Kill(true);
		Assert.True(done);
		return output.Result;
	}

	[Fact] // present line, tap to enter (not on the promo box, the open promo dialog or a challenge), promo Yes/No
	public void Splash()
	{
		string output = Run("tap 1100 100\nclick Start/Splash/XPromoButton\ntap 300 600\nclick DynamicDialog/Buttons/Button1\nclick Start/Splash/XPromoButton\nclick DynamicDialog/Buttons/Button0\ntap 300 600\nshow");
		int position = 0;
		foreach (string expected in new[] { "Splash/Present/Text \"Ready!\"", "xPromoResponded False", "xPromoResponded True", "OpenURL https://example.com/xpromo", "OpenMain", "Main/StartButton [button]" })
			Assert.True((position = output.IndexOf(expected, position)) >= 0, expected);
		Assert.DoesNotContain("! ", output);
		// Split gives one more piece than there are matches, so 2 means exactly one OpenURL and
		// one OpenMain.
		Assert.Equal(2, output.Split("OpenURL").Length);
		Assert.Equal(2, output.Split("OpenMain").Length);
		output = Run("link failyrider://challenge/42\ntap 300 600\nshow");
		Assert.Contains("ChallengeScreen/Content \"42\"", output);
		Assert.DoesNotContain("OpenMain", output);
		PlayerPrefs.SetString("nextPresent", DateTime.UtcNow.AddMinutes(120.5).Ticks.ToString());
		StartScene.Load();
		// The next present is 120.5 minutes away in UTC ticks; the display shows whole minutes, so
		// 2h 0m, and 30 seconds shows 0h 0m.
		Assert.Equal("Next present in 2h 0m", TextAt("Start/Splash/Present/Text"));
		PlayerPrefs.SetString("nextPresent", DateTime.UtcNow.AddSeconds(30).Ticks.ToString());
		string link = XPromo.instance.xPromotionURL;
		XPromo.instance.xPromotionURL = null;
		// Without a promotion URL the promo button is hidden; the URL is restored right after the
		// load so later code finds it again.
		StartScene.Load();
		XPromo.instance.xPromotionURL = link;
		Assert.Equal("Next present in 0h 0m", TextAt("Start/Splash/Present/Text"));
		Assert.False(IsShown("Start/Splash/XPromoButton"));
	}

	[Fact]
	public void MenuButtons()
	{
		foreach (var (button, screen) in new[] { ("Settings", "Settings"), ("Compass", "Missions") })
		{
			Reload();
			Click(MainMenu + button + "Button");
			Assert.True(IsShown(screen) && !IsShown("Start"));
		}
		foreach (string button in new[] { "Vehicle", "Costume" })
		{
			Reload();
			Click(MainMenu + button + "Button");
			Assert.Contains("LoadScene " + button + "Selection", Host.log);
			// Vehicle and costume load their selection scenes and disable the start button, while
			// settings and compass switch screens and hide Start.
			Assert.False(IsLive("StartButton"));
		}
		Reload();
		Click(MainMenu + "StartButton");
		// The start button disables itself at once, and the game screen appears only after frames
		// pass, in its intro.
		Assert.False(IsLive("StartButton") || IsShown("Game"));
		Host.Frames(30);
		Assert.True(IsShown("Game") && GameManager.instance.inIntro);
	}

	[Fact]
	public void ThemeMenu()
	{
		Click(MainMenu + "ThemeButton");
		Assert.True(IsShown(MainMenu + "ThemeMenu") && !IsShown(MainMenu + "BannerSlot"));
		Click(MainMenu + "ThemeButton");
		Assert.False(IsShown(MainMenu + "ThemeMenu"));
		Click(MainMenu + "ThemeButton");
		// A tap outside the open theme menu closes it and brings the banner slot back.
		Host.Tap(100, 100);
		Host.Frames(2);
		Assert.True(!IsShown(MainMenu + "ThemeMenu") && IsShown(MainMenu + "BannerSlot"));
		// Takes the next index modulo 3, so current 2 gives other 0.
		int current = ThemeInfo.currentIndex, other = (current + 1) % 3;
		Assert.Equal("UI/RandomThemeIcon", Icon());
		Pick("Theme" + current);
		Assert.Equal(ThemeInfo.current.themeIcon.name, Icon());
		Assert.Equal(ThemeNames[current], TextAt(MainMenu + "ThemeName/Text"));
		// Picking the theme already in use changes the icon and name without reloading the scene;
		// picking another saves the preference and reloads Start.
		Assert.DoesNotContain("LoadScene Start", Host.log);
		Pick("Theme" + other);
		Assert.Equal(other, ThemeInfo.GetThemePreference());
		Assert.Contains("LoadScene Start", Host.log);
		Host.Frames(30);
		Assert.Equal(ThemeNames[other], TextAt(MainMenu + "ThemeName/Text"));
		Pick("Random");
		Assert.Equal(-1, ThemeInfo.GetThemePreference());
		Host.Frames(30);
		Assert.InRange(ThemeInfo.currentIndex, 0, 2);
		Assert.Equal("UI/RandomThemeIcon", Icon());
		Seasons.Season christmas = Seasons.Christmas;
		ThemeInfo.themeOverride = 1;
		// This season runs from MinValue to MaxValue and its callbacks finish at once, so Update
		// starts it; with themeOverride 1, the theme button is disabled and Theme2 shows the
		// Christmas icon.
		Seasons.Christmas = new Seasons.Season("T", DateTime.MinValue, DateTime.MaxValue, false, done => done(), done => done());
		Seasons.Christmas.Update();
		try
		{
			Reload();
			Assert.False(IsLive("ThemeButton"));
			Assert.Equal("Themes/ChristmasIcon", Find(MainMenu + "ThemeMenu/Theme2/Button").GetComponent<SdfImage>().sprite.name);
		}
		finally { ThemeInfo.themeOverride = -1; Seasons.Christmas = christmas; }
	}

	[Fact] // custom message, non-English opens at once; in English it is asked
	public void PromoCustom()
	{
		XPromo.instance.xPromoCustomMessage = "M";
		Translation.bEnglish = false;
		UnityEvent onClick = Find("Start/Splash/XPromoButton").GetComponent<Button>().onClick;
		try
		{
			onClick.Invoke();
			Assert.Contains("OpenURL https://example.com/xpromo", Host.log);
			Assert.False(IsShown("DynamicDialog"));
			Translation.bEnglish = true;
			Host.log.Clear();
			onClick.Invoke();
			Assert.True(IsShown("DynamicDialog") && TextAt("DynamicDialog/Message") == "M" && !Host.log.Exists(line => line.StartsWith("OpenURL")));
		}
		finally { XPromo.instance.xPromoCustomMessage = null; }
	}

	[Fact]
	public void Banners()
	{
		// The scene shows either the LMG or the Shield banner, so the path is built from whichever
		// is active.
		string banner = BannerRoot + (IsShown(BannerRoot + "LMGAdBanner") ? "LMG" : "Shield") + "AdBanner";
		Assert.True(IsShown(banner));
		Click(banner);
		Assert.Contains("ShowRewardedVideo Home_Screen", Host.log);
		Assert.False(AudioListener.pause);
		// After the rewarded video, audio is not left paused and the matching ability is ready.
		Assert.True(GameManager.instance.playerVehicle.abilityManager.IsAdReady(banner.Contains("LMG") ? Vehicle.Ability.LMG : Vehicle.Ability.Shield));
		Assert.True(IsShown(banner + "/Reward") && !IsShown(banner + "/Ready"));
		AdMediation.videoAvailable = false;
		Reload();
		// The reward state outlives a reload even with no video available, but with PlayerPrefs
		// cleared neither banner is shown.
		Assert.True(IsShown(banner + "/Reward") && !IsShown(banner + "/Ready"));
		PlayerPrefs.DeleteAll();
		Reload();
		Assert.False(IsShown(BannerRoot + "LMGAdBanner") || IsShown(BannerRoot + "ShieldAdBanner"));
	}

	[Fact]
	public void EasterEgg()
	{
		int hatched = 0;
		Action handler = () => hatched++;
		StartScreen.onEasterEggHatched += handler;
		try
		{
			Taps(6);
			Host.Frames(20);
			Taps(6);
			// Twelve taps split by a 32-frame pause do not hatch the egg, while one more tap, 12
			// frames after the second six, hatches it once.
			Assert.Equal(0, hatched);
			Taps(1);
			Assert.Equal(1, hatched);
		}
		finally { StartScreen.onEasterEggHatched -= handler; }
	}

	[Fact]
	public void Back()
	{
		DraranorMessages.ShowPopup(new DraranorMessages.Popup { buttonLabels = new string[0] });
		Host.Key(KeyCode.Escape);
		Host.Frame();
		// The first Escape closes the popup and does not go home; only the second, on the bare
		// main menu, does.
		Assert.False(Home());
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.True(Home());
		Host.log.Clear();
		Click(MainMenu + "VehicleButton");
		Host.Key(KeyCode.Escape);
		Host.Frame();
		// Once a selection scene is loading, Escape no longer goes home.
		Assert.False(Home());
	}

	[Fact]
	public void StartUp()
	{
		PlayerPrefs.SetInt("trialComplete", 1);
		Reload();
		// With trialComplete set, startup loads vehicle selection, unless a replay is queued by
		// bReplayNext.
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
		// While an interstitial ad is showing, audio is paused and the fader overlay is fully
		// opaque; both clear within 30 frames once the ad ends.
		Assert.True(AudioListener.pause && Fader.instance.overlay.color.a == 1);
		InterstitialAd.showing = false;
		Host.Frames(30);
		Assert.False(AudioListener.pause || Fader.instance.overlay.color.a > 0);
		GameManager.instance.Restart(false, false, true);
		Host.Frames(30);
		// This restart call ends in the game screen's intro.
		Assert.True(IsShown("Game") && GameManager.instance.inIntro);
	}

	[Fact]
	public void Links()
	{
		var pack = new PurchasePacks.Pack { productID = "p1", productIDs = new string[0], title = "T" };
		PurchasePacks.AddPack(pack);
		try
		{
			Link("other://vehicle/1");
			Link("failyrider://pack/none");
			// A link with another scheme or an unknown pack changes nothing: no pack screen and no
			// scene load.
			Assert.False(IsShown("PackScreen") || Host.log.Exists(line => line.StartsWith("LoadScene")));
			Link("failyrider://costume/3");
			Link("failyrider://vehicle/2");
			Assert.Contains("LoadScene CostumeSelection", Host.log);
			Assert.Contains("LoadScene VehicleSelection", Host.log);
			Link("failyrider://challenge/42");
			Assert.True(IsShown("ChallengeScreen/Content") && TextAt("ChallengeScreen/Content") == "42");
			Link("failyrider://pack/p1");
			Assert.True(IsShown("PackScreen") && TextAt("PackScreen/Title") == "T");
		}
		finally { PurchasePacks.RemovePack(pack); }
	}

	[Fact]
	public void Notifications()
	{
		string area = MainMenu + "NotificationArea/", dialog = MainMenu + "NotificationDialog/";
		DraranorMessages.AddNotification(new DraranorMessages.Notification { id = "kept", title = "t9n:common.ready", persist = true });
		DraranorMessages.AddNotification(new DraranorMessages.Notification { id = "dropped", title = "t9n:popup.okay", onTap = () => DraranorMessages.ShowPopup(new DraranorMessages.Popup { head = "t9n:popup.okay", body = "B", buttonLabels = new[] { "t9n:startscreen.xPromotion.yes" } }) });
		Host.Frame();
		// Titles with the t9n: prefix are translated, so common.ready shows as Ready!; with two
		// notifications the third button stays hidden.
		Assert.Equal("Ready! Okay", TextAt(area + "Button0/Text") + " " + TextAt(area + "Button1/Text"));
		Assert.False(IsShown(area + "Button2"));
		Click(area + "Button1");
		Assert.Equal("Okay B Yes", TextAt(dialog + "Title") + " " + TextAt(dialog + "Message") + " " + TextAt(dialog + "Buttons/Button0/Text"));
		// A popup with one button label leaves the second dialog button hidden.
		Assert.False(IsShown(dialog + "Buttons/Button1"));
		Click(dialog + "Buttons/Button0");
		Host.Frame();
		// After its popup closes, the tapped notification without persist is gone, while the
		// persistent one stays.
		Assert.False(IsShown(MainMenu + "NotificationDialog") || IsShown(area + "Button1"));
		Assert.True(IsShown(area + "Button0"));
	}

	[Fact]
	public void Popup()
	{
		string results = "";
		var dialogObject = new GameObject("P");
		var dialog = dialogObject.AddComponent<PopupDialog>();
		dialog.onResult = new[] { new UnityEvent(), new UnityEvent() };
		dialog.onResult[0].AddListener(() => results += "e0");
		dialog.onResult[1].AddListener(() => results += "e1");
		dialog.Show(result => results += result);
		dialog.DismissWithResult(1);
		foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.JoystickButton1 })
		{
			dialog.Show(result => results += result);
			Host.Key(key);
			Host.Frame();
		}
		// DismissWithResult(1) fires onResult[1] before the callback, giving e11; Escape and
		// JoystickButton1 each dismiss with result 0, giving e00 twice, and the dialog ends
		// inactive.
		Assert.Equal("e11e00e00", results);
		Assert.False(dialogObject.activeSelf);
		dialogObject = new GameObject("A");
		Animator animator = dialogObject.AddComponent<Animator>();
		animator.runtimeAnimatorController = new RuntimeAnimatorController();
		dialog = dialogObject.AddComponent<PopupDialog>();
		dialog.immediateResult = true;
		dialog.onResult = new[] { new UnityEvent(), new UnityEvent() };
		dialog.onResult[1].AddListener(() => results += "e1");
		results = "";
		dialog.Show(result => results += result);
		dialog.DismissWithResult(1);
		// With an animator and immediateResult, the callback runs at once while the object stays
		// active and the Closed flag is set.
		Assert.True(results == "1" && dialogObject.activeSelf && animator.GetBool("Closed"));
		dialogObject.SetActive(false);
		// onResult[1] fires only when the object is deactivated, after the callback's 1.
		Assert.Equal("1e1", results);
	}
}

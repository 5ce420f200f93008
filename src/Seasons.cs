/*
 * Runs time-limited seasonal events, each a Season with a local-time window, setup and teardown
 * actions, and start and end actions that report completion through a callback. The static Update
 * must be called repeatedly, and each call re-checks every season. Setup and teardown run when
 * this process sees a season enter or leave its window. Start and end run once per window, tracked
 * in PlayerPrefs so this survives restarts. The start and end actions change theme, vehicle and
 * costume data, and they defer saving until GameData has loaded.
 */
using UnityEngine;
using System;

public class Seasons
{
	const string SIN_CITY_NOTIFICATION_ID = "SinCityTheme";
	const string CHRISTMAS_NOTIFICATION_ID = "xmas2016";
	const string CHRISTMAS_GIFTS_NOTIFICATION_ID = "xmasGifts2016";

	public class Season
	{
		DateTime startTime;
		DateTime endTime;
		string name;
		Action<Action> startSeason;
		Action<Action> endSeason;
		Action onSetup, onTeardown;

		public bool active { get; private set; }
		public bool hasPresents { get; private set; }

		/// <summary>
		/// Set while a start or end action is waiting for its completion callback, so repeated
		/// Update calls do not launch it again.
		/// </summary>
		bool activating = false, deactivating = false;

		public Season(string name, DateTime start, DateTime end, bool hasPresents, Action<Action> startSeason, Action<Action> endSeason, Action setup = null, Action teardown = null)
		{
			this.name = name;
			this.startTime = start;
			this.endTime = end;
			this.startSeason = startSeason;
			this.endSeason = endSeason;
			this.onSetup = setup;
			this.onTeardown = teardown;

			this.hasPresents = hasPresents;
		}

		public void Update()
		{
			var wasActive = active;
			var now = DateTime.Now;
			// Uses local time, with both bounds exclusive.
			active = startTime < now && now < endTime;
			if (active)
			{
				// wasActive starts false in each process, so setup also runs on the first Update
				// inside the window after a restart.
				if (!wasActive)
				{
					if (onSetup != null)
						onSetup();
				}

				// The PlayerPrefs key named after the season is written only when the start action
				// completes. A start that never completes therefore runs again on a later launch.
				if (!activating && !PlayerPrefs.HasKey(name))
				{
					activating = true;
					startSeason(delegate() {
						activating = false;
						PlayerPrefs.SetInt(name, 1);
					});
				}
			}
			else
			{
				// A key left from an earlier session triggers the end action even if this process
				// never saw the season active.
				if (!deactivating && PlayerPrefs.HasKey(name))
				{
					deactivating = true;
					endSeason(delegate() {
						// Stop tracking this season
						deactivating = false;
						PlayerPrefs.DeleteKey(name);
					});
				}

				// Teardown runs only on a transition seen in this process, unlike the end action,
				// which follows the stored key.
				if (wasActive)
				{
					if (onTeardown != null)
						onTeardown();
				}
			}
		}
	}

	public static void Update()
	{
		for (int i = 0; i < seasons.Length; ++i)
			seasons[i].Update();
	}
	
	/// <summary>
	/// True while any active season hands out presents; of the seasons defined here, only
	/// ChristmasGifts sets that flag.
	/// </summary>
	public static bool usingPresents
	{
		get
		{
			for (int i = 0; i < seasons.Length; ++i)
			{
				if (seasons[i].active && seasons[i].hasPresents)
					return true;
			}
			return false;
		}
	}

	public static bool isSeasonActive
	{
		get
		{
			for (int i = 0; i < seasons.Length; ++i)
			{
				if (seasons[i].active)
					return true;
			}
			return false;
		}
	}

	#region Sin City

	public static Season SinCity = new Season("SinCity",
		new DateTime(2017, 8, 1),
		new DateTime(2017, 9, 1),
		false,
		StartSinCityTheme,
		EndSinCityTheme,
		SetupSinCityTheme,
		TeardownSinCityTheme
	);

	static void SetupSinCityTheme()
	{
		var notif = new DraranorMessages.Notification();
		notif.id = SIN_CITY_NOTIFICATION_ID;
		notif.title = "t9n:themename.sincity";
		notif.sub = "t9n:notification.expand";
		notif.icon.url = "res:Common/NotificationIcons/China";
		notif.icon.sdf = true;
		notif.icon.color = new Color(64.0f / 255, 64.0f / 255, 64.0f / 255);
		notif.persist = true;
		notif.onTap = delegate() {
			var popup = new DraranorMessages.Popup();
			popup.head = "t9n:themename.sincity";
			popup.body = Translation.Format("common.newthemeforseason", Translation.Get("themename.sincity"));
			popup.icon.url = "res:Common/NotificationIcons/China";
			popup.icon.sdf = true;
			popup.icon.color = Color.white;
			popup.buttonLabels = new string[] { "t9n:popup.okay" };
			DraranorMessages.ShowPopup(popup);
		};
		DraranorMessages.AddNotification(notif);
	}

	static void TeardownSinCityTheme()
	{
		DraranorMessages.RemoveNotification(SIN_CITY_NOTIFICATION_ID);
	}

	/// <summary>
	/// Sets theme 4 at once but saves only when GameData is loaded. Completion, and with it the
	/// PlayerPrefs mark, waits for that save.
	/// </summary>
	static void StartSinCityTheme(Action onComplete)
	{
		ThemeInfo.SetThemePreference(4);
		ThemeInfo.SetTheme(4);

		// Wait until GameData is initialised before saving
		Action onGameLoaded = null;
		// The delegate is declared as null first so that its own body can unsubscribe it after the
		// first gameLoaded event.
		onGameLoaded = delegate() {

			GameData.Save();

			if (onComplete != null)
				onComplete();

			GameData.gameLoaded -= onGameLoaded;
		};

		if (GameData.IsLoaded())
			onGameLoaded();
		else
			GameData.gameLoaded += onGameLoaded;
	}

	static void EndSinCityTheme(Action onComplete)
	{
		// The theme is reset only if the player's preference is still the seasonal one, so any
		// other choice is left alone.
		if (ThemeInfo.GetThemePreference() == 4)
		{
			ThemeInfo.SetThemePreference(-1);
			ThemeInfo.SetTheme(0);
		}

		// Wait until GameData is initialised before saving
		Action onGameLoaded = null;
		onGameLoaded = delegate() {
			
			GameData.Save();

			if (onComplete != null)
				onComplete();

			GameData.gameLoaded -= onGameLoaded;
		};

		if (GameData.IsLoaded())
			onGameLoaded();
		else
			GameData.gameLoaded += onGameLoaded;
	}

	#endregion // Sin City

	#region Christmas

	public static Season Christmas = new Season("Christmas",
		new DateTime(2016, 11, 1),
		new DateTime(2017, 1, 1),
        false,
        StartChristmas,
		EndChristmas,
		SetupChristmas,
		TeardownChristmas
	);

	static void SetupChristmas()
	{
		// Vehicle promo 44 is shown for the whole window, and TeardownChristmas clears it only if
		// it is still 44.
		GameData.SetVehiclePromo(44);

		var notif = new DraranorMessages.Notification();
		notif.id = CHRISTMAS_NOTIFICATION_ID;
		notif.title = "t9n:themename.christmas";
		notif.sub = "t9n:notification.expand";
		notif.icon.url = "res:Common/NotificationIcons/Christmas";
		notif.icon.sdf = true;
		notif.icon.color = new Color(43.0f / 255, 187.0f / 255, 1);
		notif.persist = true;
		notif.onTap = delegate() {
			var popup = new DraranorMessages.Popup();
			popup.head = "t9n:themename.christmas";
			popup.body = "t9n:common.christmasSteepsMsg";
			popup.icon.url = "res:Common/NotificationIcons/Christmas";
			popup.icon.sdf = true;
			popup.icon.color = new Color(43.0f / 255, 187.0f / 255, 1);
			popup.buttonLabels = new string[] { "t9n:popup.okay" };
			DraranorMessages.ShowPopup(popup);
		};
		DraranorMessages.AddNotification(notif);
	}

	static void TeardownChristmas()
	{
		// Remove vehicle promotion
		if (GameData.GetVehiclePromo() == 44)
			GameData.SetVehiclePromo(-1);

		DraranorMessages.RemoveNotification(CHRISTMAS_NOTIFICATION_ID);
	}

	static void StartChristmas(Action onComplete)
	{
		ThemeInfo.SetThemePreference(3);
		ThemeInfo.SetTheme(3);

		// Wait until GameData is initialised before setting car value
		Action onGameLoaded = null;
		// Once data is loaded, selects vehicle 44, unlocks costumes 61 and 62, and dresses driver
		// 0 in 61 or driver 1 in 62. Any other driver keeps its costume.
		onGameLoaded = delegate() {

			GameData.SetVehicle(44);

			GameData.SetCostumeUnlocked(61);
			GameData.SetCostumeUnlocked(62);

			if (GameData.GetDriver() == 0)
			{
				GameData.SetCostume(0, 61);
			}
			else if (GameData.GetDriver() == 1)
			{
				GameData.SetCostume(1, 62);
			}

			GameData.Save();

			if (onComplete != null)
				onComplete();

			GameData.gameLoaded -= onGameLoaded;
		};

		if (GameData.IsLoaded())
			onGameLoaded();
		else
			GameData.gameLoaded += onGameLoaded;
	}

	static void EndChristmas(Action onComplete)
	{
		if (ThemeInfo.GetThemePreference() == 3)
		{
			ThemeInfo.SetThemePreference(-1);
			ThemeInfo.SetTheme(0);
		}

		// Wait until GameData is initialised before resetting costumes
		Action onGameLoaded = null;
		onGameLoaded = delegate() {

			// Each driver returns to its default costume only if it still wears the seasonal one;
			// for example, driver 0 in costume 61 goes back to 0. A costume the player picked
			// since is kept.
			if (GameData.GetDriver() == 0 && GameData.GetCostume(0) == 61)
            {
                GameData.SetDriver(0);
                GameData.SetCostume(0, 0);
			}
			else if (GameData.GetDriver() == 1 && GameData.GetCostume(1) == 62)
            {
                GameData.SetDriver(1);
                GameData.SetCostume(1, 1);
			}

			GameData.Save();

			if (onComplete != null)
				onComplete();

			GameData.gameLoaded -= onGameLoaded;
		};

		if (GameData.IsLoaded())
			onGameLoaded();
		else
			GameData.gameLoaded += onGameLoaded;
	}

	#endregion // Christmas

	#region Christmas Gifts

	public static Season ChristmasGifts = new Season("ChristmasGifts",
		new DateTime(2016, 12, 23),
		new DateTime(2016, 12, 27),
		true,
		StartChristmasGifts,
		EndChristmasGifts,
		SetupChristmasGifts,
		TeardownChristmasGifts
	);

	static void SetupChristmasGifts()
	{
		var notif = new DraranorMessages.Notification();
		notif.id = CHRISTMAS_GIFTS_NOTIFICATION_ID;
		notif.title = "t9n:common.christmas";
		notif.sub = "t9n:notification.expand";
		notif.icon.url = "res:Common/NotificationIcons/Gift";
		notif.icon.sdf = true;
		notif.icon.color = new Color(1, 102.0f / 255, 94.0f / 255);
		notif.persist = true;
		notif.onTap = delegate() {
			var popup = new DraranorMessages.Popup();
			popup.head = "t9n:common.christmas";
			popup.body = "t9n:common.christmasGiftsMsg";
			popup.icon.url = "res:Common/NotificationIcons/Gift";
			popup.icon.sdf = true;
			popup.icon.color = new Color(1, 102.0f / 255, 94.0f / 255);
			popup.buttonLabels = new string[] { "t9n:popup.okay" };
			DraranorMessages.ShowPopup(popup);
		};
		DraranorMessages.AddNotification(notif);
	}

	static void TeardownChristmasGifts()
	{
		DraranorMessages.RemoveNotification(CHRISTMAS_GIFTS_NOTIFICATION_ID);
	}

	/// <summary>
	/// Completes at once, so the PlayerPrefs mark is written on the first Update in the window.
	/// This season only drives its notification and the presents flag.
	/// </summary>
	static void StartChristmasGifts(Action onComplete)
	{
		if (onComplete != null)
			onComplete();
	}

	static void EndChristmasGifts(Action onComplete)
	{
		if (onComplete != null)
			onComplete();
	}
	#endregion

	/// <summary>
	/// Static initializers run in textual order, so this array must stay below the three season
	/// fields. Placed above them, it would hold nulls and Update would throw.
	/// </summary>
	private static Season[] seasons = new Season[]
	{
		SinCity,
		Christmas,
		ChristmasGifts,
	};
}

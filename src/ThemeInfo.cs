/*
 * One theme's icon, colour and UI name, plus static selection state. current looks up the
 * ThemeInfoSet entry at currentIndex, and the preference is a PlayerPrefs int where -1, the
 * default, means random.
 */
using UnityEngine;

public class ThemeInfo
{
	const string PREFERENCE_KEY = "themePreference";

	public Sprite themeIcon;
	public Color themeIconBGColor;
	public string themeUIname;

	public static int currentIndex;
	public static int themeOverride = -1;

	public static ThemeInfo current
	{
		get { return ThemeInfoSet.instance.data[currentIndex]; }
	}

	public static int GetThemePreference()
	{
		return PlayerPrefs.GetInt(PREFERENCE_KEY, -1);
	}

	public static void SetThemePreference(int index)
	{
		PlayerPrefs.SetInt(PREFERENCE_KEY, index);
	}

	public static void SetTheme(int index)
	{
		currentIndex = index;
	}

	// A locked theme wins over the preference; -1 picks a random base theme.
	public static void ApplyThemePreference()
	{
		int theme = themeOverride >= 0 ? themeOverride : GetThemePreference();
		// Random.Range with int bounds excludes the maximum, so random picks are 0 to 2 and never
		// Christmas (3) or SinCity (4).
		SetTheme(theme >= 0 ? theme : Random.Range(0, BrakesThemeInfo.GetRandomThemeRange()));
	}
}

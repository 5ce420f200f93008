/*
 * A single shared list of five themes in fixed order, from index 0 Nevada to 4 SinCity. Each gets
 * an icon from Resources "Themes/<name>Icon", a background colour, and a lower-case "themename."
 * translation key.
 */
using UnityEngine;

public class ThemeInfoSet
{
	public static ThemeInfoSet instance = new ThemeInfoSet();

	public ThemeInfo[] data;

	ThemeInfoSet()
	{
		string[] names = { "Nevada", "FailyFields", "FrostyPeaks", "Christmas", "SinCity" };
		Color[] colors = { new Color(0.95f, 0.6f, 0.25f), new Color(0.45f, 0.75f, 0.3f), new Color(0.55f, 0.8f, 1f), new Color(0.85f, 0.2f, 0.2f), new Color(0.6f, 0.25f, 0.75f) };
		data = new ThemeInfo[names.Length];
		for (int i = 0; i < names.Length; ++i)
		{
			data[i] = new ThemeInfo();
			data[i].themeIcon = Resources.Load<Sprite>("Themes/" + names[i] + "Icon");
			data[i].themeIconBGColor = colors[i];
			data[i].themeUIname = "themename." + names[i].ToLower();
		}
	}
}

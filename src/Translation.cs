/*
 * English-only text lookup. Get returns the table entry for a key or, when there is none, the key
 * itself, so untranslated text shows its key. Format fills the {0}-style placeholders of the
 * looked-up text: Format("gameoverscreen.tillnextpresent", 2, 5) gives "Next present in 2h 5m".
 */
using System.Collections.Generic;

public static class Translation
{
	public static bool bEnglish = true;

	static Dictionary<string, string> english = new Dictionary<string, string>
	{
		{ "themename.nevada", "Nevada" },
		{ "themename.failyfields", "Faily Fields" },
		{ "themename.frostypeaks", "Frosty Peaks" },
		{ "themename.christmas", "Christmas" },
		{ "themename.sincity", "Sin City" },
		{ "notification.expand", "Tap to find out more" },
		{ "common.newthemeforseason", "{0} is here: a new theme for the season!" },
		{ "common.christmas", "Christmas" },
		{ "common.christmasSteepsMsg", "Christmas has come to the slopes: a festive theme, vehicle and costumes!" },
		{ "common.christmasGiftsMsg", "Presents are out! Collect your Christmas gifts." },
		{ "common.ready", "Ready!" },
		{ "popup.okay", "Okay" },
		{ "gameoverscreen.tillnextpresent", "Next present in {0}h {1}m" },
		{ "startscreen.xPromotion.line", "Try {0} by {1}!" },
		{ "startscreen.xPromotion.yes", "Yes" },
		{ "startscreen.xPromotion.no", "No" },
	};

	public static string Get(string key)
	{
		string text;
		return english.TryGetValue(key, out text) ? text : key;
	}

	public static string Format(string key, params object[] args)
	{
		// Too few args for the placeholders throws a FormatException.
		return string.Format(Get(key), args);
	}
}

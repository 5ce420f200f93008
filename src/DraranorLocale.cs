using System.Globalization;

public static class DraranorLocale
{
	// The invariant region ("IV", no country) falls back to "US".
	public static string GetCountryCode()
	{
		string code = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		return code == "IV" ? "US" : code;
	}
}

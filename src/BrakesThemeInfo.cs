public static class BrakesThemeInfo
{
	public static int GetRandomThemeRange()
	{
		return 3;
	}

	// Christmas (3) takes FrostyPeaks' slot (2), SinCity (4) takes Nevada's slot (0) while their season is on.
	public static int OverrideThemeIndex(int slot)
	{
		if (slot == 2 && Seasons.Christmas.active)
			return 3;
		if (slot == 0 && Seasons.SinCity.active)
			return 4;
		return slot;
	}
}

/// <summary>
/// Refreshing stats here only refreshes achievements.
/// </summary>
public static class GameServices
{
	public static void RefreshStats()
	{
		Achievements.Refresh();
	}
}

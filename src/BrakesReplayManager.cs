/// <summary>
/// A BaseReplay that adds only the static bReplayNext flag, false at start.
/// </summary>
public class BrakesReplayManager : BaseReplay
{
	public static bool bReplayNext = false;
}

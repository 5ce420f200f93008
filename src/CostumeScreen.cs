/// <summary>
/// A "costume" deep link opens the costume selection scene and ignores its argument.
/// </summary>
public class CostumeScreen
{
	public static void RegisterDeeplinkHandlers()
	{
		DeepLinks.RegisterHandler("costume", costume => GameManager.instance.LoadCostumeSelectionScene(false));
	}
}

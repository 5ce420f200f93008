/// <summary>
/// A "vehicle" deep link opens vehicle selection and ignores its argument.
/// </summary>
public class VehicleScreen
{
	public static void RegisterDeeplinkHandlers()
	{
		DeepLinks.RegisterHandler("vehicle", vehicle => GameManager.instance.LoadVehicleSelectionScene(false, false));
	}
}

/// <summary>
/// One vehicle entry; VehicleInfoSet sets only its label.
/// </summary>
public class VehicleInfo
{
	public string label;
}

/// <summary>
/// A single shared set of 45 vehicle entries, labelled "Vehicle 0" to "Vehicle 44".
/// </summary>
public class VehicleInfoSet
{
	public static VehicleInfoSet instance = new VehicleInfoSet();

	public VehicleInfo[] data = new VehicleInfo[45];

	VehicleInfoSet()
	{
		for (int i = 0; i < data.Length; ++i)
		{
			data[i] = new VehicleInfo();
			data[i].label = "Vehicle " + i;
		}
	}
}

// Runs of each ability granted by watching an ad.
public class VehicleAbilityManager
{
	int[] adDurations = new int[3];

	public void SetAdDuration(Vehicle.Ability ability, int runs)
	{
		adDurations[(int)ability] = runs;
	}

	public bool IsAdReady(Vehicle.Ability ability)
	{
		return adDurations[(int)ability] > 0;
	}
}

using UnityEngine;

// Runs of each ability granted by watching an ad, saved so that they outlast the scene's reload.
public class VehicleAbilityManager
{
	public void SetAdDuration(Vehicle.Ability ability, int runs)
	{
		PlayerPrefs.SetInt("adDuration" + ability, runs);
	}

	public bool IsAdReady(Vehicle.Ability ability)
	{
		return PlayerPrefs.GetInt("adDuration" + ability) > 0;
	}
}

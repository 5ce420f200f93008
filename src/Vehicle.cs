/*
 * A vehicle component holding its own ability manager and the Ability values.
 */
using UnityEngine;

public class Vehicle : MonoBehaviour
{
	public enum Ability { Shield, Missiles, LMG }

	public VehicleAbilityManager abilityManager = new VehicleAbilityManager();
}

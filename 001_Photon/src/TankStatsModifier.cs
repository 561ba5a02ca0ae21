using UnityEngine;

/// <summary>
/// Tank stats shown in the tank garage.
/// </summary>
public class TankStatsModifier : MonoBehaviour
{
	public int tankMass;
	public int fireRate;
	public int firePower;
}

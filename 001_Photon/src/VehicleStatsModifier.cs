using UnityEngine;

/// <summary>
/// Base stats of a car for the garage bars (1-10), and the upgrades of the player's own car: each
/// upgrade level above 1 adds levelBonus to what it tunes. Display cars remove this component.
/// </summary>
public class VehicleStatsModifier : MonoBehaviour
{
	public int baseVehicleMass = 1000;
	public int topspeed = 5;
	public int acceleration = 5;
	public int boost = 5;
	public int handling = 5;

	public float levelBonus = 0.05f;

	void Start()
	{
		VehiclePhysics physics = GetComponent<VehiclePhysics>();
		if (physics == null || PlayerManager.SP == null || GameUtils.IsInTankMode() ||
			GameManager.SP == null || GameManager.SP.GetPlayer() != gameObject)
		{
			return;
		}

		CarInfo info = PlayerManager.SP.GetCarInfo();
		physics.chassis.thrustForce *= Bonus(info.accelCounter);
		physics.chassis.boostForce *= Bonus(info.boostCounter);
		physics.chassis.airFriction /= Bonus(info.topSpeedCounter);
		physics.steering.maxTurnSpeed *= Bonus(info.handlingCounter);
		physics.steering.maxTurnSpeedAtFullSpeed *= Bonus(info.handlingCounter);
	}

	float Bonus(float counter)
	{
		int level = GameUtils.GetLevelFromCounter(counter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		return 1f + (level - 1) * levelBonus;
	}
}

using UnityEngine;

/// <summary>
/// Turn tuning in degrees per second. turnSpeed must stay a field: its parts are set one by one.
/// </summary>
[System.Serializable]
public class Steering
{
	public float maxTurnSpeed = 120f;
	public float maxTurnSpeedAtFullSpeed = 60f;
	public float minSpeedForFullSteering = 5f;
	public float speedToStartReducingMaxTurnSpeed = 15f;
	public float speedForMaximumTurnSpeedReduction = 40f;
	public float turnAccel = 600f;

	[System.NonSerialized] public Vector3 turnSpeed;
	[System.NonSerialized] public float wheelTurnAmount;
	[System.NonSerialized] public float wheelBase;
}

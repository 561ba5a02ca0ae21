/*
 * Holds the car body's tuning values, which can be set in the inspector, and the per-step state
 * that VehiclePhysics works out. PlayerController reads thrustForce, airFriction, forwardFriction
 * and onGround to hand out upgrade XP.
 */
using UnityEngine;

/// <summary>
/// Tuning and per-step state of the car body. Speeds are in m/s, frictions per second. Must stay
/// fields: VehiclePhysics changes the vectors in place.
/// </summary>
[System.Serializable]
public class Chassis
{
	/// <summary>
	/// PlayerController takes thrustForce / (airFriction + forwardFriction) as the top speed. With
	/// the defaults that is 20 / (0.1 + 0.3) = 50 m/s, so top-speed XP only starts above 0.9 × 50 =
	/// 45 m/s.
	/// </summary>
	public float thrustForce = 20f;
	public float boostForce = 15f;
	public float gravity = 10f;
	public float airFriction = 0.1f;
	public float forwardFriction = 0.3f;
	public float forwardFrictionHandbraking = 2f;
	public float sidewaysFriction = 8f;
	public float sidewaysFrictionSkidding = 2f;
	public float velocityLossInCorners = 0.3f;
	public float minSpeedToStop = 0.5f;
	public float sidewaysVelocityToSkid = 8f;
	public float sidewaysVelocityToStopSkid = 3f;
	public float sidewaysAccelToStopSkid = 0.5f;
	public float lowerCenterOfMass = 0.3f;
	public float adjustCenterOfMassZ = 0f;
	public float angularFrictionGrounded = 5f;
	public float angularFrictionInAir = 1f;
	public bool manualAngularMomentum = false;

	/// <summary>
	/// These fields are not serialized, so they are neither saved with the scene nor shown in the
	/// inspector. PlayerController gives car XP only while onGround is true.
	/// </summary>
	[System.NonSerialized] public bool onGround;
	[System.NonSerialized] public bool wasOnGround;
	[System.NonSerialized] public bool skidding;
	[System.NonSerialized] public bool wasSkidding;
	[System.NonSerialized] public float gripFactor;
	[System.NonSerialized] public float forwardVelocity;
	[System.NonSerialized] public float sideVelocity;
	[System.NonSerialized] public float sideAccel;
	[System.NonSerialized] public Vector3 groundNormal;
	[System.NonSerialized] public Vector3 angularVelocity;
}

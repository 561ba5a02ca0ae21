using UnityEngine;

/// <summary>
/// Turns the player's input actions (through RewiredCD3) into the car's VehiclePhysics input while
/// control is allowed. Boost drains boostLeft (seconds) and refills slowly while not boosting.
/// The local player's car earns its upgrade XP and counts the player's driving stats.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public float maxBoost = 5f;
	public float boostLeft = 5f;
	public float boostRefillPerSecond = 0.25f;
	/// <summary>
	/// Upgrade XP per second of full throttle, of speed near the top speed, of full steering at
	/// speed and of boosting: a stat's first level (PlayerManager.XPPerLevel) takes 40 s of what
	/// feeds it, a few minutes of driving for all four.
	/// </summary>
	public float xpPerSecond = 12f;
	/// <summary>
	/// A hit that takes more than this speed (m/s) from the car counts as a crash.
	/// </summary>
	public float crashSpeed = 12f;

	[System.NonSerialized]
	public bool disableBoost = false;

	VehiclePhysics physics;
	VehicleSound vehicleSound;
	VehicleGraphics graphics;
	bool hasControl = false;

	void Awake()
	{
		physics = GetComponent<VehiclePhysics>();
		vehicleSound = GetComponent<VehicleSound>();
		graphics = GetComponent<VehicleGraphics>();
	}

	public void AllowControl()
	{
		hasControl = true;
	}

	public void RemoveControl()
	{
		hasControl = false;
		ClearInput();
	}

	void ClearInput()
	{
		VehicleInput input = physics.input;
		input.thrustInput = 0;
		input.steeringInput = 0;
		input.tiltInput = 0;
		input.handbrakeInput = false;
		input.boostInput = false;
		if (graphics != null)
		{
			graphics.SetBoost(false);
		}
	}

	void Update()
	{
		RewiredCD3 rewired = RewiredCD3.Instance;
		if (!hasControl || rewired == null)
		{
			return;
		}

		VehicleInput input = physics.input;
		input.thrustInput = Mathf.Clamp(rewired.GetAxis(RewiredCD3.RewiredActions.Throttle), -1f, 1f);
		input.steeringInput = Mathf.Clamp(rewired.GetAxis(RewiredCD3.RewiredActions.Steer), -1f, 1f);
		input.tiltInput = Mathf.Clamp(rewired.GetAxis(RewiredCD3.RewiredActions.TurnVertical), -1f, 1f);
		input.handbrakeInput = rewired.GetButton(RewiredCD3.RewiredActions.Brake);

		bool boosting = rewired.GetButton(RewiredCD3.RewiredActions.Boost) && boostLeft > 0 && !disableBoost;
		if (boosting)
		{
			boostLeft = Mathf.Max(0, boostLeft - Time.deltaTime);
		}
		else
		{
			boostLeft = Mathf.Min(maxBoost, boostLeft + boostRefillPerSecond * Time.deltaTime);
		}
		if (boosting != input.boostInput && graphics != null)
		{
			graphics.SetBoost(boosting);
		}
		input.boostInput = boosting;
		if (GameGUI.SP != null)
		{
			GameGUI.SP.SetBoostBar(boostLeft / maxBoost);
		}

		if (rewired.GetButtonDown(RewiredCD3.RewiredActions.Horn) && vehicleSound != null)
		{
			vehicleSound.DoHorn();
		}

		float speed = GetComponent<Rigidbody>().velocity.magnitude;
		if (PlayerManager.SP != null)
		{
			float distance = speed * Time.deltaTime;
			PlayerManager.SP.totalDistance += distance;
			LevelManager.SP.AddStatDistanceDriven(distance / 1000f);
		}

		if (IsLocalCar() && !GameUtils.IsInTankMode() && physics.chassis.onGround)
		{
			GiveCarXP(input, boosting, speed);
		}
	}

	bool IsLocalCar()
	{
		return GameManager.SP != null && GameManager.SP.GetPlayer() == gameObject && PlayerManager.SP != null;
	}

	/// <summary>
	/// XP for the selected car: throttle feeds acceleration, speed near the top speed (where
	/// thrust meets friction) top speed, steering at speed handling, boosting boost. Doubled by an
	/// XP boost and multiplied by the online XP boost, as GiveCash treats cash.
	/// </summary>
	void GiveCarXP(VehicleInput input, bool boosting, float speed)
	{
		float xp = xpPerSecond * Time.deltaTime;
		if (M2HIAP.IsXPBoostActive())
		{
			xp *= 2;
		}
		xp *= PlayerManager.SP.GetGDTXPBoost();

		CarInfo info = PlayerManager.SP.GetCarInfo();
		Chassis chassis = physics.chassis;
		info.accelCounter += xp * Mathf.Max(0, input.thrustInput);
		if (speed > 0.9f * chassis.thrustForce / (chassis.airFriction + chassis.forwardFriction))
		{
			info.topSpeedCounter += xp;
		}
		if (speed > physics.steering.speedToStartReducingMaxTurnSpeed)
		{
			info.handlingCounter += xp * Mathf.Abs(input.steeringInput);
		}
		if (boosting)
		{
			info.boostCounter += xp;
		}
	}

	/// <summary>
	/// A hard hit of the local player's car counts a crash; touching another vehicle tells the
	/// event (King of the crown takes the crown from its holder).
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (!IsLocalCar())
		{
			return;
		}
		if (collision.impulse.magnitude / GetComponent<Rigidbody>().mass > crashSpeed)
		{
			PlayerManager.SP.totalCrashes++;
		}
		if (collision.gameObject.GetComponent<VehiclePhysics>() != null)
		{
			EventManager.SP.SendMessage("VehicleCollision", collision.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

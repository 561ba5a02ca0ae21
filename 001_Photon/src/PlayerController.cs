using UnityEngine;

/// <summary>
/// Turns the player's input actions (through RewiredCD3) into the car's VehiclePhysics input while
/// control is allowed. Boost drains boostLeft (seconds) and refills slowly while not boosting.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public float maxBoost = 5f;
	public float boostLeft = 5f;
	public float boostRefillPerSecond = 0.25f;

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

		if (PlayerManager.SP != null)
		{
			PlayerManager.SP.totalDistance += GetComponent<Rigidbody>().velocity.magnitude * Time.deltaTime;
		}
	}
}

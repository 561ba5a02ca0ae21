/*
 * Places and animates one visual wheel of a vehicle whose parent holds a VehiclePhysics component.
 * UpdateWheel does the per-step work: it reads prevSuspensionPress and onGround, which it never
 * writes itself, along with the parent's chassis, steering and input state, then moves, spins and
 * steers the wheel. Awake must run first, because it caches the parent and the start position that
 * every later step uses.
 */
using UnityEngine;

public class Wheel : MonoBehaviour {	
	public float suspensionHeight = 1.0f; //How far the wheel extends downwards from the car.  As soon as the wheel reaches the ground, the suspension force kicks in
	
	public float suspensionStiffness = 70;
	public float suspensionDamping = 1;
	
	public float wheelRadius = 0.5f;
	public float wheelTurnAngle = 30;
	
	public float wheelSpinFriction = 0.5f; //How quickly the wheel looses spin
	public float wheelSpinAccelInAir = 2500; //How fast the wheels spin up when you hit LT/RT in the air
	
	public float suspensionGangstaAmount;
	public float suspensionGangstaSpeed;
	
	public bool dontGoAboveMaxHeight = false;
	
	public Renderer rendererToShiftTextureOffset;
	private float textureOffsetSpeed = 0.002f;
	
	private VehiclePhysics parent;
	[System.NonSerialized]
	public Vector3 localStartPosition = Vector3.zero;
	private float suspensionStart;

	[System.NonSerialized]
	public float prevSuspensionPress;
	[System.NonSerialized]
	public bool onGround;

	private Vector3 wheelSpinAxis;
	private float wheelSpinSpeed;
	private float wheelTurn;

	private float wheelHeightFromBottom;
	private float wheelFallingSpeed;
	
	void Awake() {
		// Keeps the configured height so the oscillation in FixedUpdate stays relative to it
		// instead of compounding.
		suspensionStart = suspensionHeight;

		//Find parent with VehiclePhysics
		if (!transform.parent.GetComponent<VehiclePhysics>())
		{
			Debug.LogError("Every wheel needs to have a parent with a VehiclePhysics component!");
		}
		parent = transform.parent.GetComponent<VehiclePhysics>();
		
        localStartPosition = transform.localPosition; 

		// The parent's right axis, expressed in the wheel's own space and captured once, so later
		// spinning turns about the axle.
		wheelSpinAxis = transform.InverseTransformDirection(parent.transform.right);
		
		// At a fixed step of 0.04 s or longer, damping above 1 is swapped for the parent's
		// override; at 0.06 s or longer, damping is capped at 0.3 and stiffness at 20.
		if (suspensionDamping > 1f && Time.fixedDeltaTime >= 0.04f)
		{
			suspensionDamping = parent.lowFUTDampOverride;
		}
		if (suspensionDamping > .3f && Time.fixedDeltaTime >= 0.06f)
		{
			suspensionDamping = .3f;
		}
		if (suspensionStiffness > 20f && Time.fixedDeltaTime >= 0.06f)
		{
			suspensionStiffness = 20f;
		}
	}

	Vector3 GetStartPosition()
	{
		return parent.transform.TransformPoint(localStartPosition);
	}

	Vector3 GetUp()
	{
		return parent.transform.up;
	}

	public void FixedUpdate()
	{
		if (suspensionGangstaAmount != 0 && suspensionGangstaSpeed != 0)
		{
			// Maps the sine from -1..1 to 0..1, so with a start of 1 and an amount of 0.2 the
			// height swings between 1.0 and 1.2.
			suspensionHeight = suspensionStart + (((Mathf.Sin(Time.time * suspensionGangstaSpeed)) + 1)/2) * suspensionGangstaAmount;
		}
	}

	public void UpdateWheel() {
		//Calculate the height the wheel will be at and the location it'll be at to sit correctly on the ground
		float desiredWheelHeightFromBottom = prevSuspensionPress + wheelRadius;
		// The wheel rises at once when the suspension compresses but drops no faster than gravity
		// allows, never below zero or the desired height.
		if (desiredWheelHeightFromBottom > wheelHeightFromBottom)
		{
			wheelHeightFromBottom = desiredWheelHeightFromBottom;
			wheelFallingSpeed = 0;
		}
		else
		{
			wheelHeightFromBottom -= wheelFallingSpeed * Time.fixedDeltaTime;
			wheelFallingSpeed += parent.chassis.gravity * Time.fixedDeltaTime;
			
			if (wheelHeightFromBottom < 0)
			{
				wheelHeightFromBottom = 0;
				wheelFallingSpeed = 0;			
			}
			if (wheelHeightFromBottom < desiredWheelHeightFromBottom)
			{
				wheelHeightFromBottom = desiredWheelHeightFromBottom;
				wheelFallingSpeed = 0;
			}
		}

		float wheelHeight = suspensionHeight - wheelHeightFromBottom;
		// A negative height puts the wheel above its start position, and the flag clamps that.
		if (wheelHeight < 0 && dontGoAboveMaxHeight)
		{
			wheelHeight = 0;
		}
		transform.position = GetStartPosition() - GetUp() * (wheelHeight);
		
		//Wheel spinning
		if (onGround)
		{
			float wheelCircumference = (wheelRadius * 2*Mathf.PI);
			// Revolutions per second times 360 gives degrees per second: a radius of 0.5 at 10 m/s
			// gives about 1146.
			wheelSpinSpeed = (parent.chassis.forwardVelocity / wheelCircumference) * 360;
		}
		else
		{
			wheelSpinSpeed += wheelSpinAccelInAir * Time.fixedDeltaTime * parent.input.thrustInput;
		}
		
		wheelSpinSpeed -= wheelSpinSpeed * wheelSpinFriction * Time.fixedDeltaTime;
		
		if (parent.input.handbrakeInput)
		{
			wheelSpinSpeed = 0;
		}
		
		float wheelSpinAmount = wheelSpinSpeed * Time.fixedDeltaTime;
		
		// Caps the turn per step at 20 degrees and keeps its sign, so 1146 deg/s at a 0.02 s step
		// gives 20 instead of about 23.
		if (Mathf.Abs(wheelSpinAmount) > 20)
		{
			wheelSpinAmount *= 20/Mathf.Abs(wheelSpinAmount);
		}
		
		transform.Rotate(wheelSpinAxis,	wheelSpinAmount);
		
		//Wheel steering
		float wheelTurnAmount = parent.steering.wheelTurnAmount * wheelTurnAngle;
		// Rotates only by the change since the last step, in world space, so steering angles don't
		// accumulate.
		transform.Rotate(GetUp(), wheelTurnAmount - wheelTurn, Space.World);
		wheelTurn = wheelTurnAmount;
		
		if (rendererToShiftTextureOffset)
		{
			// Scrolls the second material's texture in step with the spin speed.
			Vector2 textureOffset = rendererToShiftTextureOffset.materials[1].mainTextureOffset;
			textureOffset.y -= textureOffsetSpeed * wheelSpinSpeed * Time.fixedDeltaTime;

			rendererToShiftTextureOffset.materials[1].mainTextureOffset = textureOffset;
		}
		
	}
	
	void OnDrawGizmos() {
		if (transform.parent) {
			if (!Application.isPlaying) {
				Gizmos.DrawRay (transform.position, -transform.parent.up * suspensionHeight);
				Gizmos.DrawWireSphere(transform.position, wheelRadius);
				Gizmos.DrawWireSphere(transform.position - transform.parent.up*(suspensionHeight - wheelRadius), wheelRadius);
			} else {
				Gizmos.DrawRay (GetStartPosition(), -GetUp() * suspensionHeight);
				Gizmos.DrawWireSphere(transform.position, wheelRadius);
				Gizmos.DrawWireSphere(GetStartPosition() - GetUp()*(suspensionHeight - wheelRadius), wheelRadius);
			}
		}
	}
}

/*
 * Swings a part around a hinge without physics. Start keeps the centre of mass of any Rigidbody,
 * then removes it and the Collider. Each FixedUpdate derives velocity and acceleration from
 * position changes and crosses gravity plus scaled acceleration with the centre direction. The
 * result feeds rotationSpeed, which friction damps. Only the chosen axis is rotated, and its angle
 * is kept within minAngle..maxAngle by a bouncing hard stop or by a spring.
 */
using System;
using UnityEngine;

public class FakeHinge : MonoBehaviour
{
	private void Start()
	{
		this.prevPos = base.transform.position;
		this.CalcCenter();
		// The clamps below compare against both bounds, so minAngle must not exceed maxAngle.
		if (this.minAngle > this.maxAngle)
		{
			float num = this.minAngle;
			this.minAngle = this.maxAngle;
			this.maxAngle = num;
		}
	}

	public void CalcCenter()
	{
		if (base.GetComponent<Rigidbody>())
		{
			// centerOfMass is read first because it is lost with the Rigidbody; DestroyImmediate
			// removes both components within this call.
			this.center = base.GetComponent<Rigidbody>().centerOfMass;
			UnityEngine.Object.DestroyImmediate(base.GetComponent<Rigidbody>());
			UnityEngine.Object.DestroyImmediate(base.GetComponent<Collider>());
		}
	}

	private void FixedUpdate()
	{
		this.velocity = base.transform.position - this.prevPos;
		Vector3 a = this.velocity - this.prevVelocity;
		this.prevPos = base.transform.position;
		this.prevVelocity = this.velocity;
		// A jump in per-step velocity above 10 units, such as a teleport, skips the step; prevPos
		// and prevVelocity are already updated, so the next step starts from the new position.
		if (a.magnitude > 10f)
		{
			return;
		}
		Vector3 vector = Vector3.up * this.gravityFactor + a * this.accelFactor / Time.fixedDeltaTime;
		Vector3 direction = base.transform.TransformDirection(this.center.normalized);
		// The cross product gives the torque axis, which is converted to local space before being
		// added to rotationSpeed.
		Vector3 lhs = Vector3.Cross(vector, direction);
		this.rotationSpeed += base.transform.InverseTransformDirection(lhs) * Time.fixedDeltaTime;
		// Example: rotFriction 1 at a step of 0.02 removes 2% of the speed each step.
		this.rotationSpeed -= this.rotationSpeed * this.rotFriction * Time.fixedDeltaTime;
		if (this.axis == HingeAxis.X_Axis)
		{
			base.transform.Rotate(this.rotationSpeed.x * Time.fixedDeltaTime, 0f, 0f);
		}
		else if (this.axis == HingeAxis.Y_Axis)
		{
			base.transform.Rotate(0f, this.rotationSpeed.y * Time.fixedDeltaTime, 0f);
		}
		else if (this.axis == HingeAxis.Z_Axis)
		{
			base.transform.Rotate(0f, 0f, this.rotationSpeed.z * Time.fixedDeltaTime);
		}
		Vector3 localEulerAngles = base.transform.localEulerAngles;
		float num = 0f;
		float num2 = 0f;
		if (this.axis == HingeAxis.X_Axis)
		{
			num = localEulerAngles.x;
			num2 = this.rotationSpeed.x;
		}
		else if (this.axis == HingeAxis.Y_Axis)
		{
			num = localEulerAngles.y;
			num2 = this.rotationSpeed.y;
		}
		else if (this.axis == HingeAxis.Z_Axis)
		{
			num = localEulerAngles.z;
			num2 = this.rotationSpeed.z;
		}
		// localEulerAngles lie in 0..360; values above 180 are shifted negative, so 350 becomes
		// −10 and compares correctly with a range such as −30..30.
		if (num > 180f)
		{
			num = -360f + num;
		}
		// Hard stop: the angle is clamped and the speed is pointed back into the range, scaled by
		// bounciness; speed 50 past maxAngle with bounciness 1 becomes −50.
		if (!this.springInSteadOfHardCap)
		{
			if (num < this.minAngle)
			{
				num = this.minAngle;
				num2 = Mathf.Abs(num2) * this.angleLimitBounciness;
			}
			if (num > this.maxAngle)
			{
				num = this.maxAngle;
				num2 = -Mathf.Abs(num2) * this.angleLimitBounciness;
			}
		}
		else
		{
			// Spring: the angle is not clamped, and speed is pushed back in proportion to the
			// overshoot; 5° past maxAngle with bounciness 1 at a step of 0.02 removes 0.1.
			if (num < this.minAngle)
			{
				float num3 = this.minAngle - num;
				num2 += num3 * this.angleLimitBounciness * Time.fixedDeltaTime;
			}
			if (num > this.maxAngle)
			{
				float num4 = num - this.maxAngle;
				num2 -= num4 * this.angleLimitBounciness * Time.fixedDeltaTime;
			}
		}
		if (this.axis == HingeAxis.X_Axis)
		{
			localEulerAngles.x = num;
			this.rotationSpeed.x = num2;
		}
		else if (this.axis == HingeAxis.Y_Axis)
		{
			localEulerAngles.y = num;
			this.rotationSpeed.y = num2;
		}
		else if (this.axis == HingeAxis.Z_Axis)
		{
			localEulerAngles.z = num;
			this.rotationSpeed.z = num2;
		}
		// Writing back the angles applies the clamp from the hard-stop branch.
		base.transform.localEulerAngles = localEulerAngles;
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(base.transform.TransformPoint(this.center), 0.15f);
	}

	private Vector3 prevPos = Vector3.zero;

	private Vector3 velocity = Vector3.zero;

	private Vector3 prevVelocity = Vector3.zero;

	private Vector3 rotationSpeed = Vector3.zero;

	/// <summary>
	/// Local-space pivot; only used as given when there is no Rigidbody for CalcCenter to read.
	/// </summary>
	public Vector3 center = new Vector3(0f, -2.5f, 2.5f);

	public float minAngle = -30f;

	public float maxAngle = 30f;

	public float angleLimitBounciness = 1f;

	public float gravityFactor = 100f;

	public float accelFactor = 100f;

	public float rotFriction = 1f;

	public HingeAxis axis;

	public bool springInSteadOfHardCap;
}

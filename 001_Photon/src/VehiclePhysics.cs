/*
 * Drives a Rigidbody vehicle with hand-written physics, run in a fixed order on every physics
 * step: gravity, friction, skid state, suspension raycasts, thrust, turning, angular motion, then
 * landing prediction. The Chassis, Steering and Stunting objects carry both tuning values and
 * per-step state between these methods. Because friction runs before suspension, friction reads
 * the onGround and gripFactor left by the previous step's suspension pass. ApplyFriction writes
 * sideVelocity and sideAccel, and ApplySkidding reads them in the same step. Awake must run first
 * to collect the wheels, cache the camera and shift the centre of mass.
 */
using UnityEngine;

public class VehiclePhysics : MonoBehaviour
{
    public VehicleInput input;
    public Chassis chassis;
    public Steering steering;
    public Stunting stunting;

    private VehicleSound vehicleSound;
    [System.NonSerialized]
    public Wheel[] wheels;
    private Transform camTrans;

    public float lowFUTDampOverride = 1f;

    private void Awake()
    {
        // Wheels must be collected before CalculateWheelBase, which loops over them.
        wheels = GetComponentsInChildren<Wheel>();
        CalculateWheelBase();
        // ApplySuspension reads camTrans on every step, so a camera tagged MainCamera must exist
        // when Awake runs.
        camTrans = Camera.main.transform;
        vehicleSound = GetComponent<VehicleSound>();

        // centerOfMass is in local space. With lowerCenterOfMass 0.5, a centre of (0, 0.3, 0)
        // moves to (0, -0.2, 0).
        Vector3 centerOfMass = GetComponent<Rigidbody>().centerOfMass;
        centerOfMass.y -= chassis.lowerCenterOfMass;
        centerOfMass.z += chassis.adjustCenterOfMassZ;
        GetComponent<Rigidbody>().centerOfMass = centerOfMass;
    }

    /// <summary>
    /// Zeroes motion and the per-step state so the vehicle starts at rest. Unity also calls a
    /// method named Reset in the editor when the component is reset or added.
    /// </summary>
    public void Reset()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        chassis.angularVelocity = Vector3.zero;
        chassis.onGround = false;
        chassis.wasOnGround = false;
        chassis.gripFactor = 0;
        chassis.skidding = false;
        chassis.wasSkidding = true;
        chassis.forwardVelocity = 0;
        chassis.sideVelocity = 0;
        chassis.groundNormal = Vector3.zero;
        steering.turnSpeed = Vector3.zero;
        stunting.inAirSmoothMultiplier = 0;
        stunting.predictedNormal = Vector3.zero;
        stunting.lastPredictedPos = Vector3.zero;
        stunting.lastPredictedVel = Vector3.zero;
        stunting.predicted = false;
        stunting.resetMode = false;
    }

    /// <summary>
    /// The order matters. Each step reads state written earlier in the same step or in the previous
    /// one.
    /// </summary>
    void FixedUpdate()
    {
        ApplyGravity();
        ApplyFriction();
        ApplySkidding();
        ApplySuspension();
        ApplyThrust();
        ApplyTurning();
        ApplyAngularMomentum();
        UpdateLandingPrediction();
    }

    private void ApplyGravity()
    {
        // Gravity is added as a velocity change, so chassis.gravity is an acceleration. A value of
        // 20 at a 0.02 s step adds 0.4 downward per step.
        GetComponent<Rigidbody>().velocity += Vector3.down * chassis.gravity * Time.fixedDeltaTime;
    }

    private void ApplyFriction()
    {
        // Kept before ApplySkidding can change skidding later in this step.
        chassis.wasSkidding = chassis.skidding;
        // Linear drag: each step scales velocity by (1 - airFriction * dt). For example, 0.5 *
        // 0.02 removes 1% per step.
        GetComponent<Rigidbody>().velocity -= GetComponent<Rigidbody>().velocity * chassis.airFriction * Time.fixedDeltaTime;

        if (GetComponent<Rigidbody>().velocity.magnitude != 0 && chassis.onGround)
        {
            // In local space, x is sideways and z is forward.
            Vector3 newVelocity = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);
            float originalVelocityMagnitude = newVelocity.magnitude;

            if (chassis.skidding) {
                // gripFactor is the wheel-averaged grip from the last suspension pass, so ice cuts
                // sideways friction to a tenth.
                newVelocity.x -= newVelocity.x * chassis.sidewaysFrictionSkidding * Time.fixedDeltaTime * chassis.gripFactor;
            } else {
                newVelocity.x -= newVelocity.x * chassis.sidewaysFriction * Time.fixedDeltaTime * chassis.gripFactor;
            }

            // Only the velocityLossInCorners share of the speed removed by sideways friction stays
            // lost; the rest is put back by rescaling the vector. For example, 10 drops to 9, loss
            // 1 becomes 0.7 at 0.3, and the vector is scaled by 9.7 / 9.
            float newVelocityMagnitude = newVelocity.magnitude;
            float loss = originalVelocityMagnitude - newVelocityMagnitude;
            loss *= (1 - chassis.velocityLossInCorners);
            float newMagnitude = newVelocityMagnitude + loss;
            newVelocity = newVelocity * (newMagnitude / newVelocityMagnitude);

            if (!input.handbrakeInput) {
                newVelocity.z -= newVelocity.z * chassis.forwardFriction * Time.fixedDeltaTime * chassis.gripFactor;
            } else {
                newVelocity.z -= newVelocity.z * chassis.forwardFrictionHandbraking * Time.fixedDeltaTime * chassis.gripFactor;
            }

            float speed = new Vector2(newVelocity.z, newVelocity.x).magnitude;
            // Below 25, the handbrake brakes harder as speed falls: the factor is 8 / speed per
            // second, so 0.8 at speed 10 and 2 at speed 4.
            if (speed < 25f && input.handbrakeInput)
            {
                newVelocity.x -= newVelocity.x * (8 / speed) * Time.fixedDeltaTime * chassis.gripFactor;
                newVelocity.z -= newVelocity.z * (8 / speed) * Time.fixedDeltaTime * chassis.gripFactor;
            }

            // Below minSpeedToStop the horizontal local velocity is snapped to zero and y is kept.
            // Only a non-AI vehicle also loses its turn speed.
            if (speed < chassis.minSpeedToStop)
            {
                if (!GetComponent<AIPlayer>()) {
                    steering.turnSpeed = Vector3.zero;
                }
                newVelocity.x = 0;
                newVelocity.z = 0;
            }

            Vector3 worldVelocity = transform.TransformDirection(newVelocity);
            GetComponent<Rigidbody>().velocity = worldVelocity;

            // The sign of forwardVelocity becomes the steering polarity in ApplyTurning.
            chassis.forwardVelocity = newVelocity.z;
            // sideAccel is the per-step change of local sideways speed. It is zeroed on the first
            // grounded step after air, so landing does not feed a jump into the skid thresholds.
            chassis.sideAccel = newVelocity.x - chassis.sideVelocity;

            if (!chassis.wasOnGround)
            {
                chassis.sideAccel = 0;
            }

            chassis.sideVelocity = newVelocity.x;
        } else {
            if (input.steeringInput == 0) {
                // In the air or at rest with no steering input, forwardVelocity is made positive,
                // so the polarity ApplyTurning derives from it is positive.
                chassis.forwardVelocity = Mathf.Abs(chassis.forwardVelocity);
            }
        }
    }

    private void ApplySkidding()
    {
        Vector3 velocity = new Vector3(chassis.sideVelocity, 0f, chassis.forwardVelocity);
        // The handbrake starts a skid only when grounded and moving faster than minSpeedToStop.
        if (input.handbrakeInput && velocity.magnitude > chassis.minSpeedToStop && chassis.onGround)
        {
            chassis.skidding = true;
        }
        float sideVelocity = Mathf.Abs(chassis.sideVelocity);
        float sideAccel = Mathf.Abs(chassis.sideAccel);

        if (chassis.skidding)
        {
            // A skid ends either when sideways speed and sideways acceleration both fall under
            // their stop thresholds with the handbrake released, or when the car is too slow or
            // airborne. The separate start and stop thresholds keep it from toggling every step.
            if ((sideVelocity < chassis.sidewaysVelocityToStopSkid && sideAccel < chassis.sidewaysAccelToStopSkid && !input.handbrakeInput)
                || (velocity.magnitude < chassis.minSpeedToStop || !chassis.onGround))
            {
                chassis.skidding = false;
            }
        } else
        {
            if (sideVelocity > chassis.sidewaysVelocityToSkid && chassis.onGround)
            {
                chassis.skidding = true;
            }
        }
    }

    public void ApplySuspension()
    {
        // Beyond 75 units on mobile or 200 otherwise, the whole pass is skipped. onGround,
        // gripFactor and groundNormal then keep their previous values, and the wheels are not
        // updated.
        if (Vector3.Distance(camTrans.position, transform.position) > (GameUtils.IsMobile() ? 75 : 200)) return;

        chassis.wasOnGround = chassis.onGround;
        chassis.onGround = false;
        chassis.gripFactor = 0;
        // Starting from a tiny up vector means the normalised sum is straight up when no wheel
        // touches.
        chassis.groundNormal = Vector3.up * 0.001f;
        const float fraction = 0.1f;

        foreach (Wheel wheel in wheels)
        {
            RaycastHit hit;
            // The ray starts fraction above the wheel start point so a contact at the start point
            // still hits. fraction is subtracted again from the hit distance.
            Vector3 start = transform.TransformPoint(wheel.localStartPosition) + transform.up * fraction;
            Vector3 direction = -transform.up;

            // Only the nearest hit is tested, so a trigger collider in front hides any ground
            // behind it.
            if (Physics.Raycast(start, direction, out hit) && !hit.collider.isTrigger)
            {
                float currSuspensionLength = hit.distance - fraction;

                // Only a wheel inside its suspension height counts as grounded and pushes.
                if (currSuspensionLength < wheel.suspensionHeight)
                {
                    if (GameManager.SP && gameObject == GameManager.SP.GetPlayer()) {
                        GameManager.SP.SendMessage("OnObjectHit", hit.transform, SendMessageOptions.DontRequireReceiver);
                    }

                    chassis.onGround = true;
                    wheel.onGround = true;
                    float singleGripFactor = 1f;
                    if (hit.transform.name == "Ice")
                    {
                        singleGripFactor = 0.1f;
                    }

                    // Grip is averaged over all wheels, with airborne wheels adding nothing. Four
                    // grounded wheels give 1; two on ice and two on other ground give 0.55.
                    chassis.gripFactor += singleGripFactor / wheels.Length;
                    // Normals are summed here and normalised after the loop.
                    chassis.groundNormal += hit.normal;
                    stunting.resetMode = false;

                    // Spring-damper: with suspensionHeight 0.5 and a hit at 0.3, the press is 0.2.
                    // With a previous press of 0.15 at 0.02 s, suspensionVelocity is 2.5, so the
                    // push is 0.2 * stiffness + 2.5 * damping.
                    float pressLength = wheel.suspensionHeight - currSuspensionLength;
                    float suspensionVelocity = (pressLength - wheel.prevSuspensionPress) / Time.fixedDeltaTime;
                    float suspensionPress = pressLength * wheel.suspensionStiffness;
                    suspensionPress += suspensionVelocity * wheel.suspensionDamping;

                    // ApplySuspension is public. When it is called on a disabled component,
                    // contact state still updates but no force is applied.
                    if (enabled)
                    {
                        AddForceAtPosition(transform.up * suspensionPress, hit.point);
                    }

                    // Only fast compression, above 20 units per second, plays the sound.
                    if (suspensionVelocity > 20f && vehicleSound != null)
                    {
                        vehicleSound.PlaySuspensionSound();
                    }

                    Debug.DrawRay(start, suspensionVelocity * -transform.up, Color.red);
                    Debug.DrawRay(start, transform.up * suspensionPress * 0.25f, Color.green);

                    // Stored for the next step's rate. The value is zeroed whenever contact is
                    // lost, so the first contact measures its rate from zero.
                    wheel.prevSuspensionPress = pressLength;
                }
                else
                {
                    wheel.prevSuspensionPress = 0;
                    wheel.onGround = false;
                }
            }
            else
            {
                wheel.prevSuspensionPress = 0;
                wheel.onGround = false;
            }
            // Every wheel is updated, whether or not it has contact.
            wheel.UpdateWheel();
        }

        chassis.groundNormal.Normalize();
    }

    void ApplyAngularMomentum()
    {
        // In manual mode the script integrates its own angular velocity and freezes the
        // Rigidbody's rotation.
        if (chassis.manualAngularMomentum)
        {
            float angularFriction = chassis.angularFrictionInAir;

            if (chassis.onGround)
            {
                angularFriction = chassis.angularFrictionGrounded;
            }

            chassis.angularVelocity -= chassis.angularVelocity * angularFriction * Time.fixedDeltaTime;

            // rotation *= applies the axis in local space, which is why AddForceAtPosition
            // converts torque to local axes. The magnitude is used as degrees per second.
            transform.rotation *= Quaternion.AngleAxis(chassis.angularVelocity.magnitude * Time.fixedDeltaTime, chassis.angularVelocity.normalized);

            GetComponent<Rigidbody>().freezeRotation = true;
        } else
        {
            // Otherwise Unity's angularDrag takes the in-air or grounded friction value.
            GetComponent<Rigidbody>().angularDrag = chassis.angularFrictionInAir;

            if (chassis.onGround)
            {
                GetComponent<Rigidbody>().angularDrag = chassis.angularFrictionGrounded;
            }

            GetComponent<Rigidbody>().freezeRotation = false;
        }
    }

    private void ApplyThrust()
    {
        // Thrust and boost work only on the ground. The handbrake cuts throttle but not boost.
        if (chassis.onGround)
        {
            if (!input.handbrakeInput)
            {
                GetComponent<Rigidbody>().AddForce(transform.forward * chassis.thrustForce * input.thrustInput, ForceMode.Acceleration);
            }

            if (input.boostInput)
            {
                GetComponent<Rigidbody>().AddForce(transform.forward * chassis.boostForce, ForceMode.Acceleration);
            }
        }
    }

    private void ApplyTurning()
    {
        // A local grip that ramps from 0 to 1 with speed. With minSpeedForFullSteering 10, a speed
        // of 5 gives 0.5.
        float gripFactor = Mathf.InverseLerp(0, steering.minSpeedForFullSteering, GetComponent<Rigidbody>().velocity.magnitude);
        float speedNormalized = 1f;
        // Reversing flips the steering direction.
        float polarity = Mathf.Sign(chassis.forwardVelocity);

        if (chassis.onGround && !chassis.skidding)
        {
            if (GetComponent<Rigidbody>().velocity.magnitude > steering.speedToStartReducingMaxTurnSpeed)
            {
                // The turn limit eases from 1 down to maxTurnSpeedAtFullSpeed / maxTurnSpeed. With
                // 50 / 100 at halfway, it is 0.75.
                float speedLerp = Mathf.InverseLerp(steering.speedToStartReducingMaxTurnSpeed, steering.speedForMaximumTurnSpeedReduction, GetComponent<Rigidbody>().velocity.magnitude);
                float maxTurnSpeedNormalized = steering.maxTurnSpeedAtFullSpeed / steering.maxTurnSpeed;
                speedNormalized = Mathf.Lerp(1f, maxTurnSpeedNormalized, speedLerp);
            }

            float maxTurnSpeed = steering.maxTurnSpeed * gripFactor * speedNormalized;

            float deltaSpeed, newSpeed, speedDiff;
            deltaSpeed = steering.turnAccel * speedNormalized * gripFactor * Time.fixedDeltaTime;
            newSpeed = maxTurnSpeed * polarity * input.steeringInput;
            speedDiff = newSpeed - steering.turnSpeed.y;

            // The yaw rate moves toward its target by at most deltaSpeed per step and snaps once
            // closer than that.
            if (Mathf.Abs(speedDiff) < deltaSpeed) {
                steering.turnSpeed.y = newSpeed;
            } else {
                steering.turnSpeed.y += Mathf.Sign(speedDiff) * deltaSpeed;
            }
        } else
        {
            if (!chassis.onGround)
            {
                // In the air, steering uses full gripless acceleration and tilt input adds pitch.
                // A grounded skid keeps the speed-based grip.
                gripFactor = 1f;

                if (!stunting.resetMode) {
                    steering.turnSpeed.x += stunting.griplessTurnAccel * Time.fixedDeltaTime * input.tiltInput;
                }
            }
            steering.turnSpeed.y += stunting.griplessTurnAccel * gripFactor * polarity * Time.fixedDeltaTime * input.steeringInput;
            // Acceleration against proportional friction settles near griplessTurnAccel * input /
            // turnFriction.
            steering.turnSpeed.y -= steering.turnSpeed.y * stunting.turnFriction * Time.fixedDeltaTime;
        }

        // Pitch and roll always decay. Yaw decays here only in the airborne or skidding branch.
        steering.turnSpeed.x -= steering.turnSpeed.x * stunting.turnFriction * Time.fixedDeltaTime;
        steering.turnSpeed.z -= steering.turnSpeed.z * stunting.turnFriction * Time.fixedDeltaTime;

        
        // Rotates in local space by the Euler rates in degrees per second.
        transform.Rotate(steering.turnSpeed * Time.fixedDeltaTime);

        float deltaWheel, newWheel, wheelDiff;
        // The visual wheel angle moves at turnAccel / maxTurnSpeed per second, so it takes as long
        // to reach full lock as turnSpeed takes to reach maxTurnSpeed.
        deltaWheel = (steering.turnAccel * Time.fixedDeltaTime / steering.maxTurnSpeed);
        newWheel = input.steeringInput;
        wheelDiff = newWheel - steering.wheelTurnAmount;

        if (Mathf.Abs(wheelDiff) < deltaWheel) {
            steering.wheelTurnAmount = newWheel;
        } else {
            steering.wheelTurnAmount += Mathf.Sign(wheelDiff) * deltaWheel;
        }
    }

    private void CalculateWheelBase()
    {
        // Uses each wheel's world z at Awake. With no wheels, wheelBase becomes -2000.
        float maxZ = -1000f;
        float minZ = 1000f;

        foreach (var wheel in wheels)
        {
            minZ = Mathf.Min(minZ, wheel.transform.position.z);
            maxZ = Mathf.Max(maxZ, wheel.transform.position.z);
        }

        steering.wheelBase = maxZ - minZ;
    }

    void AddForceAtPosition(Vector3 force, Vector3 position)
    {
        if (chassis.manualAngularMomentum)
        {
            // Torque uses the inertia of a solid sphere, 0.4 m r², with r taken from the collider
            // bounds. The linear part is added at the centre of mass.
            Vector3 torque = Vector3.Cross(position - GetComponent<Rigidbody>().worldCenterOfMass, force);
            float radius = GetComponent<Collider>().bounds.extents.magnitude;
            float inertia = 0.4f * GetComponent<Rigidbody>().mass * radius * radius;
            Vector3 newAV = torque / inertia;
            newAV = transform.InverseTransformDirection(newAV);
            chassis.angularVelocity += newAV;

            GetComponent<Rigidbody>().AddForce(force, ForceMode.Acceleration);
        } else
        {
            GetComponent<Rigidbody>().AddForceAtPosition(force, position, ForceMode.Acceleration);
        }
    }

    private void UpdateLandingPrediction()
    {
        // New tilt or steering input restarts the landing correction from zero.
        if (input.tiltInput != 0 && !stunting.resetMode)
        {
            stunting.inAirSmoothMultiplier = 0f;
        }
        if (input.steeringInput != 0 && !stunting.onlyTiltCorrection)
        {
            stunting.inAirSmoothMultiplier = 0f;
        }
        // On the ground or while boosting, the current position and velocity become the start of
        // the next trace. Boosting keeps any predicted normal.
        if (chassis.onGround || input.boostInput)
        {
            stunting.predicted = false;
            stunting.lastPredictedPos = transform.position;
            stunting.lastPredictedVel = GetComponent<Rigidbody>().velocity;

            if (chassis.onGround)
            {
                stunting.inAirSmoothMultiplier = 0;
                stunting.predictedNormal = Vector3.zero;
            }
        } else if (!stunting.predicted) {
            Vector3 predictedPos = stunting.lastPredictedPos;

            Vector3 predictedVel = stunting.lastPredictedVel;

            float fraction = Time.fixedDeltaTime;

            for (int i = 0; i < stunting.predictionFramesPerTrace; i++)
            {
                float fitStep = fraction;

                predictedVel = predictedVel + Vector3.down * chassis.gravity * fitStep;
                predictedVel -= predictedVel * chassis.airFriction * fitStep;

                Vector3 testPos = predictedPos + predictedVel * fitStep;

                Debug.DrawLine(predictedPos, testPos, Color.red, 3f);
                predictedPos = testPos;
            }

            Vector3 dir = predictedPos - stunting.lastPredictedPos;

            RaycastHit hit;

            Ray ray = new Ray(stunting.lastPredictedPos, dir);

            // Layers 2 and 8 are left out of the landing ray.
            int lm = ~((1 << 2) | (1 << 8));

            if (Physics.Raycast(ray, out hit, dir.magnitude, lm) && !hit.collider.isTrigger)
            {
                Debug.DrawRay(hit.point, hit.normal, Color.green, 3f);
                stunting.predictedNormal = hit.normal;
                stunting.predicted = true;
            }

            stunting.lastPredictedPos = predictedPos;
            stunting.lastPredictedVel = predictedVel;
        }

        if (!chassis.onGround && stunting.predictedNormal != Vector3.zero)
        {
            // The multiplier eases toward 1: starting at 0 with correctionAccel 2 at 0.02 s, it
            // reaches 0.04, then 0.0784.
            stunting.inAirSmoothMultiplier -= (stunting.inAirSmoothMultiplier - 1) * stunting.correctionAccel * Time.fixedDeltaTime;
            float finalMult = stunting.inAirSmoothMultiplier;

            if (stunting.resetMode) {
                finalMult *= 10f;
            }

            if (stunting.onlyTiltCorrection)
            {
                // Turns the vehicle's up toward the predicted normal by a fraction of the angle
                // between them.
                Vector3 axis = Vector3.Cross(transform.up, stunting.predictedNormal);
                float angle = Vector3.Angle(transform.up, stunting.predictedNormal) * stunting.correctionSpeed * finalMult * Time.fixedDeltaTime;
                transform.Rotate(axis, angle, Space.World);
            } else
            {                
                // The new forward is normal × (velocity × normal), which is velocity projected
                // onto the landing surface. Below a horizontal speed of 1, the vehicle's forward
                // is projected instead.
                Vector3 vector = Vector3.Cross(GetComponent<Rigidbody>().velocity, stunting.predictedNormal);
				Vector3 velocity = GetComponent<Rigidbody>().velocity;
				velocity.y = 0f;

				if (velocity.magnitude < 1f)
				{
					vector = Vector3.Cross(transform.forward, stunting.predictedNormal);
				}

                Quaternion to = Quaternion.LookRotation(Vector3.Cross(stunting.predictedNormal, vector));

                transform.rotation = Quaternion.Slerp(transform.rotation, to, stunting.correctionSpeed * finalMult * Time.fixedDeltaTime);
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // Outside play mode, Awake has not shifted the centre of mass, so the offset is added here
        // to show where it will land, using world axes.
        if (!Application.isPlaying)
        {
            Gizmos.DrawSphere(GetComponent<Rigidbody>().worldCenterOfMass + Vector3.down * chassis.lowerCenterOfMass + Vector3.forward * chassis.adjustCenterOfMassZ, 0.1f);
        } else
        {
            Gizmos.DrawSphere(GetComponent<Rigidbody>().worldCenterOfMass, 0.1f);
        }
    }
}

/// <summary>
/// What drives VehiclePhysics this step, filled by PlayerController (or AIPlayer).
/// </summary>
[System.Serializable]
public class VehicleInput
{
	public float thrustInput; //-1 reverse .. 1 full throttle
	public float steeringInput; //-1 left .. 1 right
	public float tiltInput; //pitch while in the air
	public bool handbrakeInput;
	public bool boostInput;
}

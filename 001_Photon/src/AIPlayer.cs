using UnityEngine;

/// <summary>
/// Marks a bot car. player stands for the bot in the event rankings.
/// </summary>
public class AIPlayer : MonoBehaviour
{
	public PhotonPlayer player;

	/// <summary>
	/// On respawn the bot starts again from standstill.
	/// </summary>
	public void Reset()
	{
		VehiclePhysics physics = GetComponent<VehiclePhysics>();
		if (physics == null || physics.input == null)
		{
			return;
		}
		physics.input.thrustInput = 0;
		physics.input.steeringInput = 0;
		physics.input.tiltInput = 0;
		physics.input.boostInput = false;
		physics.input.handbrakeInput = false;
	}
}

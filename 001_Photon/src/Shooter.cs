using UnityEngine;

/// <summary>
/// A tank gun. The rapid fire power-up runs for fastFirePowerupTime more seconds.
/// </summary>
public class Shooter : MonoBehaviour
{
	[System.NonSerialized]
	public float fastFirePowerupTime;

	void Update()
	{
		if (fastFirePowerupTime > 0)
		{
			fastFirePowerupTime = Mathf.Max(0, fastFirePowerupTime - Time.deltaTime);
		}
	}
}

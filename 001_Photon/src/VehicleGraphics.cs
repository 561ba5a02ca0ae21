using UnityEngine;

/// <summary>
/// Visual effects of a car: the boost flames are shown only while boosting.
/// </summary>
public class VehicleGraphics : MonoBehaviour
{
	public Renderer[] boostFlames = new Renderer[0];

	[System.NonSerialized]
	public bool boosting;

	void Awake()
	{
		SetBoost(false);
	}

	public void Reset()
	{
		SetBoost(false);
	}

	public void SetBoost(bool on)
	{
		boosting = on;
		foreach (Renderer flame in boostFlames)
		{
			if (flame != null)
			{
				flame.enabled = on;
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// A tank gun. The local player's tank fires on the left mouse button, along the turret, once its
/// reload has run out. TankStatsModifier.fireRate is shots per second (the garage shows more as
/// better); the rapid fire power-up halves the reload for fastFirePowerupTime more seconds.
/// </summary>
public class Shooter : MonoBehaviour
{
	[System.NonSerialized]
	public float fastFirePowerupTime;

	float reloadLeft;
	float reloadTime;

	void Update()
	{
		if (fastFirePowerupTime > 0)
		{
			fastFirePowerupTime = Mathf.Max(0, fastFirePowerupTime - Time.deltaTime);
		}
		// The garage's tank has no game and loses its PhotonView at the end of its first frame.
		if (!GameManager.SP || !GameUtils.IsLocalPlayer(GetComponentInParent<PhotonView>()))
		{
			return;
		}
		reloadLeft -= Time.deltaTime;
		if (reloadLeft <= 0 && Input.GetMouseButton(0))
		{
			Fire();
		}
		GameGUI.SP.SetFirecooldown(reloadLeft > 0 ? reloadLeft / reloadTime : -1, fastFirePowerupTime > 0);
	}

	void Fire()
	{
		reloadTime = 1f / GetComponentInParent<TankStatsModifier>().fireRate / (fastFirePowerupTime > 0 ? 2 : 1);
		reloadLeft = reloadTime;
		PlayerManager.SP.totalShots++;
		RaycastHit hit;
		if (Physics.Raycast(transform.position, transform.forward, out hit) && hit.collider.GetComponentInParent<VehiclePhysics>())
		{
			PlayerManager.SP.totalHits++;
		}
	}
}

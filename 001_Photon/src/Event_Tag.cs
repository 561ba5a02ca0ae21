using UnityEngine;

// Tag event: only finished combos count, handed over by VehicleStunting.EndCombo with their
// multiplier. The arrow points to the stunt object nearest to the player; a level without the
// stunt objects root has no Tag events, so the event ends at once there.
public class Event_Tag : Event_Stunt
{
	public override void EventStart()
	{
		base.EventStart();
		titleKey = "EVENT_TAG";
		if (EventManager.SP.stuntObjectsRoot == null)
		{
			timeLeft = 0;
		}
	}

	protected override void UpdateScore()
	{
	}

	public void ComboEnded(int points)
	{
		if (enabled && points > 0)
		{
			currentScore += points;
		}
	}

	public override Vector3 GetIndicatorTarget()
	{
		GameObject root = EventManager.SP.stuntObjectsRoot;
		GameObject player = GameManager.SP.GetPlayer();
		if (!enabled || root == null || player == null)
		{
			return Vector3.zero;
		}

		Vector3 nearest = Vector3.zero;
		float nearestDistance = float.MaxValue;
		foreach (Transform stuntObject in root.transform)
		{
			float distance = Vector3.Distance(stuntObject.position, player.transform.position);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = stuntObject.position;
			}
		}
		return nearest;
	}
}

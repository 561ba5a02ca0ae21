/*
 * Treats any vehicle entering this trigger as a death: GameManager gets a VehicleDeath message and
 * the vehicle is respawned. A vehicle passing IsLocalPlayer with false is respawned through
 * Rerespawnvehicle(null), notifies any King of the Crown event, checks the left-level achievement
 * and loses its stunt combo. One passing with true is respawned by handing over its own object.
 */
using UnityEngine;

public class DeathZone : MonoBehaviour
{
	void OnTriggerEnter(Collider collider) {
		//only do something if we hit a vehicle
		if (collider.gameObject.GetComponent<VehiclePhysics>()) {
			PhotonView otherView = collider.gameObject.GetComponent<PhotonView>();
			if (GameUtils.IsLocalPlayer(otherView, false)) {
				GameManager.SP.SendMessage("VehicleDeath", collider.gameObject, SendMessageOptions.DontRequireReceiver);
				GameManager.SP.Rerespawnvehicle(null);
				if (EventManager.SP.GetComponent<Event_KingOfTheCrown>()) {
					EventManager.SP.GetComponent<Event_KingOfTheCrown>().WeGotRespawned();
				}
				Achievements.SP.CheckAchievement(Achievement.LEFT_LEVEL,true);
				
				//reset combo
				VehicleStunting stunting = GameManager.SP.GetPlayer().GetComponent<VehicleStunting>();
				// Ending the open sequence before setting trickMultiplier back to 1 drops the
				// combo the player built before falling.
				if (stunting != null) {
					stunting.EndSequence();
					stunting.trickMultiplier = 1f;
				}
				
			} else if (GameUtils.IsLocalPlayer(otherView, true)){
				GameManager.SP.SendMessage("VehicleDeath", collider.gameObject, SendMessageOptions.DontRequireReceiver);
				GameManager.SP.Rerespawnvehicle(collider.gameObject);
			}
		}
		return;
	}
}

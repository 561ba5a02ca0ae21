/*
 * Awards a gap bonus to the player's vehicle on entering this trigger, at most once every 15
 * seconds.
 */
using UnityEngine;

public class SimpleGapTrigger : MonoBehaviour
{
    public string gapName = "";
    public int gapPoints = 0;

    private float lastHitTime = -1;
    private int timeBetween = 15;

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject == GameManager.SP.GetPlayer()) {

            // Since lastHitTime starts at -1, this check also blocks entries until Time.time
            // reaches 14.
            if (lastHitTime > (Time.time - timeBetween)) {
                return;
            }
            if (gapName != "" && gapPoints != 0) {
                // The cooldown starts only when a bonus is actually awarded.
                lastHitTime = Time.time;
                collider.GetComponent<VehicleStunting>().TriggerGap(gapName, gapPoints);
            }
        }
    }
}

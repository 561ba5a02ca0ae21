/*
 * Awards named gap bonuses to the player's vehicle for crossing this trigger, mostly while
 * airborne. OnTriggerStay scores a vehicle once and adds it to triggerList, which blocks repeat
 * scoring. FixedUpdate empties triggerList of vehicles that have landed. A chained gap
 * (startingPoint set) only scores a vehicle that is still listed by its starting trigger. That
 * means the vehicle left the start and crossed here without touching the ground. Grounded contacts
 * go to aboutToTakeOff so that a quick take-off still counts.
 */
using System.Collections.Generic;
using UnityEngine;


public class GapTrigger : MonoBehaviour
{
    public string gapName = "";
    public int gapPoints = 0;
    public bool canBeTriggeredOnGround = false;
    public GapTrigger startingPoint;
    private List<GameObject> triggerList = new List<GameObject>();
    /// <summary>
    /// Each entry holds the vehicle and the last time it was touching this trigger while on the
    /// ground. FixedUpdate promotes it to triggerList if it lifts off within one second of that
    /// time.
    /// </summary>
    private Dictionary<GameObject, float> aboutToTakeOff = new Dictionary<GameObject, float>(); //player, time when off the ground

    private float lastTime = -1;
    private int timeBetween = 30;

    private void Start() {
        SetGapColor(LevelManager.SP.IsGapHit(this) ? LevelManager.SP.gapDoneColor : LevelManager.SP.gapTodoColor);
    }

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject == GameManager.SP.GetPlayer() && GameManager.SP.GetComponent<Event_FindTheGap>()) {
            GameManager.SP.GetComponent<Event_FindTheGap>().GapHit(this);
        }
    }
    void OnTriggerStay(Collider collider) {
        if (collider.gameObject == GameManager.SP.GetPlayer() && collider.GetComponent<VehicleStunting>() && !triggerList.Contains(collider.gameObject)) {
            // On the ground, and ground hits not allowed: only remember or refresh the contact
            // time, and score nothing.
            if (collider.GetComponent<VehiclePhysics>().chassis.onGround && !canBeTriggeredOnGround) {
                if (!aboutToTakeOff.ContainsKey(collider.gameObject)) {
                    aboutToTakeOff.Add(collider.gameObject, Time.time);
                    return;
                } else {
                    aboutToTakeOff[collider.gameObject] = Time.time;
                }
            } else {
                triggerList.Add(collider.gameObject);
                int fainalGapPoints = gapPoints;
                // A repeat within 30 seconds of the last score pays a quarter. For example, 1000
                // gapPoints become 250, and 10 become 2 after truncation.
                if (lastTime > 0f && lastTime > (Time.time - timeBetween)) {
                    fainalGapPoints = (int)(fainalGapPoints * 0.25f);
                }
                lastTime = Time.time;
                //simple gaps (don't need starting point)
                if (!startingPoint) {
                    if (gapName != "" && gapPoints != 0) {
                        collider.GetComponent<VehicleStunting>().TriggerGap(gapName, fainalGapPoints);
                        LevelManager.SP.HitGap(this);
                    }
                } else if (startingPoint.triggerList.Contains(collider.gameObject)) {
                    collider.GetComponent<VehicleStunting>().TriggerGap(gapName, fainalGapPoints);
                    LevelManager.SP.HitGap(this);
                }
            }
        }
    }

    private void FixedUpdate() {
        if (!canBeTriggeredOnGround) {
            //triggered in air now landed?
            for (int i = triggerList.Count - 1; i >= 0; i--) {
                if (triggerList[i].GetComponent<VehiclePhysics>().chassis.onGround) {
                    triggerList.Remove(triggerList[i]);
                }
            }
            //about to be triggered in air
            foreach (KeyValuePair<GameObject, float> item in aboutToTakeOff) {
                if (!item.Key.GetComponent<VehiclePhysics>().chassis.onGround) {
                    if (item.Value > Time.time - 1f) {
                        triggerList.Add(item.Key);
                    }
                    aboutToTakeOff.Remove(item.Key);
                    // The dictionary cannot change while enumerated, so only one entry is handled
                    // per physics step; the rest wait for later steps.
                    break;
                }
            }
        }
    }

    void OnTriggerExit(Collider collider) {
        triggerList.Remove(collider.gameObject);
    }

    /// <summary>
    /// The colour goes to both the main colour and the shader's "_Emission" property of the first
    /// child renderer.
    /// </summary>
    public void SetGapColor(Color col) {
        gameObject.GetComponentInChildren<Renderer>().material.color = col;
        gameObject.GetComponentInChildren<Renderer>().material.SetColor("_Emission", col);
    }
}

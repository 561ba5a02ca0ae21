/*
 * Marks a finish point of the dealer race: its plane is coloured blue, and the race ends when the
 * player enters (player won) or an object tagged "AI" does (player lost).
 */
using UnityEngine;

public class ShadyDealerEnd : MonoBehaviour
{
    void Awake() {
        transform.Find("Plane").GetComponent<Renderer>().material.color = Color.blue;
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.yellow;

        if (GetComponent<BoxCollider>()) {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(GetComponent<BoxCollider>().center, GetComponent<BoxCollider>().size);
        }
    }

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject == GameManager.SP.GetPlayer()) {
            ShadyDealerStart.SP.RaceFinished(true);
        } else if (collider.gameObject.tag == "AI") {
            ShadyDealerStart.SP.RaceFinished(false);
        }
    }
}

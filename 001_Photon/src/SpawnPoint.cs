/*
 * Marks a spawn spot as occupied while any collider overlaps its trigger box, and draws that box
 * with a forward arrow in the editor.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    [System.NonSerialized]
    public bool isOccupied;
    public int spawnPointArea;

    void Start ()
    {
        BoxCollider box = gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // Layer 2 is Unity's built-in Ignore Raycast layer.
        gameObject.layer = 2;
        box.size = new Vector3(5f, 5f, 7f);
    }

    void OnDrawGizmos ()
    {
        Gizmos.color = Color.green;
        if (isOccupied)
        {
            Gizmos.color = Color.red;
        }

        // Additional math so that the Gizmos scale and rotate properly within the game
        Gizmos.matrix = transform.localToWorldMatrix;

        Gizmos.DrawWireCube(Vector3.zero, new Vector3(5f, 5f, 7f));

        Gizmos.DrawLine(Vector3.zero, Vector3.forward * 7f);

        Gizmos.DrawLine(Vector3.forward * 7f, Vector3.forward * 6f + Vector3.right * 1f);
        Gizmos.DrawLine(Vector3.forward * 7f, Vector3.forward * 6f + Vector3.left * 1f);
    }

    void FixedUpdate ()
    {
        // Cleared on every physics step and set again by OnTriggerStay, so the flag reflects only
        // overlaps from the latest step.
        isOccupied = false;
    }

    void OnTriggerStay (Collider collider)
    {
        isOccupied = true;
    }




}

/*
 * Builds race checkpoints as a linked chain through nextCheckpoint, with Start filling in each
 * successor's prevCheckpoint. The Event_Race component on GameManager is told whenever the local
 * player enters one. SetColor shows or hides one marker by a colour code, and SetAllColors walks
 * the chain from here. In the editor, gizmos draw each trigger box and an arrow toward the next
 * checkpoint.
 */
using UnityEngine;

public class RaceCheckpoint : MonoBehaviour {
    public bool firstCheckpoint = false;
    public RaceCheckpoint nextCheckpoint;
    [System.NonSerialized]
    public RaceCheckpoint prevCheckpoint;
    public Renderer ren;

	// Use this for initialization
	void Start () {
        SetColor(-1);
        // Every checkpoint needs a nextCheckpoint here, because this back link is set without a
        // null check.
        nextCheckpoint.prevCheckpoint = this;
    }

    //show in the editor where checkpoints will spawn, and in what order.
    void OnDrawGizmos() {
        Gizmos.color = Color.white;

        if (firstCheckpoint) {
            Gizmos.color = Color.green;
        }

        if (GetComponent<BoxCollider>()) {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(GetComponent<BoxCollider>().center, GetComponent<BoxCollider>().size);
        }

        if (nextCheckpoint != null) {
            Gizmos.color = Color.white;
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.DrawLine(transform.position, nextCheckpoint.transform.position);
            //arrow
            Vector3 connectingLine = transform.position - nextCheckpoint.transform.position;
            Vector3 dir1 = (connectingLine.normalized);
            Vector3 dir2 = Vector3.Cross(connectingLine, Vector3.up).normalized;
            Vector3 arrowPos = nextCheckpoint.transform.position + connectingLine * 0.5f;
            Gizmos.DrawRay(arrowPos, (dir1 + dir2) * 2);
            Gizmos.DrawRay(arrowPos, (dir1 - dir2) * 2);
        }
    }

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject == GameManager.SP.GetPlayer() && GameManager.SP.GetComponent<Event_Race>()) {
            GameManager.SP.GetComponent<Event_Race>().CheckpointEnter(this);
        }
    }

    /// <summary>
    /// -1 hides the marker. 0, 1 and 2 show it in gray, green or red. Any other value shows it in
    /// its current colour.
    /// </summary>
    public void SetColor(int color) {
        if (color == -1) { //invisible
            ren.enabled = false;
        } else {
            ren.enabled = true;
        }
        if (color == 0) { //gray
            ren.material.color = Color.gray;
            ren.material.SetColor("_Emission", Color.gray);
        } else if (color == 1) { //green
            ren.material.color = Color.green;
            ren.material.SetColor("_Emission", Color.green);
        } else if (color == 2) { //red
            ren.material.color = Color.red;
            ren.material.SetColor("_Emission", Color.red);
        }
    }

    public void SetAllColors(int color) {
        SetColor(color);
        // Stops at a missing link or at the checkpoint flagged firstCheckpoint, so a looped track
        // is coloured once round without endless recursion.
        if (nextCheckpoint && !nextCheckpoint.firstCheckpoint) {
            nextCheckpoint.SetAllColors(color);
        }
    }
}

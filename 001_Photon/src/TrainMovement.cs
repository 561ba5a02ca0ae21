/*
 * Moves a train in a straight line from a spawn marker toward a kill marker, and restarts it at
 * spawn once it is within 15 units of the kill marker. The owning client broadcasts the restart to
 * all clients, while without a Photon view or owner the restart runs locally.
 */
using UnityEngine;

public class TrainMovement : Photon.MonoBehaviour {
    public float trainVelocityFactor;
    public GameObject TrainSpawn;
    public GameObject TrainKill;
    public bool moving = false;

    // -------------------------------------------------------------------------------------------
    void Start() {
        this.transform.position = this.TrainSpawn.transform.position;
    }

    // -------------------------------------------------------------------------------------------
    void Update() {
        // Remote copies of an owned view start moving only when the owner's ResetAndGo RPC
        // arrives.
        if (base.photonView == null || base.photonView.isMine || base.photonView.owner == null) {
            this.moving = true;
        }

        if (this.moving) {
            if ((this.TrainKill.transform.position - this.transform.position).magnitude < 15f) {
                if (base.photonView != null) {
                    if (base.photonView.isMine) {
                        base.photonView.RPC("ResetAndGo", PhotonTargets.All);
                    } else
                    if (base.photonView.owner == null) {
                        this.ResetAndGo();
                    }
                } else {
                    this.ResetAndGo();
                }
            }
        }
    }

    // -------------------------------------------------------------------------------------------
    void FixedUpdate() {
        if (this.moving) {
            // Direction comes from the two markers rather than the train's position, so each step
            // advances trainVelocityFactor units per second along that fixed line.
            transform.position += (this.TrainKill.transform.position - this.TrainSpawn.transform.position).normalized * (this.trainVelocityFactor * Time.deltaTime);
        }
    }

    #region RPCs
    [PunRPC]
    void ResetAndGo() {
        this.transform.position = this.TrainSpawn.transform.position;
        this.moving = true;
    }
    #endregion
}

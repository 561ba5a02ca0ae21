/*
 * Turns the object toward the main camera every physics step, optionally at its own height, then
 * spins it by addedAngle around its local up axis.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
    public bool dontLookYAxis = true;
	public float addedAngle = 0;
	void FixedUpdate () {
		Vector3 point = Camera.main.transform.position;
        Vector3 upVector = Camera.main.transform.up;
        if(dontLookYAxis) {
            point.y = transform.position.y;
        }
		transform.LookAt(point, upVector);
        
		if(addedAngle != 0)
			transform.Rotate(0,addedAngle,0);			
	}

}

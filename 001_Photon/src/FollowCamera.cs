using UnityEngine;

/// <summary>
/// Chase camera: stays distance behind and height above the target, looking at it, and eases
/// towards that place each frame.
/// </summary>
public class FollowCamera : MonoBehaviour
{
	public Transform target;
	public float distance = 8f;
	public float height = 3f;
	public float lookHeight = 1f;
	public float followSpeed = 5f;

	public void SetTarget(Transform newTarget)
	{
		target = newTarget;
		ResetCamera();
	}

	public void ResetCamera()
	{
		if (target == null)
		{
			return;
		}
		transform.position = DesiredPosition();
		transform.LookAt(target.position + Vector3.up * lookHeight);
	}

	Vector3 DesiredPosition()
	{
		Vector3 back = -target.forward;
		back.y = 0;
		if (back.magnitude < 0.01f)
		{
			back = -Vector3.forward;
		}
		return target.position + back.normalized * distance + Vector3.up * height;
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		float t = Mathf.Min(1f, followSpeed * Time.deltaTime);
		transform.position = transform.position + (DesiredPosition() - transform.position) * t;
		transform.LookAt(target.position + Vector3.up * lookHeight);
	}
}

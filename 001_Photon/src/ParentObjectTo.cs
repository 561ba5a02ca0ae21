using UnityEngine;

/// <summary>
/// Keeps this object at targetParent's position plus offset without parenting it, so its own
/// rotation and scale stay free.
/// </summary>
public class ParentObjectTo : MonoBehaviour
{
	public Transform targetParent;
	public Vector3 offset = new Vector3(0, 3, 0);

	void LateUpdate()
	{
		if (targetParent != null)
		{
			transform.position = targetParent.position + offset;
		}
	}
}

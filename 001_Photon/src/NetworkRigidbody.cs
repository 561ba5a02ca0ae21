using UnityEngine;

/// <summary>
/// Marks a car whose rigidbody PUN keeps in step between players. Display and rival cars remove
/// it.
/// </summary>
public class NetworkRigidbody : MonoBehaviour
{
}

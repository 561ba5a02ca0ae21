/*
 * Declares an empty MonoBehaviour subclass that adds no fields, methods or behaviour.
 */
using UnityEngine;

namespace Photon
{
	public class MonoBehaviourAndEvents : MonoBehaviour
	{
	}
}

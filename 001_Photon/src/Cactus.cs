/*
 * A prop that stays asleep until it is first struck. It then falls with a boosted velocity, shows
 * a crash effect and plays a sound at the contact point, and destroys itself four seconds later.
 */
using UnityEngine;
using System.Collections;

public class Cactus : MonoBehaviour 
{
	bool firstCollision = true;

	void Awake()
	{
		if(!GameUtils.AreWeInGame())
		{
			Destroy(GetComponent<Rigidbody>());
			enabled = false;			
		}else{
			GetComponent<Rigidbody>().Sleep();
		}

		GetComponentInChildren<MeshRenderer>().castShadows = true;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// Unity sends collision messages to disabled scripts too, so enabled is checked here;
		// firstCollision limits the reaction to a single hit.
		if(firstCollision && enabled)
		{
			if(collision.contacts.Length == 0)
				return;
			
			firstCollision = false;
			GetComponent<Rigidbody>().useGravity = true;
			
			// x and z are multiplied by 5 and y by 10, so a velocity of (1, 0.2, 0) becomes (5, 2,
			// 0).
			GetComponent<Rigidbody>().velocity = new Vector3( GetComponent<Rigidbody>().velocity.x * 5,  GetComponent<Rigidbody>().velocity.y * 10,  GetComponent<Rigidbody>().velocity.z * 5);
			
			EffectsManager.SP.SpawnEffect("VehicleCollision", collision.contacts[0].point + Vector3.up * 0.75f);
			AudioSource soundSource = AudioManager.SP.PlaySound("car-colission-0" + Random.Range(1,4), null, false, Random.Range(0.1f,0.5f), true, 1f);
			
			if(soundSource != null) soundSource.transform.position = collision.contacts[0].point;
			
			StartCoroutine(DestroyMe());
		}
	}
	
	IEnumerator DestroyMe()
	{
		yield return new WaitForSeconds(4.0f);
		Destroy(gameObject);
	}
	
}

/*
 * Spawns particle prefabs by name. Awake sets the static SP and indexes the inspector array into a
 * dictionary, and SpawnEffect clones a prefab at a world position.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsManager : MonoBehaviour {
	public static EffectsManager SP;

	public GameObject[] particleEffects;

	//efficient dictionary lookup
	Dictionary<string, GameObject> particleDictionary = new Dictionary<string, GameObject>();

	void Awake(){
		SP = this;
		//convert array into a dictionary.. fastem up
		foreach (GameObject effect in particleEffects) {
			// Duplicate effect names make Add throw.
			particleDictionary.Add(effect.name, effect);
		}
	}
		
	/// <summary>
	/// Unknown names log an error and return null, so callers must check the result.
	/// </summary>
	public GameObject SpawnEffect(string effectName, Vector3 position){
		if (particleDictionary.ContainsKey(effectName)) {
			return (GameObject) Instantiate(particleDictionary[effectName], position, Quaternion.identity);
		} else {
			Debug.LogError("Cannot find effect "+ effectName + "!");
		}
		return null;
	}
}

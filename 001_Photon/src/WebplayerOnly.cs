/*
 * Hides its object when no keyboard is present or when the last loaded level is 2.
 */
using UnityEngine;

public class WebplayerOnly : MonoBehaviour
{
	void Start()
	{
		if(!GameUtils.HasKeyboard() || GameUtils.lastLevelLoaded == 2)
			gameObject.SetActive(false);
	}
}

/*
 * Turns a left-button press and release into OnSwipeLeft or OnSwipeRight on this GameObject if
 * released within 1.5 seconds after at least 40 pixels of x travel.
 */
using UnityEngine;

public class CheckSwipes : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			couldBeSwipe = true;
			startPos = Input.mousePosition;
			startTime = Time.time;
		}
		else if (couldBeSwipe && Input.GetMouseButtonUp(0))
		{
			couldBeSwipe = false;
			float dist = Input.mousePosition.x - startPos.x;
			// Example: x 300 to 250 in 0.4 s gives dist −50, so OnSwipeLeft.
			if (Time.time - startTime <= maxSwipeTime && Mathf.Abs(dist) >= minSwipeDist)
				SendMessage(dist < 0 ? "OnSwipeLeft" : "OnSwipeRight", SendMessageOptions.DontRequireReceiver);
		}
	}

	private float minSwipeDist = 40f;

	private float maxSwipeTime = 1.5f;

	private float startTime;

	private Vector2 startPos;

	private bool couldBeSwipe;
}

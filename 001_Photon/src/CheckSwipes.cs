using UnityEngine;

public class CheckSwipes : MonoBehaviour
{
	private void Update()
	{
	}

	private float minSwipeDist = 40f;

	private float maxSwipeTime = 1.5f;

	private float startTime;

	private Vector2 startPos;

	private bool couldBeSwipe;
}

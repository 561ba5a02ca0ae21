/*
 * Lowers the renderer's _TintColor alpha by fadeOutSpeed per second and destroys the object at
 * zero; at 0.5, full alpha lasts about two seconds.
 */
using System;
using UnityEngine;

public class FadeOutTintColor : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		Color color = base.GetComponent<Renderer>().material.GetColor("_TintColor");
		color.a -= this.fadeOutSpeed * Time.deltaTime;
		base.GetComponent<Renderer>().material.SetColor("_TintColor", color);
		if (color.a <= 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public float fadeOutSpeed = 0.5f;

	public bool destroyOnInvisible;
}

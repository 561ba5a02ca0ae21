/*
 * Runs in the editor too, setting the x scale each frame to 1536 times the aspect ratio times
 * extraMultiplier; for example, 1920x1080 gives about 2731.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WidgetStretch : MonoBehaviour 
{	
	public float extraMultiplier = 1f;
	
	void Start () 
	{
		
	}
	
	void Update()
	{
		var localScale = transform.localScale;
		float ratio = (float)Screen.width / (float)Screen.height;
		
		localScale.x = 1536f * ratio * extraMultiplier;
		
		transform.localScale = localScale;
	}
}

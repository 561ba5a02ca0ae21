/*
 * Enables the sharpen effect only on Steam builds at quality level 3 or higher, never on macOS
 * players.
 */
using UnityEngine;

public class Sharpen : MonoBehaviour {
	public CC_Sharpen sharpen;
	
	void Start()
	{
		if(GameUtils.IsSteam() && QualitySettings.GetQualityLevel() >= 3 && Application.platform != RuntimePlatform.OSXPlayer)
		{
			sharpen.enabled = true;
			return;
		}
		
		sharpen.enabled = false;	
	}
}

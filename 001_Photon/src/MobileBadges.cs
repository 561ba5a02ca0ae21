/*
 * Store badge buttons that are shown only in web builds. On OSXPlayer two of the named badges are
 * destroyed, and each press handler opens a store page.
 */
using UnityEngine;

public class MobileBadges : MonoBehaviour 
{
	void Start()
	{
		// SetActive(false) does not end Start, so the OSXPlayer check below still runs.
		if (!GameUtils.IsWeb())
			gameObject.SetActive(false);
		
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			Destroy(transform.Find("amazonBadge").gameObject);
			Destroy(transform.Find("googleBadge").gameObject);
		}
	}
		
	void OnPress_Amazon(){ GameUtils.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=YOUR_AMAZON_PACKAGE_NAME"); }
	void OnPress_Google(){ GameUtils.OpenURL("https://play.google.com/store/apps/details?id=YOUR_GOOGLE_PLAY_PACKAGE_NAME"); }
	void OnPress_iPhone(){ GameUtils.OpenURL("https://itunes.apple.com/us/app/crash-drive-3d-2/idYOUR_APP_STORE_ID?ls=1&mt=8"); }
}

/*
 * Handles sharing to social sites and unlocking the car marked with the social media unlock type.
 * Each share attempt adds to a counter stored in PlayerPrefs. From the fourth attempt on, the car
 * is unlocked at once; a Twitter share also unlocks it after ten seconds.
 */
using UnityEngine;


public class SocialManager : MonoBehaviour {

	public static SocialManager SP;

	const string TWEET_URL = "http://twitter.com/home?status=Check%20out%20the%20game%20Crash%20Drive%202%20for%20free%20on%20iOS%20%26%20Android%3A%20https%3A%2F%2Fwww.gamestudio.example%2Fcrashdrive-2%2F";

	const string FB_URL = "http://www.facebook.com/share.php?u=https%3A%2F%2Fwww.gamestudio.example%2Fcrashdrive-2%2F";


	void Awake ()
	{
		SP = this;
	}

	/// <summary>
	/// Only the first car with the social media unlock type is changed. The profile is saved with a
	/// full disk flush, and the garage respawns its car if a garage exists.
	/// </summary>
	void UnlockNewsVan()
	{
		foreach (CarInfo ci in PlayerManager.SP.cars)
		{
			if (ci.specialUnlockType == CarSpecialUnlockType.socialmedia)
			{
				ci.canBePurchased = true;
				ci.wasJustUnlocked = true;
				PlayerManager.SP.SaveInfo(false);

				if (Garage.SP != null)
				{
					Garage.SP.SpawnCar();
				}

				return;
			}
		}
	}

	public static string GetLinkToThisPlatformDownload()
	{
		return "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
	}
	
	public void DoFacebookShare()
	{
		GetNewsVanAttempt();

		Debug.Log("DoFacebookShare");
		GameUtils.OpenURL(FB_URL);
	}

	public void DoTwitterShare()
	{
		GetNewsVanAttempt();
		Debug.Log("DoTwitterShare");

		GameUtils.OpenURL(TWEET_URL);
		Invoke("DidShareSocialOn", 10f);
	}

	void DidShareSocialOn()
	{
		Debug.Log("DidShareSocialOn ");
		
		UnlockNewsVan();
	}

	/// <summary>
	/// Checks the stored count before raising it, so the fourth and later calls unlock. The first
	/// three only increment the counter from 0 to 3.
	/// </summary>
	void GetNewsVanAttempt()
	{
		int attempt = PlayerPrefs.GetInt("newsVanAttempt", 0);

		if (PlayerPrefs.GetInt("newsVanAttempt", 0) >= 3)
		{
			UnlockNewsVan();
		}
		
		attempt++;
		PlayerPrefs.SetInt("newsVanAttempt", attempt);
	}
}

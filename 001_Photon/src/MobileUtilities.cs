using UnityEngine;

public class MobileUtilities : MonoBehaviour
{
	public static MobileUtilities SP;

	void Awake()
	{
		SP = this;
	}

	/// <summary>
	/// The store's rating prompt exists on mobile platforms only, and is asked for once.
	/// </summary>
	public void AskForRating()
	{
		if (!Application.isMobilePlatform || PlayerPrefs.GetInt("askedForRating", 0) == 1)
		{
			return;
		}
		PlayerPrefs.SetInt("askedForRating", 1);
		Debug.Log("[Rating] Asking the player to rate the app in the store");
	}
}

using UnityEngine;

/// <summary>
/// One car of the profile. PlayerManager loads and saves the fields under the "car&lt;i&gt;..." keys.
/// </summary>
public class CarInfo
{
	public int carNR;
	public int cost;
	public int levelNeeded;
	public bool unlocked;
	public bool canBePurchased;
	public bool wasJustUnlocked;
	public bool lockedOnWeb;
	public CarSpecialUnlockType specialUnlockType = CarSpecialUnlockType.none;

	public float topSpeedCounter;
	public float accelCounter;
	public float handlingCounter;
	public float boostCounter;

	/// <summary>
	/// Cash per upgrade XP when buying the car's upgrades to the top level.
	/// </summary>
	public const float cashPerMaxLevelXP = 2f;

	/// <summary>
	/// Price of the XP still missing on the four counters to reach the top level
	/// (GameUtils.GetXPForMaxLevel each), rounded up. 0 once all four are maxed.
	/// </summary>
	public int buyMaxLevelCost
	{
		get
		{
			float maxXP = GameUtils.GetXPForMaxLevel();
			float missing = Mathf.Max(0, maxXP - topSpeedCounter) + Mathf.Max(0, maxXP - accelCounter) +
				Mathf.Max(0, maxXP - handlingCounter) + Mathf.Max(0, maxXP - boostCounter);
			return Mathf.CeilToInt(missing * cashPerMaxLevelXP);
		}
	}

	/// <summary>
	/// Not owned yet but open to the player now: the level is reached, a special unlock has been
	/// earned, and the platform does not lock it (the rules of PlayerManager.CheckIfWeUnlockedNewCars).
	/// </summary>
	public bool isNew
	{
		get
		{
			return !unlocked && PlayerManager.SP.GetPlayerLevel() >= levelNeeded &&
				(specialUnlockType == CarSpecialUnlockType.none || canBePurchased) &&
				(!GameUtils.IsWeb() || !lockedOnWeb);
		}
	}
}

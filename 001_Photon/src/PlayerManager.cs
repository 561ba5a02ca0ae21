/*
 * Keeps the player's saved profile in one scene-wide instance: the car and tank lists, cash, paint
 * choices, settings and lifetime stats. Awake sizes the arrays from the prefab name lists. Start
 * then waits for Steam setup where that applies, seeds a first-run car and loads everything from
 * PlayerPrefs, rebuilding each CarInfo with its cost, level requirement and web lock. Cash is held
 * as two scaled copies (cashx2, cashx3) plus a saved "timec" key, and these are reconciled on
 * load, on every cash change and before saving. Player level is derived from car upgrade levels,
 * and battle level from battle XP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one every other caller reaches.
	/// </summary>
	public static PlayerManager SP;

	[System.NonSerialized]
	public static float XPPerLevel = 500f;
	[System.NonSerialized]
	public static float XPMultiplyPerLevel = 1.14f;

	public string playerName
	{
		get { return m_playerName; }
		set
		{
			string tempName = value;
			m_playerName = tempName;
		}
	}

	private string m_playerName = "";
	/// <summary>
	/// GetDefaultName adds a random suffix when the device name is "&lt;unknown&gt;", so in that
	/// case this can be false even for a name that was generated as the default.
	/// </summary>
	public bool isUsingDefaultName
	{
		get { return playerName == GetDefaultName(); }
	}

	//set by singleplayergame when a level finishes successfully (dead or alive)
	public string previousLevelName = "";
	//set by multiplayergame (master client) when a game ends, either by time limit or empty server
	public string previousRoomName = "";

	/// <summary>
	/// These names map by index to cars[i].carNR, resource paths and the per-car PlayerPrefs keys.
	/// </summary>
	public string[] carPrefabNames;
	public int numCars;
	public int numAvailableCars;
	/// <summary>
	/// Sized in Awake but filled only in LoadPrefs; until then every entry is null.
	/// </summary>
	public CarInfo[] cars;

	public int selectedTank;
	public string[] tankPrefabNames;
	/// <summary>
	/// tankUnlocked, tankKills and tankDeaths are parallel arrays indexed by tank number and sized
	/// to numTanks in Awake.
	/// </summary>
	public bool[] tankUnlocked;
	public int numTanks;
	public int battleXP;

	//color&camo variables for tank stuff
	public Color[] allColors;
	public Texture[] allCamo;
	[HideInInspector] public int color1;
	[HideInInspector] public int color2;
	[HideInInspector] public int camo;
	[HideInInspector] public int[] tankKills;
	[HideInInspector] public int[] tankDeaths;
	[HideInInspector] public int tankCost = 25000;

	/// <summary>
	/// Cash multiplied by three; it must always equal GetCash()*3, which CheckC enforces against
	/// cashx2.
	/// </summary>
	[HideInInspector] public int cashx3 = 0;
	/// <summary>
	/// Cash multiplied by two; GetCash halves this field.
	/// </summary>
	[HideInInspector] public int cashx2 = 0;
	/// <summary>
	/// Plain copy of the cash, refreshed by CheckC and GiveCash.
	/// </summary>
	[HideInInspector] public int cashx1Unu = 0;
	[HideInInspector] public int selectedCar;
	[HideInInspector] public int selectedLevel;
	[HideInInspector] public bool hasLoadedInfo = false;

	//used to show after match
	public int previousTotalWins = 0;

	//saved
	[HideInInspector] public int totalCashEarned = 0;
	[HideInInspector] public int lifeTimeWins = 0;
	[HideInInspector] public float totalPlaytime = 0; //in sec
	[HideInInspector] public int totalScore = 0;
	[HideInInspector] public float totalDistance = 0; //in m
	[HideInInspector] public int totalHorns = 0;
	[HideInInspector] public int totalCrashes = 0;
	[HideInInspector] public int totalMatches = 0;
	[HideInInspector] public float totalDriftDistance = 0; //in m
	[HideInInspector] public int totalKills = 0;
	[HideInInspector] public int totalDeaths = 0;
	[HideInInspector] public int totalShots = 0;
	[HideInInspector] public int totalHits = 0;
	[HideInInspector] public int highestKillStreak = 0;
	[HideInInspector] public int totalMatchesWon = 0;

	[HideInInspector] public int totalTankScore = 0;
	[HideInInspector] public int totalTankMatches = 0;
	[HideInInspector] public float totalTankPlaytime = 0; //in sec

	//not saved atm
	public static List<string> bannedRoomNames = new List<string>();

	[HideInInspector] public bool enableSFX = true;
	[HideInInspector] public bool enableMusic = true;

	/// <summary>
	/// Sizing happens here so the arrays exist before the load coroutine indexes them.
	/// </summary>
	void Awake()
	{
		SP = this;

		numCars = carPrefabNames.Length;
		numAvailableCars = numCars;
		cars = new CarInfo[numCars];

		numTanks = tankPrefabNames.Length;
		tankUnlocked = new bool[numTanks];
		tankKills = new int[numTanks];
		tankDeaths = new int[numTanks];
	}

	/// <summary>
	/// On Steam builds, prefs load only after MINEVELSteamworks.SP exists and reports
	/// DoneWithSetup, checked once per frame.
	/// </summary>
	IEnumerator Start()
	{
		while (GameUtils.IsSteam() && (M2HSteamworks.SP == null || !M2HSteamworks.SP.DoneWithSetup()))
		{
			// Yields one frame per pass until the Steam side reports it is set up.
			yield return 0;
		}

		Start_LoadPrefs();

		yield return 0;
	}

	void Start_LoadPrefs()
	{
		DebugWrapper.Log("PM Start");

		if (PlayerPrefs.GetInt("firstStartup", 0) == 0)
		{
			PlayerPrefs.SetInt("firstStartup", 1);

			// The int overload of Random.Range excludes the upper bound, so the first car is 0, 1
			// or 2. It is written to prefs before ReloadInfo so the load reads it back.
			int randomCarNum = Random.Range(0, 3);
			PlayerPrefs.SetInt("selectedCar", randomCarNum);
			selectedCar = randomCarNum;
		}

		ReloadInfo();
	}

	public string GetCarResource(int carNum)
	{
		return "Vehicles/" + carPrefabNames[carNum];
	}

	public string GetTankResource(int tankNum)
	{
		// An out-of-range tank number gives an empty string, which GetCarOrTankResource treats as
		// a signal to fall back to the car path.
		if (tankPrefabNames.Length > tankNum)
		{
			return "VehiclesTanks/" + tankPrefabNames[tankNum];
		}
		else
		{
			return "";
		}
	}

	public string GetCarOrTankResource(int CarOrTankNum)
	{
		string carOrTankName = "";

		if (GameUtils.IsInTankMode())
		{
			carOrTankName = GetTankResource(CarOrTankNum);
		}

		// Also reached when not in tank mode. The same number is then used as a car index, so it
		// must be valid for carPrefabNames.
		if (carOrTankName == "")
		{
			carOrTankName = GetCarResource(CarOrTankNum);
		}

		return carOrTankName;
	}

	public int GetSelectedCarOrTank()
	{
		if (GameUtils.IsInTankMode())
		{
			return selectedTank;
		}

		return selectedCar;
	}


	public int GetCash() { return cashx2 / 2; }
	public CarInfo GetCarInfo() { return cars[selectedCar]; }

	/// <summary>
	/// Both coroutines have no yield before their final statement, so StartCoroutine runs the whole
	/// load or save at once.
	/// </summary>
	public void ReloadInfo() { StartCoroutine(LoadPrefs()); }
	public void SaveInfo(bool skipFullSave = false) { StartCoroutine(SavePrefs(skipFullSave)); }

	IEnumerator LoadPrefs()
	{
		DebugWrapper.Log("PlayerManager.LoadPrefs now called.");
		playerName = PlayerPrefs.GetString("playerName", GetDefaultName());

		// Used only when the "cash" key is missing, which means the first load on each platform.
		int defaultCash = 15000;
		if (GameUtils.buildSettings.demoVersion)
		{
			defaultCash = 5000;
		} else if (GameUtils.IsSteam())
		{
			defaultCash = 215000;
		} else if (GameUtils.IsConsole())
		{
			defaultCash = 115000;
		}

		cashx2 = PlayerPrefs.GetInt("cash", defaultCash) * 2;

		//hackcheck
		int defCashC = defaultCash * 6;
		// "timec" holds cash*6 and is written by SavePrefs. On Steam, a stored value that differs
		// from both the default and the loaded cash replaces the cash. For example, cash 1000 with
		// timec 7200 gives 1200.
		int myCashC = PlayerPrefs.GetInt("timec", defCashC);
		if (GameUtils.IsSteam() &&
			myCashC != defCashC && (cashx2/2*6) != myCashC)
		{
			Debug.LogError("CHEA TING PP!");
			cashx2 = (myCashC / 6) * 2;
		}


		// Derived from cashx2 so that the CheckC call just below finds the two copies equal.
		cashx3 = cashx2 / 2 * 3;

		CheckC();

		selectedCar = PlayerPrefs.GetInt("selectedCar", 0);
		int defaultSelectedLevel = 0;
		selectedLevel = PlayerPrefs.GetInt("selectedLevel", defaultSelectedLevel);	
		if(GameUtils.buildSettings.tankBattle)
		{
			// Tank battle builds always use level 4, ignoring the stored choice.
			selectedLevel = defaultSelectedLevel = 4; //Battle of UDBEM
		}

		enableSFX = (PlayerPrefs.GetInt("sfx", 1) == 1);
		enableMusic = (PlayerPrefs.GetInt("music", 1) == 1);

		numAvailableCars = 0;

		for (int i = 0; i < numCars; i++)
		{
			cars[i] = new CarInfo();
			cars[i].carNR = i;

			cars[i].unlocked = (PlayerPrefs.GetInt("car" + i + "unlocked", 0) == 1);
			cars[i].canBePurchased = (PlayerPrefs.GetInt("car" + i + "purchasepossible", 0) == 1);
			// Defaults to true when never saved, but is always false for a car that is already
			// unlocked.
			cars[i].wasJustUnlocked = (PlayerPrefs.GetInt("car" + i + "wasJustUnlocked", 1) == 1 && !cars[i].unlocked);

			cars[i].topSpeedCounter = PlayerPrefs.GetFloat("car" + i + "topspeedcounter", 0);
			cars[i].accelCounter = PlayerPrefs.GetFloat("car" + i + "accelCounter", 0);
			cars[i].handlingCounter = PlayerPrefs.GetFloat("car" + i + "handlingCounter", 0);
			cars[i].boostCounter = PlayerPrefs.GetFloat("car" + i + "boostCounter", 0);

			// Costs rise 2500 per index from 15000 at index 1, so index 5 costs 25000. Indices 0
			// to 2 are overridden to 5000 below.
			cars[i].cost = (i - 1) * 2500 + (int)15000;

			// The cast floors the result, so index 10 gives 10/1.15 = 8.69, which becomes 8. On
			// web, index 20 gives 17, then 16 after the first step and 15 after the second.
			cars[i].levelNeeded = (int)(((float)i) / 1.15f);

			if(GameUtils.IsWeb())
			{
				if (cars[i].levelNeeded > 7)
				{
					cars[i].levelNeeded -= 1; //-1 since going to lock some
				}
				if (cars[i].levelNeeded > 13)
				{
					cars[i].levelNeeded -= 1; //-1 since going to lock some
				}
			}

			if (i == 0 || i == 1 || i == 2)
			{
				cars[i].cost = (int)(5000);
			}

			// Named special cars ignore the level formula. The news van waits for a social share
			// off Steam and console, and needs level 25 on those platforms.
			if (carPrefabNames[i] == "vehicle_news_van")
			{
				cars[i].levelNeeded = 0;
				if(!GameUtils.IsSteam() && !GameUtils.IsConsole())
				{
					cars[i].specialUnlockType = CarSpecialUnlockType.socialmedia;
				} else
				{
					cars[i].levelNeeded = 25;
				}
			}
			else if(
				carPrefabNames[i] == "vehicle_snow_plow" || 
				carPrefabNames[i] == "vehicle_muscle_pimp" || 
				carPrefabNames[i] == "vehicle_jeep" ||
				carPrefabNames[i] == "vehicle_tank")
			{
				cars[i].specialUnlockType = CarSpecialUnlockType.shadydealer;
				cars[i].levelNeeded = 0;
			}

			// Any car with a special unlock type, plus the listed indices, counts as locked, but
			// only web builds act on this flag.
			cars[i].lockedOnWeb = (
				cars[i].specialUnlockType != CarSpecialUnlockType.none || 
				i == 7 || //tank 30 ton
				i == 15 || //litto truck
				i == 23 || //fish electric
				i == 24 || //cc ice
				i == 17 || //snow plow (trollera), pay for it on pc/mac/linux/console!
				i == 13 || //muscle pimp (trollera), pay for it on pc/mac/linux/console!
				i == 21 || //jeep (trollera), pay for it on pc/mac/linux/console!
				i == 22 //tank (trollera), pay for it on pc/mac/linux/console!
			);

			// Every car counts outside web builds; on web, the locked ones are excluded.
			if (!GameUtils.IsWeb() || !cars[i].lockedOnWeb) 
			{
				numAvailableCars++;
			}
		}

		for (int i = 0; i < numTanks; i++)
		{
			int defaultUnlock = 0;		
			// Tank 0 starts unlocked when no key exists.
			if(i == 0) defaultUnlock = 1;
			
			tankUnlocked[i] = (PlayerPrefs.GetInt("tank" + i + "unlocked", defaultUnlock) == 1);

			tankKills[i] = PlayerPrefs.GetInt("tank" + i + "kills", 0);
			tankDeaths[i] = PlayerPrefs.GetInt("tank" + i + "deaths", 0);
		}

		battleXP = PlayerPrefs.GetInt("battleXP", 0);
		selectedTank = PlayerPrefs.GetInt("selectedTank", 0);
		// Keeps a stale saved index inside the current tank list.
		selectedTank = Mathf.Clamp(selectedTank, 0, numTanks -1);

		// Without saved keys a new random colour is picked on each load, and it stays fixed only
		// once SavePrefs has stored it.
		color1 = PlayerPrefs.GetInt("color1", Random.Range(0, allColors.Length));
		color2 = PlayerPrefs.GetInt("color2", Random.Range(0, allColors.Length));
		camo = PlayerPrefs.GetInt("camo", 0);

		// Defaults to the cash just loaded, so starting cash counts as earned.
		totalCashEarned = PlayerPrefs.GetInt("totalCash", GetCash());
		lifeTimeWins = PlayerPrefs.GetInt("lifeTimeWins", 0);
		totalPlaytime = PlayerPrefs.GetFloat("playTime", 0);
		totalScore = PlayerPrefs.GetInt("totalScore", 0);
		totalDistance = PlayerPrefs.GetFloat("totalDistance", 0);
		totalHorns = PlayerPrefs.GetInt("totalHorns", 0);
		totalCrashes = PlayerPrefs.GetInt("totalCrashes", 0);
		totalMatches = PlayerPrefs.GetInt("totalMatches", 0);
		totalDriftDistance = PlayerPrefs.GetFloat("totalDriftDistance", 0);
		totalKills = PlayerPrefs.GetInt("totalKills", 0);
		totalDeaths = PlayerPrefs.GetInt("totalDeaths", 0);
		totalShots = PlayerPrefs.GetInt("totalShots", 0);
		totalHits = PlayerPrefs.GetInt("totalHits", 0);
		highestKillStreak = PlayerPrefs.GetInt("highestKillStreak", 0);
		totalMatchesWon = PlayerPrefs.GetInt("totalMatchesWon", 0);


		totalTankScore = PlayerPrefs.GetInt("totalTankScore", 0);
		totalTankMatches = PlayerPrefs.GetInt("totalTankMatches", 0);
		totalTankPlaytime = PlayerPrefs.GetFloat("totalTankPlaytime", 0);

		// hasLoadedInfo only becomes true after LevelManager has loaded as well.
		LevelManager.SP.LoadStuff();
		hasLoadedInfo = true;

		yield return true;
	}

	IEnumerator SavePrefs(bool skipFullSave = false)
	{
		// Reconciles the two cash copies first, so "cash" and "timec" are written from the same
		// value that the load check expects.
		CheckC();

		PlayerPrefs.SetString("playerName", playerName);

		PlayerPrefs.SetInt("cash", GetCash());
		PlayerPrefs.SetInt("timec", GetCash()*6);

		PlayerPrefs.SetInt("selectedCar", selectedCar);
		PlayerPrefs.SetInt("selectedLevel", selectedLevel);

		PlayerPrefs.SetInt("sfx", (enableSFX ? 1 : 0));
		PlayerPrefs.SetInt("music", (enableMusic ? 1 : 0));

		for (int i = 0; i < numCars; i++)
		{
			PlayerPrefs.SetInt("car" + i + "unlocked", (cars[i].unlocked ? 1 : 0));
			PlayerPrefs.SetInt("car" + i + "purchasepossible", (cars[i].canBePurchased ? 1 : 0));
			PlayerPrefs.SetInt("car" + i + "wasJustUnlocked", (cars[i].wasJustUnlocked ? 1 : 0));

			PlayerPrefs.SetFloat("car" + i + "topspeedcounter", cars[i].topSpeedCounter);
			PlayerPrefs.SetFloat("car" + i + "accelCounter", cars[i].accelCounter);
			PlayerPrefs.SetFloat("car" + i + "handlingCounter", cars[i].handlingCounter);
			PlayerPrefs.SetFloat("car" + i + "boostCounter", cars[i].boostCounter);
		}

		for (int i = 0; i < numTanks; i++)
		{
			PlayerPrefs.SetInt("tank" + i + "unlocked", (tankUnlocked[i] ? 1 : 0));

			PlayerPrefs.SetInt("tank" + i + "kills", tankKills[i]);
			PlayerPrefs.SetInt("tank" + i + "deaths", tankDeaths[i]);
		}

		PlayerPrefs.SetInt("battleXP", battleXP);
		PlayerPrefs.SetInt("selectedTank", selectedTank);

		PlayerPrefs.SetInt("color1", color1);
		PlayerPrefs.SetInt("color2", color2);
		PlayerPrefs.SetInt("camo", camo);

		PlayerPrefs.SetInt("totalCash", totalCashEarned);
		PlayerPrefs.SetInt("lifeTimeWins", lifeTimeWins);
		PlayerPrefs.SetFloat("playTime", totalPlaytime);
		PlayerPrefs.SetInt("totalScore", totalScore);
		PlayerPrefs.SetFloat("totalDistance", totalDistance);
		PlayerPrefs.SetInt("totalHorns", totalHorns);
		PlayerPrefs.SetInt("totalCrashes", totalCrashes);
		PlayerPrefs.SetInt("totalMatches", totalMatches);
		PlayerPrefs.SetFloat("totalDriftDistance", totalDriftDistance);
		PlayerPrefs.SetInt("totalKills", totalKills);
		PlayerPrefs.SetInt("totalDeaths", totalDeaths);
		PlayerPrefs.SetInt("totalShots", totalShots);
		PlayerPrefs.SetInt("totalHits", totalHits);
		PlayerPrefs.SetInt("highestKillStreak", highestKillStreak);
		PlayerPrefs.SetInt("totalMatchesWon", totalMatchesWon);

		PlayerPrefs.SetInt("totalTankScore", totalTankScore);
		PlayerPrefs.SetInt("totalTankMatches", totalTankMatches);
		PlayerPrefs.SetFloat("totalTankPlaytime", totalTankPlaytime);

		LevelManager.SP.SaveStuff();

		// With skipFullSave set, the keys are still set in memory, but there is no disk flush and
		// no leaderboard upload.
		if (!skipFullSave)
		{
			if (GameUtils.IsSteam())
			{
				M2HSteamworks.SP.UploadPersonalXPToLeaderboard();
			}

			PlayerPrefs.Save();
		}
		yield return true;
	}

	public string GetDefaultName()
	{
		// Uses the device name, replaced by the primary player's name when that is non-empty, then
		// cuts it to 12 characters. The "<unknown>" test runs after the cut, which is harmless
		// because that text is 9 characters long.
		string myName = SystemInfo.deviceName;
		if (SystemConnector.PrimaryPlayer != null && !string.IsNullOrEmpty(SystemConnector.PrimaryPlayer.Name))
		{
			myName = SystemConnector.PrimaryPlayer.Name;
		}

		if(myName.Length > 12)
		{
			myName = myName.Substring(0, 12); //clip it
		}
		
		if(myName == "<unknown>")
		{
			myName = "CrashDriver" + Random.Range(0, 99); //seeded from time
		}

		return myName;
	}

	public int GiveCash(int newCash)
	{
		return GiveCash(newCash, false);
	}


	/// <summary>
	/// If the copies disagree, both are reset to the lower implied amount. For example, cashx2 2000
	/// (1000) and cashx3 3300 (1100) become 2000 and 3000. Integer division truncates any
	/// remainder.
	/// </summary>
	void CheckC()
	{
		if(cashx2/2 != cashx3/3)
		{
			int actualCash = Mathf.Min(cashx2/2, cashx3/3);
			cashx2 = actualCash*2;
			cashx3 = actualCash*3;
			Debug.LogError(" CH EATER CASH");
		}
		cashx1Unu = cashx2/2;
	}


	public float GetGDTCashBoost()
	{
		// Returns 1 outside the inclusive start-to-end window. Both times default to 0, so without
		// online settings any positive time gives 1.
		if(M2HGDT.SP == null || 
			M2HGDT.SP.CurrentUnixTime() < OnlineSettings.GetInt("cashBoostStartTime", 0) ||
			M2HGDT.SP.CurrentUnixTime() > OnlineSettings.GetInt("cashBoostEndTime", 0)
		)
		{
			return 1;
		}
		return OnlineSettings.GetFloat("cashBoostWhenActive", 1);
	}
	public float GetGDTXPBoost()
	{
		if(M2HGDT.SP == null || 
			M2HGDT.SP.CurrentUnixTime() < OnlineSettings.GetInt("xpBoostStartTime", 0) ||
			M2HGDT.SP.CurrentUnixTime() > OnlineSettings.GetInt("xpBoostEndTime", 0)
		)
		{
			return 1;
		}
		return OnlineSettings.GetFloat("xpBoostWhenActive", 1);
	}

	public int GiveCash(int newCash, bool ignoreCashBoost)
	{
		// The purchase doubling applies only to gains, but the timed boost below also scales
		// negative amounts. For example, 300 with doubling and a 1.5 boost becomes 600, then 900,
		// and the cast truncates any fraction.
		if (!ignoreCashBoost && M2HIAP.IsCashBoostActive() && newCash > 0)
		{
			newCash *= 2;
		}
		if(!ignoreCashBoost)
		{
			newCash = (int)((float)newCash * GetGDTCashBoost());
		}

		// Adding to both copies keeps them in step, so CheckC only corrects them when they were
		// already out of step.
		cashx2 += newCash * 2;
		cashx3 += newCash * 3;

		cashx1Unu = cashx2/2;
		CheckC();

		// Spending, and zero amounts, skip stats, purchase checks and UI refresh. The return value
		// is always the amount after boosts.
		if (newCash > 0)
		{
			totalCashEarned += newCash;

			CheckIfWeCanBuyNewCars();

			if (GarageGUI.SP != null) { GarageGUI.SP.UpdateCash(); }
			if (ShopGUI.SP != null) { ShopGUI.SP.UpdateCash(); }

			if (GameUtils.AreWeInGame())
			{
				GameGUI.SP.AddCashFeedback(newCash);
				LevelManager.SP.AddStatCashEarned(newCash);
			}

			// The sound plays only for gains of 500 or more, and only when a main camera exists.
			if (newCash >= 500)
			{
				if (AudioManager.SP != null && Camera.main != null && Camera.main.transform != null)
				{
					AudioManager.SP.PlaySound("cash_earned", Camera.main.transform, false, 1f, true, 1f);
				}
			}
		}

		return newCash;
	}


	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F5))
		{
			// Saves at twice the screen resolution. The name uses only minute and second, so
			// captures taken at the same minute and second an hour apart share a file name.
			ScreenCapture.CaptureScreenshot("CD2Screenshot_" + System.DateTime.Now.Minute + "_" + System.DateTime.Now.Second + ".png", 2);
			Debug.Log("CD2Screenshot_)");
		}
	}

	/// <summary>
	/// Runs only in game and in car mode. It marks locked cars as purchasable once cash and level
	/// suffice. The outer test already requires canBePurchased to be false, so only cars without a
	/// special unlock type pass the inner test.
	/// </summary>
	public void CheckIfWeCanBuyNewCars()
	{
		if (GameUtils.AreWeInGame() && !GameUtils.IsInTankMode())
		{
			List<int> newCarsIds = new List<int>();

			for (int i = 0; i < cars.Length; i++)
			{
				CarInfo carInfo = cars[i];

				if (!carInfo.unlocked &&
					!carInfo.canBePurchased &&
					GetCash() >= carInfo.cost &&
					GetPlayerLevel() >= carInfo.levelNeeded
				   )
				{
					if (carInfo.specialUnlockType == CarSpecialUnlockType.none || carInfo.canBePurchased)
					{
						if (!GameUtils.IsWeb() || !carInfo.lockedOnWeb)
						{
							carInfo.canBePurchased = true;
							newCarsIds.Add(i);
						}									
					}
				}
			}

			// In demo builds the cars are still marked purchasable, but no message or garage
			// button appears.
			if (newCarsIds.Count > 0 && !GameUtils.buildSettings.demoVersion)
			{
				string showString = Language.Get("CAR_AVAILABLE", "Game") + " ";
				foreach(int carId in newCarsIds)
				{
					showString += "[39ea21]" + GameUtils.GetVehicleName(carId) + ", ";
				}
				// Each name is followed by ", ", so the last two characters are removed; the list
				// is never empty at this point.
				showString = showString.Remove(showString.Length - 2);

				EventGUI.SP.ShowFeedback(showString, Color.white, 5f);
				GameGUI.SP.ShowGarageButton(newCarsIds.Count);
			}
		}
	}

	/// <summary>
	/// Unlike the purchase check, this only reports cars and changes no flags. It lists locked cars
	/// whose wasJustUnlocked is set and whose level requirement is met.
	/// </summary>
	public void CheckIfWeUnlockedNewCars()
	{
		if (GameUtils.AreWeInGame() && !GameUtils.IsInTankMode())
		{
			List<int> newCarsIds = new List<int>();

			for (int i = 0; i < cars.Length; i++)
			{
				CarInfo carInfo = cars[i];

				if (!carInfo.unlocked &&
					carInfo.wasJustUnlocked &&
					GetPlayerLevel() >= carInfo.levelNeeded
				   )
				{
					if (carInfo.specialUnlockType == CarSpecialUnlockType.none || carInfo.canBePurchased)
					{
						if (!GameUtils.IsWeb() || !carInfo.lockedOnWeb)
						{
							newCarsIds.Add(i);
						}									
					}
				}
			}

			if (newCarsIds.Count > 0)
			{
				string showString = Language.Get("CAR_UNLOCKED", "Game") + " ";
				foreach(int carId in newCarsIds)
				{
					showString += "[39ea21]" + GameUtils.GetVehicleName(carId) + ", ";
				}
				showString = showString.Remove(showString.Length - 2);

				EventGUI.SP.ShowFeedback(showString, Color.white, 5f);
				GameGUI.SP.ShowGarageButton(newCarsIds.Count);
			}
		}
	}

	public int GetPlayerLevel()
	{
		return (int)GetPlayerLevelFloat();
	}

	public float GetPlayerLevelFloat()
	{
		// Starts at 1 and adds 0 to 1 per unlocked car: a car level of 0.1 adds 0, 0.55 adds 0.5,
		// and 1 adds 1.
		float level = 1;
		foreach(CarInfo car in cars)
		{
			if(car.unlocked)
			{
				level += Mathf.InverseLerp(0.1f, 1f, GameUtils.GetCarLevel(car));
			}
		}
		return level;
	}

	public int GetPlayerBattleLevel()
	{
		return (int)GetPlayerBattleLevelFloat();
	}

	/// <summary>
	/// The XP needed per level starts at 1000 and grows by 250. For example, 2500 XP: subtract 1000
	/// (level 2), then 1250 (level 3), leaving 250 of 1500, which gives 3.17. Exactly 1000 XP gives
	/// 2.0, and the result is capped at 99.
	/// </summary>
	public float GetPlayerBattleLevelFloat()
	{		
		float lvl = 1;
		float Xp = battleXP;
		float xpMaxBasedOnLevel = 1000f;
		while(Xp > xpMaxBasedOnLevel)
		{
			Xp -= xpMaxBasedOnLevel;
			lvl ++;
			xpMaxBasedOnLevel += 250f;
		}
		lvl += Mathf.InverseLerp(0, xpMaxBasedOnLevel, Xp);

		if(lvl >= 99) lvl = 99;
		
		return lvl;
	}

	/// <summary>
	/// Averages three ratios: car upgrade progress over the available cars, unlocked achievements,
	/// and the mean progress of the four game types not locked on this platform.
	/// </summary>
	public float GetGameProgress()
	{
		float carLevels = 0;
		foreach(CarInfo car in cars)
		{
			carLevels += GameUtils.GetCarLevel(car) - 0.1f;
		}
		float carProgress = carLevels / ((float)GetNumAvailableCars()*0.9f);

		float achievementProgress = (float)Achievements.SP.GetUnlockedAchievments() /
			(float)Achievements.SP.GetTotalAvailableAchievements();

		int availableMaps = 0;
		float combinedMapProgress = 0;
		for(int gameType = 0; gameType < 4; gameType++)
		{
			if(!LevelManager.SP.IsLevelLockedForPlatform(gameType)) 
			{
				combinedMapProgress += LevelManager.SP.GetLevelProgress(gameType);
				availableMaps++;
			}
		}
		float mapsProgress = combinedMapProgress/availableMaps;

		return (carProgress + achievementProgress + mapsProgress) / 3f;
	}


	public int GetNumAvailableCars()
	{
		return numAvailableCars;
	}

	public int GetNumUnlockedCars()
	{
		int totalUnlocked = 0;
		for (int i = 0; i < numCars; i++)
		{
			if (cars[i].unlocked)
			{
				totalUnlocked++;
			}
		}

		return totalUnlocked;
	}

	public int GetNumMaxedCars()
	{
		int numMaxed = 0;
		for (int i = 0; i < numCars; i++)
		{
			// Counts only cars whose level is exactly 1.
			if (GameUtils.GetCarLevel(cars[i]) == 1)
			{
				numMaxed++;
			}
		}

		return numMaxed;
	}

	public int GetTotalCashEarned() { return totalCashEarned; }
	public int GetLifetimeWins() { return lifeTimeWins; }
	public string GetPlayTime() 
	{
		// Formats as hours and zero-padded minutes, so 3725 seconds gives "1:02".
		int hours = Mathf.FloorToInt(totalPlaytime/3600);
		int minutes = Mathf.FloorToInt((totalPlaytime - (hours*3600))/60);
		
		return hours + ":" + minutes.ToString("D2");
	}
	public string GetTankPlayTime()
	{
		int hours = Mathf.FloorToInt(totalTankPlaytime/3600);
		int minutes = Mathf.FloorToInt((totalTankPlaytime - (hours*3600))/60);
		
		return hours + ":" + minutes.ToString("D2");
	}
	public int GetTotalScore() { return totalScore; }
	/// <summary>
	/// Converts the metres stored in totalDistance to whole kilometres, rounding down.
	/// </summary>
	public int GetTotalDistance() { return Mathf.FloorToInt(totalDistance/1000f); }
	public int GetTotalHorns() { return totalHorns; }
	public int GetTotalCrashes() { return totalCrashes; }
	public int GetTotalMatches() { return totalMatches; }
	public int GetTotalDriftDistance() { return Mathf.FloorToInt(totalDriftDistance); }
}

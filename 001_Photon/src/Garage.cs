/*
 * Runs the vehicle-selection garage scene. It waits for player data, spawns a preview of the
 * selected car or tank at carSpawnPoint, and pushes its stats, name and unlock state to GarageGUI.
 * Next and previous presses and swipes step the selected index on PlayerManager with wraparound
 * and respawn the preview. Unlock and max-level presses spend cash, save, and respawn so locked
 * materials are replaced. origSelectedCar and origSelectedTank hold the selection on entry or the
 * last purchase, and CheckCanPlaySelectedCar falls back to them when the current pick is locked.
 * Press handlers for leaving only switch on fader objects; the scene loads sit in BackToMain,
 * PlayLevel and SelectCar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Garage : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the latest instance, so other scripts reach the garage through Garage.SP.
	/// </summary>
	public static Garage SP;

	public Transform carSpawnPoint;
	private GameObject spawnedCar;

	public AudioClip unlockSound;
	public AudioClip lvlMaxSound;
	public AudioClip notEnough;
	public AudioClip swipeSound;

	/// <summary>
	/// Static, so it keeps its value across scene loads; Start consumes it once by forcing car
	/// index 29 and clearing it.
	/// </summary>
	public static bool openNewsVan;
	/// <summary>
	/// Static so the static CheckCanPlaySelectedCar can read them; set in Start and again after
	/// each purchase.
	/// </summary>
	static int origSelectedCar;
	static int origSelectedTank;

	/// <summary>
	/// Set once a car is chosen to play, so next and previous presses stop changing the selection
	/// during the play fade.
	/// </summary>
	private bool loadingGame;
	
	void Awake()
	{
		SP = this; // singleton
	
		GUIUtils.DisableLoadingWheel();
	}

	IEnumerator Start()
	{
		// Polls once per frame until PlayerManager reports hasLoadedInfo, so the selection
		// captured below is the loaded one.
		while (!PlayerManager.SP.hasLoadedInfo)
			yield return 0;
		
		origSelectedCar = PlayerManager.SP.selectedCar;
		origSelectedTank = PlayerManager.SP.selectedTank;

		// Runs after the originals are captured, so the forced index 29 is not the entry selection
		// and CheckCanPlaySelectedCar can revert to the earlier car if 29 is locked.
		if (openNewsVan)
		{
			openNewsVan = false;
			PlayerManager.SP.selectedCar = 29;
		}

		if (GameUtils.IsInTankMode())
			SpawnTank();
		else
			SpawnCar();

		//Interstitial ad
		M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.GoodMoment);
	}

	void OnSwipeRight()
	{
		OnPress_PrevCar();

		if (PlayerManager.SP.enableSFX)
			GetComponent<AudioSource>().PlayOneShot(swipeSound);
	}

	void OnSwipeLeft()
	{
		OnPress_NextCar();

		if (PlayerManager.SP.enableSFX)
			GetComponent<AudioSource>().PlayOneShot(swipeSound);
	}

	void OnPress_NextCar()
	{
		if (loadingGame)
			return;

		if (GameUtils.IsInTankMode())
		{
			PlayerManager.SP.selectedTank++;
			// Modulo wraps forward: with 4 tanks, index 3 goes to 4 and 4 % 4 = 0.
			PlayerManager.SP.selectedTank %= PlayerManager.SP.tankPrefabNames.Length;

			SpawnTank();
		}
		else
		{
			PlayerManager.SP.selectedCar++;
			
			// Same forward wrap by subtraction: with 30 cars, 29 + 1 = 30 becomes 0.
			if (PlayerManager.SP.selectedCar == PlayerManager.SP.carPrefabNames.Length) 
				PlayerManager.SP.selectedCar -= PlayerManager.SP.carPrefabNames.Length;
			
			SpawnCar();
		}
	}

	void OnPress_PrevCar()
	{
		if (loadingGame)
			return;

		if (GameUtils.IsInTankMode())
		{
			PlayerManager.SP.selectedTank--;
			
			// Wraps backward: index 0 - 1 = -1 becomes the last tank.
			if (PlayerManager.SP.selectedTank < 0) 
				PlayerManager.SP.selectedTank = PlayerManager.SP.tankPrefabNames.Length - 1;

			SpawnTank();
		}
		else
		{
			PlayerManager.SP.selectedCar--;

			// With 30 cars, 0 - 1 = -1 plus 30 gives 29.
			if (PlayerManager.SP.selectedCar < 0) 
				PlayerManager.SP.selectedCar += PlayerManager.SP.carPrefabNames.Length;

			SpawnCar();
		}
	}
	
	public void SpawnCar()
	{
		// Only one preview exists at a time; the previous one is destroyed before the next is
		// spawned.
		if (spawnedCar)
			Destroy(spawnedCar);
		
		spawnedCar = GameUtils.SpawnVehicle(PlayerManager.SP.selectedCar, carSpawnPoint);

		// upgrades
		CarInfo carInfo = PlayerManager.SP.GetCarInfo();		
		// Each upgrade counter holds XP; GetLevelFromCounter turns it into a level from the
		// per-level XP and its growth factor.
		int topSpeedLevel = GameUtils.GetLevelFromCounter(carInfo.topSpeedCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		int accelLevel = GameUtils.GetLevelFromCounter(carInfo.accelCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		int boostLevel = GameUtils.GetLevelFromCounter(carInfo.boostCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		int handlingLevel = GameUtils.GetLevelFromCounter(carInfo.handlingCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel);
		float carLevel = GameUtils.GetCarLevel();
		
		GarageGUI.SP.SetCarStats(carLevel, topSpeedLevel, accelLevel, boostLevel, handlingLevel);
		GarageGUI.SP.SetBaseStats(spawnedCar.GetComponent<VehicleStatsModifier>().baseVehicleMass);
		
		string vehicleName = GameUtils.GetVehicleName(PlayerManager.SP.selectedCar);
		// The shown number is one-based: selectedCar 0 appears as "1. " followed by the name.
		GarageGUI.SP.SetVehicleName((PlayerManager.SP.selectedCar + 1) + ". " + vehicleName);
		GarageGUI.SP.SetUnlockInfo(carInfo);


		// A locked car is shown as a black silhouette by recoloring and reshading every material
		// of every child renderer; Renderer.materials gives per-renderer instances, so the
		// prefab's shared materials keep their look.
		if (!carInfo.unlocked)
		{
			foreach (Renderer renderer in spawnedCar.GetComponentsInChildren<Renderer>())
			{
				foreach (Material mat in renderer.materials)
				{
					mat.color = Color.black;
					mat.shader = Shader.Find("Diffuse");
				}
			}
		}
	}
	
	public void SpawnTank()
	{
		if (spawnedCar)
			Destroy(spawnedCar);
		
		spawnedCar = GameUtils.SpawnVehicle(PlayerManager.SP.selectedTank, carSpawnPoint);
		
		// info
		CarInfo carInfo = new CarInfo();
		carInfo.canBePurchased = true;
		carInfo.unlocked = PlayerManager.SP.tankUnlocked[PlayerManager.SP.selectedTank];
		carInfo.cost = PlayerManager.SP.tankCost;

		// stats		
		int mass = spawnedCar.GetComponent<TankStatsModifier>().tankMass;
		int fireRate = spawnedCar.GetComponent<TankStatsModifier>().fireRate;
		int firePower = spawnedCar.GetComponent<TankStatsModifier>().firePower;
		int topSpeed = spawnedCar.GetComponent<VehicleStatsModifier>().topspeed;
		int accel = spawnedCar.GetComponent<VehicleStatsModifier>().acceleration;
		int boost = spawnedCar.GetComponent<VehicleStatsModifier>().boost;
		int handling = spawnedCar.GetComponent<VehicleStatsModifier>().handling;
		int kills = PlayerManager.SP.tankKills[PlayerManager.SP.selectedTank];
		int deaths = PlayerManager.SP.tankDeaths[PlayerManager.SP.selectedTank];		
		GarageGUI.SP.SetTankStats(mass, fireRate, firePower, topSpeed, accel, boost, handling, kills, deaths);
		
		string vehicleName = GameUtils.GetTankName(PlayerManager.SP.selectedTank);
		GarageGUI.SP.SetVehicleName((PlayerManager.SP.selectedTank + 1) + ". " + vehicleName);
		GarageGUI.SP.SetUnlockInfo(carInfo);
		
		if (!carInfo.unlocked)
		{
			foreach (Renderer renderer in spawnedCar.GetComponentsInChildren<Renderer>())
			{
				// Unlike cars, renderers carrying a Wheel component keep their normal look on a
				// locked tank.
				if (!renderer.GetComponent<Wheel>())
				{
					foreach (Material mat in renderer.materials)
					{
						mat.color = Color.black;
						mat.shader = Shader.Find("Diffuse");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only switches on the back fader; restoring the selection and loading the scene happen in
	/// BackToMain.
	/// </summary>
	void OnPress_BackToMain()
	{		
		GarageGUI.SP.fadeOutBack.gameObject.SetActive(true);
	}
	
	void BackToMain()
	{
		// Restores the car chosen on entry or last bought, dropping whatever was browsed; tank
		// mode goes to scene 1, otherwise to the last level.
		PlayerManager.SP.selectedCar = origSelectedCar;
		GUIUtils.EnableLoadingWheel();
		
		if (GameUtils.IsInTankMode())
		{
			SceneManager.LoadScene(1); // MainMenu
		}
		else
		{
			// go back to the level we were last in
			SceneManager.LoadScene(GameUtils.lastLevelLoaded);
		}
	}
	
	void OnPress_SelectCar()
	{
		if (!GameUtils.IsInTankMode())
		{
			// Requires both an unlocked car and a player level of at least levelNeeded; otherwise
			// the press does nothing.
			if (PlayerManager.SP.GetCarInfo().unlocked && PlayerManager.SP.GetPlayerLevel() >= PlayerManager.SP.GetCarInfo().levelNeeded)
			{
				
				// select
				Tutorial.NextTut();
				if (Tutorial.state == TutorialState.GarageBought)
					Tutorial.NextTut();
				
				loadingGame = true;
				GarageGUI.SP.fadeOutPlay.gameObject.SetActive(true);
			}
		}
		else
		{
			// tank
			GarageGUI.SP.playFader.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Reverts a locked selection and saves before loading fixed scene index 8 through the int
	/// overload of DoPlayLevel.
	/// </summary>
	void PlayLevel()
	{
		Debug.Log("PlayLevel ");
		int chosenLevel = 8;
		CheckCanPlaySelectedCar();
		PlayerManager.SP.SaveInfo(false);
		
		StartCoroutine(DoPlayLevel(chosenLevel));
	}

	/// <summary>
	/// Same sequence as the int overload below, taking a scene name.
	/// </summary>
	IEnumerator DoPlayLevel(string level)
	{
		// Interstitial ad
		M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.GoodMoment);
		while (!Application.CanStreamedLevelBeLoaded(level))
			yield return 0;

		GUIUtils.EnableLoadingWheel();
		SceneManager.LoadScene(level);
	}
	
	/// <summary>
	/// Offers an interstitial ad, then waits frame by frame until the scene can be loaded before
	/// showing the loading wheel and loading it.
	/// </summary>
	IEnumerator DoPlayLevel(int l)
	{
		// Interstitial ad
		M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.GoodMoment);
		while (!Application.CanStreamedLevelBeLoaded(l))
			yield return 0;

		GUIUtils.EnableLoadingWheel();
		SceneManager.LoadScene(l);
	}

	/// <summary>
	/// Each of these three presses opens a fixed store page for the game.
	/// </summary>
	void OnPress_Amazon()
	{
		GameUtils.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.example.amazon.crashdrive2");
	}

	void OnPress_Google()
	{
		GameUtils.OpenURL("https://play.google.com/store/apps/details?id=com.example.google.crashdrive2");
	}

	void OnPress_iPhone()
	{
		GameUtils.OpenURL("https://itunes.apple.com/us/app/crash-drive-3d-2/id000000000?ls=1&mt=8");
	}

	void OnPress_Color1()
	{
		// Cycles through allColors with wraparound; the preview recolors only if it has a
		// VehicleColor component.
		PlayerManager.SP.color1++;
		PlayerManager.SP.color1 %= PlayerManager.SP.allColors.Length;

		GarageGUI.SP.UpdateColors();

		if (spawnedCar && spawnedCar.GetComponent<VehicleColor>())
			spawnedCar.GetComponent<VehicleColor>().UpdateColors();
	}

	void OnPress_Color2()
	{
		PlayerManager.SP.color2++;
		PlayerManager.SP.color2 %= PlayerManager.SP.allColors.Length;
		
		GarageGUI.SP.UpdateColors();
		
		if (spawnedCar && spawnedCar.GetComponent<VehicleColor>())
			spawnedCar.GetComponent<VehicleColor>().UpdateColors();
	}

	void OnPress_Camo()
	{
		// Unlike the color presses, a camo change is saved at once with SaveInfo(true).
		PlayerManager.SP.camo++;
		PlayerManager.SP.camo %= PlayerManager.SP.allCamo.Length;
		
		PlayerManager.SP.SaveInfo(true);

		GarageGUI.SP.UpdateColors();
		
		if (spawnedCar && spawnedCar.GetComponent<VehicleColor>())
			spawnedCar.GetComponent<VehicleColor>().UpdateColors();
	}
	
	/// <summary>
	/// Saves and returns to the last level without running CheckCanPlaySelectedCar first.
	/// </summary>
	void SelectCar()
	{
		PlayerManager.SP.SaveInfo(false);
		GUIUtils.EnableLoadingWheel();
		
		// go back to the level we were last in
		SceneManager.LoadScene(GameUtils.lastLevelLoaded);
	}
	
	public static void CheckCanPlaySelectedCar()
	{
		if (!GameUtils.IsInTankMode())
		{
			// A locked car that differs from the original reverts to origSelectedCar; a locked car
			// equal to it stays.
			if (!PlayerManager.SP.GetCarInfo().unlocked && PlayerManager.SP.selectedCar != origSelectedCar)
				PlayerManager.SP.selectedCar = origSelectedCar;
		}
		else
		{
			if (!PlayerManager.SP.tankUnlocked[PlayerManager.SP.selectedTank])
			{
				// Reverts to the tank selected on entry or bought since; should that be out of
				// 0..numTanks-1 or locked, it falls back to tank 0.
				PlayerManager.SP.selectedTank = origSelectedTank;
				
				if (PlayerManager.SP.selectedTank < 0 || 
				    PlayerManager.SP.selectedTank >= PlayerManager.SP.numTanks ||
				    !PlayerManager.SP.tankUnlocked[PlayerManager.SP.selectedTank])
					PlayerManager.SP.selectedTank = 0;
			}
		}
	}

	void OnPress_Unlock()
	{
		if (!GameUtils.IsInTankMode())
		{
			// move tut
			if (Tutorial.state == TutorialState.Garage)
				Tutorial.NextTut();
			
			CarInfo carInfo = PlayerManager.SP.GetCarInfo();
			
			// buy
			if (!carInfo.unlocked && carInfo.cost <= PlayerManager.SP.GetCash())
			{
				// Recorded before spending, so CheckCanPlaySelectedCar falls back to the car just
				// bought.
				origSelectedCar = PlayerManager.SP.selectedCar;

				PlayerManager.SP.GiveCash(-carInfo.cost);

				// Interstitial ad
				M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.GoodMoment);

				carInfo.unlocked = true;
				PlayerManager.SP.SaveInfo(false);
				
				SpawnCar(); // to update mat
				
				GarageGUI.SP.UpdateCash();
				
				// Runs after unlocked is set, so the achievement check counts this purchase.
				Achievements.SP.CheckUnlockedCars();
				
				if (PlayerManager.SP.enableSFX)
					GetComponent<AudioSource>().PlayOneShot(unlockSound);
				
				if (GameUtils.HasJoystick())
					UICamera.selectedObject = GarageGUI.SP.tutSelectbutton;
			}
			// no cash
			else
			{
				if (PlayerManager.SP.enableSFX)
					GetComponent<AudioSource>().PlayOneShot(notEnough);

				Shop.SP.OpenShop();
			}
		}
		// Tank
		else
		{
			int cost = 25000;
			
			if (!PlayerManager.SP.tankUnlocked[PlayerManager.SP.selectedTank] && 
			    cost <= PlayerManager.SP.GetCash())
			{
				// As with cars, the bought tank becomes the fallback for CheckCanPlaySelectedCar.
				origSelectedTank = PlayerManager.SP.selectedTank;

				// remove money
				PlayerManager.SP.GiveCash(-cost);
				
				PlayerManager.SP.tankUnlocked[PlayerManager.SP.selectedTank] = true;
				PlayerManager.SP.SaveInfo(false);
				
				// Respawning after tankUnlocked is set removes the black silhouette materials.
				SpawnTank(); // update unlock mats
				
				GarageGUI.SP.UpdateCash();
				
				if (GameUtils.HasJoystick())
					UICamera.selectedObject = GarageGUI.SP.tutSelectbutton;
				
				if (PlayerManager.SP.enableSFX)
					GetComponent<AudioSource>().PlayOneShot(unlockSound);
			}
			// not enough money
			else
			{
				if (PlayerManager.SP.enableSFX)
					GetComponent<AudioSource>().PlayOneShot(notEnough);
				
				Shop.SP.OpenShop();
			}
		} 
	}

	void OnPress_Shop()
	{
		Shop.SP.OpenShop();
	}

	void OnPress_MaxCar()
	{
		CarInfo carInfo = PlayerManager.SP.GetCarInfo();

		// Checks cost first: too little cash plays notEnough, opens the shop and returns before
		// anything changes.
		if (carInfo.buyMaxLevelCost > PlayerManager.SP.GetCash())
		{
			if (PlayerManager.SP.enableSFX)
				GetComponent<AudioSource>().PlayOneShot(notEnough);

			Shop.SP.OpenShop();
			return;
		}
		
		if (PlayerManager.SP.enableSFX)
			GetComponent<AudioSource>().PlayOneShot(lvlMaxSound);

		PlayerManager.SP.GiveCash(-carInfo.buyMaxLevelCost);

		GarageGUI.SP.UpdateCash();
		
		// All four counters get the XP for the maximum level, so the respawn below shows each stat
		// at that level.
		carInfo.handlingCounter = GameUtils.GetXPForMaxLevel();
		carInfo.boostCounter = GameUtils.GetXPForMaxLevel();
		carInfo.accelCounter = GameUtils.GetXPForMaxLevel();
		carInfo.topSpeedCounter = GameUtils.GetXPForMaxLevel();
		
		// Called after the counters are raised, so this car counts as maxed out.
		Achievements.SP.CheckMaxedOutCars();
		
		PlayerManager.SP.SaveInfo(false);
		
		SpawnCar(); // to update mat
		
		// With a joystick, focus moves to the select button so the player can go on without
		// navigating the UI.
		if (GameUtils.HasJoystick())
			UICamera.selectedObject = GarageGUI.SP.tutSelectbutton;
	}

	void OnPress_ShareFacebook()
	{
		SocialManager.SP.DoFacebookShare();
	}

	void OnPress_ShareTwitter()
	{
		SocialManager.SP.DoTwitterShare();
	}
}

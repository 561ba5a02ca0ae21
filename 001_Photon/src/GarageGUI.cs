/*
 * Drives the garage screen's labels, sliders and buttons for the vehicle being shown, in both car
 * mode and tank mode. Awake stores the instance in the static SP and adjusts tutorial and joystick
 * navigation. The Start coroutine waits until PlayerManager.SP reports its info loaded. It then
 * fills cash, tank colours and global tank stats, and collects the cars flagged both just unlocked
 * and new. For each vehicle, other code calls SetCarStats or SetTankStats, SetBaseStats,
 * SetVehicleName and SetUnlockInfo. SetUnlockInfo decides which of the select, unlock and
 * max-level buttons appear and rewires UIButtonKeys links so a gamepad can reach the visible ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GarageGUI : MonoBehaviour {
	/// <summary>
	/// Static handle to the instance that last ran Awake; Awake itself reads it as SP.tutBuybutton.
	/// </summary>
	public static GarageGUI SP;
	public UILabel carstats;
	public UILabel baseStats;
	public GameObject unlockButton;
	public UILabel unlockButtonText;
	public GameObject selectCar;
	public UILabel cashText;
	public UILabel levelNeededText;
	public UIPanel fadeOutPlay;
	public UIPanel fadeOutBack;
	public UISlider carProgressBar;
	public UILabel carLevelLabel;
	public UILabel topSpeedText;
	public UILabel accelerationText;
	public UILabel nitroText;
	public UILabel handlingText;
	public UISlider nitroSlider;
	public UISlider handlingSlider;
	public UISlider accelSlider;
	public UISlider speedSlider;
	public GameObject leftArrow;
	public UILabel carName;
	public Transform newText;
	public UILabel tmpStatus;
	public Transform cashIndicator;
	public GameObject cashButton;
	public GameObject mobileBadges;
	public GameObject socialMediaInfo;
	public GameObject maxCarButton;
	public UILabel maxCostLabel;
	public UILabel newCarsLabel;
	public UILabel newCarsLabelLeft;
	public GameObject[] tutObjects;
	public GameObject tutBuybutton;
	public GameObject tutSelectbutton;

	[SerializeField]
	private GameObject freeCashButton;
	//Tank
	public UISlider weightSlider;
	public UISlider fireRateSlider;
	public UISlider firePowerSlider;

	public UILabel weightText;
	public UILabel fireRateText;
	public UILabel firePowerText;
	public UISprite color1;
 	public UISprite color2;
 	public UISprite camo;
 	public UILabel tankKDR;
 	public UILabel tankGlobalStats;
 	public UIPanel playFader;
	public GameObject backButton;
	public UIButtonKeys leftArrowKeys;
	public UIButtonKeys rightArrowKeys;
	/// <summary>
	/// Tween that slides the select button in or out; it is kept so the next slide can stop the
	/// previous one before starting.
	/// </summary>
	private TweenPosition selectcarTween;
	/// <summary>
	/// Cars that were both just unlocked and new when Start ran; SetNewCars counts them for the
	/// arrow badges and SetUnlockInfo shows the NEW marker for them.
	/// </summary>
	private List<CarInfo> newCars = new List<CarInfo>();

	/// <summary>
	/// In the tutorial this pulses the buy and select buttons and hides tutObjects. With a joystick
	/// it also preselects the buy button and clears the links that would lead away from it.
	/// </summary>
	void Awake() {
		SP = this;
 
		if (Tutorial.DoingTutorial()) {
			tutBuybutton.GetComponent<TweenScale>().enabled = true;
			tutSelectbutton.GetComponent<TweenScale>().enabled = true;
			foreach (GameObject o in tutObjects) {
				o.SetActive(false);
			}
			if (GameUtils.HasJoystick()) {
				UICamera.selectedObject = SP.tutBuybutton;
				leftArrowKeys.selectOnUp = null;
				tutSelectbutton.GetComponent<UIButtonKeys>().selectOnLeft = null;
			}
		}

		// The free-cash button is optional in the scene; when assigned, it is shown only if the
		// build offers free credits.
		if (freeCashButton != null) {
			freeCashButton.SetActive(GameUtils.HasFreeCreditsOption());
		}
	}

	/// <summary>
	/// Runs as a coroutine so the screen is filled only after player data has loaded; each loop
	/// pass waits one frame. Input is switched to the UI-only map before waiting.
	/// </summary>
	IEnumerator Start(){
		RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
		while (!PlayerManager.SP.hasLoadedInfo) {
			yield return 0;
		}
		UpdateCash();
		UpdateColors();

		if (GameUtils.IsInTankMode()) {
			UpdateTankGlobalStats();
		}
		// Without a shop, or during the tutorial, the cash purchase button is destroyed and the
		// cash indicator moves to x -258.5024, keeping its y and z.
		if (!GameUtils.HasShop() || Tutorial.DoingTutorial()) {
			Destroy(cashButton);
			cashIndicator.localPosition = new Vector3(-258.5024f, cashIndicator.localPosition.y, cashIndicator.localPosition.z);
		}

		// A car counts as new only when both flags are set; this list is built once, here.
		foreach (CarInfo info in PlayerManager.SP.cars) {
			if (info.wasJustUnlocked && info.isNew) {
				newCars.Add(info);
			}
		}
		SetNewCars();
	}

	/// <summary>
	/// Counts the still-flagged new cars on each side of the selected car index for the left and
	/// right arrow badges; the selected car itself falls in neither count. For example, with
	/// selectedCar 3 and new cars 1, 5 and 6, the left badge shows 1 and the right shows 2. A side
	/// with zero hides its badge's parent object. Tank mode shows no badges.
	/// </summary>
	void SetNewCars() {
		if (GameUtils.IsInTankMode()) {
			return;
		}

		int counterLeft = 0;
		int counterRight = 0;

		foreach (CarInfo info in newCars) {
			// The flag is checked again because SetUnlockInfo clears it once a listed car has been
			// shown.
			if (info.wasJustUnlocked) {
				if (info.carNR < PlayerManager.SP.selectedCar) {
					counterLeft++;
				} else if (info.carNR > PlayerManager.SP.selectedCar) {
					counterRight++;
				}
			}
		}

		newCarsLabel.transform.parent.gameObject.SetActive(counterRight > 0);
		if (counterRight > 0) {
			newCarsLabel.text = counterRight + "";
		}

		newCarsLabelLeft.transform.parent.gameObject.SetActive(counterLeft > 0);
		if (counterLeft > 0) {
			newCarsLabelLeft.text = counterLeft + "";
		}
	}

	/// <summary>
	/// The level label shows carLevel times 10, truncated, so 0.55 shows 5. The bar treats 0.1 as
	/// empty and 1 as full: (0.55 - 0.1) / 0.9 = 0.5. Only carProgressBar is checked for a missing
	/// assignment.
	/// </summary>
	public void SetCarStats(float carLevel, int topspeed, int accel, int nitro, int handling) {
		if (carProgressBar != null) {
			carLevelLabel.text = Language.Get("LVL_SHORT", "MainMenu") + " " + (int)(carLevel * 10);
			carProgressBar.sliderValue = (carLevel - 0.1f) / 0.9f;
			topSpeedText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + topspeed;
			accelerationText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + accel;
			nitroText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + nitro;
			handlingText.text = Language.Get("LVL_SHORT", "MainMenu") + " " + handling;
			// Stats on a 1 to 10 scale map 1 to an empty slider and 10 to a full one; handling 4
			// gives (4 - 1) / 9 = 0.33.
			handlingSlider.sliderValue = (handling - 1) / 9f;
			nitroSlider.sliderValue = (nitro - 1) / 9f;
			accelSlider.sliderValue = (accel - 1) / 9f;
			speedSlider.sliderValue = (topspeed - 1) / 9f;
		} else {
			Debug.LogError("Missing assignments!");
		}
	}

	/// <summary>
	/// Tank stats are out of 10, shown as text like "7/10" and filling their slider as stat / 10,
	/// so 7 gives 0.7. The level bar shows the fractional part of the battle level: a float level
	/// of 3.4 with an int level of 3 gives 0.4.
	/// </summary>
	public void SetTankStats(int weight, int fireRate, int firePower, int topspeed, int accel, int nitro, int handling, int kills, int deaths){
		carLevelLabel.text = Language.Get("LVL_SHORT", "MainMenu") + " " + PlayerManager.SP.GetPlayerBattleLevel();
		carProgressBar.sliderValue = PlayerManager.SP.GetPlayerBattleLevelFloat() - PlayerManager.SP.GetPlayerBattleLevel();
		topSpeedText.text = topspeed + "/10";
		accelerationText.text = accel + "/10";
		nitroText.text = nitro + "/10";
		handlingText.text = handling + "/10";
		firePowerText.text = firePower + "/10";
		fireRateText.text = fireRate + "/10";
		weightText.text = weight + "/10";
		handlingSlider.sliderValue = handling/10f;
		nitroSlider.sliderValue = nitro/10f;
		accelSlider.sliderValue = accel/10f;
		speedSlider.sliderValue = topspeed/10f;
		fireRateSlider.sliderValue = fireRate/10f;
		firePowerSlider.sliderValue = firePower/10f;
		weightSlider.sliderValue = weight/10f;

		// With zero deaths the ratio stays 0 instead of dividing by zero; 5 kills and 2 deaths
		// print 2.5 with the N1 format.
		float kdr = 0;
		if (deaths != 0) {
			kdr =kills/(float)deaths;
		}
		string killsString = Language.Get("TANKBATTLE_KILLS", "TankBattle") + ": " + kills + " " + Language.Get("TANKBATTLE_DEATHS", "TankBattle") + ": " + deaths + " " + Language.Get("TANKBATTLE_KDR", "TankBattle") + ": " + kdr.ToString("N1");
		tankKDR.text = killsString;
	}

	/// <summary>
	/// Mass 2 or less reads as light, 3 to 5 as medium, and 6 or more as heavy.
	/// </summary>
	public void SetBaseStats(int mass) {
		if (mass < 3) {
			baseStats.text = Language.Get("GARAGE_LIGHT", "Garage");
		} else if (mass < 6) {
			baseStats.text = Language.Get("GARAGE_MEDIUM", "Garage");
		} else {
			baseStats.text = Language.Get("GARAGE_HEAVY", "Garage");
		}
	}

	public void UpdateTankGlobalStats(){
		// Accuracy is hits as a percentage of shots, or 0 with no shots; 30 hits from 120 shots
		// gives 25.0.
		float acc = 0;
		if (PlayerManager.SP.totalShots != 0) {
			acc = PlayerManager.SP.totalHits*100f/PlayerManager.SP.totalShots;
		}
		float kdr = 0;
		if (PlayerManager.SP.totalDeaths != 0) {
			kdr = PlayerManager.SP.totalKills/(float)PlayerManager.SP.totalDeaths;
		}
		// NGUI colour tags: c1 tints each value yellow and c2 restores the previous colour, so
		// only the numbers are coloured.
		string c1 = "[DDDD22]";
		string c2 = "[-]";
		string stat = "" +
		              Language.Get("TANKBATTLE_STAT_TOTALKILLS", "TankBattle") + ": " + c1 + PlayerManager.SP.totalKills + c2 +
		              ", " + Language.Get("TANKBATTLE_STAT_TOTALDEATHS", "TankBattle") + ": " + c1 + PlayerManager.SP.totalDeaths + c2 +
		              ", " + Language.Get("TANKBATTLE_KDR", "TankBattle") + ": " + c1 + kdr.ToString("N1") + c2 +
		              ", " + Language.Get("TANKBATTLE_STAT_TOTALSCORE", "TankBattle") + ": " + c1 + PlayerManager.SP.totalTankScore + c2 +
		              "\n" + Language.Get("TANKBATTLE_STAT_SHOTS", "TankBattle") + ": " + c1 + PlayerManager.SP.totalShots + c2 +
		              ", " + Language.Get("TANKBATTLE_STAT_HIT", "TankBattle") + ": " + c1 + PlayerManager.SP.totalHits + c2 +
		              ", " + Language.Get("TANKBATTLE_STAT_ACCURACY", "TankBattle") + ": " + c1 + acc.ToString("N1") + "%" + c2 +
		              ", " + Language.Get("TANKBATTLE_STAT_TOPKILLSTREAK", "TankBattle") + ": " + c1 + PlayerManager.SP.highestKillStreak + c2 +
		              "\n" + Language.Get("STAT_TOTALMATCHES", "MainMenu") + ": " + c1 + PlayerManager.SP.totalTankMatches + c2 +
		              ", " + Language.Get("STAT_TIMEPLAYED", "MainMenu") + ": " + c1 + PlayerManager.SP.GetTankPlayTime() + c2 +
		              ", " + Language.Get("TANKBATTLE_STAT_MATCHESWON", "TankBattle") + ": " + c1 + PlayerManager.SP.totalMatchesWon + c2;
		tankGlobalStats.text = stat;
	}

	public void SetVehicleName(string name) {
		carName.text = name;
	}

	/// <summary>
	/// Works out three states for the vehicle shown. It opens if it can be purchased outright, or
	/// if it has no special unlock and the player level reaches levelNeeded. canBuy means open but
	/// not yet unlocked, and canSelect means open and unlocked.
	/// </summary>
	public void SetUnlockInfo(CarInfo info) {
		// With touch or mouse in the tutorial, the left arrow is hidden while the first car is
		// selected.
		if(Tutorial.DoingTutorial() && !GameUtils.HasJoystick()){
			leftArrow.SetActive(PlayerManager.SP.selectedCar != 0);
		}
		socialMediaInfo.SetActive(false);
		// For a listed new car, the badges are recounted and its flag is cleared. The NEW label
		// then sits to the right of the name: the printed width times 50 is added to the name's x,
		// and it is placed 20 units lower.
		if (newCars.Contains(info)) {
			SetNewCars();
			info.wasJustUnlocked = false;
			if (!GameUtils.buildSettings.demoVersion) {
				newText.gameObject.SetActive(true);
				newText.localPosition = new Vector3(carName.transform.localPosition.x + carName.font.CalculatePrintedSize(carName.text, true, UIFont.SymbolStyle.None).x * 50, carName.transform.localPosition.y - 20, carName.transform.localPosition.z);
			}
		} else {
			newText.gameObject.SetActive(false);
		}

		bool specialUnlock = info.specialUnlockType != CarSpecialUnlockType.none;
		bool platformLock = false;
		bool blurayCheck = false;
		int level = PlayerManager.SP.GetPlayerLevel();
		bool canOpen = info.canBePurchased || (!specialUnlock && level >= info.levelNeeded && !platformLock && !blurayCheck);
		bool canBuy = canOpen && !info.unlocked;
		bool canSelect = canOpen && info.unlocked;

		//you can only select Tanks in tank mode
		if (GameUtils.IsInTankMode()) {
			selectCar.SetActive(canSelect);
		} else {
			// A selectable car slides the select button to x 0 over 0.25 seconds. Otherwise the
			// button slides out to x 750 and deactivates when the tween finishes. Either way, the
			// previous tween's coroutines are stopped first.
			if (canSelect) {
				selectCar.SetActive(true);
				if (selectcarTween != null) {
					selectcarTween.StopAllCoroutines();
				}
				selectcarTween = TweenPosition.Begin(selectCar, 0.25f, new Vector3(0, selectCar.transform.localPosition.y, 0));
				selectcarTween.method = UITweener.Method.EaseOut;
				// While the select button shows, up from the right arrow and right from the back
				// button lead to it.
				rightArrowKeys.selectOnUp = tutSelectbutton.GetComponent<UIButtonKeys>();

				if (Tutorial.DoingTutorial ()) {
					leftArrowKeys.selectOnUp = tutSelectbutton.GetComponent<UIButtonKeys>();
				}
				backButton.GetComponent<UIButtonKeys> ().selectOnRight = tutSelectbutton.GetComponent<UIButtonKeys> ();
			} else {
				selectCar.SetActive(true);
				if (selectcarTween != null) {
					selectcarTween.StopAllCoroutines();
				}
				selectcarTween = TweenPosition.Begin(selectCar, 0.25f, new Vector3(750, selectCar.transform.localPosition.y, 0));
				selectcarTween.method = UITweener.Method.EaseOut;

				selectcarTween.onFinished = (UITweener tween) => {
					selectCar.SetActive(false);
				};
				// With no select button, up from the right arrow leads to back, or nowhere in the
				// tutorial, and back loses its right neighbour.
				if (!Tutorial.DoingTutorial()) {
					rightArrowKeys.selectOnUp = backButton.GetComponent<UIButtonKeys>();
				} else {
					rightArrowKeys.selectOnUp = null;
				}
				backButton.GetComponent<UIButtonKeys> ().selectOnRight = null;
			}
		}

		//buy/unlock button
		if (canBuy) {
			leftArrowKeys.selectOnDown = unlockButton.GetComponent<UIButtonKeys>();
			rightArrowKeys.selectOnDown = unlockButton.GetComponent<UIButtonKeys>();
			if (GameUtils.IsInTankMode()) {
				rightArrowKeys.selectOnRight = null;
			}

			if (GameUtils.buildSettings.demoVersion) {
				unlockButton.gameObject.SetActive(PlayerManager.SP.selectedCar <= 2);
			} else {
				unlockButton.gameObject.SetActive(true);
			}
			unlockButtonText.text = GameUtils.GetColoredMoneyString(info.cost);

			if (GameUtils.buildSettings.demoVersion && PlayerManager.SP.selectedCar > 2) {
				tmpStatus.text = Language.Get("MAINMENU_DEMO_CONTENT_TEXT", "MainMenu");
			} else {
				tmpStatus.text = "";
			}
		} else {
			leftArrowKeys.selectOnDown = null;
			rightArrowKeys.selectOnDown = null;
			// In tank mode with nothing to buy, right from the right arrow goes to the select
			// button instead.
			if (GameUtils.IsInTankMode()) {
				rightArrowKeys.selectOnRight = tutSelectbutton.GetComponent<UIButtonKeys>();
			}
			unlockButton.gameObject.SetActive(false);
		}

		//level up buttons
		if (GameUtils.IsInTankMode()) {
			maxCarButton.SetActive(false);
		} else {
			// The max-level button appears only for a selectable car below level 1 outside the
			// tutorial. It runs after the unlock section so its down links replace those set
			// there.
			bool maxCarVisible = canSelect && GameUtils.GetCarLevel() < 1 && !Tutorial.DoingTutorial();
			maxCarButton.SetActive(maxCarVisible);
			if (maxCarVisible) {
				leftArrowKeys.selectOnDown = maxCarButton.GetComponent<UIButtonKeys>();
				rightArrowKeys.selectOnDown = maxCarButton.GetComponent<UIButtonKeys>();
			}
			if (GameUtils.GetCarLevel() < 1) {
				// The cost turns red when it exceeds the player's cash and green otherwise; a cost
				// of 5000 with 4000 cash is red.
				maxCostLabel.text = (info.buyMaxLevelCost > PlayerManager.SP.GetCash() ? "[FF0000]" : "[00CC00]") + "$" + info.buyMaxLevelCost.ToString("N0");
			}
		}

		//lock info
		mobileBadges.SetActive(false);
		// The first matching branch sets the lock text, and the social-media unlock shows its
		// panel instead of text. For a level lock, levelNeeded 12 at player level 9 gives
		// levelsToGo 3.
		if (platformLock) {
			tmpStatus.text = Language.Get("GARAGE_PLATFORMLOCKA10", "Garage");
		} else if (blurayCheck) {
			mobileBadges.SetActive(true);
			tmpStatus.text = Language.Get("GARAGE_PLATFORMLOCK", "Garage");
		} else if (specialUnlock && !info.canBePurchased) {
			if (info.specialUnlockType == CarSpecialUnlockType.socialmedia) {
				tmpStatus.text = "";
				socialMediaInfo.SetActive(true);
			} else {
				tmpStatus.text = Language.Get("GARAGE_UNLOCKSHADY", "Garage");
			}
		} else if (!canOpen) {
			int levelsToGo = info.levelNeeded - PlayerManager.SP.GetPlayerLevel();
			if (GameUtils.buildSettings.demoVersion) {
				tmpStatus.text = Language.Get("MAINMENU_DEMO_CONTENT_TEXT", "MainMenu");
			} else {
				tmpStatus.text = Language.Get("GARAGE_NEEDLEVEL3", "Garage") + " " + info.levelNeeded + " " + Language.Get("GARAGE_NEEDLEVEL4", "Garage") + " " + levelsToGo + " " + Language.Get("GARAGE_NEEDLEVEL5", "Garage");
			}
		}
		// An owned, openable car always ends with an empty status, overriding any text set above.
		if (info.unlocked && canOpen) {
			tmpStatus.text = "";
		}
	}

	void Update () {
		// Only in standalone builds or the editor, F11 toggles the first camera found under this
		// object.
		if (GameUtils.IsStandalone() || Application.isEditor) {
			if (Input.GetKeyDown(KeyCode.F11)){
				Camera c = transform.GetComponentInChildren<Camera>();
				c.enabled = !c.enabled;
			}
		}
	}

	public void UpdateCash() {
		cashText.text = PlayerManager.SP.GetCash().ToString("N0");
	}

	public void onOpenFreeCredits() {
		FreeCreditsGUI.SP.OpenFreeCredits();
	}

	/// <summary>
	/// Tank mode only: the swatches and camo sprite are looked up by the player's chosen indexes
	/// into allColors and allCamo.
	/// </summary>
	public void UpdateColors(){
		if (!GameUtils.IsInTankMode()) {
			return;
		}
		color1.color = PlayerManager.SP.allColors[PlayerManager.SP.color1];
		color2.color = PlayerManager.SP.allColors[PlayerManager.SP.color2];
		camo.spriteName = PlayerManager.SP.allCamo[PlayerManager.SP.camo].name;
	}
}

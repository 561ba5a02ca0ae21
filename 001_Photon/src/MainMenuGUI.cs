/*
 * Drives the main menu screen: it picks which panels, logos and buttons show for the build type,
 * tutorial state and platform, then keeps cash, car level, game progress and a scrolling stats
 * ticker up to date each frame. Awake sets the layout and the static SP handle. Start waits for
 * PlayerManager to finish loading before it fills in version, van button and garage badge, and
 * then connects to Photon. Other menu scripts call the public methods to slide between the main
 * and level-select panels, open and close pop-ups, fill achievement and leaderboard rows, and run
 * the friend-join flow with its online-consent prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuGUI : MonoBehaviour
{

	/// <summary>
	/// Set to the most recently awakened instance in Awake, so other scripts can reach the menu
	/// without a scene lookup.
	/// </summary>
	public static MainMenuGUI SP;
	public UIPanel mainPanel;
	public UIPanel levelSelectPanel;

	public UIPanel optionsPanel;

	public UIPanel leaderboardsPanel;
	public UIPanel achievementsPanel;
	public UIPanel creditsPanel;
	public UIPanel playFader;
	public UIPanel garageFader;

	public UILabel playLoadingLabel;
	public UILabel garageLoadingLabel;
	
	public UILabel gameversionLabel;
	
	public UIPanel welcomePanel;
	public UIPanel languageSelector;
	public UIPanel serverSelector;
	public UIPanel freeCreditsPanel;
	public UIPanel friendJoinPanel;

	public UIInput welcomeNameInput;

	public UIPanel levelFadeIn;
	public TweenAlpha levelFadeInAlpha;
	public TweenAlpha levelFadeOutAlpha;

	public GameObject playButton;
	public GameObject button_MoreGames;
	public UILabel garageBadge;

	// popup menu
	public UIPanel popupPanel;
	public UILabel popupTitleLabel;
	public UILabel popupTextLabel;
	public UILabel popupYesLabel;
	public UILabel popupNoLabel;

	public UILabel cashText;
	public UISlider carProgressBar;
	public UILabel carText;
	public UILabel nextCarLevel;

	public UILabel playerLevel;
	public UISlider playerProgressBar;
	public UILabel nextPlayerLevel;

	public UISlider gameProgressBar;
	public UILabel gameProgressLabel;

	public UILabel playerStats1;
	public UILabel playerStats2;

	/// <summary>
	/// Horizontal scroll speed of the stats ticker in local units per second, scaled by
	/// Time.deltaTime in Update.
	/// </summary>
	private float textScrollingSpeed = 100;
	/// <summary>
	/// True until the first ticker frame, which then adds a random start offset so the ticker does
	/// not always begin at the same text.
	/// </summary>
	private bool firstUpdate = true;
	/// <summary>
	/// Whole-second Time.time of the last stats rebuild; -1 forces a rebuild on the first loaded
	/// frame.
	/// </summary>
	private int lastStatUpdate = -1;

	public GameObject shopButton;
	public Transform freeCashButton;
	public GameObject getVanButton;

	public UIImageButton leaderBoardsButton;
	public UISprite leaderBoardsIcon;
	public UIImageButton achievementsButton;
	public UISprite achievementsIcon;
	public GameObject demoLogo;

	public GameObject shopButtonLevelSelect;
	public Transform cashIndicatorLevelSelect;

	public Transform mainmenuIndicatorLevelSelect;
	/// <summary>
	/// One name label per level, indexed by level number; SelectLevel uses the length as the valid
	/// level range.
	/// </summary>
	public Transform[] levelNames;
	public UILabel cashText2;
	public UISlider levelProgressbar;
	public UILabel levelStats;

	public Transform achievementsAnchor;
	public GameObject achievementEntry;
	public UILabel achievementsTitle;
	public GameObject achievementSelectedButton;
	public UIDraggablePanel AchievementsScrollview;
	public UIFont goldFont;

	public Transform leaderboardsWorldAnchor;
	public Transform leaderboardsFriendsAnchor;
	public Transform leaderboardsLocalAnchor;
	public UILabel leaderBoardsTitle;
	public UIPanel leaderboardPanelFix;
	public GameObject leaderboardsEntry;
	public UIDraggablePanel leaderboardsDraggable;

	public UIInput welcomeScreenInputName;
	public UIInput friendNameInput;
	public UILabel friendFeedBackText;
	public GameObject friendFeedback;

	public GameObject quitButton;

	public GameObject[] tutObjects;
	public GameObject tutGarageButton;
	public GameObject tutPlayButton;
	public GameObject logo;
	public GameObject addToSite;

	public Transform mobileBranding;
	public GameObject standaloneBranding;

	public GameObject creditsSelectedButton;
	public UIDraggablePanel creditsScrollview;

	public GameObject friendsjoinSelectedObject;
	public GameObject levelPlayButton;
	public GameObject welcomeButtonSelected;

	public UISprite cd2_logo;
	public UISprite cd2_christmas_logo;
	public UISprite cd2_tank_logo;

	public GameObject christmasTransform;

	public GameObject friendButton;
	public UILabel boostStatusLabel;
	public GameObject[] disableForTankMode;
	
	public GameObject[] disableForSteam;

	/// <summary>
	/// Debug overlay found or added in Awake, kept disabled until the DebugMenu button toggles it
	/// in Update.
	/// </summary>
	private DebugUI ac;

	void Awake()
	{
		SP = this;

		mainPanel.gameObject.SetActive(true);
		levelSelectPanel.gameObject.SetActive(true);

		// All level names start hidden; SelectLevel activates and slides in the chosen one.
		foreach (Transform t in levelNames)
		{
			t.gameObject.SetActive(false);
		}

		if (GameUtils.buildSettings.demoVersion)
		{
			demoLogo.SetActive(true);
		}

		foreach (GameObject go in disableForTankMode)
		{
			if (GameUtils.buildSettings.tankBattle)
			{
				go.SetActive(false);
			}
		}
		// Standalone builds with a stored play time above 7200 (3600 × 2) show the standalone
		// branding.
		if (PlayerPrefs.GetFloat("playTime") > (3600f * 2) && GameUtils.IsStandalone())
		{
			standaloneBranding.active = true;
		}

        if (GameUtils.IsStandalone())
        {
            foreach (GameObject go in disableForSteam)
            {
                go.SetActive(false);
            }
        }

		if (Social.localUser == null || !Social.localUser.authenticated)
		{

			leaderBoardsButton.gameObject.SetActive(false);

		}

		// Three cases: tutorial not finished and not at level select shows the welcome panel
		// instead of the main panel; the LevelSelect tutorial step jumps straight to level select
		// with the play button pulsing; otherwise the plain main panel shows.
		if (!Tutorial.HasFinishedTutorial() && Tutorial.state != TutorialState.LevelSelect)
		{
			welcomePanel.gameObject.SetActive(true);
			mainPanel.gameObject.SetActive(false);
			if (GameUtils.HasJoystick())
			{
				UICamera.selectedObject = welcomeButtonSelected;
			}
			tutGarageButton.GetComponent<TweenScale>().enabled = true;
			foreach (GameObject go in tutObjects)
			{
				go.SetActive(false);
			}
		}
		else if (Tutorial.state == TutorialState.LevelSelect)
		{
			TransitionToLevelSelect();
			tutPlayButton.GetComponent<TweenScale>().enabled = true;
			foreach (GameObject go in tutObjects)
			{
				go.SetActive(false);
			}
			logo.SetActive(false);
			friendButton.SetActive(false);
		}
		else
		{
			mainPanel.gameObject.SetActive(true);
		}

		// The friend button stays hidden while online play is not allowed; OpenFriendJoin asks for
		// consent before the panel can open.
		if (!PlatformQualitySettings.mayConnect) friendButton.SetActive(false);

		// Winter edition or the Christmas check takes priority over tank mode when choosing logos;
		// in tank mode the regular and tank logos show together.
		if (GameUtils.buildSettings.winterEdition || ChristmasEnabler.IsXmas())
		{
			cd2_logo.gameObject.SetActive(false);
			cd2_christmas_logo.gameObject.SetActive(true);
			christmasTransform.SetActive(true);
		}
		else if (GameUtils.IsInTankMode())
		{
			if (cd2_logo != null)
				cd2_logo.gameObject.SetActive(true);

			if (cd2_tank_logo != null)
				cd2_tank_logo.gameObject.SetActive(true);

			if (cd2_christmas_logo != null)
				cd2_christmas_logo.gameObject.SetActive(false);

			if (christmasTransform != null)
				christmasTransform.SetActive(false);

		}
		else
		{
			cd2_logo.gameObject.SetActive(true);
			cd2_christmas_logo.gameObject.SetActive(false);
			if (christmasTransform != null)
				christmasTransform.SetActive(false);
		}

		// Without a shop, both shop buttons are destroyed and the cash widgets are moved into the
		// freed space; if there is no free-credits option either, that button goes too and the
		// cash label moves further.
		if (!GameUtils.HasShop())
		{

			Destroy(shopButton);
			Destroy(shopButtonLevelSelect);
			cashIndicatorLevelSelect.localPosition = new Vector3(-232.0693f, cashIndicatorLevelSelect.localPosition.y, cashIndicatorLevelSelect.localPosition.z);
			freeCashButton.localPosition = new Vector3(-170.73f, -452.9697f, -187.1067f);
			if (!GameUtils.HasFreeCreditsOption())
			{
				cashText.transform.parent.localPosition = new Vector3(-174f, cashText.transform.parent.localPosition.y, cashText.transform.parent.localPosition.z);
				Destroy(freeCashButton.gameObject);
			}
		}
		else if (GameUtils.IsWeb())
		{

			// Web builds keep the shop but gray out and disable leaderboards (and achievements in
			// tank mode), remove the quit button and both shop buttons, and move the cash and van
			// buttons to fill the gaps.
			addToSite.SetActive(true);

			leaderBoardsButton.isEnabled = false;
			leaderBoardsButton.target.color = new Color(0.3f, 0.3f, 0.3f);
			leaderBoardsIcon.color = new Color(0.3f, 0.3f, 0.3f);

			if (GameUtils.buildSettings.tankBattle)
			{
				achievementsButton.isEnabled = false;
				achievementsButton.target.color = new Color(0.3f, 0.3f, 0.3f);
				achievementsIcon.color = new Color(0.3f, 0.3f, 0.3f);
			}

			Destroy(quitButton);
			Destroy(shopButton);
			Destroy(shopButtonLevelSelect);
			cashIndicatorLevelSelect.localPosition = new Vector3(-232.0693f, cashIndicatorLevelSelect.localPosition.y, cashIndicatorLevelSelect.localPosition.z);
			freeCashButton.localPosition = new Vector3(-170.73f, -452.9697f, -187.1067f);


			getVanButton.transform.localPosition = new Vector3(-130.8377f, -270.1916f, -187.1179f);
		}
		else
		{
			//Hack so we don't have to edit build widget
			mobileBranding.localPosition = new Vector3(-496f, -846f, 0);
		}

		// Boost text is built once here; it is not refreshed later while the menu stays open.
		SetBoostStatus();

		ac = GetComponent<DebugUI>();

		if (ac == null)
		{
			ac = gameObject.AddComponent<DebugUI>();
		}

		ac.enabled = false;
	}

	/// <summary>
	/// Builds one line per active boost from the whole hours left, split into days and hours; for
	/// example 50 hours becomes 2 days and 2 hours. Without any active boost the label is set to an
	/// empty string.
	/// </summary>
	void SetBoostStatus()
	{
		string statusText = "";
		if (M2HIAP.XPBoostHoursLeft() > 0)
		{
			int hoursLeft = M2HIAP.XPBoostHoursLeft();
			int daysLeft = hoursLeft / 24;
			hoursLeft = hoursLeft % 24;
			statusText += Language.Get("XPBOOSTACTIVE", "MainMenu") + " " + daysLeft + " " + Language.Get("DAYS", "MainMenu") + " " + hoursLeft + " " + Language.Get("HOURS", "MainMenu") + "\n";
		}
		if (M2HIAP.CashBoostHoursLeft() > 0)
		{
			int hoursLeft = M2HIAP.CashBoostHoursLeft();
			int daysLeft = hoursLeft / 24;
			hoursLeft = hoursLeft % 24;
			statusText += Language.Get("CASHBOOSTACTIVE", "MainMenu") + " " + daysLeft + " " + Language.Get("DAYS", "MainMenu") + " " + hoursLeft + " " + Language.Get("HOURS", "MainMenu") + "\n";
		}
		boostStatusLabel.text = statusText;

	}

	/// <summary>
	/// When the menu is disabled and the platform user is signed in, the platform user name
	/// overwrites the player name and the welcome input.
	/// </summary>
	void OnDisable()
	{

		if (Social.localUser.authenticated)
		{
			PlayerManager.SP.playerName = Social.localUser.userName;
			welcomeNameInput.text = PlayerManager.SP.playerName;
		}
	}

	IEnumerator Start()
	{
		
		// Polls once per frame until PlayerManager has loaded, since everything below reads player
		// data.
		while (!PlayerManager.SP.hasLoadedInfo)
			yield return 0;
			
		if (GameUtils.IsSteam())
		{
			// The threshold works out to (3600 / 80) × 60 = 2700; below that total play time the
			// mobile branding is hidden on Steam.
			if (PlayerManager.SP.totalPlaytime < (3600/80f)*60f)
			{
				mobileBranding.gameObject.SetActive(false);
			}
			else
			{
				mobileBranding.gameObject.SetActive(true);
				mobileBranding.localPosition = new Vector3(-496f, -846f, 0);
			}
			
		}
		
		gameversionLabel.text = "V" + GameUtils.buildSettings.gameVersion;


		// The get-van button shows only when the van cannot be bought yet, the player is level 2
		// or higher, and the build is not web, Steam or console.
		if (!PlayerManager.SP.cars[(int)Vehicle.Van].canBePurchased && PlayerManager.SP.GetPlayerLevel() >= 2 && !GameUtils.IsWeb() && !GameUtils.IsSteam() && !GameUtils.IsConsole())
		{
			getVanButton.SetActive(true);
		}
		else
		{
			getVanButton.SetActive(false);
		}

		int amount = 0;
		// The garage badge counts cars that are both just unlocked and still new; a count of 0
		// hides the whole badge.
		foreach (CarInfo car in PlayerManager.SP.cars)
		{
			if (car.wasJustUnlocked && car.isNew)
			{
				amount++;
			}
		}

		// No Garage In Tank Mode
		if (GameUtils.buildSettings.tankBattle)
			amount = 0;

		garageBadge.transform.parent.gameObject.SetActive(amount > 0);
		if (amount > 0)
		{
			garageBadge.text = amount + "";
		}

		// Waits one second before trying to connect to Photon and before reading the platform user
		// name.
		yield return new WaitForSeconds(1f);
        if (!PhotonNetwork.connected && PlatformQualitySettings.mayConnect)
        {
            GameUtils.PUNConnect();
        }
		// A signed-in platform user replaces the default player name, but a name the player chose
		// is kept.
		if (PlayerManager.SP.isUsingDefaultName && Social.localUser != null && Social.localUser.authenticated)
		{
			PlayerManager.SP.playerName = Social.localUser.userName;
		}
		welcomeNameInput.text = PlayerManager.SP.playerName;


	}

	void Update()
	{

		// Nothing is drawn from player data until loading is done; the pop-up scrolling and debug
		// toggle below still run every frame.
		if (PlayerManager.SP.hasLoadedInfo)
		{
			cashText.text = PlayerManager.SP.GetCash().ToString("N0");
			cashText2.text = PlayerManager.SP.GetCash().ToString("N0");

			if (MainMenu.SP.spawnedVehicle != null)
			{


				// GetCarLevel is a 0..1 value where each tenth is one car level. For 0.45, 4.5 % 1
				// gives a bar of 0.5, the label shows level 4 and the next level 5.
				float carLevel = GameUtils.GetCarLevel();
				float percentLevel = (carLevel * 10) % 1f;
				// At exactly 1 the modulo would give 0, so the bar is forced full;
				// Mathf.FloorToInt(1 × 10) is then 10, which shows MAX instead of a next level.
				if (carLevel == 1)
					percentLevel = 1;
				carProgressBar.sliderValue = percentLevel;

				// Runs every frame while a vehicle is spawned, so the play check follows car
				// changes made in the menu.
				Garage.CheckCanPlaySelectedCar();

				string name = GameUtils.GetVehicleName(PlayerManager.SP.selectedCar);
				carText.text = name + " - " + Language.Get("MAINMENU_LEVEL", "MainMenu") + " " + (int)(GameUtils.GetCarLevel() * 10);
				if (Mathf.FloorToInt(percentLevel * 10) != 10)
				{
					nextCarLevel.text = (int)(GameUtils.GetCarLevel() * 10 + 1) + "";
				}
				else
				{
					nextCarLevel.text = Language.Get("MAINMENU_MAX", "MainMenu");
				}
			}

			gameProgressBar.sliderValue = PlayerManager.SP.GetGameProgress();
			gameProgressLabel.text = (PlayerManager.SP.GetGameProgress() * 100).ToString("N0") + "%";

			// Building the stats string is costly, so it is only redone when the stored whole
			// second is more than 5 seconds behind Time.time.
			if (lastStatUpdate == -1 || lastStatUpdate < Time.time - 5.0f)
			{
				lastStatUpdate = (int)Time.time;
				int totalAchievements = Achievements.SP.GetTotalAvailableAchievements();

				// Index {0} is the five-space separator placed after every stat, so the whole
				// string reads as one line for the ticker; {1} to {32} are label and value pairs,
				// some as value/total.
				string statsString = string.Format("{1}: {2}/{3}{0}{4}: {5}/{6}{0}{7}: {8}{0}{9}: {10}/{11}{0}{12}: {13}/{14}{0}{15}: {16}{0}{17}: {18}{0}{19}: {20}{0}{21}: {22}{0}{23}: {24}{0}{25}: {26}{0}{27}: {28}{0}{29}: {30}{0}{31}: {32}{0}",
				"     ",
				Language.Get("STAT_CARS", "MainMenu"), PlayerManager.SP.GetNumUnlockedCars(), PlayerManager.SP.GetNumAvailableCars(),
				Language.Get("STAT_ACHIEVEMENTS", "MainMenu"), Achievements.SP.GetUnlockedAchievments(), totalAchievements,
				Language.Get("STAT_LEVEL", "MainMenu"), PlayerManager.SP.GetPlayerLevel(),
				Language.Get("STAT_MAXEDCARS", "MainMenu"), PlayerManager.SP.GetNumMaxedCars(), PlayerManager.SP.GetNumAvailableCars().ToString("N0"),
				Language.Get("STAT_GAPSFOUND", "MainMenu"), LevelManager.SP.GetNumGapsHit(), LevelManager.SP.GetTotalNumGaps().ToString("N0"),
				Language.Get("STAT_TOTALCASH", "MainMenu"), PlayerManager.SP.GetTotalCashEarned().ToString("N0"),
				Language.Get("STAT_TOTALWINS", "MainMenu"), PlayerManager.SP.GetLifetimeWins().ToString("N0"),
				Language.Get("STAT_TIMEPLAYED", "MainMenu"), PlayerManager.SP.GetPlayTime(),
				Language.Get("STAT_TOTALSCORE", "MainMenu"), PlayerManager.SP.GetTotalScore().ToString("N0"),
				Language.Get("STAT_TOTALKM", "MainMenu"), PlayerManager.SP.GetTotalDistance().ToString("N0"),
				Language.Get("STAT_HORNS", "MainMenu"), PlayerManager.SP.GetTotalHorns().ToString("N0"),
				Language.Get("STAT_CRASHES", "MainMenu"), PlayerManager.SP.GetTotalCrashes().ToString("N0"),
				Language.Get("STAT_TOTALMATCHES", "MainMenu"), PlayerManager.SP.GetTotalMatches().ToString("N0"),
				Language.Get("STAT_TOTALDRIFT", "MainMenu"), PlayerManager.SP.GetTotalDriftDistance().ToString("N0"));

				// Only a visible label gets the new text, so a hidden ticker keeps its old text.
				if (playerStats1.isVisible)
				{
					playerStats1.text = statsString;
				}
				if (playerStats2.isVisible)
				{
					playerStats2.text = statsString;
				}
			}

			// The printed width of the text, scaled by the label's local scale, is the distance
			// between the two ticker copies and the wrap step.
			var size = playerStats1.font.CalculatePrintedSize(playerStats1.text, true, UIFont.SymbolStyle.Uncolored);
			size = Vector2.Scale(size, playerStats1.transform.localScale);

			playerStats1.transform.localPosition -= new Vector3(Time.deltaTime * textScrollingSpeed, 0, 0);
			if (firstUpdate)
			{
				firstUpdate = false;
				playerStats1.transform.localPosition -= new Vector3(UnityEngine.Random.Range(0, size.x), 0, 0);
			}
			// The second copy always follows one text width to the right of the first. Once it
			// passes x = 10 both move right by one width, so the copies swap places and the scroll
			// loops without a gap.
			playerStats2.transform.localPosition = playerStats1.transform.localPosition + new Vector3(size.x, 0, 0);
			if (playerStats2.transform.localPosition.x < 10)
			{
				playerStats1.transform.localPosition += new Vector3(size.x, 0, 0);
				playerStats2.transform.localPosition += new Vector3(size.x, 0, 0);
			}
		}
		// While the achievements or credits pop-up is open, the vertical menu axis scrolls its
		// list, scaled by frame time.
		if (MainMenu.SP.popUpState == PopUpState.Achievements)
		{
			float aRaw = RewiredCD3.Instance.GetAxisRaw(RewiredCD3.RewiredActions.MenuNavigationVertical);
			if (aRaw != 0)
			{
				AchievementsScrollview.Scroll(aRaw * Time.deltaTime);
			}
		}
		if (MainMenu.SP.popUpState == PopUpState.Credits)
		{
			float aRaw = RewiredCD3.Instance.GetAxisRaw(RewiredCD3.RewiredActions.MenuNavigationVertical);

			if (aRaw != 0)
			{
				creditsScrollview.Scroll(aRaw * Time.deltaTime);
			}
		}
		if (MainMenu.SP.popUpState == PopUpState.Credits)
		{
			// While credits are open, holding Q and pressing R wipes all PlayerPrefs and reloads
			// the active scene; Q with K raises the selected level's wins, score and gaps to at
			// least 50, 500000 and 10.
			if (Input.GetKey(KeyCode.Q) && Input.GetKeyDown(KeyCode.R))
			{
				PlayerPrefs.DeleteAll();
				Debug.Log("CHEAT Reset playerPrefs");
				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			}

			if (Input.GetKey(KeyCode.Q) && Input.GetKeyDown(KeyCode.K))
			{
				Debug.Log("CHEAT complete level");
				LevelManager.SP.eventsWon[PlayerManager.SP.selectedLevel] = Mathf.Max(LevelManager.SP.eventsWon[PlayerManager.SP.selectedLevel], 50);
				LevelManager.SP.totalScore[PlayerManager.SP.selectedLevel] = Mathf.Max(LevelManager.SP.totalScore[PlayerManager.SP.selectedLevel], 500000);
    			LevelManager.SP.gapsHitPerLevel[PlayerManager.SP.selectedLevel] = Mathf.Max(LevelManager.SP.gapsHitPerLevel[PlayerManager.SP.selectedLevel], 10);
			}
		}

		// Toggles the debug overlay that Awake added in a disabled state.
		if (RewiredCD3.Instance.GetButtonDown(RewiredCD3.RewiredActions.DebugMenu))
		{

			ac.enabled = !ac.enabled;
		}
	}

	/// <summary>
	/// Places the level-select panel 1.1 GUI widths to the right, then tweens it to the centre
	/// while the main panel slides 1.1 widths left and is deactivated when its tween ends. Stopping
	/// the previous tweens first keeps a quick back-and-forth from fighting over the same panels.
	/// </summary>
	public void TransitionToLevelSelect()
	{

		levelSelectPanel.transform.localPosition = new Vector3(GUIUtils.GetGUIWidth() * 1.1f, 0, 0);

		mainPanel.gameObject.SetActive(true);
		if (mainTween != null)
		{
			mainTween.StopAllCoroutines();
		}
		mainTween = TweenPosition.Begin(mainPanel.gameObject, 0.5f, new Vector3(-GUIUtils.GetGUIWidth() * 1.1f, 0, 0));
		mainTween.method = UITweener.Method.EaseInOut;
		mainTween.onFinished = delegate(UITweener tween)
		{
			mainPanel.gameObject.SetActive(false);
		};
		levelSelectPanel.gameObject.SetActive(true);
		if (levelSelectTween != null)
		{
			levelSelectTween.StopAllCoroutines();
		}
		levelSelectTween = TweenPosition.Begin(levelSelectPanel.gameObject, 0.5f, new Vector3(0, 0, 0));
		levelSelectTween.method = UITweener.Method.EaseInOut;

		// Forward play of the stats TweenAlpha; TransitionBackToMain plays it in reverse.
		playerStats1.GetComponent<TweenAlpha>().Play(true);
		playerStats2.GetComponent<TweenAlpha>().Play(true);

	}

	/// <summary>
	/// Mirror of TransitionToLevelSelect: level select slides back out to the right and is
	/// deactivated at the end, and the main panel is reactivated and tweened back to the centre.
	/// </summary>
	public void TransitionBackToMain()
	{
		levelSelectTween.gameObject.SetActive(true);
		if (levelSelectTween != null)
		{
			levelSelectTween.StopAllCoroutines();
		}
		levelSelectTween = TweenPosition.Begin(levelSelectPanel.gameObject, 0.5f, new Vector3(GUIUtils.GetGUIWidth() * 1.1f, 0, 0));
		levelSelectTween.method = UITweener.Method.EaseInOut;
		levelSelectTween.onFinished = delegate(UITweener tween)
		{
			levelSelectTween.gameObject.SetActive(false);
		};
		mainPanel.gameObject.SetActive(true);
		if (mainTween != null)
		{
			mainTween.StopAllCoroutines();
		}
		mainTween = TweenPosition.Begin(mainPanel.gameObject, 0.5f, new Vector3(0, 0, 0));
		mainTween.method = UITweener.Method.EaseInOut;

		playerStats1.GetComponent<TweenAlpha>().Play(false);
		playerStats2.GetComponent<TweenAlpha>().Play(false);

	}

	/// <summary>
	/// The last position tweens of each panel, kept so a new transition can stop the one still
	/// running.
	/// </summary>
	TweenPosition mainTween;
	TweenPosition levelSelectTween;


	public void OpenLeaderboardsPopUp()
	{
		leaderboardsPanel.gameObject.SetActive(true);
	}

	public void OpenAchievementsPopUp()
	{
		achievementsPanel.gameObject.SetActive(true);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = achievementSelectedButton;
		}
	}

	public void OpenCreditsPopUp()
	{
		creditsPanel.gameObject.SetActive(true);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = creditsSelectedButton;
		}
	}

	public void CloseLeaderboardsPopUp()
	{
		leaderboardsPanel.gameObject.SetActive(false);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = playButton;
		}
	}

	public void CloseAchievementsPopUp()
	{
		achievementsPanel.gameObject.SetActive(false);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = playButton;
		}
	}

	public void CloseCreditsPopUp()
	{
		creditsPanel.gameObject.SetActive(false);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = playButton;
		}
	}

	/// <summary>
	/// Opens the free-credits panel; the matching close below gives joystick focus back to the play
	/// button.
	/// </summary>
	public void OpenFreeCredits()
	{
		freeCreditsPanel.gameObject.SetActive(true);
	}
	public void CloseFreeCredits()
	{
		freeCreditsPanel.gameObject.SetActive(false);

		Debug.Log(GameUtils.HasJoystick());
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = playButton;
		}
	}

	/// <summary>
	/// The fader only shows when the selected level may be played; its loading label tracks the
	/// scene at build index plus 1 plus the selected level, for example 1 + 1 + 2 = 4 for level 2
	/// with the menu at index 1.
	/// </summary>
	public void PlayFade()
	{

		if (LevelManager.SP.CanPlayLevel(PlayerManager.SP.selectedLevel))
		{
			playFader.gameObject.SetActive(true);
			StartCoroutine(SetLevelProgress(playLoadingLabel, SceneManager.GetActiveScene().buildIndex + 1 + PlayerManager.SP.selectedLevel));
		}
	}

	/// <summary>
	/// The garage scene is the next build index after the menu, except in tank mode where scene 7
	/// is tracked.
	/// </summary>
	public void GarageFade()
	{
		garageFader.gameObject.SetActive(true);

		if (GameUtils.IsInTankMode())
			StartCoroutine(SetLevelProgress(garageLoadingLabel, 7));
		else
			StartCoroutine(SetLevelProgress(garageLoadingLabel, SceneManager.GetActiveScene().buildIndex + 1));
	}

	/// <summary>
	/// Only web builds show streaming progress; elsewhere the coroutine ends at once. On web it
	/// appends the percentage to the label's original text every frame and runs until its object is
	/// disabled or destroyed.
	/// </summary>
	IEnumerator SetLevelProgress(UILabel lab, int sceneNR)
	{
		if (!GameUtils.IsWeb())
		{
			yield break;
		}

		string orgText = lab.text;

		while (true)
		{
			lab.text = orgText + " " + (int)(Application.GetStreamProgressForLevel(sceneNR) * 100) + "%";
			yield return 0;
		}
	}

	/// <summary>
	/// Resets both fade tweens to their start and enables them, so the level fade replays from the
	/// beginning each call.
	/// </summary>
	public void NextLevel()
	{
		levelFadeIn.gameObject.SetActive(true);
		levelFadeOutAlpha.Reset();
		levelFadeInAlpha.Reset();
		levelFadeInAlpha.enabled = true;
		levelFadeOutAlpha.enabled = true;
	}

	public void NextLevelFadeOut()
	{
		Debug.Log(" NextLevelFadeOut");
	}


	/// <summary>
	/// A name shorter than two characters is ignored and the earlier player name is kept; the
	/// tutorial starts either way.
	/// </summary>
	public void CloseWelcome()
	{
		if (welcomeScreenInputName.text.Length >= 2)
		{
			PlayerManager.SP.playerName = welcomeScreenInputName.text;
		}
		Tutorial.StartTut();

		mainPanel.gameObject.SetActive(true);
		welcomePanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns false and shows the consent popup when online play is not allowed yet;
	/// NintendoOnlineAnswer then opens the panel if the player agrees.
	/// </summary>
	public bool OpenFriendJoin()
	{
		Debug.Log("PlatformQualitySettings.mayConnect " + PlatformQualitySettings.mayConnect);
		if (!PlatformQualitySettings.mayConnect)
		{
			SetPopupNintendoOnline(NintendoOnlineAnswer);
			return false;
		}
		Debug.Log("open fr panel ");
		ReallyOpenFriendJoin();
		return true;
	}

	/// <summary>
	/// Marks the friend-join pop-up as open, hides any old feedback and, with a joystick, focuses
	/// the panel's default control; a Photon connect is only started when not connected and
	/// tryToConnect is true.
	/// </summary>
	void ReallyOpenFriendJoin(bool tryToConnect = true)
	{
		Debug.Log("ReallyOpenFriendJoin");
		if (!PhotonNetwork.connected & tryToConnect)
		{
			GameUtils.PUNConnect();
		}

		MainMenu.SP.popUpState = PopUpState.FriendJoin;
		friendFeedback.SetActive(false);
		friendJoinPanel.gameObject.SetActive(true);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = friendsjoinSelectedObject;
		}
	}

	/// <summary>
	/// Stores the answer as the new mayConnect value. On a first agreement wasNotConnected is true,
	/// so the panel opens with tryToConnect false and no Photon connect is started here; a refusal
	/// opens nothing.
	/// </summary>
	void NintendoOnlineAnswer(bool agreement)
	{
		Debug.Log("NintendoOnlineTerms " + agreement);
		bool wasNotConnected = !PlatformQualitySettings.mayConnect & agreement;

		PlatformQualitySettings.mayConnect = agreement;
		if (agreement)
		{
			ReallyOpenFriendJoin(!wasNotConnected);
		}

	}

	public void CloseFriendJoin()
	{
		friendJoinPanel.gameObject.SetActive(false);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = levelPlayButton;
		}
	}

	/// <summary>
	/// Message priority is not connected, then wrong level, then room full, and otherwise not
	/// found; the not-connected text leaves out the friend's name.
	/// </summary>
	public void SetFriendNotFound(string name, bool roomFull, bool wrongLevel, bool notConnected)
	{
		friendFeedback.SetActive(true);
		if(notConnected){
			friendFeedBackText.text = Language.Get("MENU_CONNECT_DISC", "Game") + ". " + Language.Get("MAINMENU_FRIENDNOTFOUND", "MainMenu"); 
			return;
		}
		if (wrongLevel)
		{
			friendFeedBackText.text = name + " " + Language.Get("MAINMENU_FRIENDWRONGLEVEL", "MainMenu");
		}
		else if (roomFull)
		{
			friendFeedBackText.text = name + " " + Language.Get("MAINMENU_FRIENDFULLROOM", "MainMenu");
		}
		else
			friendFeedBackText.text = name + " " + Language.Get("MAINMENU_FRIENDNOTFOUND", "MainMenu");
	}

	public void ShowPlayButton()
	{

		// Slides the play button to the panel origin over half a second.
		var t = TweenPosition.Begin(playButton, 0.5f, new Vector3(0, 0, 0));
		t.method = UITweener.Method.EaseInOut;
	}

	/// <summary>
	/// An out-of-range level falls back to 0 and that is written back to the selected level.
	/// </summary>
	public void SelectLevel(int levelToSelect, bool goLeft)
	{
		if (levelToSelect < 0 || levelToSelect >= levelNames.Length)
		{
			PlayerManager.SP.selectedLevel = levelToSelect = 0;
		}

		// With goLeft the shown names leave toward negative x (0.75 GUI widths) and the new one
		// enters from one width at positive x; otherwise both move the other way.
		float direction = goLeft ? 1 : -1;

		foreach (Transform lvlName in levelNames)
		{
			if (lvlName.gameObject.activeSelf)
			{

				TweenPosition tp = TweenPosition.Begin(lvlName.gameObject, 0.5f, new Vector3(direction * -GUIUtils.GetGUIWidth() * 0.75f, lvlName.transform.localPosition.y, lvlName.transform.localPosition.z));
				tp.method = UITweener.Method.EaseIn;
				// Each outgoing name deactivates itself when its slide ends.
				tp.onFinished = delegate(UITweener tweenInfo)
				{
					tweenInfo.gameObject.SetActive(false);

				};
			}
		}
		var nextLevelToSelectGO = levelNames[levelToSelect].gameObject;

		nextLevelToSelectGO.SetActive(true);
		nextLevelToSelectGO.transform.localPosition = new Vector3(direction * GUIUtils.GetGUIWidth(), nextLevelToSelectGO.transform.localPosition.y, nextLevelToSelectGO.transform.localPosition.z);
		var levelTweenPosition = TweenPosition.Begin(nextLevelToSelectGO, 0.5f, new Vector3(0, nextLevelToSelectGO.transform.localPosition.y, nextLevelToSelectGO.transform.localPosition.z));
		levelTweenPosition.method = UITweener.Method.EaseOut;
		// Clears the deactivate callback the loop may have set when the chosen name was already
		// showing, since TweenPosition.Begin reuses the object's tween, so the label stays
		// visible.
		levelTweenPosition.onFinished = null;

		LevelSelectGUI.SP.ShowLevel(levelToSelect);
	}

	/// <summary>
	/// The whole part is the level and the fraction the bar; 12.4 shows level 12, a 0.4 bar and 13
	/// next. Exactly 30 shows MAX instead of a next level.
	/// </summary>
	public void SetPlayerLevel(float level)
	{
		playerLevel.text = Language.Get("MAINMENU_YOURLEVEL", "MainMenu") + ": " + (int)level;
		playerProgressBar.sliderValue = level % 1;
		if (level != 30)
		{

			nextPlayerLevel.text = ((int)level + 1).ToString();
		}
		else
		{
			nextPlayerLevel.text = Language.Get("MAINMENU_MAX", "MainMenu");
		}
	}

	/// <summary>
	/// Adds one achievement row under the anchor, 162.38 units lower per index: row 0 sits at y
	/// 107.4579, row 2 at -217.3021. Earned rows get white text, the earned description and the
	/// gold cup instead of the silver one.
	/// </summary>
	public void SetAchievement(string title, string earned, string preearned, bool status, int number)
	{
		var go = Instantiate(achievementEntry) as GameObject;
		go.transform.parent = achievementsAnchor;
		go.transform.localScale = new Vector3(1, 1, 1);
		go.transform.localPosition = new Vector3(362.9366f, 107.4579f + -162.38f * number, 49.46864f);

		var titleLabel = go.transform.Find("title").GetComponent<UILabel>();
		titleLabel.text = title;
		var descLabel = go.transform.Find("desc").GetComponent<UILabel>();
		if (status)
		{
			descLabel.text = earned;
            descLabel.color = new Color(1, 1, 1, 1);
           	titleLabel.color = new Color(1, 1, 1, 1);
			go.transform.Find("SilverCup").gameObject.SetActive(false);
			go.transform.Find("GoldCup").gameObject.SetActive(true);

		}
		else
		{
			descLabel.text = preearned;
		}
	}

	/// <summary>
	/// Shows the two counts as locked/unlocked after the localized title, in that argument order.
	/// </summary>
	public void SetAchievementTitle(int locked, int unlocked)
	{
		Debug.Log("SetAchievementTitle " + locked + " unlocked: " + unlocked);
		achievementsTitle.text = Language.Get("MAINMENU_ACHIEVEMENTS", "MainMenu") + " " + locked + "/" + unlocked;
	}

	/// <summary>
	/// Any type other than "World" or "Friends" goes under the local anchor. Rows step down
	/// 0.9625687 units per index, and the entry prefab must carry a LeaderboardsGUIItem.
	/// </summary>
	public void SetLeaderboards(string playerName, int number, string score, string leaderboardType)
	{

		GameObject go = Instantiate(leaderboardsEntry) as GameObject;
		if (leaderboardType == "World")
		{
			go.transform.parent = leaderboardsWorldAnchor;
		}
		else if (leaderboardType == "Friends")
		{
			go.transform.parent = leaderboardsFriendsAnchor;
		}
		else
		{
			go.transform.parent = leaderboardsLocalAnchor;
		}
		go.transform.localScale = new Vector3(1, 1, 1);
		go.transform.localPosition = new Vector3(0, 0 - 0.9625687f * number, 0);

		var labels = go.GetComponent<LeaderboardsGUIItem>();

		labels.nameLabel.text = playerName;
		labels.scoreLabel.text = score;
	}

	/// <summary>
	/// Shows only the anchor for the chosen type and sets its title; like SetLeaderboards, any
	/// unknown type falls back to local.
	/// </summary>
	public void SwitchLeaderboards(string type)
	{

		if (type == "World")
		{
			leaderBoardsTitle.text = Language.Get("MAINMENU_LEADERBOARDS_WORLD", "MainMenu");
			leaderboardsWorldAnchor.gameObject.SetActive(true);
			leaderboardsFriendsAnchor.gameObject.SetActive(false);
			leaderboardsLocalAnchor.gameObject.SetActive(false);
		}
		else if (type == "Friends")
		{
			leaderBoardsTitle.text = Language.Get("MAINMENU_LEADERBOARDS_FRIENDS", "MainMenu");
			leaderboardsWorldAnchor.gameObject.SetActive(false);
			leaderboardsFriendsAnchor.gameObject.SetActive(true);
			leaderboardsLocalAnchor.gameObject.SetActive(false);
		}
		else
		{
			leaderBoardsTitle.text = Language.Get("MAINMENU_LEADERBOARDS_LOCAL", "MainMenu");
			leaderboardsWorldAnchor.gameObject.SetActive(false);
			leaderboardsFriendsAnchor.gameObject.SetActive(false);
			leaderboardsLocalAnchor.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Shows the yes/no consent popup; GUIUtils passes the player's answer to the callback.
	/// </summary>
	public void SetPopupNintendoOnline(System.Action<bool> callback)
	{
		GUIUtils.SP.ShowPopupYesNo(Language.Get("MAINMENU_SWITCH_POPUP_TITLE", "MainMenu"), Language.Get("MAINMENU_SWITCH_POPUP_TITLE_MESSAGE", "MainMenu"), Language.Get("MAINMENU_STEAMREV_YES", "MainMenu"), Language.Get("MAINMENU_STEAMREV_NO", "MainMenu"), callback);
	}

}

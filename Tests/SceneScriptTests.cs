/*
 * Plays through level and menu scene scripts: it starts from the main menu, loads the first level,
 * and moves the player's car by hand or with held keys while time runs in timed waits. The shady
 * dealer race, the tutorials, level props, preloader and quality rules, the network stats overlay
 * and the build integrity check are each judged by what the scene shows afterwards. That means
 * popup titles, profile keys, objects found or gone, and the recorded text of immediate-mode
 * windows. The platform string selects the behaviour: the desktop player takes the Steam paths and
 * Android the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class SceneScriptTests
{
	/// <summary>From the main menu into the first level (the selected car, or the given one), gone local.</summary>
	static void ToLevel(string platform = "LinuxPlayer", int car = -1)
	{
		GameRun.ToMainMenu(platform);
		// The car is set both in the profile and on the live player manager, so the level spawns
		// it.
		if (car >= 0) PlayerPrefs.SetInt("selectedCar", PlayerManager.SP.selectedCar = car);
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 23");
	}

	static GameObject Car { get { return GameManager.SP.GetPlayer(); } }

	/// <summary>Puts the car 25 short of the dealer's start, facing it, and drives in.</summary>
	static void DriveIntoTheDealer()
	{
		// The car starts 25 units behind the dealer's start on z and 0.1 lower, and identity
		// rotation faces it along +z towards him; holding W for two seconds carries it in.
		Car.transform.position = ShadyDealerStart.SP.transform.position + new Vector3(0f, -0.1f, -25f);
		Car.transform.rotation = Quaternion.identity;
		GameRun.Do("key W 2");
	}

	/// <summary>
	/// Most popups are checked by their title label.
	/// </summary>
	static string Popup { get { return GUIUtils.SP.titleLabel.text; } }

	[Fact]
	public void ShadyDealerPopupAndARaceTheRivalWins()
	{
		ToLevel();
		// The dealer is a spawned racer clone tagged as AI.
		Assert.Equal("vehicle_desert_racer(Clone)", ShadyDealer.SP.name);
		Assert.Equal("AI", ShadyDealer.SP.tag);
		DriveIntoTheDealer();
		Assert.True(GameGUI.SP.shadyDealerPanel.gameObject.activeSelf);
		GameRun.Do("press ShadyNoPressed");
		Assert.False(GameGUI.SP.shadyDealerPanel.gameObject.activeSelf);

		// On Steam the race starts at once: the rival always lets a player that outdrives him win.
		int cash = PlayerManager.SP.GetCash();
		ShadyDealer rival = ShadyDealer.SP;
		GameRun.Do("press ShadyYesPressed", "wait 1");
		// One second after Yes the countdown reads 2, and the race stays offline, with no room.
		Assert.Equal("2", EventGUI.SP.infoMessageText.text);
		Assert.Null(PhotonNetwork.room);
		GameRun.Do("wait 2", "key W 10");
		Assert.Equal(Language.Get("SHADY_LOST_TITLE", "Game"), Popup);
		// Losing costs 1000 cash, records one loss and keeps car 25 unbuyable.
		Assert.Equal(cash - 1000, PlayerManager.SP.GetCash());
		Assert.Equal(1, ShadyDealerStart.lostShadyDealer);
		Assert.False(PlayerManager.SP.cars[25].canBePurchased);
		// The raced rival is destroyed and a new dealer takes its place, while the first
		// checkpoint after the start stays hidden.
		Assert.True(rival == null && ShadyDealer.SP != null && ShadyDealerStart.SP.nextCheckpoint[0].gameObject.activeSelf == false);
	}

	[Fact]
	public void AFasterCarBeatsTheDealerAndUnlocksHisCar()
	{
		ToLevel("LinuxPlayer", 20);
		DriveIntoTheDealer();
		// Car 20 with W and LeftShift held outruns the dealer within eight seconds.
		GameRun.Do("press ShadyYesPressed", "wait 3", "key W+LeftShift 8");
		Assert.Equal(Language.Get("SHADY_WON_TITLE", "Game"), Popup);
		Assert.True(PlayerManager.SP.cars[25].canBePurchased);
		Assert.Equal(1, PlayerPrefs.GetInt("car25purchasepossible"));
		// The win is recorded as done for level 0 both in memory and in the profile, and the
		// dealer object is removed.
		Assert.True(LevelManager.SP.shadyDealerCompleted[0]);
		Assert.Equal(1, PlayerPrefs.GetInt("shadyDealerDoneInLevel0"));
		Assert.StartsWith(Language.Get("CAR_UNLOCKED", "Game"), EventGUI.SP.feedbackText.text);
		Assert.Null(GameObject.Find("ShadyDealer"));
	}

	[Fact]
	public void TheDealerStaysAwayWhereTheCodeRulesHimOutAndHisSabotageIsOnlySoldUnpaid()
	{
		ToLevel("Android");
		// Android never spawns the dealer.
		Assert.Null(GameObject.Find("ShadyDealer"));

		GameRun.ToMainMenu();
		// Once car 25 can be bought, the dealer no longer spawns, even on the desktop.
		PlayerPrefs.SetInt("car25purchasepossible", 1);
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 23");
		Assert.Null(GameObject.Find("ShadyDealer"));

		// The offer's yes answer (the popup shows it where a player is not already sure to win).
		ToLevel();
		// Without an approved purchase, the yes handler called directly fails: the popup shows the
		// failure and no win is stored.
		ShadyDealerStart.SP.ShadyButtonClicked(true);
		GameRun.Do("wait 1");
		Assert.Equal(Language.Get("PURCHASE_FAILED", "Shop"), Popup);
		Assert.Equal(0, PlayerPrefs.GetInt("ShouldWinShady3", 0));
		GameRun.Do("wait 5");
		// Five seconds later, time runs at normal speed again.
		Assert.Equal(1f, Time.timeScale);

		// With the next purchase approved, the same call succeeds, stores ShouldWinShady3 and sets
		// the dealer's willWin flag.
		UnityPurchasing.TestApproveNextPurchase();
		ShadyDealerStart.SP.ShadyButtonClicked(true);
		GameRun.Do("wait 1");
		Assert.Equal(Language.Get("PURCHASE_SUC2", "Shop"), GUIUtils.SP.textLabel.text);
		Assert.Equal(1, PlayerPrefs.GetInt("ShouldWinShady3", 0));
		Assert.True(ShadyDealer.SP.willWin);
	}

	[Fact]
	public void TutorialStepsFromWelcomeToTheLevelAndEndsForGood()
	{
		GameRun.ToMainMenu();
		TutorialGUI tut = TutorialGUI.SP;
		GameRun.Do("type welcomeScreenInputName Ann", "press OnPress_WelcomeContinue");
		Assert.Equal("Tutorial 1/5", tut.tutTitle.text);
		Assert.Equal(Language.Get("TUTORIAL_MAINMENU", "Tutorial"), tut.tutText.text);
		GameRun.Do("press OnPress_Garage");
		// The garage is step 2; unlocking the next car moves to 3, and selecting it to 4, the
		// level-select step.
		Assert.Equal("Tutorial 2/5", tut.tutTitle.text);
		GameRun.Do("wait 5", "press OnPress_NextCar", "press OnPress_Unlock");
		Assert.Equal(2, GameRun.Scene);
		Assert.Equal("Tutorial 3/5", TutorialGUI.SP.tutTitle.text);
		GameRun.Do("press OnPress_SelectCar");
		Assert.Equal("Tutorial 4/5", TutorialGUI.SP.tutTitle.text);
		Assert.Equal(Language.Get("TUTORIAL_LEVELSELECT", "Tutorial"), TutorialGUI.SP.tutText.text);
		GameRun.Do("wait 5");
		Assert.True(MainMenuGUI.SP.levelSelectPanel.gameObject.activeSelf);

		GameRun.Do("press OnPress_PlayLevel", "wait 30");
		// Starting the level moves the tutorial in-game and opens its end window at step 5.
		Assert.Equal(TutorialState.Ingame, Tutorial.state);
		Assert.True(TutorialGUI.SP.endWindoww.activeSelf);
		Assert.Equal("Tutorial 5/5", TutorialGUI.SP.endtutTitle.text);
		PlatformQualitySettings.mayConnect = false;
		// With connecting disallowed, ending the tutorial marks it finished for good and shows the
		// multiplayer-disabled popup.
		GameRun.Do("press GoNextTut");
		Assert.False(Tutorial.DoingTutorial() || TutorialGUI.SP.endWindoww.activeSelf);
		Assert.True(Tutorial.HasFinishedTutorial());
		Assert.Equal(Language.Get("POPUP_MULTIPLAYERDISABLED", "MainMenu"), Popup);

		// The button on a step before the last moves on without ending the tutorial.
		GameRun.ToMainMenu();
		GameRun.Do("type welcomeScreenInputName Ann", "press OnPress_WelcomeContinue", "press GoNextTut");
		// GoNextTut at step 1 only moves on to the garage step.
		Assert.Equal(TutorialState.Garage, Tutorial.state);
		Assert.False(Tutorial.HasFinishedTutorial());
	}

	[Fact]
	public void TheTankTutorialShowsInTheFirstBattle()
	{
		GameRun.ToMainMenu();
		PlayerPrefs.SetInt("finishedTutorial", 1);
		GameRun.Do("press OnPress_OpenCredits", "key Q+K", "press OnPress_CloseCredits", "press OnPress_Play", "press OnPress_PrevLevel",
			"press OnPress_PlayLevel", "wait 3", "press OnPress_SelectCar", "wait 10");
		// Completing level 0 opens the tank level, and selecting a car in its garage loads scene
		// 8.
		Assert.Equal(8, GameRun.Scene);
		Assert.True(TutorialGUI.SP.endWindoww.activeSelf);
		Assert.Equal(Language.Get("TANKBATTLE_TUT_TITLE", "TankBattle"), TutorialGUI.SP.endtutTitle.text);
		Assert.Equal(Language.Get("TANKBATTLE_TUT_ACTION", "TankBattle"), TutorialGUI.SP.endtutACtion.text);
		// The tank tutorial already counts as done while its window is showing.
		Assert.True(Tutorial.DoneTankTutorial());
		GameRun.Do("press GoNextTut");
		// The button closes both tutorial windows.
		Assert.False(TutorialGUI.SP.endWindoww.activeSelf || TutorialGUI.SP.tutWindow.activeSelf);
	}

	[Fact]
	public void LevelPropsDoWhatTheirScriptsSay()
	{
		ToLevel();
		// Seasonal props exist only in their own month.
		Assert.Equal(DateTime.Now.Month == 12, GameObject.Find("ChristmasTree") != null);
		Assert.Equal(DateTime.Now.Month == 10, GameObject.Find("HalloweenPumpkins") != null);
		// At default quality, sharpening and the keyboard hints are on and the mobile GUI is off.
		Assert.True(Camera.main.GetComponent<CC_Sharpen>().enabled);
		// The fade plane's width is 1536 scaled by 1280 over 720, about 2730.7, compared to one
		// decimal.
		Assert.Equal(1536f * 1280f / 720f, GameGUI.SP.FadePlane.transform.localScale.x, 1);
		Assert.NotNull(GameObject.Find("keyboardHints"));
		Assert.False(MobileGUI.SP.enabled);

		// The train runs spawn to kill, where ResetAndGo sends it back.
		Transform train = GameObject.Find("Train").transform, lamp = train.Find("lamp");
		// The lamp is decoration only: no rigidbody, no collider, tilted between 1 and 30 degrees.
		Assert.Null(lamp.GetComponent<Rigidbody>());
		Assert.Null(lamp.GetComponent<Collider>());
		Assert.InRange(lamp.localEulerAngles.x, 1f, 30f);
		float x = train.position.x;
		GameRun.Do("wait 1");
		// The train moves 30 units along +x in one second; 15 seconds later it has been sent back,
		// so x lies between 300 and its earlier value.
		Assert.Equal(x + 30f, train.position.x, 0);
		GameRun.Do("wait 15");
		Assert.InRange(train.position.x, 300f, x);

		// A car knocks a cactus loose: it drops with a crash sound and goes, and so does its shadow.
		Transform cactus = GameObject.Find("Cactus1").transform;
		Projector shadow = GameObject.Find("BlobShadow1").GetComponentInChildren<Projector>();
		Assert.Equal(0.75f, shadow.orthographicSize, 2);
		// The car is placed so that two seconds of throttle drive it into the cactus.
		Car.transform.position = new Vector3(660f, 0.9f, 695f);
		Car.transform.rotation = Quaternion.identity;
		GameRun.Do("key W 2");
		Assert.True(cactus.GetComponent<Rigidbody>().useGravity);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name.StartsWith("car-colission-0") && s.isPlaying);
		GameRun.Do("wait 4");
		// Destroyed Unity objects compare equal to null, so both cactus and shadow are gone four
		// seconds later.
		Assert.True(cactus == null && shadow == null);

		Transform sign = GameObject.Find("DealerSign").transform;
		Vector3 toCam = Camera.main.transform.position - sign.position;
		// Only the horizontal direction to the camera is compared, so the sign turns about the
		// vertical axis to face it within 15 degrees.
		Assert.InRange(Vector3.Angle(sign.forward, new Vector3(toCam.x, 0f, toCam.z)), 0f, 15f);
	}

	[Fact]
	public void MenuAndPreloaderScriptsAndTheQualityAndOriginRules()
	{
		GameRun.ToMainMenu();
		// The menu came after the 10 s video timeout: its backdrop keeps the scene's tint.
		Assert.Equal(0.5f, GameObject.Find("menuBackdrop").GetComponent<UISprite>().color.r);
		// The desktop menu has no mobile badges.
		Assert.Null(GameObject.Find("mobileBadges"));
		// Exactly one WebCommunication exists, and it carries the error logger.
		WebCommunication web = UnityEngine.Object.FindObjectsOfType<WebCommunication>().Single();
		Assert.NotNull(web.GetComponent<ErrorLoggerGoogle>());
		// SetWebURL is reached through SendMessage and sets the static URL.
		web.SendMessage("SetWebURL", "http://tmp.game-studio.example/cd2");
		Assert.Equal("http://tmp.game-studio.example/cd2", WebCommunication.webURL);

		// Back in the level from its garage, at a lower quality: no sharpening, no keyboard hints.
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 3", "key Escape", "press OnPress_OpenGarage", "wait 2");
		// Quality 2 is set in the garage before the car is chosen, so the level reloads without
		// sharpening or hints.
		QualitySettings.SetQualityLevel(2);
		GameRun.Do("press OnPress_Unlock", "press OnPress_SelectCar", "wait 3");
		Assert.Equal(3, GameRun.Scene);
		Assert.False(Camera.main.GetComponent<CC_Sharpen>().enabled);
		Assert.Null(GameObject.Find("keyboardHints"));

		GameRun.ToMainMenu("Android");
		// On Android the backdrop stays plain white.
		Assert.Equal(Color.white, GameObject.Find("menuBackdrop").GetComponent<UISprite>().color);
	}

	[Fact]
	public void PhotonOverlayCountsTheRpcsTheGameSends()
	{
		ToLevel();
		GameRun.Do("press ToggleVisibility", "click Enable network stats", "wait 0.1");
		Assert.NotNull(PhotonDebugRPCs.SP);
		Transform train = GameObject.Find("Train").transform;
		int resets = 0;
		// Over 2500 frames the train's x drops twice, once for each ResetAndGo.
		for (int i = 0; i < 2500; i++)
		{
			float x = train.position.x;
			Host.Frame();
			if (train.position.x < x) resets++;
		}
		Assert.Equal(2, resets);
		IReadOnlyList<string> window = GUI.Record;
		Assert.Equal("PUN Network Stats", window[0]);
		Assert.Contains(window, l => l.StartsWith("Connection status: Joined"));
		Assert.Contains(window, l => l.StartsWith("ping: 0"));
		// Sent and run here: one line in each column.
		Assert.Equal(2, window.Count(l => l.StartsWith("2x ") && l.EndsWith("\tResetAndGo")));
		string events = window.Single(l => l.StartsWith("PUN EVENTS OUTGOING"));
		string rpcs = window.Single(l => l.StartsWith("OUTGOING RPCS"));
		// The bracketed totals after the outgoing events heading and the outgoing RPCs heading
		// match.
		Assert.Equal(events.Substring(events.IndexOf('(')), rpcs.Substring(rpcs.IndexOf('(')));

		GameRun.Do("press ToggleVisibility");
		// Hiding the overlay removes its window from the record.
		Assert.DoesNotContain("PUN Network Stats", GUI.Record);
	}

	[Fact]
	public void IntegrityCheckStaysInForce()
	{
		List<string> log = new List<string>();
		Application.LogCallback hear = (m, s, t) => log.Add(t + " " + m);
		// A data folder beside the current directory, named after the product, is created below
		// and deleted in finally.
		string dir = Path.Combine(Directory.GetCurrentDirectory(), Application.productName + "_Data");
		try
		{
			// Boots behind the check: on Steam the missing ID file stops the Preloader's Awake.
			Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
			Application.logMessageReceived += hear;
			Boot.Start();
			// The exception names ID.txt, yet the boot still reaches scene 1.
			Assert.Contains(log, l => l.StartsWith("Exception") && l.Contains("ID.txt"));
			GameRun.Do("wait 15");
			Assert.Equal(1, GameRun.Scene);

			// An ID file that does not match the assemblies ends the game.
			Directory.CreateDirectory(Path.Combine(dir, "Managed"));
			File.WriteAllText(Path.Combine(dir, "Managed", "ID.txt"), "0123456789abcdef0123456789abcdef");
			Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
			Boot.Start();
			Assert.True(Host.QuitRequested);

			// Without Steam there is no check.
			log.Clear();
			Boot.Setup("Android", GameRun.NewPrefsFile());
			Application.logMessageReceived += hear;
			Boot.Start();
			Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
			// Off Steam, triggering the piracy test still leaves the game in scene 1 four seconds
			// later.
			AntiHotlink.TestPiracy();
			GameRun.Do("wait 4");
			Assert.Equal(1, GameRun.Scene);
		}
		finally
		{
			// The handler is unsubscribed and the folder removed even if an assertion fails.
			Application.logMessageReceived -= hear;
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}
}

/*
 * Plays the first level through the command runner. ToLevel boots a fresh profile, presses Play
 * and PlayLevel, and then waits. The tests then hold keys, press GUI handlers, and read the player
 * car, the Photon room and player properties, and the GUI singletons. With no server answering,
 * the tests expect no room at 2 seconds and Photon offline mode by 23, which is why ToLevel waits
 * 23 seconds by default. Key commands name one key, or several joined by '+', with an optional
 * hold time in seconds. Input.SetKey holds a key across commands.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>From the main menu into the first level; with wait 23 the game has gone local.</summary>
	static string ToLevel(float wait = 23f, string prefs = null)
	{
		// The prefs file is returned so a test can quit and reboot on the same profile.
		prefs = GameRun.ToMainMenu("LinuxPlayer", prefs);
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait " + wait);
		return prefs;
	}

	static GameObject Car { get { return GameManager.SP.GetPlayer(); } }

	static bool AtSpawnPoint(GameObject car)
	{
		// Height is ignored, and only x and z must match a SpawnPoint within 0.01.
		return UnityEngine.Object.FindObjectsOfType<SpawnPoint>().Any(s =>
			Mathf.Abs(s.transform.position.x - car.transform.position.x) < 0.01f && Mathf.Abs(s.transform.position.z - car.transform.position.z) < 0.01f);
	}

	[Fact]
	public void EnteringALevelFadesInSpawnsTheCarAndPlaysOfflineWhenNoServerAnswers()
	{
		// At 2 seconds the fade panel is still up and no Photon room exists yet.
		ToLevel(2f);
		Assert.Equal(3, GameRun.Scene);
		Assert.True(GameGUI.SP.FadePanel.gameObject.activeSelf);
		Assert.Null(PhotonNetwork.room);
		Assert.True(AtSpawnPoint(Car));
		Assert.Same(Car.transform, Camera.main.GetComponent<FollowCamera>().target);

		// The extra 21 seconds bring the total to 2 + 21 = 23, the same point ToLevel waits for by
		// default.
		GameRun.Do("wait 21");
		Assert.False(GameGUI.SP.FadePanel.gameObject.activeSelf);
		Assert.True(PhotonNetwork.offlineMode);
		ExitGames.Client.Photon.Hashtable room = PhotonNetwork.room.customProperties;
		Assert.Equal("3", room["level"]);
		Assert.Equal(7, room["freeSlots"]);
		Assert.Equal(GameUtils.buildSettings.gameVersion, room["gameversion"]);
		// The offline room's player list holds only the local player's name.
		Assert.Equal(new[] { PlayerManager.SP.playerName }, (string[])room["pList"]);
		ExitGames.Client.Photon.Hashtable me = PhotonNetwork.player.customProperties;
		Assert.Equal(0f, me["totalwins"]);
		Assert.Equal(PlayerManager.SP.GetPlayerLevel(), me["plevel"]);
		Assert.Equal(PlayerManager.SP.GetPlayerBattleLevel(), me["blevel"]);
		Assert.Equal(0, LevelManager.SP.currentLevel);
		// The first level is scene 3 but LevelManager index 0. Its started counter is 1 on a fresh
		// profile.
		Assert.Equal(1, LevelManager.SP.statsStartedLevel[0]);
		Assert.Equal(LevelManager.SP.totalGapsPerLevel[0], UnityEngine.Object.FindObjectsOfType<GapTrigger>().Length);
		// About 23 seconds of waiting are expected to fall in the 20 to 30 second range.
		Assert.InRange(PlayerManager.SP.totalPlaytime, 20f, 30f);
	}

	[Fact]
	public void WhenConnectingIsNotAllowedTheLevelGoesLocalAtOnceAndTheMenuSaysSo()
	{
		GameRun.ToMainMenu();
		// This is set after the menu boot but before the level starts, so the level is offline
		// with a room within 5 seconds.
		PlatformQualitySettings.mayConnect = false;
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 5");
		Assert.True(PhotonNetwork.offlineMode);
		Assert.NotNull(PhotonNetwork.room);
		GameRun.Do("key Escape");
		Assert.Equal(Language.Get("MENU_CONNECT_NOT", "Game"), GameGUI.SP.menuPingText.text);

		// The menu is closed and reopened so its ping text is read again. The block is set 600
		// seconds past now, in whole seconds, since Ticks / 10,000,000 turns 100-nanosecond ticks
		// into seconds.
		GameRun.Do("key Escape");
		PlatformQualitySettings.currentConnectBlock = DateTime.Now.Ticks / 10000000 + 600;
		GameRun.Do("key Escape");
		Assert.Equal(Language.Get("MENU_CONNECT_BLOCK", "Game"), GameGUI.SP.menuPingText.text);
	}

	[Fact]
	public void HeldKeysDriveSteerBrakeBoostAndHonk()
	{
		ToLevel();
		GameObject car = Car;
		VehiclePhysics physics = car.GetComponent<VehiclePhysics>();
		PlayerController control = car.GetComponent<PlayerController>();
		Vector3 start = car.transform.position;
		// Three seconds of W move the car 40 to 80 units along +z, while it stays on the ground at
		// a height of 0.8 to 1.
		GameRun.Do("key W 3");
		Assert.InRange(car.transform.position.z - start.z, 40f, 80f);
		Assert.True(physics.chassis.onGround);
		Assert.InRange(car.transform.position.y, 0.8f, 1f);

		// Steering right with D turns the yaw to between 30 and 180 degrees.
		GameRun.Do("key W+D 1");
		Assert.InRange(car.transform.eulerAngles.y, 30f, 180f);
		// Braking with Space while steering makes the chassis skid. Two more seconds of Space
		// alone bring the speed below 1.
		GameRun.Do("key W+A+Space 0.5");
		Assert.True(physics.chassis.skidding);
		GameRun.Do("key Space 2");
		Assert.True(car.GetComponent<Rigidbody>().velocity.magnitude < 1f);

		Renderer flame = car.GetComponent<VehicleGraphics>().boostFlames[0];
		// Shift stays held through the next key command, which releases only W.
		Input.SetKey(KeyCode.LeftShift, true);
		GameRun.Do("key W 1");
		Assert.True(physics.input.boostInput && flame.enabled);
		Input.SetKey(KeyCode.LeftShift, false);
		GameRun.Do("wait 0.1");
		Assert.False(physics.input.boostInput || flame.enabled);
		// One second of boost leaves boostLeft near 4 and takes the nitro bar below 0.9.
		Assert.InRange(control.boostLeft, 3.8f, 4.2f);
		Assert.True(GameGUI.SP.nitroBar.fillAmount < 0.9f);

		int horns = PlayerManager.SP.totalHorns;
		// H adds one to the horn total and starts an AudioSource whose clip is named "horn".
		GameRun.Do("key H");
		Assert.Equal(horns + 1, PlayerManager.SP.totalHorns);
		Assert.Contains(car.GetComponents<AudioSource>(), s => s.clip.name == "horn" && s.isPlaying);
	}

	[Fact]
	public void BoostRunsOutAndRefillsAndTiltTurnsTheCarInTheAir()
	{
		ToLevel();
		PlayerController control = Car.GetComponent<PlayerController>();
		VehiclePhysics physics = Car.GetComponent<VehiclePhysics>();
		Input.SetKey(KeyCode.LeftShift, true);
		GameRun.Do("wait 6");
		// Empty, it only refills in drops between short bursts.
		Assert.InRange(control.boostLeft, 0f, 0.01f);
		// After the boost is released, four seconds refill it to about 1.
		Input.SetKey(KeyCode.LeftShift, false);
		GameRun.Do("wait 4");
		Assert.InRange(control.boostLeft, 0.9f, 1.1f);

		// Lifting the car 30 units leaves it in the air, so R tilts it more than 20 degrees from
		// upright. Four seconds later it has landed within 5 degrees of upright.
		Car.transform.position += Vector3.up * 30f;
		GameRun.Do("key R 0.5");
		Assert.False(physics.chassis.onGround);
		Assert.InRange(Vector3.Angle(Car.transform.up, Vector3.up), 20f, 180f);
		GameRun.Do("wait 4");
		Assert.True(physics.chassis.onGround);
		Assert.InRange(Vector3.Angle(Car.transform.up, Vector3.up), 0f, 5f);
	}

	[Fact]
	public void TheMenuKeyOpensTheMenuTakesTheCarsInputAndQuitReturnsToTheMainMenu()
	{
		ToLevel();
		Vector3 start = Car.transform.position;
		// While the menu is open, a second of W moves the car less than 0.5, because the menu
		// takes the car's input.
		GameRun.Do("key Escape");
		Assert.True(GameGUI.showingMenu && GameGUI.SP.menu.gameObject.activeSelf);
		Assert.False(GameGUI.SP.ingamePanel.gameObject.activeSelf);
		Assert.Equal(Language.Get("MENU_CONNECT_DISC", "Game"), GameGUI.SP.menuPingText.text);
		GameRun.Do("key W 1");
		Assert.True(Vector3.Distance(start, Car.transform.position) < 0.5f);

		GameRun.Do("press OnPress_OpenOptions");
		Assert.True(GameGUI.SP.options.gameObject.activeSelf && OptionsGUI.SP.optionsOpen);
		// QuitGame pressed while options are open keeps the level loaded, scene 3.
		GameRun.Do("press OnPress_QuitGame", "wait 1");
		Assert.Equal(3, GameRun.Scene);
		GameRun.Do("press OnPress_CloseOptions");
		Assert.False(GameGUI.SP.options.gameObject.activeSelf);
		GameRun.Do("press OnPress_FreeCash");
		Assert.True(FreeCreditsGUI.SP.mainPanel.gameObject.activeSelf);

		// Escape closes the menu, and a second of W then moves the car more than 5 units.
		GameRun.Do("key Escape", "key W 1");
		Assert.False(GameGUI.showingMenu);
		Assert.True(Car.transform.position.z - start.z > 5f);

		// The horn total is set only in memory, so reading it from PlayerPrefs after quitting
		// shows that leaving the level saves it. Offline mode is off again as well.
		PlayerManager.SP.totalHorns = 7;
		GameRun.Do("press OnPress_QuitGame", "wait 1");
		Assert.Equal(1, GameRun.Scene);
		Assert.False(PhotonNetwork.offlineMode);
		Assert.Equal(7, PlayerPrefs.GetInt("totalHorns", 0));
	}

	[Fact]
	public void TheGarageButtonFadesToTheGarageAndTheShopOpensWhereThereIsOne()
	{
		GameRun.ToMainMenu("Android");
		int cash = PlayerManager.SP.GetCash();
		// Driving with S for 3.5 seconds and then waiting earns some cash. The test checks only
		// that the total rose.
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 23", "key S 3.5", "wait 8");
		int earned = PlayerManager.SP.GetCash();
		Assert.True(earned > cash);
		GameRun.Do("key Escape", "press OnPress_Shop");
		Assert.True(ShopGUI.SP.mainPanel.gameObject.activeSelf);
		// The garage button first shows a fade. One second later scene 2 shows the cash earned in
		// the level.
		GameRun.Do("press OnPress_OpenGarage");
		Assert.True(GameGUI.SP.fadeOutGarage.gameObject.activeSelf);
		GameRun.Do("wait 1");
		Assert.Equal(2, GameRun.Scene);
		Assert.Equal(earned.ToString("N0"), GarageGUI.SP.cashText.text);
	}

	[Fact]
	public void TheHudShowsCashWithFeedbackLevelUpsAndTheNextLevelButton()
	{
		ToLevel();
		Assert.True(GameGUI.SP.garageButton.gameObject.activeSelf);
		CarInfo info = PlayerManager.SP.GetCarInfo();
		info.unlocked = true;
		// Maxing the current car's four counters in memory is enough for a LEVEL_UP message within
		// 0.1 seconds, and the new level also reaches the Photon plevel property.
		info.accelCounter = info.boostCounter = info.handlingCounter = info.topSpeedCounter = GameUtils.GetXPForMaxLevel();
		GameRun.Do("wait 0.1");
		Assert.StartsWith(Language.Get("LEVEL_UP", "Game") + " " + PlayerManager.SP.GetPlayerLevel(), EventGUI.SP.feedbackText.text);
		Assert.Equal(PlayerManager.SP.GetPlayerLevel(), PhotonNetwork.player.customProperties["plevel"]);
		// The progress label shows GetCarLevel times ten, cut to an int.
		Assert.Equal(Language.Get("CAR_PROGRESS", "Game") + ": " + (int)(GameUtils.GetCarLevel() * 10), GameGUI.SP.carProgressText.text);

		int cash = PlayerManager.SP.GetCash();
		PlayerManager.SP.GiveCash(700, true);
		GameRun.Do("wait 0.1");
		Assert.Equal((cash + 700).ToString("N0"), GameGUI.SP.cashText.text);
		// The gift shows as a '+700' label, which is gone from the container 3 seconds later.
		Assert.Equal("+700", GameGUI.SP.cashAddedContainer.GetComponentInChildren<UILabel>().text);
		GameRun.Do("wait 3");
		Assert.Null(GameGUI.SP.cashAddedContainer.GetComponentInChildren<UILabel>());

		Assert.False(GameGUI.SP.nextLevelButton.gameObject.activeSelf);
		// All gaps hit, one event won and 50,000 added score are set before AddScore, after which
		// the next-level button shows. The gap count is also written to PlayerPrefs under
		// gapsHitInLevel0.
		LevelManager.SP.gapsHitPerLevel[0] = LevelManager.SP.totalGapsPerLevel[0];
		PlayerPrefs.SetInt("gapsHitInLevel0", LevelManager.SP.totalGapsPerLevel[0]);
		LevelManager.SP.eventsWon[0] = 1;
		LevelManager.SP.AddScore(50000);
		Assert.True(GameGUI.SP.nextLevelButton.gameObject.activeSelf);
		GameRun.Do("press OnPress_OpenNextLevel", "wait 1");
		// The next level is scene 4 and LevelManager index 1.
		Assert.Equal(4, GameRun.Scene);
		Assert.Equal(1, LevelManager.SP.currentLevel);
		Assert.True(LevelManager.SP.CanPlayLevel(1));
	}

	[Fact]
	public void DrivingIntoTheWaterRespawnsTheCarAndResetsTheMultiplier()
	{
		ToLevel();
		VehicleStunting stunting = Car.GetComponent<VehicleStunting>();
		stunting.trickMultiplier = 5f;
		// Ten seconds of W drive the car until it is respawned. It is then back at a spawn point,
		// nearly at rest, with the multiplier reset from 5 to 1 and the sequence score at 0.
		GameRun.Do("key W 10", "wait 2");
		Assert.True(AtSpawnPoint(Car));
		Assert.InRange(Car.GetComponent<Rigidbody>().velocity.magnitude, 0f, 1f);
		Assert.Equal(1f, stunting.trickMultiplier);
		Assert.Equal(0, stunting.currentSequence.score);
	}

	[Fact]
	public void FunctionKeysTakeAScreenshotHideTheGuiAndShowTheRoom()
	{
		ToLevel();
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured around F5 and restored in finally, even if the command
		// throws.
		Console.SetOut(output);
		try { GameRun.Do("key F5"); }
		finally { Console.SetOut(console); }
		Assert.Contains("[Screenshot] CD2Screenshot_", output.ToString());

		Camera guiCam = GameGUI.SP.GetComponentInChildren<Camera>();
		// Each F11 press toggles the GUI camera, so two presses restore it.
		GameRun.Do("key F11");
		Assert.False(guiCam.enabled);
		GameRun.Do("key F11");
		Assert.True(guiCam.enabled);

		// LeftBracket turns DebugUI on, and GUI.Record then holds the room line and the first
		// player's name. Pressing it again leaves the record empty.
		GameRun.Do("key LeftBracket");
		Assert.True(GameManager.SP.GetComponent<DebugUI>().enabled);
		Assert.Contains("  " + PhotonNetwork.room, GUI.Record);
		Assert.Contains("Player 1 Name[" + PlayerManager.SP.playerName + "]", GUI.Record);
		GameRun.Do("key LeftBracket");
		Assert.Empty(GUI.Record);
	}

	[Fact]
	public void QuittingTheProgramInALevelKeepsTheCashForTheNextRun()
	{
		string prefs = ToLevel();
		// The expected total is taken before the 1,234 is given. Quitting and rebooting on the
		// same file must then show that total.
		int cash = PlayerManager.SP.GetCash() + 1234;
		PlayerManager.SP.GiveCash(1234, true);
		GameRun.Do("quit");
		GameRun.ToMainMenu("LinuxPlayer", prefs);
		Assert.Equal(cash, PlayerManager.SP.GetCash());
	}
}

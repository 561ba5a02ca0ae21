using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>What driving feeds: the car's upgrade XP, the level's kilometres, crashes, horns, and the events' targets.</summary>
public class DrivingTests
{
	static GameObject Car { get { return GameManager.SP.GetPlayer(); } }
	static PlayerManager PM { get { return PlayerManager.SP; } }

	/// <summary>A fresh profile (with an hour of XP boost bought) into Canyons, then a minute of circling and boosting ahead.</summary>
	static CarInfo DriveAMinute(bool xpBoost)
	{
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		if (xpBoost) PlayerPrefs.SetString("bID1", (DateTime.Now.Ticks / 10000000 + 3600).ToString());
		Boot.Start();
		GameRun.Do("wait 15");
		Random.InitState(7);
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 23", "key W+D 30", "key W+LeftShift 30");
		return PM.GetCarInfo();
	}

	[Fact]
	public void AMinutesDriveRaisesTheCarsStatsTwiceAsFastWithAnXPBoostAndTheHudGarageAndSaveFollow()
	{
		CarInfo car = DriveAMinute(true);
		float[] boosted = { car.accelCounter, car.topSpeedCounter, car.handlingCounter, car.boostCounter };
		car = DriveAMinute(false);
		float[] xp = { car.accelCounter, car.topSpeedCounter, car.handlingCounter, car.boostCounter };
		Assert.All(xp, v => Assert.True(v > 50f));
		Assert.Equal(boosted, xp.Select(v => v * 2), (a, b) => Math.Abs(a - b) < 0.01f);
		Assert.True(GameGUI.SP.carProgressBar.sliderValue > 0f);

		// Saved on leaving the level; past its first level, the acceleration shows one higher in the garage, the others are on the way.
		Assert.True(car.accelCounter > PlayerManager.XPPerLevel);
		GameRun.Do("key Escape", "press OnPress_QuitGame", "wait 1", "press OnPress_Garage", "wait 2");
		Assert.Equal(2, GameRun.Scene);
		Assert.Equal(xp, new[] { PM.GetCarInfo().accelCounter, PM.GetCarInfo().topSpeedCounter, PM.GetCarInfo().handlingCounter, PM.GetCarInfo().boostCounter });
		Assert.Equal(("LVL 2", "LVL 1"), (GarageGUI.SP.accelerationText.text, GarageGUI.SP.handlingText.text));
	}

	[Fact]
	public void TheKilometresDrivenInALevelShowInTheLevelSelect()
	{
		EventTests.ToLevel();
		GameRun.Do("key W+D 40", "key Escape", "press OnPress_QuitGame", "wait 1");
		Assert.InRange(PlayerPrefs.GetFloat("statsDistanceDriven0"), 1.5f, 2.5f);
		// Completed, the level select shows the level's stats instead of what is left to do.
		LevelManager.SP.gapsHitPerLevel[0] = LevelManager.SP.totalGapsPerLevel[0];
		LevelManager.SP.eventsWon[0] = 1;
		LevelManager.SP.totalScore[0] = 50000;
		GameRun.Do("press OnPress_Play", "wait 1");
		Assert.EndsWith("\n2KM", LevelSelectGUI.SP.stats1data.text);
	}

	[Fact]
	public void AHardHitCountsACrashASoftTouchNoneAndTouchingTheCrownHoldersCarTakesTheCrown()
	{
		EventTests.ToLevel();
		// Over the ramp ahead, stopped, then fast in reverse into the ramp's high end; then gently back against it.
		GameRun.Do("key W 6", "key Space 3", "key S 4");
		Assert.Equal(1, PM.totalCrashes);
		GameRun.Do("key W 0.5", "key Space 2", "key S 0.5", "wait 3");
		Assert.InRange(Car.transform.position.z, 823f, 826f);
		Assert.Equal(1, PM.totalCrashes);

		// Another player's car arrives; the crown goes to its owner (the stand-in's offline room knows no other player, so none).
		Event_KingOfTheCrown crown = EventTests.Play<Event_KingOfTheCrown>(GameEventType.PassTheBomb);
		PhotonPlayer rival = new PhotonPlayer(false, 2, "Rival");
		typeof(GameManager).GetMethod("SetPlayerViewIDAndCar", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(GameManager.SP, new object[] { 1, rival.ID * PhotonNetwork.MAX_VIEW_IDS + 1, new PhotonMessageInfo(rival) });
		GameObject rivalCar = GameManager.SP.GetCarFromPlayer(rival);
		crown.currentTarget = rivalCar.GetPhotonView().owner;
		GameRun.Do("key W 1", "key Space 2", "wait 2");
		rivalCar.transform.position = Car.transform.position + Car.transform.forward * 8f;
		rivalCar.transform.rotation = Car.transform.rotation;
		GameRun.Do("key W 1");
		Assert.Same(PhotonNetwork.player, crown.currentTarget);
		Assert.Equal(1, PM.totalCrashes);

		GameRun.Do("key Escape", "press OnPress_QuitGame", "wait 6");
		Assert.Contains("Crashes: 1", MainMenuGUI.SP.playerStats1.text);
	}

	[Fact]
	public void TheHundredthHonkEarnsItsAchievement()
	{
		EventTests.ToLevel();
		for (int i = 0; i < 99; i++) GameRun.Do("key H");
		Assert.False(Achievements.GotAchievement(Achievement.HONK_100_TIMES));
		GameRun.Do("key H");
		Assert.Equal(100, PM.totalHorns);
		Assert.True(Achievements.GotAchievement(Achievement.HONK_100_TIMES));
	}

	[Fact]
	public void DuringATagEventTheArrowPointsAtTheNearestRamp()
	{
		EventTests.ToLevel();
		EventTests.Play<Event_Tag>(GameEventType.Tag);
		GameRun.Do("wait 2");
		GameObject arrow = EventManager.SP.arrowIndicator;
		Assert.True(arrow.activeSelf);
		Transform nearest = EventManager.SP.stuntObjectsRoot.transform.Cast<Transform>().OrderBy(r => Vector3.Distance(r.position, Car.transform.position)).First();
		Assert.Equal("Ramp", nearest.name);
		Vector3 to = nearest.position - arrow.transform.position;
		Assert.InRange(Mathf.DeltaAngle(arrow.transform.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg), -2f, 2f);
	}
}

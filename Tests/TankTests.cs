using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tank mode: the menu's tank level, the tank garage's play, the battle scene (8) and its event.</summary>
public class TankTests
{
	static PlayerManager PM { get { return PlayerManager.SP; } }

	static GameObject Tank { get { return GameManager.SP.GetPlayer(); } }

	static Event_TankBattle Battle { get { return EventManager.SP.currentEvent as Event_TankBattle; } }

	/// <summary>Runs half seconds until the condition holds, for at most the given game time.</summary>
	static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0; !done() && t < seconds; t += 0.5f) GameRun.Do("wait 0.5");
		Assert.True(done());
	}

	/// <summary>Level select (Tank Battles opened with the credits' Q+K) -> Tank Battles -> play.</summary>
	const string PlayTankBattles = "press OnPress_OpenCredits|key Q+K|press OnPress_CloseCredits|press OnPress_Play|press OnPress_PrevLevel|press OnPress_PlayLevel|wait 3";

	/// <summary>
	/// Main menu -> Tank Battles -> tank garage -> select -> scene 8, where the game goes local
	/// and the first battle starts after its 5 s warmup.
	/// </summary>
	static string ToBattle(string prefs = null)
	{
		prefs = GameRun.ToMainMenu("LinuxPlayer", prefs);
		GameRun.Do(PlayTankBattles.Split('|'));
		Assert.Equal(7, GameRun.Scene);
		GameRun.Do("press OnPress_SelectCar", "wait 3");
		Assert.Equal(8, GameRun.Scene);
		Until(() => Battle, 40f);
		return prefs;
	}

	[Fact]
	public void Level4PlaysTheTankGarageWhosePlayLoadsTheBattleWithTheSelectedTank()
	{
		ToBattle();
		Assert.Equal("tank_scout(Clone)", Tank.name);
		Assert.True(GameUtils.IsInTankMode());
		for (int z = 1; z <= 5; z++) Assert.NotNull(GameObject.Find("LEVEL_" + z));
	}

	[Fact]
	public void TheBattleSpawnsTheTankChosenInTheGarageAndNeverALockedOne()
	{
		// A profile whose car is the owned car 2, also the index of the locked Medium tank.
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		PlayerPrefs.SetInt("firstStartup", 1);
		PlayerPrefs.SetInt("car2unlocked", 1);
		PlayerPrefs.SetInt("selectedCar", 2);
		Boot.Start();
		GameRun.Do("wait 15");
		GameRun.Do(PlayTankBattles.Split('|'));
		GameRun.Do("press OnPress_NextCar", "press OnPress_NextCar", "press OnPress_SelectCar", "wait 5");
		Assert.Equal("tank_scout(Clone)", Tank.name);
		GameRun.Do("press OnPress_QuitGame", "wait 3");
		GameRun.Do(PlayTankBattles.Split('|'));
		// Light bought (and saved), then back to the menu: the garage opens on Light, and the locked Medium shown at play falls back to it.
		GameRun.Do("press OnPress_NextCar", "press OnPress_Unlock", "press OnPress_BackToMain", "wait 3");
		Assert.Equal(1, GameRun.Scene);
		GameRun.Do(PlayTankBattles.Split('|'));
		GameRun.Do("press OnPress_NextCar", "press OnPress_SelectCar", "wait 5");
		Assert.Equal("tank_light(Clone)", Tank.name);
		GameRun.Do("press OnPress_QuitGame", "wait 3");
		GameRun.Do(PlayTankBattles.Split('|'));
		// Scout chosen.
		GameRun.Do("press OnPress_PrevCar", "press OnPress_SelectCar", "wait 5");
		Assert.Equal("tank_scout(Clone)", Tank.name);
	}

	[Fact]
	public void TheBattleRunsInItsAreaEndsOnTimePaysTheKillsAndShowsTheTankBoard()
	{
		ToBattle();
		int area = (int)PhotonNetwork.room.customProperties["area"];
		Assert.Equal(area, GameManager.SP.lastSpawnpointArea);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<SpawnPoint>(), s => s.spawnPointArea == area &&
			Vector3.Distance(s.transform.position, Tank.transform.position) < 0.5f);
		Assert.NotNull(Battle);
		Assert.Equal(1, PM.totalTankMatches);
		int cash = PM.GetCash();

		// Two kills, as the tank combat (not in the first commit) would count them; a bot with one and no other figures.
		Battle.currentScore = 2;
		EventTests.Bot("Ann", 1f);
		GameManager.SP.RebuildAllPlayersArray();
		GameRun.Do("wait 2");
		Assert.Equal(0.1f, GameGUI.SP.carProgressBar.sliderValue, 3);
		Assert.Equal(0.1f, GameGUI.SP.playerLevelProgressBar.sliderValue, 3);
		GameRun.Do("wait 119");
		Assert.False(Battle.enabled);
		Assert.True(EventGUI.SP.TBSB_Parent.activeSelf);
		Assert.All(new[] { EventGUI.SP.TBSB_Kills, EventGUI.SP.TBSB_Deaths, EventGUI.SP.TBSB_Wins }, l => Assert.Equal(2, l.text.Count(c => c == '\n')));
		Assert.Equal("Reward\nKills\nDeaths\nSuicides\nAir shots\nLong shots", EventGUI.SP.extraStats3.text);
		Assert.StartsWith("500\n0\n0\n", EventGUI.SP.extraStats4.text);
		Assert.Equal(1.3f, EventGUI.SP.endLevel, 3);
		GameRun.Do("wait 10");
		Assert.Equal(cash + 500, PM.GetCash());
		Assert.Equal(1, PM.totalMatchesWon);
		Assert.Equal(300, PM.battleXP);
		Assert.Equal(2, PM.totalTankScore);
		Assert.False(EventGUI.SP.TBSB_Parent.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("totalMatchesWon"));
	}

	[Fact]
	public void CratesNearTheTankGiveCashRapidFireOrANitroRefill()
	{
		ToBattle();
		Func<PickupCrate[]> landed = () => UnityEngine.Object.FindObjectsOfType<PickupCrate>().Where(c => c.transform.position.y < 0.1f).ToArray();
		Until(() => landed().Length >= 5, 100f);
		PlayerController pc = Tank.GetComponent<PlayerController>();
		Shooter[] guns = Tank.GetComponentsInChildren<Shooter>();
		Assert.Single(guns);
		// Crates land near the tank, some close together: driving onto one may take its neighbours too.
		var types = landed().ToDictionary(c => c, c => c.balloon.material.color == c.rapidFireColor ? 1 : c.balloon.material.color == c.nitroColor ? 2 : 0);
		bool[] seen = new bool[3];
		while (types.Count > 0)
		{
			PickupCrate crate = types.Keys.First();
			int cash = PM.GetCash();
			pc.boostLeft = 0;
			foreach (Shooter g in guns) g.fastFirePowerupTime = 0;
			Tank.transform.position = crate.transform.position + Vector3.up;
			GameRun.Do("wait 0.1");
			int[] taken = types.Where(kv => !kv.Key).Select(kv => kv.Value).ToArray();
			Assert.False(crate);
			foreach (int t in taken) seen[t] = true;
			types = types.Where(kv => kv.Key).ToDictionary(kv => kv.Key, kv => kv.Value);
			Assert.Equal(cash + 500 * taken.Count(t => t == 0), PM.GetCash());
			Assert.All(guns, g => Assert.Equal(taken.Contains(1), g.fastFirePowerupTime > 9.8f));
			Assert.Equal(taken.Contains(2), pc.boostLeft == pc.maxBoost);
		}
		Assert.All(seen, Assert.True);
	}

	[Fact]
	public void TheGunFiresOnTheLeftButtonOncePerReloadFasterWithRapidFireAndCountsAHitOnAVehicleInFront()
	{
		ToBattle();
		GameGUI gui = GameGUI.SP;
		// The scout's fireRate 3: a shot each 1/3 s, each 1/6 s with rapid fire.
		GameRun.Do("key Mouse0", "wait 0.2", "key Mouse0");
		Assert.Equal(1, PM.totalShots);
		Assert.False(gui.bulletIcon.enabled);
		Assert.InRange(gui.multiplierBar.fillAmount, 0.5f, 0.9f);
		GameRun.Do("wait 0.2");
		Assert.True(gui.bulletIcon.enabled);
		Assert.False(gui.multiplierX.enabled);

		Tank.GetComponentInChildren<Shooter>().fastFirePowerupTime = 10f;
		GameRun.Do("key Mouse0", "wait 0.2", "key Mouse0");
		Assert.Equal(3, PM.totalShots);
		Assert.True(gui.multiplierX.enabled);
		Assert.Equal(0, PM.totalHits);

		Transform front = new GameObject("front").transform;
		front.position = Tank.transform.position + Tank.transform.forward * 10f;
		GameUtils.SpawnVehicle(1, front);
		GameRun.Do("wait 0.2", "key Mouse0");
		Assert.Equal(1, PM.totalHits);
		GameRun.Do("press OnPress_QuitGame", "wait 3");
		Assert.Equal(4, PlayerPrefs.GetInt("totalShots"));
		Assert.Equal(1, PlayerPrefs.GetInt("totalHits"));
	}

	[Fact]
	public void TankTotalsAreSavedAndTheTankGarageShowsThem()
	{
		string prefs = GameRun.ToMainMenu();
		PlayerPrefs.SetInt("tank0kills", 3);
		PlayerPrefs.SetInt("tank0deaths", 2);
		PlayerPrefs.Save();
		ToBattle(prefs);
		Until(() => !EventManager.SP.currentEvent, 140f);
		GameRun.Do("press OnPress_QuitGame", "wait 3");
		GameRun.Do(PlayTankBattles.Split('|').Take(5).Concat(new[] { "press OnPress_BackToMain", "wait 1", "press OnPress_Garage", "wait 2" }).ToArray());
		Assert.Equal(7, GameRun.Scene);
		GarageGUI gui = GarageGUI.SP;
		Assert.Equal("LVL 1", gui.carLevelLabel.text);
		Assert.Equal(0.1f, gui.carProgressBar.sliderValue, 3);
		Assert.Equal("Kills: 3 Deaths: 2 K/D: 1.5", gui.tankKDR.text);
		Assert.Contains("Matches played: [DDDD22]1[-], Time played: [DDDD22]0:02[-], Matches won: [DDDD22]0[-]", gui.tankGlobalStats.text);
		Assert.Equal(1, PlayerPrefs.GetInt("totalTankMatches"));
		Assert.Equal(100, PlayerPrefs.GetInt("battleXP"));
	}

	[Fact]
	public void QuittingTheBattleSavesAndReturnsToTheMainMenu()
	{
		string prefs = ToBattle();
		GameRun.Do("press OnPress_QuitGame", "wait 3");
		Assert.Equal(1, GameRun.Scene);
		Assert.InRange(PlayerPrefs.GetFloat("totalTankPlaytime"), 20f, 35f);
		GameRun.Do("quit");
		GameRun.ToMainMenu(prefs: prefs);
		Assert.Equal(1, PM.totalTankMatches);
		Assert.InRange(PM.totalTankPlaytime, 20f, 35f);
	}

	// ---- The rules these rest on ----

	[Fact]
	public void ATankBattleBuildHidesTheVanAndGoesToTheTankGarage()
	{
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		((BuildSettings)Resources.Load("BuildSettings")).tankBattle = true;
		Boot.Start();
		GameRun.Do("wait 15");
		MainMenuGUI gui = MainMenuGUI.SP;
		Assert.False(gui.getVanButton.activeSelf);
		Assert.Equal(4, PM.selectedLevel);
		Assert.NotNull(UnityEngine.Object.FindObjectsOfType<TankStatsModifier>().SingleOrDefault());
		GameRun.Do("press OnPress_Garage", "wait 2");
		Assert.Equal(7, GameRun.Scene);
	}

	[Fact]
	public void ReachingScoreToWinEndsTheBattleAtOnceAndAScorelessBattleForfeitsTheReward()
	{
		ToBattle();
		Event_TankBattle first = Battle;
		first.currentScore = first.scoreToWin;
		GameRun.Do("wait 1");
		Assert.False(first.enabled);
		Assert.True(first.timeLeft > 100f);
		Assert.Equal(5000, first.GetPlayerReward());

		// The next battle: no kill, so EventManager gives nothing (a score of 0 forfeits), but the match counts and gives 100 battle XP.
		Until(() => Battle && Battle != first, 40f);
		int cash = PM.GetCash();
		Until(() => !EventManager.SP.currentEvent, 140f);
		Assert.Equal(cash, PM.GetCash());
		Assert.Equal(2, PM.totalTankMatches);
		Assert.Equal(1, PM.totalMatchesWon);
		Assert.Equal(2200, PM.battleXP);
	}
}

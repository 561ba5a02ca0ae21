/*
 * Tests that drive the game through scripted GameRun commands (button presses, held keys and
 * waits) and then read the results off the singletons (PlayerManager.SP, GameManager.SP,
 * LevelManager.SP, GameGUI.SP, Achievements.SP) and from PlayerPrefs. Each test boots its own run:
 * first to the main menu, sometimes with a profile filled in beforehand, then into a level, then
 * inputs, then assertions. The Pay helper skips driving altogether. It builds a combo by hand and
 * runs EndCombo then EndSequence, so scoring, cash and achievements can be checked with exact
 * numbers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Stunts, gaps, level progress, achievements and stats, from a level entered as the start program does.</summary>
public class StuntTests
{
	static PlayerManager PM { get { return PlayerManager.SP; } }
	/// <summary>
	/// This is read afresh on every access, so after a scene change or relaunch it refers to the
	/// car that currently exists.
	/// </summary>
	static VehicleStunting Stunting { get { return GameManager.SP.GetPlayer().GetComponent<VehicleStunting>(); } }

	/// <summary>Main menu, level select, the first level; the car stands at its spawn point.</summary>
	static string ToLevel(string platform = "LinuxPlayer", string prefs = null)
	{
		// The profile returned by ToMainMenu is passed back out so that a caller can relaunch on
		// the same saved data later.
		prefs = GameRun.ToMainMenu(platform, prefs);
		// The wait gives the level time to load and the car time to settle at its spawn point
		// before any input.
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 12");
		return prefs;
	}

	/// <summary>
	/// Tricks with a score of zero are dropped, so tricks that were logged but not scored do not
	/// appear; the rest keep their recorded order.
	/// </summary>
	static List<TrickType> Tricks(Combo combo) { return combo.tricks.Where(t => t.score != 0).Select(t => t.trickType).ToList(); }

	[Fact]
	public void AJumpOffTheRampRecordsGapAirtimeAFlipAndTheLandingAndTheHudShowsThem()
	{
		ToLevel();
		GameRun.Do("key W+LeftShift 4", "key R 2");
		// The order follows the order in which the combo recorded the tricks.
		Assert.Equal(new[] { TrickType.Frontflip, TrickType.Airtime, TrickType.Gap }, Tricks(Stunting.currentCombo));
		Assert.StartsWith("1x Frontflip + 1.9s Air Time + Canyons gap 1", GameGUI.SP.stuntText.text);
		Assert.Equal(Stunting.currentSequence.score.ToString("N0"), GameGUI.SP.stuntSequenceScore.text);

		GameRun.Do("wait 1.2");
		Assert.True(GameManager.SP.GetPlayer().GetComponent<VehiclePhysics>().chassis.onGround);
		// Landed: the combo ended, its points raised the multiplier past 2x, and the HUD shows the 2.
		Combo landed = Stunting.currentSequence.combos.First(c => c.score != 0);
		// The multiplier is 1 plus a thousandth of the combo's points; for example, a 1200-point
		// combo gives 2.2. The comparison is to three decimals.
		Assert.Equal(1f + landed.score * 0.001f, Stunting.trickMultiplier, 3);
		// Label index is the whole-number multiplier minus one, so index 1 is the 2x label; the
		// other tests use [3] for 4.x and [4] for 5x.
		Assert.True(GameGUI.SP.multiplierTexts[1].enabled);
		// The combo score shown is the points times the truncated multiplier, 2 here.
		Assert.Equal((landed.score * 2).ToString("N0"), GameGUI.SP.stuntComboScore.text);
	}

	[Fact]
	public void ASequenceEndsThreeSecondsAfterTheLastTrickAndPaysItsPointsTimesTheMultiplier()
	{
		ToLevel();
		int cash = PM.GetCash();
		GameRun.Do("key S 3.5", "wait 2");
		// A reverse take-off through the gap behind the spawn points, landed clean.
		Assert.Equal(new[] { TrickType.Reverse, TrickType.Airtime, TrickType.Gap, TrickType.Cleanlanding }, Tricks(Stunting.currentSequence.combos[0]));
		// Nothing has been paid yet, because cash only arrives when the sequence ends.
		Assert.Equal(cash, PM.GetCash());
		// It rolls out over the simple gap, which adds to the sequence and holds off its end.
		int points = 0;
		bool touchdown = false;
		// This polls frame by frame until the sequence empties, which means it has ended and been
		// paid. The frame cap keeps a stuck sequence from looping forever.
		for (int frames = 0; Stunting.currentSequence.combos.Count != 0; frames++)
		{
			// The points are captured on each frame before the sequence clears. The cast truncates
			// the multiplier, so 2.9x pays as 2x.
			points = Stunting.currentSequence.score * (int)Stunting.trickMultiplier;
			touchdown |= Stunting.currentSequence.combos.SelectMany(c => c.tricks).Any(t => t.trickString == "Canyons touchdown");
			Assert.True(frames < 500);
			GameRun.Do("wait 0");
		}
		Assert.True(touchdown);
		Assert.Equal(points, Stunting.totalScore);
		Assert.Equal(points, PM.totalScore);
		Assert.Equal(points, LevelManager.SP.totalScore[0]);
		Assert.Equal(points, LevelManager.SP.statsHighestCombo[0]);
		// Cash is the payout divided by 50 in integer division; for example, 2498 points gives 49.
		Assert.Equal(cash + points / 50, PM.GetCash());
		Assert.Equal("+" + points / 50, GameGUI.SP.cashAddedContainer.GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void AGapPassedInTheAirIsStoredRecolouredAndCountedAndTheLevelProgressShows()
	{
		// One gap of the six was found on an earlier run.
		ToMainMenuWith(("Canyons gap 4", 1), ("gapsHitInLevel0", 1));
		ToLevelFromMenu();
		// Single throws unless exactly one trigger has this name.
		GapTrigger gap = Object.FindObjectsOfType<GapTrigger>().Single(g => g.gapName == "Canyons gap 1");
		// A gap not yet found shows the to-do colour.
		Assert.Equal(LevelManager.SP.gapTodoColor, gap.GetComponentInChildren<Renderer>().material.color);

		GameRun.Do("key W 6");
		Assert.Equal(500, Stunting.currentCombo.tricks.Single(t => t.trickType == TrickType.Gap).score);
		Assert.Equal(1, PlayerPrefs.GetInt("Canyons gap 1"));
		// The stored count went from the preset 1 to 2.
		Assert.Equal(2, LevelManager.SP.gapsHitPerLevel[0]);
		Assert.Equal(2, PlayerPrefs.GetInt("gapsHitInLevel0"));
		Assert.Equal(Color.white, gap.GetComponentInChildren<Renderer>().material.color);
		// Gaps make up 30% of progress: two of six gives 0.3 × 2/6 = 10%.
		Assert.Equal(Language.Get("LEVEL_PROGRESS", "Game") + " 10%", EventGUI.SP.feedbackText.text);
	}

	/// <summary>A run of the desktop game whose profile already holds these values.</summary>
	static void ToMainMenuWith(params (string key, int value)[] prefs)
	{
		// The profile values have to be written between Setup and Start so the game reads them
		// when it boots.
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
		Boot.Start();
		GameRun.Do("wait 15");
	}

	[Fact]
	public void FindingTheLastMissingGapCompletesTheLevelAndTheLevelSelectThenOpensTheNext()
	{
		// Every gap of every level but one has been found.
		ToMainMenuWith(("Canyons gap 2", 1), ("Canyons gap 3", 1), ("Canyons gap 4", 1), ("Canyons gap 5", 1), ("Canyons gap 6", 1),
			("gapsHitInLevel0", 5), ("gapsHitInLevel1", 7), ("gapsHitInLevel2", 8), ("gapsHitInLevel3", 10), ("eventsWonInLevel0", 1), ("totalScoreInLevel0", 50000));
		// Level 0 is incomplete, so the next level is still locked and playing starts scene 1.
		GameRun.Do("press OnPress_Play", "press OnPress_NextLevel", "press OnPress_PlayLevel", "wait 2");
		Assert.Equal(1, GameRun.Scene);

		GameRun.Do("press OnPress_PrevLevel", "press OnPress_PlayLevel", "wait 12");
		// Five of six gaps give 0.3 × 5/6 = 0.25, so events and score already supply the other
		// 0.7. The sixth gap adds the last 0.05.
		Assert.Equal(0.95f, LevelManager.SP.GetLevelProgress(), 3);
		GameRun.Do("key W 6");
		Assert.Equal(1f, LevelManager.SP.GetLevelProgress(), 3);
		Assert.Equal(Language.Get("LEVEL_PROGRESS", "Game") + " 100%", EventGUI.SP.feedbackText.text);
		// After 3.5 s the completion message replaces the progress message.
		GameRun.Do("wait 3.5");
		Assert.Equal(Language.Get("LEVEL_COMPLETED", "Game"), EventGUI.SP.feedbackText.text);
		Assert.True(GameGUI.SP.nextLevelButton.gameObject.activeSelf);
		Assert.True(Achievements.GotAchievement(Achievement.COMPLETED_LEVEL_1) && Achievements.GotAchievement(Achievement.FIND_ALL_GAPS));

		GameRun.Do("press OnPress_QuitGame", "wait 2");
		// Quitting saves the full gap count of six.
		Assert.Equal(6, PlayerPrefs.GetInt("gapsHitInLevel0"));
		GameRun.Do("press OnPress_Play", "press OnPress_NextLevel", "press OnPress_PlayLevel", "wait 2");
		// With level 0 complete, the next level opens and scene 4 loads.
		Assert.Equal(4, GameRun.Scene);
	}

	[Fact]
	public void LeavingTheLevelThroughTheWaterEarnsAnAchievementThatTheMainMenuCounts()
	{
		ToLevel();
		List<string> log = new List<string>();
		// Log messages are collected from here on so the Steam skip line can be found.
		Application.logMessageReceived += (m, s, t) => log.Add(m);
		GameRun.Do("key W 10", "wait 1");
		Assert.True(Achievements.GotAchievement(Achievement.LEFT_LEVEL));
		Assert.Equal(1, PlayerPrefs.GetInt("ACH_LEFT_LEVEL"));
		Assert.Equal("You drove out of the level!", Achievements.SP.popupText.text);
		Assert.Equal("Out of Bounds", Achievements.SP.titleText.text);
		Assert.Contains("Steam achievement LEFT_LEVEL skipped: no Steam client", log);
		// With a fresh profile, this achievement is the only one unlocked.
		Assert.Equal(1, Achievements.SP.GetUnlockedAchievments());

		GameRun.Do("press OnPress_QuitGame", "wait 2", "press OnPress_OpenAchievements");
		Assert.EndsWith(" 1/" + Achievements.SP.GetTotalAchievements(), MainMenuGUI.SP.achievementsTitle.text);
	}

	[Fact]
	public void DriftAndScoreTotalsAreSavedAndShownInTheMainMenuTicker()
	{
		// The profile is kept so the same saved totals can be reopened after quitting.
		string prefs = ToLevel();
		GameRun.Do("key W 3", "key D+Space 0.4", "key W+D 4");
		// A drift distance in this range shows that the handbrake turn produced a long drift.
		Assert.InRange(PM.totalDriftDistance, 50f, 100f);
		Trick drift = Stunting.currentSequence.combos.SelectMany(c => c.tricks).Single(t => t.score != 0);
		Assert.Equal(TrickType.Drift, drift.trickType);
		// Waiting past the three seconds that end a sequence means the drift is paid before the
		// game quits.
		GameRun.Do("wait 4", "quit");

		// Relaunching on the saved profile shows that the totals survived the restart; the drift
		// was paid at 1x, so the totals equal its score.
		GameRun.ToMainMenu("LinuxPlayer", prefs);
		Assert.Equal(drift.score, PM.totalScore);
		Assert.Equal(drift.score, LevelManager.SP.statsHighestCombo[0]);
		string ticker = MainMenuGUI.SP.playerStats1.text;
		Assert.Contains(Language.Get("STAT_TOTALSCORE", "MainMenu") + ": " + drift.score, ticker);
		Assert.Contains(Language.Get("STAT_TOTALDRIFT", "MainMenu") + ": " + PM.GetTotalDriftDistance(), ticker);
	}

	// ---- The rules the jobs rest on ----

	/// <summary>Pays a sequence of one combo holding the given tricks (amount 0: an instant trick) at the multiplier.</summary>
	static int Pay(float multiplier, params (TrickType type, float amount)[] tricks)
	{
		VehicleStunting st = Stunting;
		Combo combo = new Combo();
		foreach (var t in tricks)
		{
			// For a gap, the amount is cast to an int and used as the gap's points; other tricks
			// with an amount use it as their size.
			if (t.type == TrickType.Gap) combo.DoGap("test gap", (int)t.amount);
			else if (t.amount == 0) combo.DoTrick(t.type);
			else combo.DoTrick(t.type, t.amount);
		}
		// The combo is added to the sequence and made current, so that EndCombo acts on this
		// combo.
		st.currentSequence.combos.Add(st.currentCombo = combo);
		st.trickMultiplier = multiplier;
		// Scored once as at a landing: a bonus counts when the combo had scored by the update before.
		st.isStunting = true;
		st.EndCombo();
		// Taking the change in totalScore isolates this payout from anything paid before.
		int before = st.totalScore;
		st.EndSequence();
		return st.totalScore - before;
	}

	[Fact]
	public void TrickScoresRoundAsTheFormulasSayAndBonusesNeedAScoringCombo()
	{
		ToLevel();
		Assert.Equal(200, Pay(1, (TrickType.Spin, 1.8f)));
		// Each pair puts an amount that scores next to one that is too small to score anything.
		Assert.Equal(0, Pay(1, (TrickType.Spin, 0.7f)));
		Assert.Equal(1000, Pay(1, (TrickType.Frontflip, 1.5f)));
		Assert.Equal(0, Pay(1, (TrickType.Backflip, 0.4f)));
		Assert.Equal(150, Pay(1, (TrickType.Airtime, 1.5f)));
		Assert.Equal(0, Pay(1, (TrickType.Airtime, 1f)));
		Assert.Equal(73, Pay(1, (TrickType.Drift, 73.4f)));
		Assert.Equal(0, Pay(1, (TrickType.Drift, 50f)));
		// A clean landing or reverse take-off alone earns nothing; in a scoring combo 500 and 250.
		Assert.Equal(0, Pay(1, (TrickType.Cleanlanding, 0f), (TrickType.Reverse, 0f)));
		// The gap's 750 points make the combo a scoring one, so the clean landing adds 500 and the
		// reverse take-off adds 250.
		Assert.Equal(750 + 500 + 250, Pay(1, (TrickType.Gap, 750f), (TrickType.Cleanlanding, 0f), (TrickType.Reverse, 0f)));
	}

	[Fact]
	public void APayoutIsPointsTimesTheWholeMultiplierWithAFiftiethAsCashDoubledByACashBoost()
	{
		// This runs on the Android platform, which has the shop and purchase flow used below.
		GameRun.ToMainMenu("Android");
		ToLevelFromMenu();
		int cash = PM.GetCash();
		// 1249 × (int)2.9 = 2498 points, and 2498 / 50 = 49 cash.
		Assert.Equal(2498, Pay(2.9f, (TrickType.Gap, 1249f)));
		Assert.Equal(cash + 49, PM.GetCash());
		// A combo with no tricks pays nothing even at 3x.
		Assert.Equal(0, Pay(3f));

		GameRun.Do("press OnPress_QuitGame", "wait 2", "press OnPress_Shop");
		// The test store approves the next purchase, so the cash boost goes through the shop
		// popups.
		UnityPurchasing.TestApproveNextPurchase();
		GameRun.Do("press OnPress_CashBoostDay", "press PopupOKPressed", "press OnPress_CloseShop");
		Assert.True(M2HIAP.IsCashBoostActive());
		ToLevelFromMenu();
		cash = PM.GetCash();
		Assert.Equal(2498, Pay(2.9f, (TrickType.Gap, 1249f)));
		// With the boost active, the same payout gives twice the cash: 98.
		Assert.Equal(cash + 98, PM.GetCash());
	}

	static void ToLevelFromMenu() { GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 12"); }

	[Fact]
	public void TheMultiplierGrowsWithComboPointsUpToFiveAndDecaysOnceTricksStop()
	{
		ToLevel();
		VehicleStunting st = Stunting;
		GameRun.Do("key W 5.9");
		// The multiplier is set while the car is in the air, so the landing's points push it
		// toward the cap.
		st.trickMultiplier = 4.5f;
		GameRun.Do("wait 1.5");
		// The multiplier is exactly 5, capped even though 4.5 plus the combo's thousandths would
		// go higher.
		Assert.Equal(5f, st.trickMultiplier);
		Assert.True(GameGUI.SP.multiplierTexts[4].enabled);
		int sequence = st.currentSequence.score;
		// Paid at 5x three seconds after the landing; a second later the multiplier starts to fall by 0.15 a second.
		GameRun.Do("wait 3");
		Assert.Equal(sequence * 5, st.totalScore);
		GameRun.Do("wait 3");
		// Once decay has begun at 0.15 a second, a few seconds bring it below 5 but not below 4.5.
		Assert.InRange(st.trickMultiplier, 4.5f, 4.95f);
		Assert.True(GameGUI.SP.multiplierTexts[3].enabled);
		GameRun.Do("wait 30");
		// After a long wait the decay stops at 1, and the 4x label goes off.
		Assert.Equal(1f, st.trickMultiplier);
		Assert.False(GameGUI.SP.multiplierTexts[3].enabled);
	}

	[Fact]
	public void HittingAWallInTheAirForASecondDropsTheComboAndItsPoints()
	{
		ToLevel();
		int cash = PM.GetCash();
		GameRun.Do("key W 5.8");
		// The car is in the air after the gap, with 500 points pending.
		Assert.Equal(500, Stunting.currentSequence.score);
		GameObject car = GameManager.SP.GetPlayer();
		// A cliff face right ahead of the flying car.
		GameObject wall = new GameObject("Wall");
		// The wall is placed 8 units ahead along z, so the car hits it while still flying.
		wall.transform.position = car.transform.position + new Vector3(0f, 0f, 8f);
		wall.AddComponent<BoxCollider>().size = new Vector3(200f, 60f, 2f);
		GameRun.Do("wait 1.5");
		// Points and HUD text are gone once contact has lasted about a second.
		Assert.Equal(0, Stunting.currentSequence.score);
		Assert.Equal("", GameGUI.SP.stuntText.text);
		GameRun.Do("wait 5");
		// Nothing was paid even after the sequence would have ended.
		Assert.Equal(0, Stunting.totalScore);
		Assert.Equal(cash, PM.GetCash());
	}

	[Fact]
	public void AGapPassedAgainWithinItsCooldownPaysAQuarterAndOnTheGroundOnlySimpleGapsAndGapsThatAllowItPay()
	{
		ToLevel();
		GameRun.Do("key W 6", "wait 1", "key W 3", "wait 2");
		Assert.Equal(1, LevelManager.SP.gapsHitPerLevel[0]);
		GameRun.Do("key W 6");
		// Passing again within the cooldown pays a quarter: 500 / 4 = 125. The found-gap count
		// does not rise.
		Assert.Equal(125, Stunting.currentCombo.tricks.Single(t => t.trickType == TrickType.Gap).score);
		Assert.Equal(1, LevelManager.SP.gapsHitPerLevel[0]);

		// The simple gap where the jump behind the spawn points rolls out pays on the ground, at most once in 15 s.
		GameObject car = GameManager.SP.GetPlayer();
		// Each pause is followed by a 2 s drive. The 4 s pause leaves 6 s since the last
		// touchdown, inside the 15 s cooldown; the 15 s pause clears it.
		foreach (var (pause, touchdowns) in new[] { (6f, 1), (4f, 0), (15f, 1) })
		{
			GameRun.Do("wait " + pause);
			// Position, heading and velocity are reset so every run starts the same way.
			car.transform.position = new Vector3(749f, 0.9f, 550f);
			car.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			car.GetComponent<Rigidbody>().velocity = Vector3.zero;
			// An empty sequence means the previous run's payout has finished.
			Assert.Empty(Stunting.currentSequence.combos);
			GameRun.Do("key W 2");
			Assert.Equal(touchdowns, Stunting.currentSequence.combos.SelectMany(c => c.tricks).Count(t => t.trickString == "Canyons touchdown" && t.score == 250));
		}

		// Two gaps moved onto the ground in the car's way: only the one that allows it counts there.
		GapTrigger[] gaps = Object.FindObjectsOfType<GapTrigger>().Where(g => g.gapName == "Canyons gap 3" || g.gapName == "Canyons gap 4").ToArray();
		for (int i = 0; i < 2; i++)
		{
			// The two gaps sit 20 units apart on the ground, in the path of a car heading along
			// +z.
			gaps[i].transform.position = new Vector3(749f, 1f, 715f + 20f * i);
			gaps[i].canBeTriggeredOnGround = gaps[i].gapName == "Canyons gap 4";
		}
		// The car starts at z 700 facing +z, so it drives through both gaps.
		car.transform.position = new Vector3(749f, 0.9f, 700f);
		car.transform.rotation = Quaternion.identity;
		car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		GameRun.Do("wait 1", "key W 3");
		// Only gap 4 counted, so the found-gap count goes from 1 to 2.
		Assert.Equal(2, LevelManager.SP.gapsHitPerLevel[0]);
		Assert.Equal(new[] { 0, 1 }, new[] { PlayerPrefs.GetInt("Canyons gap 3"), PlayerPrefs.GetInt("Canyons gap 4") });

		// Gap 1 chained to gap 3: driving on through gap 1 seconds after passing gap 3 on the ground earns no gap 1.
		Object.FindObjectsOfType<GapTrigger>().Single(g => g.gapName == "Canyons gap 1").startingPoint = gaps.Single(g => g.gapName == "Canyons gap 3");
		GameRun.Do("key W 6");
		// Both the ended combos and the current one are searched, so gap 1 is missing whether or
		// not its combo has ended.
		Assert.DoesNotContain(Stunting.currentSequence.combos.SelectMany(c => c.tricks).Concat(Stunting.currentCombo.tricks), t => t.trickString == "Canyons gap 1");
	}

	[Fact]
	public void ComboAchievementsNeedTheirFullAmounts()
	{
		ToLevel();
		// Every amount sits just short of what its achievement needs, for example a spin of 5.7
		// against 5.75.
		Pay(1, (TrickType.Spin, 5.7f), (TrickType.Frontflip, 2.4f), (TrickType.Airtime, 5.9f), (TrickType.Drift, 499f), (TrickType.Gap, 4999f));
		// Two frontflips do not count as a front and backflip.
		Pay(2, (TrickType.Frontflip, 0.6f), (TrickType.Frontflip, 0.6f));
		Assert.Equal(0, Achievements.SP.GetUnlockedAchievments());
		// Exactly 5.75 is enough.
		Pay(1, (TrickType.Spin, 5.75f));
		Pay(1, (TrickType.Frontflip, 0.6f), (TrickType.Backflip, 0.6f), (TrickType.Airtime, 6f));
		Pay(2, (TrickType.Gap, 5000f));
		Assert.True(new[] { Achievement.SPIN_1080, Achievement.FRONT_AND_BACKFLIP, Achievement.AIRTIME_6_SEC, Achievement.HIGH_COMBO_SCORE }.All(Achievements.GotAchievement));
		Assert.Equal(4, Achievements.SP.GetUnlockedAchievments());
	}

	[Fact]
	public void LevelProgressIsThirtyPercentGapsFortyEventsAndThirtyScoreEachCappedAtItsTarget()
	{
		GameRun.ToMainMenu();
		LevelManager lm = LevelManager.SP;
		lm.gapsHitPerLevel[1] = 7;
		// Seven gaps is level 1's full gap target, worth the whole 0.3.
		Assert.Equal(0.3f, lm.GetLevelProgress(1), 3);
		lm.eventsWon[1] = 2;
		// Two events won out of a target of three give 0.4 × 2/3.
		Assert.Equal(0.3f + 0.4f * 2 / 3, lm.GetLevelProgress(1), 3);
		lm.totalScore[1] = 50000;
		// 50000 points is half the score target, giving 0.15 of the 0.3.
		Assert.Equal(0.3f + 0.4f * 2 / 3 + 0.15f, lm.GetLevelProgress(1), 3);
		// Level 2 stays locked until level 1 is complete.
		Assert.False(lm.CanPlayLevel(2));
		lm.eventsWon[1] = 40;
		lm.totalScore[1] = 10000000;
		lm.gapsHitPerLevel[1] = 20;
		// Amounts above their targets are capped, so progress tops out at exactly 1.
		Assert.Equal(1f, lm.GetLevelProgress(1), 3);
		Assert.True(lm.CanPlayLevel(2));
		// The same rule keeps level 1 locked, because level 0 in this fresh profile is not
		// complete.
		Assert.False(lm.CanPlayLevel(1));
	}
}

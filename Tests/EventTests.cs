using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

public class EventTests
{
	static EventManager EM { get { return EventManager.SP; } }
	static GameObject Car { get { return GameManager.SP.GetPlayer(); } }
	static int Cash { get { return PlayerManager.SP.GetCash(); } }
	static object MyScore { get { return PhotonNetwork.player.customProperties["score"]; } }
	static string Text(string key) { return Language.Get(key, "Game"); }
	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

	/// <summary>Into the first level with a fixed random sequence; with wait 23 the offline room is there.</summary>
	internal static void ToLevel(float wait = 23f)
	{
		GameRun.ToMainMenu();
		Random.InitState(7);
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait " + wait);
	}

	/// <summary>An RPC to all on EventManager's second view, as the master's cycle sends them (SetRaceTrack, SetNextEvent).</summary>
	static void Rpc(string method, params object[] args)
	{
		PhotonNetwork.RPC(GameManager.SP.GetComponents<PhotonView>()[1], method, PhotonTargets.All, args);
	}

	static void Announce(GameEventType type, float warmup) { Rpc("SetNextEvent", PhotonNetwork.time + warmup, (int)type); }

	internal static T Play<T>(GameEventType type) where T : BaseEvent
	{
		Announce(type, 1f);
		GameRun.Do("wait 1.1");
		Assert.Equal(GameEventState.InEvent, EM.eventState);
		return GameManager.SP.GetComponent<T>();
	}

	/// <summary>After an event an offline room reconnects (RetryConnecting); no server answers, so a new offline room follows.</summary>
	static void BackOffline() { Until(() => EM.eventState == GameEventState.Waiting && PhotonNetwork.room != null, 45); }

	static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f) GameRun.Do("wait 0.5");
		Assert.True(done());
	}

	/// <summary>The car put into a trigger (a checkpoint, coin, gap or the water) for a few physics steps.</summary>
	static void MoveCarTo(Vector3 position)
	{
		Car.transform.position = position;
		Car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		GameRun.Do("wait 0.06");
	}

	/// <summary>The reward as the cash label shows it, after the 10 s that follow an event's end.</summary>
	static void Paid(int cash)
	{
		GameRun.Do("wait 10");
		Assert.Contains(GameGUI.SP.cashAddedContainer.GetComponentsInChildren<UILabel>(), l => l.text == "+" + cash.ToString("N0"));
	}

	/// <summary>A coin picked up; its value by its size (SetCoinType scales blue 1.25, red 1.75): 10, 25 or 50.</summary>
	static int Grab(Coin coin)
	{
		float scale = coin.transform.localScale.x;
		MoveCarTo(coin.transform.position);
		Assert.False(coin);
		return scale > 1.5f ? 50 : scale > 1.1f ? 25 : 10;
	}

	static int GrabBiggest(int n) { return All<Coin>().OrderByDescending(c => c.transform.localScale.x).Take(n).Sum(Grab); }

	[Fact]
	public void TheCycleCountsDownAnnouncesRunsAndClearsAnEventThenWaitsForTheNext()
	{
		ToLevel(10f);
		Assert.Equal(Text("EVENT_NOEVENT"), EventGUI.SP.eventText.text);
		Until(() => EM.eventState == GameEventState.Warmup, 20);
		GameEventType type = EM.curEventType;
		GameRun.Do("wait 5");
		Assert.Equal(Text("EVENT_EVENTCOMINGUP"), EventGUI.SP.eventText.text);
		Assert.StartsWith(Text("EVENT_" + type.ToString().ToUpper()) + " " + Text("EVENT_STARTING") + " 1", EventGUI.SP.infoMessageText.text);
		int matches = PlayerManager.SP.totalMatches;
		Until(() => EM.eventState == GameEventState.InEvent, 20);
		Assert.Equal("Event_" + type, EM.currentEvent.GetType().Name);
		Assert.Equal(matches + 1, PlayerManager.SP.totalMatches);

		// Idle, the player scores nothing (a race would end "not finished"): no reward, no win; the next comes in 30 s.
		int cash = Cash, wins = PlayerManager.SP.lifeTimeWins;
		Until(() => EM.eventState == GameEventState.Waiting, 200);
		Assert.True(EM.currentEvent == null && GameManager.SP.GetComponent<BaseEvent>() == null && MyScore == null);
		Assert.Equal(Text("SCORETAB_TOTALWINS") + ":", EventGUI.SP.scoreboardScoreTabText.text);
		Assert.Equal(Text("EVENT_NOEVENT") + ". " + Text("EVENT_NEXTEVENTIN") + " 00:30", EventGUI.SP.eventText.text + EventGUI.SP.eventTextNumber.text);
		if (type != GameEventType.Race) Assert.Equal((cash, wins), (Cash, PlayerManager.SP.lifeTimeWins));
		Until(() => EM.eventState == GameEventState.Warmup, 70);
		Assert.NotEqual(type, EM.curEventType);
	}

	[Fact]
	public void ARaceStartsAtItsFirstCheckpointTakesTheCheckpointsInOrderAndPaysForTheFinishTime()
	{
		ToLevel();
		Rpc("SetRaceTrack", -1);
		Announce(GameEventType.Race, 12f);
		GameRun.Do("wait 0.1");
		Assert.Equal(Text("EVENT_RACE") + " " + Text("EVENT_STARTING") + " 12\n" + Text("EVENT_PRESSTOLEAVE"), EventGUI.SP.infoMessageText.text);

		// Ten seconds before the start everyone is in: at the start line facing backwards along track 1, held.
		GameRun.Do("wait 2.5");
		RaceCheckpoint first = EM.raceTrackFirstCheckpoints[0].GetComponent<RaceCheckpoint>();
		Assert.True(Vector3.Distance(first.transform.position + Vector3.down * 4, Car.transform.position) < 0.5f);
		Assert.True(Vector3.Angle(first.prevCheckpoint.transform.position - first.transform.position, Car.transform.forward) < 1f);
		Vector3 start = Car.transform.position;
		GameRun.Do("key W 1");
		Assert.True(Vector3.Distance(start, Car.transform.position) < 0.5f);

		GameRun.Do("wait 9");
		Event_Race race = GameManager.SP.GetComponent<Event_Race>();
		Assert.True(first.prevCheckpoint.ren.material.color == Color.green && !first.ren.enabled);

		// Out of order counts for nothing; in order each one turns the next green, the last red.
		MoveCarTo(first.prevCheckpoint.prevCheckpoint.transform.position);
		Assert.Same(first.prevCheckpoint, race.nextCheckpoint);
		for (RaceCheckpoint cp = first.prevCheckpoint; cp != first; cp = cp.prevCheckpoint)
		{
			MoveCarTo(cp.transform.position);
			Assert.True(!cp.ren.enabled && race.nextCheckpoint == cp.prevCheckpoint);
		}
		Assert.Equal(Color.red, first.ren.material.color);
		MoveCarTo(first.transform.position);
		Assert.True(race.finished);
		Assert.Equal(Text("EVENT_FINISHTIME") + ": " + race.raceTime.ToString("N2"), EventGUI.SP.infoMessageText.text);
		GameRun.Do("wait 0.5");
		Assert.Equal(10000f - race.raceTime, (float)MyScore);
		Assert.Contains(race.raceTime.ToString("N2"), EventGUI.SP.scoreboardScore.text);

		// A race of a few seconds is worth (14 - 0) x 1000, capped at 10000; the goal time drops by 5.
		Paid(10000);
		Assert.Equal(175, PlayerPrefs.GetInt("eventSPEvent_Race"));
	}

	[Fact]
	public void ARaceLobbyCanBeSkippedAndAnUnfinishedRaceTimesOut()
	{
		ToLevel();
		Announce(GameEventType.Race, 15f);
		GameRun.Do("press EventMessageClicked");
		Assert.Equal(Text("EVENT_WAITINGFOROTHERS") + " " + Text("EVENT_RACE"), EventGUI.SP.eventText.text);
		GameRun.Do("wait 18.5");
		Assert.True(EM.eventState == GameEventState.Waiting && EM.currentEvent == null);

		BackOffline();
		Rpc("SetRaceTrack", 2);
		Announce(GameEventType.Race, 11f);
		GameRun.Do("wait 11.1");
		Event_Race race = (Event_Race)EM.currentEvent;
		Assert.Equal(EM.raceTrackFirstCheckpoints[1].GetComponent<RaceCheckpoint>().nextCheckpoint, race.nextCheckpoint);
		Until(() => race.finished, 185);
		Assert.Equal(Text("EVENT_HURRYUP"), EventGUI.SP.infoMessageText.text);
		GameRun.Do("wait 0.5");
		Assert.Equal(4500f, (float)MyScore);
		Assert.Equal(Text("EVENT_NOFINISH"), race.FormatScore(4500f));
	}

	[Fact]
	public void CoinsAreLaidOutOneAFramePickedUpByColourAndTheGoalDecidesTheReward()
	{
		ToLevel();
		Event_Collect collect = Play<Event_Collect>(GameEventType.Collect);
		Assert.Equal(Text("EVENTINFO_COLLECT_SP") + " 150 " + Text("EVENTINFO_COLLECT_SP2") + " " + Text("TIME_LEFT") + ": ", EventGUI.SP.eventText.text);
		GameRun.Do("wait 1");
		Assert.InRange(All<Coin>().Length, 40, 70);
		GameRun.Do("wait 9");
		Coin[] coins = All<Coin>();
		Assert.Equal(150, coins.Length);
		Assert.All(coins, c => Assert.True(c.transform.position.y < 2f && c.transform.position.x >= 150 && c.transform.position.z < 1350));
		Assert.Equal(new[] { 1f, 1.25f, 1.75f }, coins.Select(c => c.transform.localScale.x).Distinct().OrderBy(s => s));
		int score = GrabBiggest(5);
		Assert.True(score >= 150);
		Assert.Equal(score, collect.currentScore);
		Assert.Equal(145, All<Coin>().Length);

		// At the end the coins go; the goal of 150 was reached: $1000 per 100 points and a goal of 175 next time.
		Until(() => !collect.enabled, 120);
		Assert.Empty(All<Coin>());
		Assert.Equal(Text("EVENT_FINALSCORE") + ": " + score, EventGUI.SP.infoMessageText.text);
		Assert.Equal(175, PlayerPrefs.GetInt("eventSPEvent_Collect"));
		Paid(score / 100 * 1000);
	}

	[Fact]
	public void TheGapToFindIsMarkedAndFlyingThroughItWinsTheEvent()
	{
		ToLevel();
		Event_FindTheGap find = Play<Event_FindTheGap>(GameEventType.FindTheGap);
		GapTrigger target = All<GapTrigger>().Single(g => g.transform.position == find.GetIndicatorTarget());
		Assert.Equal(LevelManager.SP.gapAsTargetColor, target.GetComponentInChildren<Renderer>().material.color);
		Assert.Equal(Text("EVENTINFO_GAP_SP") + " " + Text("TIME_LEFT") + ": ", EventGUI.SP.eventText.text);
		Assert.True(EM.arrowIndicator.activeSelf);

		MoveCarTo(All<GapTrigger>().First(g => g != target).transform.position);
		GameRun.Do("wait 1");
		Assert.True(find.enabled);
		MoveCarTo(target.transform.position);
		Assert.True(!find.enabled && find.currentScore == 1000f && Achievements.GotAchievement(Achievement.FIND_THE_GAP));
		Assert.Equal(Text("EVENT_WON"), EventGUI.SP.infoMessageText.text);
		Assert.Equal(LevelManager.SP.gapDoneColor, target.GetComponentInChildren<Renderer>().material.color);

		// Found within 10 s: $5000; the goal time drops by 5.
		Paid(5000);
		Assert.Equal(115, PlayerPrefs.GetInt("eventSPEvent_FindTheGap"));
	}

	[Fact]
	public void TheBombRidesOnItsHolderWhoCannotBoostAndExplodesAfterSixtySeconds()
	{
		ToLevel();
		Event_KingOfTheCrown king = Play<Event_KingOfTheCrown>(GameEventType.PassTheBomb);
		Assert.True(king.currentTarget == PhotonNetwork.player && EM.markPlayerAsYellow == PhotonNetwork.player);
		GameObject bomb = GameObject.Find("Bomb(Clone)");
		Assert.True(Vector3.Distance(Car.transform.position + Car.transform.up * 4, bomb.transform.position) < 0.1f);

		PlayerController control = Car.GetComponent<PlayerController>();
		GameRun.Do("key W+LeftShift 2", "wait 5");
		Assert.True(control.disableBoost && control.boostLeft == control.maxBoost);
		Assert.True(Vector3.Distance(Car.transform.position + Car.transform.up * 4, bomb.transform.position) < 1f);
		Assert.InRange(king.currentScore, 7f, 9f);
		Assert.Equal((60f - king.currentScore).ToString("N2"), EventGUI.SP.eventTextNumber.text);
		Assert.StartsWith("[ff4500]", EventGUI.SP.scoreboardPlayers.text);

		// A holder who leaves within two seconds of taking the bomb: the master passes it to a player still here.
		PhotonPlayer ann = new PhotonPlayer(false, 0, "Ann");
		king.photonView.RPC("NewTarget", PhotonNetwork.player, ann);
		Assert.Same(ann, king.currentTarget);
		king.SendMessage("OnPhotonPlayerDisconnected", ann);
		Assert.Same(PhotonNetwork.player, king.currentTarget);

		// Into the water: the holder respawns and passes the bomb on (alone, to himself), keeping his seconds.
		float held = king.currentScore;
		MoveCarTo(GameObject.Find("Water").transform.position);
		Assert.Same(PhotonNetwork.player, king.currentTarget);
		Assert.True(king.currentScore >= held);

		Until(() => !king.enabled, 60);
		Assert.Equal(60f, king.currentScore);
		Assert.True(GameObject.Find("Bomb(Clone)") == null && !control.disableBoost && Achievements.GotAchievement(Achievement.EXPLODED_BOMB));
		Assert.Equal(Text("EVENT_WINNER_ALIVE"), EventGUI.SP.infoMessageText.text);
		Paid(4000);
	}

	[Fact]
	public void StuntAndTagScoreThePlayersStuntsWhileTheirTimeRunsAndStuntPaysByPoints()
	{
		ToLevel();
		Event_Stunt stunt = Play<Event_Stunt>(GameEventType.Stunt);
		VehicleStunting stunting = Car.GetComponent<VehicleStunting>();
		int before = stunting.totalScore;
		GapTrigger[] gaps = All<GapTrigger>().OrderByDescending(g => g.gapPoints).ToArray();
		// Dropped into a gap the car flies it; the combo ends when it lands.
		for (int i = 0; i < 3; i++)
		{
			MoveCarTo(gaps[i].transform.position);
			GameRun.Do("wait 2.2");
		}
		Assert.Equal(stunting.GetRealtimeScore() - before, stunt.currentScore);
		GameRun.Do("wait 4");
		Assert.Equal(stunting.totalScore - before, stunt.currentScore);
		Assert.Contains(stunt.FormatScore(stunt.currentScore), EventGUI.SP.scoreboardScore.text);
		Assert.Equal(Text("EVENT_STUNT") + " " + stunt.FormatScore(stunt.currentScore) + "/5000 " + Text("TIME_LEFT") + ": ", EventGUI.SP.eventText.text);

		int score = (int)stunt.currentScore;
		Until(() => !stunt.enabled, 120);
		Assert.Equal(Text("EVENT_FINALSCORE") + ": " + score.ToString("N0"), EventGUI.SP.infoMessageText.text);
		Paid(Math.Min(score / 1000 * 500, 10000));
		Assert.Equal(5500, PlayerPrefs.GetInt("eventSPEvent_Stunt"));

		// Tag counts finished combos only, with the multiplier of their end.
		BackOffline();
		Event_Tag tag = Play<Event_Tag>(GameEventType.Tag);
		MoveCarTo(gaps[3].transform.position);
		Assert.Equal(0f, tag.currentScore);
		GameRun.Do("wait 2.2");
		Assert.InRange(tag.currentScore, gaps[3].gapPoints, 100000);
		EM.ForceEventStop();

		// A level without the stunt objects root has no tag events: it ends at once.
		EM.stuntObjectsRoot = null;
		BackOffline();
		Assert.False(Play<Event_Tag>(GameEventType.Tag).enabled);
	}

	[Fact]
	public void TheMasterDropsCratesThatLandAndPayCashToTheCarThatDrivesIntoThem()
	{
		ToLevel();
		Until(() => All<PickupCrate>().Length > 0, 400);
		PickupCrate crate = All<PickupCrate>()[0];
		Vector3 p = crate.transform.position;
		Assert.True(p.y > 260f && p.x >= 150f && p.x < 1350f && p.z >= 150f && p.z < 1350f);
		Until(() => crate.transform.position.y == 0f, 35);

		Car.transform.rotation = Quaternion.identity;
		MoveCarTo(new Vector3(p.x, 1f, p.z - 20f));
		int crates = LevelManager.SP.statsCrates[0];
		GameRun.Do("key W 2");
		Assert.True(!crate && All<PickupCrate>().Length == 0);
		Assert.Equal(crates + 1, LevelManager.SP.statsCrates[0]);
		Assert.Contains(GameGUI.SP.cashAddedContainer.GetComponentsInChildren<UILabel>(), l => l.text == "+500");
	}

	[Fact]
	public void RespawningOrLeavingMidEventKeepsWhatTheCodeKeepsAndAnOfflineRoomReconnectsAfterEachEvent()
	{
		ToLevel();
		Event_Collect collect = Play<Event_Collect>(GameEventType.Collect);
		GameRun.Do("wait 9");
		int score = Grab(All<Coin>().OrderBy(c => (c.transform.position - Car.transform.position).sqrMagnitude).First());

		// Into the water: back at a spawn point, the event and its score go on.
		MoveCarTo(GameObject.Find("Water").transform.position);
		Assert.Contains(All<SpawnPoint>(), s => Vector3.Distance(s.transform.position, Car.transform.position) < 0.5f);
		Assert.True(collect.enabled && collect.currentScore == score);

		// Stopped from outside (as the shady dealer's race does): the event ends unpaid, its coins and score go.
		int cash = Cash, wins = PlayerManager.SP.lifeTimeWins;
		GameRun.Do("key W 0.1");
		EM.ForceEventStop();
		Assert.True(EM.currentEvent == null && EM.eventState == GameEventState.Waiting && MyScore == null);
		GameRun.Do("wait 0.1");
		Assert.True(All<Coin>().Length == 0 && GameManager.SP.GetComponent<Event_Collect>() == null);
		Assert.Equal(75, PlayerPrefs.GetInt("eventSPEvent_Collect"));

		// The offline room asks to reconnect; no server answers, so play goes on in a new offline room.
		Assert.True(!PhotonNetwork.offlineMode && PhotonNetwork.room == null);
		BackOffline();
		Assert.True(PhotonNetwork.offlineMode);
		GameRun.Do("wait 10");
		Assert.Equal((cash, wins), (Cash, PlayerManager.SP.lifeTimeWins));

		// Quitting the level mid-event: the match was counted and is saved, the event's goal is untouched.
		Play<Event_FindTheGap>(GameEventType.FindTheGap);
		int matches = PlayerManager.SP.totalMatches;
		GameRun.Do("key Escape", "press OnPress_QuitGame", "wait 1");
		Assert.Equal(1, GameRun.Scene);
		Assert.Equal(matches, PlayerPrefs.GetInt("totalMatches"));
		Assert.False(PlayerPrefs.HasKey("eventSPEvent_FindTheGap"));
	}

	/// <summary>A bot's car as the ranking counts it: tagged Player, with an AIPlayer standing for it.</summary>
	internal static PhotonPlayer Bot(string name, object score)
	{
		GameObject car = new GameObject(name) { tag = "Player" };
		car.AddComponent<PhotonView>();
		PhotonPlayer bot = new PhotonPlayer(false, 0, name);
		bot.customProperties["score"] = score;
		car.AddComponent<AIPlayer>().player = bot;
		return bot;
	}

	[Fact]
	public void PlayersRankByScoreWithTiesSharedAndTheWinnerGetsCashForEachPlayerBelow()
	{
		ToLevel();
		PhotonPlayer ann = Bot("Ann", 9990f), ben = Bot("Ben", 9990f), cid = Bot("Cid", 4500f), dan = Bot("Dan", null);
		GameManager.SP.RebuildAllPlayersArray();
		Rpc("SetRaceTrack", 1);
		Announce(GameEventType.Race, 10.5f);
		GameRun.Do("wait 10.6");
		RaceCheckpoint first = EM.GetRaceFirstCheckpoint();
		for (RaceCheckpoint cp = first.nextCheckpoint; cp != first; cp = cp.nextCheckpoint) MoveCarTo(cp.transform.position);
		MoveCarTo(first.transform.position);
		GameRun.Do("wait 0.5");

		Assert.Equal(new[] { PhotonNetwork.player, ann, ben, cid, dan }, EM.rankedPlayers);
		Assert.Equal(new[] { 1, 2, 2, 3, 0 }, EM.playerRanks);
		Assert.Equal(new[] { "[80FF80]" + GameManager.SP.GetName(PhotonNetwork.player) + "[-]", "[FFFFFF]Ann[-]", "[FFFFFF]Ben[-]", "[FFFFFF]Cid[-]", "[FFFFFF]Dan[-]" },
			EventGUI.SP.scoreboardPlayers.text.Split('\n').Take(5));
		Assert.Equal(new[] { "[80FF80]" + (10000f - (float)MyScore).ToString("N2"), "[-][FFFFFF]10.00", "[-][FFFFFF]10.00", "[-][FFFFFF]" + Text("EVENT_NOFINISH"), "[-]" },
			EventGUI.SP.scoreboardScore.text.Split('\n').Take(5));

		// Three players below: 3 x $500 and the race's own reward, capped at $10000; a win for the level, the room and the lifetime.
		int wins = PlayerManager.SP.lifeTimeWins, levelWins = LevelManager.SP.eventsWon[0];
		float roomWins = (float)PhotonNetwork.player.customProperties["totalwins"];
		Paid(11500);
		Assert.True(Achievements.GotAchievement(Achievement.WIN_RACE_AGAINST_3));
		Assert.Equal((wins + 1, levelWins + 1, roomWins + 1, wins + 1), (PlayerManager.SP.lifeTimeWins, LevelManager.SP.eventsWon[0],
			(float)PhotonNetwork.player.customProperties["totalwins"], PlayerPrefs.GetInt("lifeTimeWins")));
	}

	[Fact]
	public void ASinglePlayersGoalIsKeptPerEventRaisedByAWinAndNeverEasierThanTheDefault()
	{
		// Not allowed to connect, the level plays offline at once and never reconnects between events.
		GameRun.ToMainMenu();
		PlatformQualitySettings.mayConnect = false;
		GameRun.Do("press OnPress_Play", "press OnPress_PlayLevel", "wait 5");
		Assert.Equal(150, Play<Event_Collect>(GameEventType.Collect).singlePlayerGoal);
		EM.ForceEventStop();
		Assert.Equal(150 - 3 * 25, PlayerPrefs.GetInt("eventSPEvent_Collect"));

		Assert.Equal(150, Play<Event_Collect>(GameEventType.Collect).singlePlayerGoal);
		GameRun.Do("wait 9");
		GrabBiggest(5);
		EM.ForceEventStop();
		Assert.Equal(175, PlayerPrefs.GetInt("eventSPEvent_Collect"));

		// Short of the goal at the end: the message instead of a reward, and the goal goes down.
		Event_Collect collect = Play<Event_Collect>(GameEventType.Collect);
		Assert.Equal(175, collect.singlePlayerGoal);
		Assert.Contains(" 175 ", EventGUI.SP.eventText.text);
		GameRun.Do("wait 9");
		GrabBiggest(1);
		int cash = Cash;
		Until(() => EM.eventState == GameEventState.Waiting, 125);
		Until(() => EventGUI.SP.feedbackText.text == Text("EVENT_LOST_SINGLEPLAYER"), 15);
		Assert.Equal(100, PlayerPrefs.GetInt("eventSPEvent_Collect"));
		Assert.InRange(Cash, cash, cash + 10);

		// A goal in seconds is the time limit and goes down by 5 for a win; the other events' goals stay.
		Assert.InRange(Play<Event_FindTheGap>(GameEventType.FindTheGap).timeLeft, 119f, 120f);
		EM.ForceEventStop();
		Assert.InRange(Play<Event_FindTheGap>(GameEventType.FindTheGap).timeLeft, 114f, 115f);
		Assert.Equal(100, PlayerPrefs.GetInt("eventSPEvent_Collect"));
	}

	[Fact]
	public void TheDrawNeverRepeatsTheLastEventAndNeverPassesTheBombToAPlayerAlone()
	{
		ToLevel();
		MethodInfo draw = typeof(EventManager).GetMethod("GetRandomEvent", BindingFlags.NonPublic | BindingFlags.Instance);
		GameEventType[] drawable = { GameEventType.Race, GameEventType.Stunt, GameEventType.Collect, GameEventType.Tag, GameEventType.FindTheGap };
		foreach (GameEventType last in drawable.Append(GameEventType.PassTheBomb))
		{
			Announce(last, 20f);
			GameRun.Do("wait 0.1");
			Assert.Equal(drawable.Where(t => t != last), Enumerable.Range(0, 300).Select(i => (GameEventType)draw.Invoke(EM, null)).Distinct().OrderBy(t => t));
		}
	}
}

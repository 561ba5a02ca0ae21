/*
 * Exercises the platform services layer through its static connectors and module classes, moving
 * time forward with single frames and timed waits from the game runner. Most tests first reach the
 * main menu so that a fresh boot has created the machine user and its primary player. The
 * save-data tests instead point the persistent data path at a new temporary directory and reset it
 * to null afterwards. Events are observed by subscribing list-filling handlers before the action,
 * and coroutines are drained synchronously so their results can be asserted at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using RT = LeaderboardsConnector.RequestType;
using ES = SystemConnector.EngageState;

/// <summary>The platform services layer (GDT): users and players, sessions, leaderboards, save data, networking.</summary>
public class GdtTests
{
	/// <summary>
	/// Every message logged after this call is appended to the returned list; the handler stays
	/// subscribed, so the list keeps growing for as long as anything logs.
	/// </summary>
	static List<string> Log()
	{
		List<string> log = new List<string>();
		Application.logMessageReceived += (m, s, t) => log.Add(m);
		return log;
	}

	/// <summary>
	/// Boots a fresh profile on the desktop platform, then points the persistent data path at a new
	/// directory under the system temp folder. The GUID in N format keeps each call's directory
	/// distinct, and the assignment's value is what gets returned.
	/// </summary>
	static string TempData()
	{
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		return Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>
	/// Steps a coroutine to its end in one call, so any waits it yields are skipped rather than
	/// timed.
	/// </summary>
	static void Run(IEnumerator e) { while (e.MoveNext()) { } }

	[Fact]
	public void MachineAccountIsThePrimaryPlayerAndEngagingAddsANewOne()
	{
		GameRun.ToMainMenu();
		// Single() also checks that a fresh main menu holds exactly one user and exactly one
		// player.
		UserGDT machine = SystemConnector.Users.Single();
		PlayerGDT first = SystemConnector.Players.Single();
		Assert.Equal(Environment.UserName, machine.Name);
		Assert.Same(first, SystemConnector.PrimaryPlayer);
		Assert.Same(machine, first.User);
		GameRun.Do("press OnPress_OpenOptions");
		// The options name field is expected to hold at most 12 characters, so a longer account
		// name must appear cut to its first 12.
		string name = machine.Name.Length > 12 ? machine.Name.Substring(0, 12) : machine.Name;
		Assert.Equal(name, OptionsGUI.SP.playerNameInput.text);

		List<PlayerGDT> change = new List<PlayerGDT>();
		SystemConnector.PrimaryPlayerChange += (current, previous) => change.AddRange(new[] { current, previous });
		SystemConnector.EngagePlayer();
		// Engaging takes two frames: the first only enters the engaging state and raises no
		// primary-player change yet.
		Host.Frame();
		Assert.True(SystemConnector.IsEngaging);
		Assert.Empty(change);
		Host.Frame();
		Assert.True(SystemConnector.IsEngaged);
		Assert.Equal(2, SystemConnector.Users.Length);
		// The handler receives (current, previous), so the newly added second player comes first
		// and the machine player second.
		Assert.Equal(new[] { SystemConnector.Players[1], first }, change);
		Assert.Same(change[0], SystemConnector.PrimaryPlayer);

		SystemConnector.SwitchUser();
		Assert.True(SystemConnector.IsEngaging);
		Host.Frame();
		Assert.True(SystemConnector.IsEngaged);
		// Binding controller 3 to the primary player shows at once, before the next frame runs.
		SystemConnector.EngagePlayer(3);
		Assert.Same(SystemConnector.PrimaryPlayer, SystemConnector.GetPlayerByController(3));
		Host.Frame();
		Assert.True(SystemConnector.IsEngaged);
	}

	[Fact]
	public void LookupsEngageProgressAndPlatformChecksAnswerAsTheModuleSays()
	{
		GameRun.ToMainMenu();
		UserGDT machine = SystemConnector.Users[0];
		PlayerGDT first = SystemConnector.PrimaryPlayer;
		// The machine user has id 0 and pad 0; an unknown id gives null from the lookups and -1 as
		// its pad.
		Assert.Same(machine, SystemConnector.GetUserById(0));
		Assert.Null(SystemConnector.GetUserById(1));
		Assert.Same(machine, SystemConnector.GetUserByName(Environment.UserName));
		Assert.Null(SystemConnector.GetUserByName("nobody here"));
		Assert.Same(first, SystemConnector.GetPlayerByUserId(0));
		Assert.Same(first, SystemConnector.GetPlayerByController(0));
		Assert.Null(SystemConnector.GetPlayerByController(1));
		Assert.Equal(0, SystemConnector.GetPadIdFromUserId(0));
		Assert.Equal(-1, SystemConnector.GetPadIdFromUserId(5));
		// The desktop platform reports a safe-area ratio of exactly 1.
		Assert.Equal(1f, SystemConnector.GetSafeAreaRatio());

		// Progress is raised once per real change of state; disengaged is neither engaging nor engaged.
		List<ES> states = new List<ES>();
		SystemConnector.EngagePlayerProgress += s => states.Add(s);
		SystemConnector.EngagePrimaryPlayer();
		// Reengaging while the engage is already under way raises no event, which is why the
		// expected list holds four states and not five.
		SystemConnector.ReengagePlayer();
		Host.Frame();
		Host.Frame();
		SystemConnector.DisengagePlayer();
		Assert.Equal(new[] { ES.Engage, ES.Engaging, ES.Engaged, ES.Disengaged }, states);
		Assert.False(SystemConnector.IsEngaged || SystemConnector.IsEngaging);

		// The network check passes on its first step without waiting; only requested checks that fail are reported.
		bool waited = false;
		// MoveNext returning false on its first call means the check finished without yielding,
		// and neither callback ran.
		Assert.False(machine.PerformNetworkChecks(null, () => waited = true, () => waited = true).MoveNext());
		Assert.True(machine.NetworkCheckLastResult && !machine.NetworkCheckBusy && !waited);
		SystemConnector.ModuleCheckResults failed = null;
		PlatformChecksGDT all = new PlatformChecksGDT { SignedIn = true, OnlineFeatures = true, RealtimeMultiplayer = true };
		Run(SystemConnector.PerformPlatformCheck(machine, all, r => failed = r));
		// With the machine user every requested check passes, so each result field stays null; a
		// field is set only for a check that failed.
		Assert.Null(failed.SignedIn ?? failed.OnlineFeatures ?? failed.RealtimeMultiplayer);
		// With no user, the signed-in and online checks fail with Result false, while the
		// multiplayer check was not requested and stays null.
		Run(SystemConnector.PerformPlatformCheck(null, new PlatformChecksGDT { SignedIn = true, OnlineFeatures = true }, r => failed = r));
		Assert.False(failed.SignedIn.Result || failed.OnlineFeatures.Result);
		Assert.Null(failed.RealtimeMultiplayer);
	}

	[Fact]
	public void ANewBootStartsThePlatformLayerClean()
	{
		GameRun.ToMainMenu();
		int changes = 0;
		SystemConnector.PrimaryPlayerChange += (c, p) => changes++;
		SystemConnector.EngagePrimaryPlayer();
		LeaderboardsConnector.Request(null, "xp", RT.All, 0, 5);
		NetworkingConnector.SP.RequestAuthCode();
		GameRun.Do("wait 2.6");
		// With a null player the All request still answers, with a total of 20 rows, within the
		// 2.6 s wait.
		Assert.Equal(20, LeaderboardsConnector.GetTotalEntryCount(RT.All));

		// A second trip to the main menu reboots the run: users drop back to the machine account,
		// engagement ends, and leaderboard totals and rows are cleared, while the auth status read
		// afterwards is AuthSuccess.
		GameRun.ToMainMenu();
		Assert.Single(SystemConnector.Users);
		Assert.False(SystemConnector.IsEngaged || SystemConnector.IsEngaging);
		Assert.Equal(-1, LeaderboardsConnector.GetTotalEntryCount(RT.All));
		Assert.Empty(LeaderboardsConnector.Entries);
		Assert.Equal(NetworkingConnector.AuthStatusEnum.AuthSuccess, NetworkingConnector.AuthStatus);
		SystemConnector.EngagePrimaryPlayer();
		GameRun.Do("wait 0.1");
		// The counter subscribed before the reboot ends at exactly one across both engagements.
		Assert.Equal(1, changes);
	}

	[Fact]
	public void SessionsChangeMembershipAtOnceAndAreBusyForTheOperationsSecond()
	{
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		Boot.Start();
		SessionsModule sessions = new SessionsModule();
		sessions.Init();
		Assert.True(sessions.CreatePublicSession("race", 8, "", "", ""));
		Assert.True(sessions.IsInSession());
		// Membership is immediate but readiness is not: 0.9 s after creation the session is still
		// busy and at 1.1 s it is ready.
		Assert.False(sessions.IsReady());
		// The ID is 32 characters, each from A to J or R to W.
		Assert.Matches("^[A-JR-W]{32}$", sessions.GetSessionID());
		GameRun.Do("wait 0.9");
		Assert.False(sessions.IsReady());
		GameRun.Do("wait 0.2");
		Assert.True(sessions.IsReady());
		// Leaving clears membership and readiness, and the ID becomes the empty string.
		sessions.LeaveCurrentSession();
		Assert.False(sessions.IsInSession() || sessions.IsReady());
		Assert.Equal("", sessions.GetSessionID());
	}

	[Fact]
	public void SessionStateChangesAreLoggedOnceAndOneIdServesEverySessionOfAnInit()
	{
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		List<string> log = Log();
		SessionsModule sessions = new SessionsModule();
		sessions.Init();
		sessions.CreateFriendSession("race", 8, "", "", "");
		string id = sessions.GetSessionID();
		// Creating the same kind of session again while already in it is no change of state and
		// logs nothing.
		sessions.CreateFriendSession("race", 8, "", "", "");
		sessions.LeaveCurrentSession();
		// Joining with any ID reuses the one made by this Init, so the first session's ID is still
		// reported.
		sessions.JoinSession("ANY");
		Assert.True(sessions.IsInSession());
		Assert.Equal(id, sessions.GetSessionID());
		// Each state line ends with the state name, taken as the text after its last space.
		Assert.Equal(new[] { "Session_State_CREATE_FRIEND", "Session_State_LEAVE", "Session_State_JOIN" },
			log.Where(l => l.StartsWith("Session state")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
		// A fresh Init draws a new ID, unlike the one every session before it shared.
		sessions.Init();
		Assert.NotEqual(id, sessions.GetSessionID());
	}

	[Fact]
	public void LeaderboardRequestsOfEachTypeAreAnsweredWithFakeRows()
	{
		GameRun.ToMainMenu();
		List<bool> done = new List<bool>();
		LeaderboardsConnector.RequestDone += (ok, last) => done.Add(ok && last);
		string[] prefix = { " TOP", "PLYR", "FRND" };
		// Each request type is cast to int to pick its expected name prefix and to derive its
		// total, so types 0, 1 and 2 report 20, 40 and 60 rows.
		foreach (RT type in Enum.GetValues(typeof(RT)))
		{
			int total = ((int)type + 1) * 20;
			LeaderboardsConnector.Request(SystemConnector.PrimaryPlayer, "xp", type, 15, 10);
			GameRun.Do("wait 0.02");
			// After 0.02 s the request is still in flight and the total reads -1; the answer
			// arrives within the next 2.6 s.
			Assert.Equal(-1, LeaderboardsConnector.GetTotalEntryCount(type));
			GameRun.Do("wait 2.6");
			Assert.Equal(total, LeaderboardsConnector.GetTotalEntryCount(type));
			// Rows run from the start index 15 up to the smaller of the total and 15 + 10 = 25:
			// for 20 rows that is 5 entries, for 40 or 60 it is 10.
			Assert.Equal(Math.Min(total, 25) - 15, LeaderboardsConnector.Entries.Count);
			LeaderboardEntryGDT row = LeaderboardsConnector.Entries[0];
			Assert.Equal(prefix[(int)type] + "15", row.User.Name);
			// The first row is index 15, so its rank is one higher, 16; the score and time are the
			// fixed values the fake rows carry there.
			Assert.Equal((16, 29985L, 16UL), (row.Rank, row.Score, row.Time));
		}
		// RequestDone was raised once per request, each time with both flags true.
		Assert.Equal(new[] { true, true, true }, done);
	}

	[Fact]
	public void OnlyTheNewestWaitingRequestRunsAndOnlyItIsReported()
	{
		GameRun.ToMainMenu();
		List<int> countSeen = new List<int>();
		LeaderboardsConnector.RequestDone += (ok, last) => countSeen.Add(LeaderboardsConnector.GetTotalEntryCount(RT.Friends));
		// The All request is already running after 0.02 s, so the two later requests wait behind
		// it.
		LeaderboardsConnector.Request(null, "xp", RT.All, 0, 5);
		GameRun.Do("wait 0.02");
		LeaderboardsConnector.Request(null, "xp", RT.AroundPlayer, 0, 5);
		// The Friends request replaces the waiting AroundPlayer one, which therefore never runs.
		LeaderboardsConnector.Request(null, "xp", RT.Friends, 0, 50);
		GameRun.Do("wait 5.1");
		// Reported once, with its own count set; the replaced request never ran.
		Assert.Equal(new[] { 60 }, countSeen);
		// The running All request still stored its 20 without being reported, and the replaced
		// AroundPlayer total stays -1.
		Assert.Equal(new[] { 20, -1, 60 }, new[] { RT.All, RT.AroundPlayer, RT.Friends }.Select(LeaderboardsConnector.GetTotalEntryCount));
		// Start 0 with count 50 against a total of 60 yields 50 rows, the last one at index 49.
		Assert.Equal(50, LeaderboardsConnector.Entries.Count);
		Assert.Equal("FRND49", LeaderboardsConnector.Entries[49].User.Name);

		List<string> log = Log();
		// Submitting a score only logs that it is unsupported on this platform.
		LeaderboardsConnector.SubmitScore(SystemConnector.PrimaryPlayer, "xp", 500);
		Assert.Contains("LeaderboardsModule::SubmitScore: Functionality not implemented on current platform", log);
	}

	[Fact]
	public void SaveLoadAndDeleteANamedFileUnderThePersistentDataPath()
	{
		string dir = TempData();
		try
		{
			SaveDataModule data = new SaveDataModule();
			List<string> calls = new List<string>();
			byte[] loaded = null;
			data.Save("slot1", new byte[] { 1, 2, 3 }, (s, n) => calls.Add(s + " " + n));
			// Save writes the bytes unchanged to a file named by the key directly under the data
			// path, and every callback here runs before its call returns.
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "slot1")));
			data.Load("slot1", (s, n, d) => { calls.Add(s + " " + n); loaded = d; });
			Assert.Equal(new byte[] { 1, 2, 3 }, loaded);
			data.Delete("slot1", (s, n) => calls.Add(s + " " + n));
			Assert.False(File.Exists(Path.Combine(dir, "slot1")));
			// Each callback gets the status and the file name: three OK results, in call order.
			Assert.Equal(new[] { "OK slot1", "OK slot1", "OK slot1" }, calls);
		}
		finally { Application.persistentDataPath = null; }
	}

	[Fact]
	public void SaveDataErrorsReachTheCallbackAndReserveNeverAnswers()
	{
		string dir = TempData();
		try
		{
			SaveDataModule data = new SaveDataModule();
			List<SaveDataStatusGDT> statuses = new List<SaveDataStatusGDT>();
			// Saving into a subdirectory that does not exist fails with SaveError and does not
			// create it.
			data.Save("missing/slot", new byte[] { 1 }, (s, n) => statuses.Add(s));
			// A failed load still answers, with null data.
			data.Load("absent", (s, n, d) => { statuses.Add(s); Assert.Null(d); });
			// Deleting an absent file counts as OK, but deleting through a missing directory
			// reports DeleteError.
			data.Delete("absent", (s, n) => statuses.Add(s));
			data.Delete("missing/slot", (s, n) => statuses.Add(s));
			Assert.Equal(new[] { SaveDataStatusGDT.SaveError, SaveDataStatusGDT.LoadError, SaveDataStatusGDT.OK, SaveDataStatusGDT.DeleteError }, statuses);
			bool reserved = false;
			// Reserve neither answers nor creates any file or folder under the data path.
			data.Reserve("slot", 1024, (s, n) => reserved = true);
			Assert.False(reserved || Directory.EnumerateFileSystemEntries(dir).Any());
		}
		finally { Application.persistentDataPath = null; }
	}

	[Fact]
	public void AnUnansweredAuthRequestMakesTheNextConnectWaitItsMinuteAndRefuseOnlinePlay()
	{
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		// Session data formats to an empty string on this platform.
		Assert.Equal("", NetworkingConnector.SP.FormatSessionData("room", true, 2, 1));
		// Requested before Boot.Start, the auth code is never answered, so the status stays
		// RequestingAuth throughout.
		NetworkingConnector.SP.RequestAuthCode();
		Assert.Equal(NetworkingConnector.AuthStatusEnum.RequestingAuth, NetworkingConnector.AuthStatus);
		Boot.Start();
		// The main menu connects about 11 s in and waits up to 60 s for the answer.
		GameRun.Do("wait 65");
		// At 65 s the menu's wait, begun near 11 s and ending near 71 s, has not run out, so
		// connecting is still allowed; by 75 s it has ended unanswered and online play is refused.
		Assert.True(PlatformQualitySettings.mayConnect);
		GameRun.Do("wait 10");
		Assert.False(PlatformQualitySettings.mayConnect);
		Assert.Equal(NetworkingConnector.AuthStatusEnum.RequestingAuth, NetworkingConnector.AuthStatus);
	}
}

/*
 * Drives the main menu scene with the same text commands the start program uses: pressing named
 * buttons, typing into fields, selecting list items, dragging, holding keys and waiting. Runs
 * either go straight to the menu or boot with integers written into a fresh or reused profile
 * before start, so daily rewards, unlocks and saved options behave as they would on a later
 * launch. Reusing one profile file across several boots is how persistence is checked. Console
 * output is captured to read what the game prints, including the URLs it opens, and a panel counts
 * as shown only while it is active in the hierarchy.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Scene 1, the main menu: its buttons, popups and figures, driven as the start program drives them.</summary>
public class MainMenuTests
{
	static MainMenuGUI Gui { get { return MainMenuGUI.SP; } }
	static PlayerManager PM { get { return PlayerManager.SP; } }
	/// <summary>
	/// Whole days since a fixed UTC epoch, truncated by the int cast; the reward tests store values
	/// around it under lastDay.
	/// </summary>
	static int Today { get { return (int)((DateTime.UtcNow - new DateTime(2013, 1, 1)).TotalSeconds / 86400); } }

	/// <summary>A run whose profile holds these ints before the game starts (as a profile from an earlier run would).</summary>
	static string Boot(string platform, string prefs, params (string key, int value)[] stored)
	{
		// A null profile means a fresh one; passing an earlier file continues that profile.
		prefs = prefs ?? GameRun.NewPrefsFile();
		global::Boot.Setup(platform, prefs);
		// The ints are written after Setup and before Start, so the game finds them already stored
		// when it starts.
		foreach (var s in stored) PlayerPrefs.SetInt(s.key, s.value);
		global::Boot.Start();
		// Fifteen seconds lets the boot reach the main menu.
		GameRun.Do("wait 15");
		return prefs;
	}

	/// <summary>Standard output while the commands run: what the start program prints.</summary>
	static string Output(params string[] commands)
	{
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		// Console.Out is swapped only for these commands and restored in finally, even when a
		// command throws.
		Console.SetOut(w);
		try { GameRun.Do(commands); }
		finally { Console.SetOut(old); }
		return w.ToString();
	}

	/// <summary>
	/// activeInHierarchy is false when any parent is inactive, so a panel under a hidden root
	/// counts as not shown.
	/// </summary>
	static bool Shown(Component c) { return c.gameObject.activeInHierarchy; }

	[Fact]
	public void WelcomeTakesTheNameStartsTheTutorialAndShowsTheMainPanel()
	{
		GameRun.ToMainMenu();
		string before = PM.playerName;
		// A one-letter name is not accepted and leaves the stored name as it was.
		GameRun.Do("type welcomeScreenInputName A", "press OnPress_WelcomeContinue");
		Assert.Equal(before, PM.playerName);
		// A fresh run opens on the welcome panel, with the main panel hidden.
		GameRun.ToMainMenu();
		Assert.True(Shown(Gui.welcomePanel));
		Assert.False(Shown(Gui.mainPanel));
		GameRun.Do("type welcomeScreenInputName Ann", "press OnPress_WelcomeContinue");
		Assert.Equal("Ann", PM.playerName);
		// A three-letter name is accepted and starts the tutorial at its main-menu step, 1 of 5.
		Assert.Equal(TutorialState.MainMenu, Tutorial.state);
		Assert.Equal("Tutorial 1/5", TutorialGUI.SP.tutTitle.text);
		Assert.True(Shown(Gui.mainPanel));
		Assert.False(Shown(Gui.welcomePanel));
	}

	[Fact]
	public void ALaterDayGivesTheRewardOnceWithItsPopup()
	{
		// lastDay is yesterday, so the boot adds 500 to the stored 1000 and shows the reward
		// popup.
		string prefs = Boot("LinuxPlayer", null, ("lastDay", Today - 1), ("cash", 1000));
		Assert.Equal(1500, PM.GetCash());
		Assert.True(GUIUtils.SP.popupRoot.activeSelf);
		Assert.Equal("Here is your daily reward:\n$500", GUIUtils.SP.textLabel.text);
		GameRun.Do("press PopupOKPressed");
		Assert.False(GUIUtils.SP.popupRoot.activeSelf);
		// Today is stored as the new lastDay, so booting the same profile again the same day
		// grants nothing and shows no popup.
		Assert.Equal(Today, PlayerPrefs.GetInt("lastDay"));
		GameRun.Do("quit");
		Boot("LinuxPlayer", prefs);
		Assert.Equal(1500, PM.GetCash());
		Assert.False(GUIUtils.SP.popupRoot.activeSelf);
	}

	[Fact]
	public void AClockSetBackZeroesTheCashExceptOnSteamOrAfterAPayment()
	{
		// A lastDay three days ahead reads as a clock set back; on Android the cash is zeroed, and
		// that zero is what the profile still holds on the next boot.
		string zeroed = Boot("Android", null, ("lastDay", Today + 3), ("cash", 1000));
		Assert.Equal(0, PM.GetCash());
		GameRun.Do("quit");
		Boot("Android", zeroed);
		Assert.Equal(0, PM.GetCash());
		// The same future lastDay on the desktop Steam build keeps the 1000.
		Boot("LinuxPlayer", null, ("lastDay", Today + 3), ("cash", 1000));
		Assert.Equal(1000, PM.GetCash());
		string prefs = Boot("Android", null);
		// An approved purchase made in this profile exempts it, so the later boot with a future
		// lastDay keeps the cash.
		UnityEngine.Purchasing.UnityPurchasing.TestApproveNextPurchase();
		M2HIAP.BuyPack(0);
		GameRun.Do("wait 1", "quit");
		Boot("Android", prefs, ("lastDay", Today + 3), ("cash", 1000));
		Assert.Equal(1000, PM.GetCash());
	}

	[Fact]
	public void MenuShowsTheFiguresAndAScrollingTickerRebuiltEveryFiveSeconds()
	{
		Boot("LinuxPlayer", null, ("cash", 12345));
		// Cash uses N0 grouping for the current culture.
		Assert.Equal(12345.ToString("N0"), Gui.cashText.text);
		Assert.Equal("Hatchback - Level 1", Gui.carText.text);
		Assert.Equal("Your level: 1", Gui.playerLevel.text);
		Assert.Equal("0%", Gui.gameProgressLabel.text);
		Assert.Contains("Horns honked: 0", Gui.playerStats1.text);
		// The stats label scrolls every frame, but its text is rebuilt only every five seconds:
		// one second in, it has moved and still shows 0; six seconds in, it shows 7.
		float x = Gui.playerStats1.transform.localPosition.x;
		PM.totalHorns = 7;
		GameRun.Do("wait 1");
		Assert.NotEqual(x, Gui.playerStats1.transform.localPosition.x);
		Assert.Contains("Horns honked: 0", Gui.playerStats1.text);
		GameRun.Do("wait 5");
		Assert.Contains("Horns honked: 7", Gui.playerStats1.text);
	}

	[Fact]
	public void LevelSelectStepsThroughFiveLevelsByButtonOrSwipeAndPlaysOnlyOpenOnes()
	{
		GameRun.ToMainMenu();
		GameRun.Do("press OnPress_Play", "wait 1");
		Assert.True(Shown(Gui.levelSelectPanel));
		// Rings found are counted out of six.
		Assert.Equal("0/6", LevelSelectGUI.SP.completionRingsFound.text);
		// Level 1 is still locked on a new profile, so its locked text shows.
		GameRun.Do("press OnPress_NextLevel");
		Assert.Equal(1, PM.selectedLevel);
		Assert.True(Shown(LevelSelectGUI.SP.levelLockedText));
		// Stepping back twice from 1 wraps past 0 to the last level, 4.
		GameRun.Do("press OnPress_PrevLevel", "press OnPress_PrevLevel");
		Assert.Equal(4, PM.selectedLevel);
		Assert.True(Gui.levelNames[4].gameObject.activeSelf);
		// Level 4 is locked too, so trying to play it leaves the game in scene 1.
		GameRun.Do("press OnPress_PlayLevel", "wait 2");
		Assert.Equal(1, GameRun.Scene);
		// A right-to-left drag steps forward and wraps 4 to 0. A 30-pixel drag is too short to
		// count, and a long left-to-right drag steps back from 0 to 4.
		GameRun.Do("drag 500 300 300 300");
		Assert.Equal(0, PM.selectedLevel);
		GameRun.Do("drag 300 300 330 300", "drag 300 300 600 310");
		Assert.Equal(4, PM.selectedLevel);
		GameRun.Do("drag 500 300 300 300", "press OnPress_BackToMain", "wait 1");
		Assert.True(Shown(Gui.mainPanel));
		Assert.False(Shown(Gui.levelSelectPanel));
		// This drag happens on the main panel, where it changes nothing, so level 0 plays, and its
		// scene is 3.
		GameRun.Do("drag 500 300 300 300", "press OnPress_Play", "press OnPress_PlayLevel", "wait 2");
		Assert.Equal(0, PM.selectedLevel);
		Assert.Equal(3, GameRun.Scene);
	}

	[Fact]
	public void GarageButtonAndNewsVanFadeToTheGarageOrTankGarage()
	{
		GameRun.ToMainMenu();
		GameRun.Do("press OnPress_Garage", "wait 2");
		Assert.Equal(2, GameRun.Scene);
		GameRun.ToMainMenu();
		GameRun.Do("press OnPress_NewsVan", "wait 2");
		Assert.Equal(2, GameRun.Scene);
		// The van press either flags the garage to open on the news van or has already selected
		// the van.
		Assert.True(Garage.openNewsVan || PM.selectedCar == (int)Vehicle.Van);
		GameRun.ToMainMenu();
		// Tank Battles (level 4) opens with the first level completed (the credits' Q+K).
		GameRun.Do("press OnPress_OpenCredits", "key Q+K", "press OnPress_CloseCredits", "press OnPress_Play", "press OnPress_PrevLevel",
			"press OnPress_BackToMain", "wait 1", "press OnPress_Garage", "wait 2");
		// With level 4 selected, the garage button leads to scene 7 instead of the car garage in
		// scene 2.
		Assert.Equal(7, GameRun.Scene);
	}

	[Fact]
	public void OptionsChangeSoundNameRegionAndScreenAndTheNextRunShowsThem()
	{
		string prefs = GameRun.ToMainMenu();
		GameRun.Do("press OnPress_OpenOptions");
		OptionsGUI o = OptionsGUI.SP;
		Assert.True(o.sfxCheckbox.isChecked && o.musicCheckbox.isChecked);
		// Each command changes one option: both sound toggles off, a new name, the US region, and
		// one step onward in quality and in resolution.
		GameRun.Do("toggle sfxCheckbox", "toggle musicCheckbox", "type playerNameInput Bob", "select serverList US",
			"press NextQuality", "press NextResolution", "press OnPress_CloseOptions");
		Assert.False(PM.enableSFX || PM.enableMusic);
		Assert.Equal(CloudServerRegion.US, PingCloudRegions.closestRegion);
		// Closing the options leaves no popup state behind.
		Assert.Equal(PopUpState.None, MainMenu.SP.popUpState);
		GameRun.Do("quit");
		GameRun.ToMainMenu(prefs: prefs);
		GameRun.Do("press OnPress_OpenOptions", "wait 1");
		o = OptionsGUI.SP;
		Assert.False(o.sfxCheckbox.isChecked || o.musicCheckbox.isChecked);
		Assert.Equal("Bob", o.playerNameInput.text);
		Assert.Equal("US", o.serverList.selection);
		// The next run on the same profile restores every choice, including quality level 4,
		// labelled Beautiful, and a width of 1600.
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal(1600, Screen.width);
		Assert.Equal("Beautiful", GameObject.Find("currentQuality").GetComponent<UILabel>().text);

		// A size saved on a display with more sizes than this one: the saved quality still applies and the options show the current size.
		Boot("LinuxPlayer", null, ("resolution", 6), ("quality", 1));
		// Resolution index 6 is past the sizes this display offers, yet the stored quality 1 still
		// applies.
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		GameRun.Do("press OnPress_OpenOptions", "wait 1");
		Assert.Equal(Screen.width + "x" + Screen.height, GameObject.Find("currentResolution").GetComponent<UILabel>().text);
	}

	[Fact]
	public void LanguageSwitchesToOneWithAFileAndReloadsElseLogsAnError()
	{
		string prefs = GameRun.NewPrefsFile();
		global::Boot.Setup("LinuxPlayer", prefs);
		// A second language file for this test only: the game ships English alone.
		Host.RegisterResource("Language/NL", new TextAsset("[MainMenu]\nMAINMENU_YOURLEVEL=Jouw level\n"));
		global::Boot.Start();
		GameRun.Do("wait 15", "press OnPress_OpenOptions", "select languageList English", "wait 1");
		MainMenu first = MainMenu.SP;
		// The list holds exactly the two languages that have a file.
		Assert.Equal(new[] { "English", "Nederlands" }, OptionsGUI.SP.languageList.items);
		// Switching reloads the menu scene: a new MainMenu instance, labels in the new language,
		// and the options closed.
		GameRun.Do("select languageList Nederlands", "wait 2");
		Assert.Equal(LanguageCode.NL, Language.CurrentLanguage());
		Assert.NotSame(first, MainMenu.SP);
		Assert.Equal("Jouw level: 1", Gui.playerLevel.text);
		Assert.False(Shown(Gui.optionsPanel));
		GameRun.Do("press OnPress_OpenOptions", "wait 1");
		// Deutsch has no file, so the game prints an error and the current language stays NL.
		string log = Output("select languageList Deutsch", "wait 2");
		Assert.Contains("[Error] Error tried switching to lang: Deutsch", log);
		Assert.Equal(LanguageCode.NL, Language.CurrentLanguage());
	}

	[Fact]
	public void AchievementsPopupListsEachWithItsCupAndTheCount()
	{
		// The stored ACH_ key marks the completed-level-1 achievement as earned before start.
		Boot("LinuxPlayer", null, ("ACH_" + Achievement.COMPLETED_LEVEL_1, 1));
		GameRun.Do("press OnPress_OpenAchievements");
		Assert.True(Shown(Gui.achievementsPanel));
		// The title counts the earned achievements out of all 32, and only the earned row shows
		// its gold cup.
		Assert.Equal("Achievements 1/32", Gui.achievementsTitle.text);
		Transform[] rows = Gui.achievementsAnchor.Cast<Transform>().ToArray();
		Assert.Equal(32, rows.Length);
		Assert.Equal("You completed the Canyons level!", rows[0].Find("desc").GetComponent<UILabel>().text);
		Assert.True(rows[0].Find("GoldCup").gameObject.activeSelf);
		Assert.False(rows[1].Find("GoldCup").gameObject.activeSelf);
		GameRun.Do("press OnPress_CloseAchievements");
		Assert.False(Shown(Gui.achievementsPanel));
	}

	[Fact]
	public void LeaderboardsOpenWithTheHeldRowsWithoutSteamAndAskTheOverlayOnSteam()
	{
		GameRun.ToMainMenu("Android");
		// On Android the leaderboards button is hidden, but its handler still opens the panel, and
		// the world list is empty.
		Assert.False(Gui.leaderBoardsButton.gameObject.activeSelf);
		GameRun.Do("press OnPress_OpenLeaderboards", "wait 1");
		Assert.True(Shown(Gui.leaderboardsPanel));
		Assert.Equal(0, Gui.leaderboardsWorldAnchor.childCount);
		// The friends and local tabs each switch the title and which anchor is shown.
		GameRun.Do("press OnPress_SetFriendsLeaderboard");
		Assert.Equal("Friends leaderboard", Gui.leaderBoardsTitle.text);
		Assert.True(Gui.leaderboardsFriendsAnchor.gameObject.activeSelf);
		GameRun.Do("press OnPress_SetLocalLeaderboard", "press OnPress_CloseLeaderboards");
		Assert.True(Gui.leaderboardsLocalAnchor.gameObject.activeSelf);
		Assert.False(Shown(Gui.leaderboardsPanel));

		GameRun.ToMainMenu("Android");
		// A world row added to the held list before opening appears with its rank prefix, 1 for
		// the first row.
		M2HLeaderBoards.SP.worldItems.Add(new LeaderboardsItem { name = "Ann", score = "900" });
		GameRun.Do("press OnPress_OpenLeaderboards", "wait 1");
		Assert.Equal("1.  Ann", Gui.leaderboardsWorldAnchor.GetChild(0).GetComponent<LeaderboardsGUIItem>().nameLabel.text);

		GameRun.ToMainMenu();
		// On the desktop Steam build the press goes to the platform overlay, which prints a line
		// containing Stats, and the menu panel stays closed.
		Assert.Contains("Stats", Output("press OnPress_OpenLeaderboards"));
		Assert.False(Shown(Gui.leaderboardsPanel));
	}

	[Fact]
	public void CreditsKeysCompleteTheLevelOrWipeTheProfile()
	{
		GameRun.ToMainMenu();
		// Q+K does nothing outside the credits; inside them it completes level 0, which opens
		// level 1.
		GameRun.Do("key Q+K");
		Assert.False(LevelManager.SP.CanPlayLevel(1));
		GameRun.Do("press OnPress_OpenCredits", "key Q+K");
		Assert.True(LevelManager.SP.CanPlayLevel(1));
		PlayerPrefs.SetInt("finishedTutorial", 1);
		MainMenu menu = MainMenu.SP;
		// Q+R wipes the whole profile and reloads the menu, removing even keys set by hand.
		GameRun.Do("key Q+R", "wait 2");
		Assert.NotSame(menu, MainMenu.SP);
		Assert.False(PlayerPrefs.HasKey("finishedTutorial"));
		Assert.False(LevelManager.SP.CanPlayLevel(1));
	}

	[Fact]
	public void FriendJoinAsksConsentThenReportsThatThereIsNoConnection()
	{
		GameRun.ToMainMenu("Android");
		// With connecting disallowed, the friend-join button first asks for consent.
		PlatformQualitySettings.mayConnect = false;
		GameRun.Do("press OnPress_OpenFriendJoin");
		Assert.True(GUIUtils.SP.popupRoot.activeSelf);
		// Declining keeps connecting off and opens no panel; accepting turns it on.
		GameRun.Do("press PopupNoPressed");
		Assert.False(PlatformQualitySettings.mayConnect);
		Assert.False(Shown(Gui.friendJoinPanel));
		GameRun.Do("press OnPress_OpenFriendJoin", "press PopupYesPressed");
		Assert.True(PlatformQualitySettings.mayConnect);

		// A region chosen before, so a connection attempt starts as the panel opens.
		GameRun.Do("press OnPress_OpenOptions", "select serverList US", "press OnPress_CloseOptions", "wait 3");
		GameRun.Do("press OnPress_OpenFriendJoin", "type friendNameInput Zed", "press OnPress_FriendJoin");
		Assert.True(Shown(Gui.friendJoinPanel));
		Assert.True(Shown(Gui.friendFeedBackText));
		// Joining while disconnected reports it in the feedback line, and the panel closes itself
		// within two seconds.
		Assert.StartsWith("Disconnected.", Gui.friendFeedBackText.text);
		GameRun.Do("wait 2");
		Assert.False(Shown(Gui.friendJoinPanel));
		GameRun.Do("press OnPress_OpenFriendJoin");
		// Reopening the panel starts a connection attempt.
		Assert.Equal(ConnectionState.Connecting, PhotonNetwork.connectionState);
		GameRun.Do("press OnPress_CloseFriendJoin");
		Assert.False(Shown(Gui.friendJoinPanel));
		// Closing it resets the popup state to None.
		Assert.Equal(PopUpState.None, MainMenu.SP.popUpState);
	}

	[Fact]
	public void QuitEndsTheRunAndOnSteamAsksForAReviewAtMostTwice()
	{
		GameRun.ToMainMenu();
		GameRun.Do("press OnPress_QuitGame");
		// On a fresh profile, Quit ends the run at once.
		Assert.True(Host.QuitRequested);

		string prefs = GameRun.NewPrefsFile();
		// One profile across three boots, each with a long playtime: the first two quits show the
		// review popup instead of quitting, and the third quits directly.
		for (int run = 0; run < 3; run++)
		{
			Boot("LinuxPlayer", prefs);
			PM.totalPlaytime = 30000;
			GameRun.Do("press OnPress_QuitGame");
			Assert.Equal(run < 2, !Host.QuitRequested && Shown(Gui.popupPanel));
			// Yes opens the store page and then quits; No just quits. Either answer uses up one of
			// the two asks.
			if (run == 0) Assert.Contains("[OpenURL] http://store.steampowered.com", Output("press OnPress_PopupYes"));
			if (run == 1) GameRun.Do("press OnPress_PopupNo");
			Assert.True(Host.QuitRequested);
		}
	}

	[Fact]
	public void FreeCreditsLinksAndTheDebugWindow()
	{
		GameRun.ToMainMenu();
		GameRun.Do("press OnPress_OpenFreeCredits");
		Assert.True(Shown(FreeCreditsGUI.SP.mainPanel));
		GameRun.Do("press OnPress_CloseFreeCredits");
		Assert.False(Shown(FreeCreditsGUI.SP.mainPanel));

		string urls = Output("press OnPress_OpenMoreGames", "press OnPress_MINEVELSite", "press OnPress_AddToSite");
		Assert.Contains("[OpenURL] https://www.minevel.nl/gamesLinuxPlayer", urls);
		Assert.Contains("[OpenURL] http://www.MINEVEL.nl", urls);
		Assert.Contains("[OpenURL] http://publishers.spilgames.com", urls);

		// LeftBracket toggles the debug window, whose lines are recorded while it is drawn; a
		// second press leaves the record empty.
		GameRun.Do("key LeftBracket");
		Assert.Contains("Total players: 0", GUI.Record);
		Assert.Contains(GUI.Record, s => s.StartsWith("ConnectionStateDetailed: "));
		GameRun.Do("key LeftBracket");
		Assert.Empty(GUI.Record);
	}

	[Fact]
	public void PopupsTheCodeOffers()
	{
		GameRun.ToMainMenu();
		// The startup error popup has neither a yes nor a no label, and while it shows, Play and
		// its yes handler leave the menu in its main state.
		MainMenu.SP.SteamStartupError();
		Assert.Equal("Please start the game via the Steam Library!", Gui.popupTextLabel.text);
		Assert.False(Gui.popupYesLabel.gameObject.activeSelf || Gui.popupNoLabel.gameObject.activeSelf);
		GameRun.Do("press OnPress_Play", "press OnPress_PopupYes");
		Assert.Equal(MainMenuState.Main, MainMenu.SP.state);
		Assert.True(Shown(Gui.popupPanel));

		bool? answer = null;
		GUIUtils.SP.ShowPopupYesNo("T", "Q?", "Yes", "No", a => answer = a);
		// A yes/no popup hides the OK button and passes false on No; a plain popup shows OK, and
		// pressing it closes the popup root.
		Assert.False(GUIUtils.SP.okButton.activeSelf);
		GameRun.Do("press PopupNoPressed");
		Assert.False(answer);
		GUIUtils.SP.ShowPopup("T", "M", "OK");
		Assert.True(GUIUtils.SP.okButton.activeSelf);
		GameRun.Do("press PopupOKPressed");
		Assert.False(GUIUtils.SP.popupRoot.activeSelf);

		// The minor popup's No answer requests quit.
		MainMenu.SP.OpenMinorPopup("T", "M", "Yes", "No");
		GameRun.Do("press OnPress_PopupNo");
		Assert.True(Host.QuitRequested);
	}
}

// Scene 1, the main menu: the objects MainMenu, MainMenuGUI and the scripts beside them reach.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Level names as the level select shows them (MainMenuGUI.levelNames, one per level).</summary>
	public static readonly string[] LevelNames = { "Canyons", "Tropical", "Forest", "Snow", "Tank Battles" };

	static void BuildMainMenu()
	{
		MainCamera();
		Managers();

		// MainMenu: the five level backdrops, the spot the selected car stands on (on the ground), the
		// quit button (shared with MainMenuGUI). CheckSwipes sits beside it and swipes reach it.
		MainMenu menu = Add<MainMenu>("MainMenu");
		menu.gameObject.AddComponent<CheckSwipes>();
		menu.levels = new GameObject[LevelNames.Length];
		Transform levels = Obj("Levels").transform;
		for (int i = 0; i < menu.levels.Length; i++) menu.levels[i] = Obj("Level_" + LevelNames[i].Replace(" ", ""), levels);
		menu.carSpawnPoint = Obj("carSpawnPoint").transform;
		menu.carSpawnPoint.position = new Vector3(0f, 1f, 0f);
		GameObject ground = Obj("Ground");
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

		TutorialWindows(Add<TutorialGUI>("TutorialGUI"));

		MainMenuGUI gui = Add<MainMenuGUI>("MainMenuGUI");
		MenuPanels(gui, menu);
		menu.quitButton = gui.quitButton;
		Fill(menu, "spawnedVehicle");

		LevelSelect(gui);
		Options(gui);
		MenuScripts(gui);
		Shop();

		FreeCreditsGUI free = Add<FreeCreditsGUI>("FreeCreditsGUI");
		free.mainPanel = gui.freeCreditsPanel;
		Fill(free);
	}

	static void TutorialWindows(TutorialGUI tut)
	{
		Under(tut, tut, "tutWindow", "endWindowBG", "endWindoww");
		tut.tutWindow.AddComponent<UIPanel>();
		tut.endWindoww.AddComponent<UIPanel>();
		Under(tut, tut.tutWindow.transform, "tutTitle", "tutText", "tutACtion");
		Under(tut, tut.endWindoww.transform, "endtutTitle", "endtutText", "endtutACtion", "endTutButton");
		Fill(tut);
		Off(tut.tutWindow, tut.endWindowBG, tut.endWindoww);
	}

	/// <summary>
	/// MainMenuGUI's panels and widgets. What a popup or panel holds sits under it, so it shows only
	/// with it; the menu's figures (cash, level, progress, version, stats ticker) sit on the screen
	/// itself. A label whose parent the code moves or hides gets a parent of its own.
	/// </summary>
	static void MenuPanels(MainMenuGUI gui, MainMenu menu)
	{
		gui.playFader = Fader("playFader", gui, menu.gameObject, "PlayLevel");
		gui.garageFader = Fader("garageFader", gui, menu.gameObject, "GoGarage");
		Under(gui, gui.playFader, "playLoadingLabel");
		Under(gui, gui.garageFader, "garageLoadingLabel");

		// The level select panel is LevelSelectGUI's own object; it wakes when MainMenuGUI shows it.
		gui.levelSelectPanel = Add<UIPanel>("levelSelectPanel", gui);
		gui.levelSelectPanel.gameObject.AddComponent<LevelSelectGUI>();
		Off(gui.levelSelectPanel);

		Under(gui, gui, "mainPanel", "optionsPanel", "languageSelector", "serverSelector", "leaderboardsPanel", "achievementsPanel",
			"creditsPanel", "welcomePanel", "freeCreditsPanel", "friendJoinPanel", "popupPanel", "levelFadeIn");
		Under(gui, gui.popupPanel, "popupTitleLabel", "popupTextLabel", "popupYesLabel", "popupNoLabel");
		Under(gui, gui.welcomePanel, "welcomeNameInput", "welcomeScreenInputName", "welcomeButtonSelected");
		Under(gui, gui.friendJoinPanel, "friendNameInput", "friendFeedback", "friendsjoinSelectedObject");
		Under(gui, gui.friendFeedback.transform, "friendFeedBackText");
		Under(gui, gui.achievementsPanel, "achievementsAnchor", "achievementsTitle", "achievementSelectedButton", "AchievementsScrollview");
		Under(gui, gui.leaderboardsPanel, "leaderboardsWorldAnchor", "leaderboardsFriendsAnchor", "leaderboardsLocalAnchor",
			"leaderBoardsTitle", "leaderboardPanelFix", "leaderboardsDraggable");
		Under(gui, gui.creditsPanel, "creditsSelectedButton", "creditsScrollview");
		Under(gui, gui.levelFadeIn, "levelFadeInAlpha", "levelFadeOutAlpha");
		Under(gui, gui.levelSelectPanel, "shopButtonLevelSelect", "cashIndicatorLevelSelect", "mainmenuIndicatorLevelSelect",
			"levelProgressbar", "levelStats", "levelPlayButton");
		Under(gui, gui.cashIndicatorLevelSelect, "cashText2");
		Under(gui, Obj("cashIndicator", gui.transform).transform, "cashText");
		Under(gui, Obj("garageBadgeIcon", gui.transform).transform, "garageBadge");

		gui.levelNames = new Transform[LevelNames.Length];
		for (int i = 0; i < LevelNames.Length; i++)
		{
			UILabel name = Add<UILabel>("levelName" + i, gui.levelSelectPanel);
			name.text = LevelNames[i];
			gui.levelNames[i] = name.transform;
		}
		gui.achievementEntry = Prefabs.AchievementEntry;
		gui.leaderboardsEntry = Prefabs.LeaderboardsEntry;
		Fill(gui);
		// A tank-battle build has no news van to fetch.
		gui.disableForTankMode = new[] { gui.getVanButton };
		gui.cd2_logo.spriteName = "cd2_logo";
		gui.cd2_christmas_logo.spriteName = "cd2_christmas_logo";
		gui.cd2_tank_logo.spriteName = "cd2_tank_logo";

		// The ticker labels fade and the tutorial buttons pulse when the code plays them.
		Off(gui.playerStats1.gameObject.AddComponent<TweenAlpha>(), gui.playerStats2.gameObject.AddComponent<TweenAlpha>(),
			gui.tutGarageButton.AddComponent<TweenScale>(), gui.tutPlayButton.AddComponent<TweenScale>());
		gui.tutGarageButton.AddComponent<UIButtonKeys>();
		gui.levelFadeOutAlpha.eventReceiver = gui.gameObject;
		gui.levelFadeOutAlpha.callWhenFinished = "NextLevelFadeOut";

		Off(gui.optionsPanel, gui.languageSelector, gui.serverSelector, gui.leaderboardsPanel, gui.achievementsPanel, gui.creditsPanel,
			gui.welcomePanel, gui.freeCreditsPanel, gui.friendJoinPanel, gui.popupPanel, gui.levelFadeIn, gui.friendFeedback,
			gui.demoLogo, gui.standaloneBranding, gui.addToSite, gui.christmasTransform, gui.cd2_christmas_logo, gui.cd2_tank_logo);
	}

	static void LevelSelect(MainMenuGUI gui)
	{
		LevelSelectGUI ls = gui.levelSelectPanel.GetComponent<LevelSelectGUI>();
		ls.playButton = gui.levelPlayButton;
		Under(ls, ls, "GOlevelLocked", "GOlevelLocked_Tank", "GOlevelCompletion", "GOlevelStats", "GOlevelStats_Tank",
			"levelPlatformLocked", "lockedGrey", "friendJoinGO", "progressPercent");
		Under(ls, ls.GOlevelLocked.transform, "levelLockedText");
		Under(ls, ls.GOlevelLocked_Tank.transform, "levelLockedTextTankBattles");
		Under(ls, ls.GOlevelCompletion.transform, "levelCompletionSlider", "completionRingsFound", "completionEvents", "completionScore",
			"completeThis", "progressLabel", "progressBar");
		Under(ls, ls.progressPercent.transform, "percentProgress");
		Under(ls, ls.GOlevelStats.transform, "stats1", "stats1data", "stats2", "stats2data", "stats3", "stats3data");
		ls.onlinePlayerLabels = new UILabel[LevelNames.Length];
		for (int i = 0; i < LevelNames.Length; i++) ls.onlinePlayerLabels[i] = Add<UILabel>("onlinePlayers" + i, gui.levelNames[i]);
		Fill(ls);
	}

	/// <summary>
	/// OptionsGUI shares its three panels with MainMenuGUI. The popup lists call its handlers with
	/// the new item; the checkboxes and the name are read while the panel is open, so need no wiring.
	/// The resolution and quality buttons (OptionsController) sit in the options panel.
	/// </summary>
	static void Options(MainMenuGUI gui)
	{
		OptionsGUI og = Add<OptionsGUI>("OptionsGUI");
		og.optionsPanel = gui.optionsPanel.gameObject;
		og.languageSelector = gui.languageSelector.gameObject;
		og.serverSelector = gui.serverSelector.gameObject;
		Under(og, og.optionsPanel.transform, "startButton", "sfxCheckbox", "musicCheckbox", "playerNameInput", "bla",
			"restoreIAPbutton", "privacyButton", "termsButton");
		Under(og, og.languageSelector.transform, "languageList");
		Under(og, og.serverSelector.transform, "serverList");
		Fill(og);
		og.languageList.gameObject.AddComponent<UIButtonKeys>();
		og.languageList.eventReceiver = og.gameObject;
		og.languageList.functionName = "OnLanguageChange";
		og.serverList.eventReceiver = og.gameObject;
		og.serverList.functionName = "OnServerChange";
		og.serverList.items.AddRange(new[] { "EU", "US", "Japan" });

		Fill(Add<OptionsController>("resolutionOptions", gui.optionsPanel));
	}

	/// <summary>
	/// ShopGUI's shop window with its three pages; Shop's price and amount labels sit on their pages.
	/// Seven cash packs (Shop.SetCash reads seven), their store prices when the store has none.
	/// </summary>
	static void Shop()
	{
		ShopGUI sg = Add<ShopGUI>("ShopGUI");
		Under(sg, sg, "mainPanel");
		Under(sg, sg.mainPanel, "cashText", "cashPanel", "boosterPanel", "bundlesPanel", "adTextGO", "bundlesGO", "boosterGO");
		Fill(sg);

		Shop shop = Add<Shop>("Shop");
		shop.cashPrizeTier = new float[] { 0.99f, 1.99f, 4.99f, 9.99f, 19.99f, 49.99f, 99.99f };
		shop.cashGainTier = new int[7];
		shop.percentageFree = new int[] { 0, 5, 10, 15, 20, 25, 30 };
		shop.cashAmounts = Labels("cashAmount", 7, sg.cashPanel);
		shop.cashPrizes = Labels("cashPrize", 7, sg.cashPanel);
		shop.freeLabels = Labels("freeLabel", 7, sg.cashPanel);
		Under(shop, sg.boosterPanel, "xpBoostDayPrizeLabel", "xpBoostWeekPrizeLabel", "CashBoostDayPrizeLabel", "CashBoostWeekPrizeLabel");
		Under(shop, sg.bundlesPanel, "BundleDayPrizeLabel", "BundleWeekPrizeLabel");
		Fill(shop);
	}

	/// <summary>
	/// A fader panel: inactive until the code shows it, then it fades in and sends the method to
	/// the receiver (as the scene wires its TweenAlpha).
	/// </summary>
	public static UIPanel Fader(string name, Component parent, GameObject receiver, string method)
	{
		UIPanel panel = Add<UIPanel>(name, parent);
		panel.alpha = 0f;
		TweenAlpha fade = panel.gameObject.AddComponent<TweenAlpha>();
		fade.from = 0f;
		fade.to = 1f;
		fade.duration = 0.5f;
		fade.eventReceiver = receiver;
		fade.callWhenFinished = method;
		panel.gameObject.SetActive(false);
		return panel;
	}

	public static UILabel[] Labels(string name, int count, Component parent)
	{
		UILabel[] labels = new UILabel[count];
		for (int i = 0; i < count; i++) labels[i] = Add<UILabel>(name + i, parent);
		return labels;
	}
}

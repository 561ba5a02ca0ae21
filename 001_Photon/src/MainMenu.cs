/*
 * Runs the main menu scene, driving its GUI, level selection, popups, scene loading and joining a
 * friend's Photon room. Popup handlers share popUpState, and most buttons act only when it is
 * None, so one popup blocks the others until its close handler resets it. Start waits for
 * PlayerManager to load saved info, then grants the daily reward, picks the preview level and
 * vehicle, and schedules frame-rate sampling. Playing a level fades the GUI and ends in
 * DoPlayLevel, which waits until the target scene can be loaded. Friend join asks Photon for the
 * friend's room, waits for the OnUpdatedFriendList callback, and lets OnJoinedRoom load the room's
 * level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

using System;

using Steamworks;
using Newtonsoft.Json;
using Rewired;


public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Static handle to the menu instance, set in Awake and used by callbacks such as
    /// NintendoOnlineTerms.
    /// </summary>
    public static MainMenu SP;


    /// <summary>
    /// Records which minor popup is open, so the shared Yes and No buttons know whether to close,
    /// quit or open the review page.
    /// </summary>
    enum MinorPopups { none, review, error, message }   // for normal popup in-game

    [HideInInspector]  public MainMenuState state;
    [HideInInspector]  public PopUpState    popUpState;
    /// <summary>
    /// Static so it survives the scene change; set true just before joining a room found through
    /// the friend search.
    /// </summary>
    [HideInInspector]  public static bool    wasFriendJoin = false;
    MinorPopups currentMinorPopup = MinorPopups.none;


    public Transform carSpawnPoint;
    public GameObject spawnedVehicle;

    public GameObject[] levels;

    /// <summary>
    /// Cash granted by the daily welcome-back reward and shown in its popup.
    /// </summary>
    private int reward = 500;
    /// <summary>
    /// -1 means CheckFPS has no baseline frame count yet.
    /// </summary>
    private int frames = -1;
    private int achievementsCount = -1;

    /// <summary>
    /// Set once the achievement and leaderboard popups are filled, so later openings skip
    /// rebuilding them.
    /// </summary>
    bool didAchievements = false, didLeaderboards = false;

    public GameObject quitButton;

    void Awake()
    {
        wasFriendJoin = false;
        SP = this;

		GUIUtils.DisableLoadingWheel();


        if (GameUtils.IsWeb() || Application.platform == RuntimePlatform.IPhonePlayer) {
            Destroy(quitButton);
        }

        // Automatic cleanup of player objects is turned off only when no room is joined yet.
        if (PhotonNetwork.room == null) {
            PhotonNetwork.autoCleanUpPlayerObjects = false;
        }

        PhotonNetwork.automaticallySyncScene = true;

        
        if (GameUtils.buildSettings.tankBattle)
        {
            Application.runInBackground = false;
        }
    }
    
    IEnumerator Start()
    {
        if (GameUtils.buildSettings.tankBattle)
        {
            PlayerManager.SP.selectedLevel = 4;
        }

        M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.MediumMoment);
        GameUtils.CheckAskForReview();
        
        // Everything below reads saved player data, so it waits one frame at a time until
        // PlayerManager reports it loaded.
        while (!PlayerManager.SP.hasLoadedInfo)
        {
            yield return 0;
        }
        
        CheckWelcomeBackReward();

        MainMenuGUI.SP.SetPlayerLevel(PlayerManager.SP.GetPlayerLevelFloat());
        
        MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, true);

        // Activates the preview scenery for the selected level and spawns the vehicle there.
        SwitchLevel();

        Achievements.SP.CheckMaxedOutCars();
        Achievements.SP.CheckUnlockedCars();


        // IsLowEnd is -1 when unknown, 1 for low end and 0 for a device already measured as fast
        // enough; only the last skips the checks. The first call sets a baseline, and the later
        // two measure over 1 s and 3 s windows.
        if (PlayerPrefs.GetInt("IsLowEnd", -1) != 0)
        {
            Invoke("CheckFPS", 1.0f);
            Invoke("CheckFPS", 2.0f);
            Invoke("CheckFPS", 5.0f);
        }
        



        // Posts the player level scaled to an integer, for example level 3.25 becomes 3250.
        M2HLeaderBoards.SP.PostHighScore("", (int)(PlayerManager.SP.GetPlayerLevelFloat()*1000));
    }

    float lastFPSTime = 0;

    /// <summary>
    /// Averages frames over the time since the previous call, for example 90 frames in 3 s gives 30
    /// FPS, and stores whether the device counts as low end.
    /// </summary>
    void CheckFPS()
    {
        if (frames == -1)
        {
            frames = Time.frameCount;
            lastFPSTime = Time.realtimeSinceStartup;

            return;
        }

        int averageFPS = (int)((Time.frameCount - frames) / (Time.realtimeSinceStartup - lastFPSTime));
        Debug.Log("" + averageFPS + " avg FPS systemMemorySize=" + SystemInfo.systemMemorySize + "  graphmem=" + SystemInfo.graphicsMemorySize + "  sysModelme=" + SystemInfo.deviceModel);

        if (averageFPS <= 25)
        {
            // A device already marked 0 earlier in the session or a past one is not downgraded by
            // one slow sample.
            if (PlayerPrefs.GetInt("IsLowEnd", -1) != 0)
            {
                PlayerPrefs.SetInt("IsLowEnd", 1);
                GameUtils.isLowEnd = 1;
            }
        }
        else
        {
            PlayerPrefs.SetInt("IsLowEnd", 0);
            GameUtils.isLowEnd = 0;
        }

        // The baseline is reset so the next call measures only the following window.
        frames = Time.frameCount;
        lastFPSTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        if (popUpState == PopUpState.FriendJoin)
        {
            // Closes the friend-join popup when authentication is refused or the connection drops,
            // so it does not wait forever.
            if (NetworkingConnector.AuthStatus == NetworkingConnector.AuthStatusEnum.AuthFailedNotAllowed)
            {
                OnPress_CloseFriendJoin();
            }
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
            {
                Debug.Log("Close friendpopup because we are suddenly Disconnected");
                OnPress_CloseFriendJoin();
            }
        }
    }


    void OnSwipeRight()
    {
        if (state == MainMenuState.LevelSelect)
        {
            OnPress_PrevLevel();
        }
    }


    void OnSwipeLeft()
    {
        if(state == MainMenuState.LevelSelect)
        {
            OnPress_NextLevel();
        }
    }


    void OnPress_NewsVan()
    {
        Garage.openNewsVan = true;
        OnPress_Garage();
    }


    void SetAchievements()
    {
        // Totals are recalculated on every opening, but the list of entries is built only once.
        Achievements.SP.RecalculateAchievementTotals();

        if (!didAchievements)
        {
            achievementsCount = Achievements.SP.GetTotalAchievements();
            // Separate from i so GUI slots stay contiguous when web builds skip entries.
            int index = 0;
            for (int i = 0; i < achievementsCount; i++)
            {
                Achievement achiev = (Achievement) i;

                if(GameUtils.IsWeb() && 
                    (achiev == Achievement.COMPLETED_LEVEL_3 ||
                     achiev == Achievement.COMPLETED_LEVEL_4 ||
                     achiev == Achievement.COLLECT_30_CARS ||
                     achiev == Achievement.FULLY_LEVEL_30_CARS ||
                     achiev == Achievement.FULLY_LEVEL_20_CARS ||
                     achiev == Achievement.COLLECT_20_CARS ||
                     achiev == Achievement.GET_SPECIAL_CARS ||
                     achiev == Achievement.SHOT_PLAYER)) {
                    continue;
                }

                MainMenuGUI.SP.SetAchievement(Achievements.SP.GetAchievTitle(achiev, "_TITLE"), Achievements.SP.GetAchievTitle(achiev, "_EARNED"),
                                               Achievements.SP.GetAchievTitle(achiev, ""), Achievements.GotAchievement(achiev), index);
                index++;

            }

            if (GameUtils.IsWeb()) {
                // Matches the eight achievements skipped above for web builds, so the shown total
                // counts only listed entries.
                achievementsCount -= 8;
            }

            MainMenuGUI.SP.SetAchievementTitle(Achievements.SP.GetUnlockedAchievments(), achievementsCount);

            didAchievements = true;
        }
    }


    IEnumerator SetLeaderboards()
    {
        MainMenuGUI.SP.SwitchLeaderboards("World");

        // Rows are filled once, after the leaderboard service reports its scores ready.
        if (!didLeaderboards)
        {
            while (!M2HLeaderBoards.SP.highscoresReady)
            {
                yield return 0;
            }

            // Ranks start at 1 while GUI slots and list indexes start at 0; rows beyond a list's
            // length are left unset.
            for (int i = 1; i <= M2HLeaderBoards.SP.numberOfItems; i++)
            {
                if(i <= M2HLeaderBoards.SP.worldItems.Count)
                {
                    MainMenuGUI.SP.SetLeaderboards(i + ".  " + M2HLeaderBoards.SP.worldItems[i - 1].name, i - 1, 
                                                    M2HLeaderBoards.SP.worldItems[i - 1].score, "World");
                }

                if(i <= M2HLeaderBoards.SP.friendsItems.Count) {
                    MainMenuGUI.SP.SetLeaderboards( i + ".  " + M2HLeaderBoards.SP.friendsItems[i - 1].name, i - 1, 
                                                    M2HLeaderBoards.SP.friendsItems[i - 1].score, "Friends");
                }
            }

            didLeaderboards = true;
            MainMenuGUI.SP.SwitchLeaderboards("World");
        }

        yield return 0;
    }


    void OnPress_Play()
    {
        if (state == MainMenuState.Main && popUpState == PopUpState.None)
        {
            state = MainMenuState.LevelSelect;
            LevelSelectGUI.SP.enabled = true;
            MainMenuGUI.SP.TransitionToLevelSelect();
        }

        // Tank-battle web builds go straight to scene 7, loading it as soon as it has streamed in.
        if (GameUtils.IsWeb() && GameUtils.buildSettings.tankBattle)
        {
            StartCoroutine(Play7());
        }
    }

    IEnumerator Play7()
    {
        while(!Application.CanStreamedLevelBeLoaded(7))
        {
            yield return 0;
        }

		SceneManager.LoadScene(7);
    }


    void OnPress_PlayLevel()
    {
        // Does nothing while a popup is open or the selected level cannot be played.
        if(!LevelManager.SP.CanPlayLevel(PlayerManager.SP.selectedLevel) || popUpState != PopUpState.None) {
            return;
        }

        Tutorial.NextTut();
        MainMenuGUI.SP.PlayFade();
    }
	

    /// <summary>
    /// Stores whether online play is allowed, then retries play after a short delay through
    /// PlayRoutine, which checks the same conditions again.
    /// </summary>
    void NintendoOnlineTerms(bool agreement)
    {
        Debug.Log("NintendoOnlineTerms " + agreement);

        PlatformQualitySettings.mayConnect = agreement;
        if (SP != null) {
            StartCoroutine(SP.PlayRoutine());
        }
    }
    

    public IEnumerator PlayRoutine()
    {
        yield return new WaitForSeconds(0.1f);
        if (LevelManager.SP.CanPlayLevel(PlayerManager.SP.selectedLevel) && popUpState == PopUpState.None)
        {
            Tutorial.NextTut();
            MainMenuGUI.SP.PlayFade();
        }
    }


    void PlayLevel()
    {

        // With the menu at build index 1, as CurrentLevelToString names it, selected level 0 gives
        // scene 3 (Canyons).
        int levelNr = SceneManager.GetActiveScene().buildIndex + PlayerManager.SP.selectedLevel + 2;


        // Inside a Photon room, scene 7 (TankGarage) is replaced by 8 (TankBattles).
        if (PhotonNetwork.room != null && levelNr == 7)
        {
            levelNr = 8;
        }
        

        StartCoroutine(DoPlayLevel(levelNr));
    }

    /// <summary>
    /// Maps a scene build index to its name; 0 and any index not listed give "Preloader".
    /// </summary>
    public static string CurrentLevelToString ( int level ) {
        if (level == 3)
        {
            return "Canyons";
        }
        if (level == 4)
        {
            return "Tropical";
        }
        if (level == 5)
        {
            return "Forest";
        }
        if (level == 6)
        {
            return "Snow";
        }
        if (level == 7)
        {
            return "TankGarage";
        }
        if (level == 8)
        {
            return "TankBattles";
        }
        if (level == 2)
        {
            return "Garage";
        }
        if (level == 1)
        {
            return "MainMenu";
        }
        return "Preloader";
    } 

    float lastLoadFrameTime = -1;
    IEnumerator DoPlayLevel(int levelNr)
    {
        // Loads requested within 0.5 s of the previous one are dropped, so a double trigger does
        // not load the scene twice.
        if (lastLoadFrameTime > Time.realtimeSinceStartup - 0.500f) {
            // Guard for race condition for load
            yield break;
        }
        lastLoadFrameTime = Time.realtimeSinceStartup;

        Debug.Log("DoPlayLevel: " + (levelNr));
        M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.GoodMoment);
        while(!Application.CanStreamedLevelBeLoaded(levelNr)) {
            yield return 0;
        }

		GUIUtils.EnableLoadingWheel();
		SceneManager.LoadScene(levelNr);
    }
    

    void OnPress_Garage()
    {
        if(popUpState == PopUpState.None)
        {
            Tutorial.NextTut();
            MainMenuGUI.SP.GarageFade();
        }
    }

    void OnPress_MINEVELSite()
    {
        if (GameUtils.IsInTankMode()) {
            return;
        }
        GameUtils.OpenURL("http://www.MINEVEL.nl");
    }

    void OnPress_AddToSite()
    {
        Debug.LogError("Not implemented ADDTOSITE");
        GameUtils.OpenURL("http://publishers.spilgames.com/en/catalog#s_pageIndex=1&s_search=crash&section=Search");
    }

    /// <summary>
    /// The garage is scene 2, or 7 in tank mode.
    /// </summary>
    IEnumerator GoGarage()
    {
        int garLvel = 2;
        if(GameUtils.IsInTankMode()) {
            garLvel = 7;
        }

        while(!Application.CanStreamedLevelBeLoaded(garLvel)) {
            yield return 0;
        }
		GUIUtils.EnableLoadingWheel();
        SceneManager.LoadScene(garLvel);
    }

    void OnPress_Shop()
    {
        if (popUpState == PopUpState.None)
        {
            Shop.SP.OpenShop();
        }
    }
		
    void OnPress_OpenOptions()
    {
        if (popUpState == PopUpState.None)
        {
            OptionsGUI.SP.OpenOptionsPopUp();
            popUpState = PopUpState.Options;
        }
    }


    void OnPress_OpenLeaderboards()
    {
        if (popUpState == PopUpState.None)
        {
            // On Steam the Steam overlay's stats page is opened instead of the in-game leaderboard
            // popup.
            if (GameUtils.IsSteam()) {
                SteamFriends.ActivateGameOverlay("Stats");
                return;
            }

            MainMenuGUI.SP.OpenLeaderboardsPopUp();
            StartCoroutine(SetLeaderboards());
            popUpState = PopUpState.Leaderboards;
        }
    }


    void OnPress_OpenMoreGames()
    {
        if (popUpState == PopUpState.None)
        {
            if (GameUtils.IsWeb()) {
                GameUtils.WebMoreGames();
            } else if (GameUtils.IsMobile()) {
                GameUtils.ShowMoreGames();
            } else {
                GameUtils.OpenURL("https://www.minevel.nl/games" + Application.platform);
            }
        }
    }


    void OnPress_OpenAchievements()
    {
        if (popUpState == PopUpState.None)
        {
            MainMenuGUI.SP.OpenAchievementsPopUp();
            SetAchievements();
            popUpState = PopUpState.Achievements;
        }
    }


    void OnPress_OpenCredits()
    {
        if(popUpState == PopUpState.None)
        {
            MainMenuGUI.SP.OpenCreditsPopUp();
            popUpState = PopUpState.Credits;
        }
    }


    void OnPress_CloseLeaderboards()
    {
        popUpState = PopUpState.None;
        MainMenuGUI.SP.CloseLeaderboardsPopUp();
    }


    void OnPress_CloseAchievements()
    {
        popUpState = PopUpState.None;
        MainMenuGUI.SP.CloseAchievementsPopUp();
    }


    void OnPress_CloseCredits()
    {
        popUpState = PopUpState.None;
        MainMenuGUI.SP.CloseCreditsPopUp();
    }


    void OnPress_QuitGame()
    {
        if(popUpState == PopUpState.None) {
            if (GameUtils.IsSteam() && ShouldAskSteamReview())
            {
                AskSteamReview();
            }
            else
            {
                RealQuit();
            }
        }
    }

    // Per GUI guidelines, pop up questions about reviewing every 2 hours of game time a few times.
    bool ShouldAskSteamReview ()
    {
        int playerReviewNotices = PlayerPrefs.GetInt("AskedReviewCount", 0);
        if (playerReviewNotices >= 2) {
            return false;
        }

        //7200 = 2 hours in seconds.
        if (PlayerManager.SP.totalPlaytime > 7200 * (playerReviewNotices + 1))
        {
            PlayerPrefs.SetInt("AskedReviewCount", playerReviewNotices + 1);
            return true;
        }
        return false;
    }


    void OnPhotonJoinRoomFailed()
    {
        // The notice appears only when a Steam friend join was just attempted.
        if (GameUtils.IsSteam() && M2HSteamworks.SP.JustTriedFriendJoin())
        {
            ShowNoticePopup("Notice", "Could not join friend: her/his game is full right now");
        }
    }

    /// <summary>
    /// Sets popUpState to Options so the other menu buttons stay blocked; an empty yes or no text
    /// hides that button.
    /// </summary>
    public void OpenMinorPopup(string title, string text, string yes, string no)
    {
        popUpState = PopUpState.Options;
        MainMenuGUI.SP.popupPanel.gameObject.SetActive(true);
        MainMenuGUI.SP.popupTitleLabel.text = title;
        MainMenuGUI.SP.popupTextLabel.text = text;
        MainMenuGUI.SP.popupYesLabel.transform.gameObject.SetActive((yes != ""));
        MainMenuGUI.SP.popupYesLabel.text = yes;
        MainMenuGUI.SP.popupNoLabel.transform.gameObject.SetActive(no != "");
        MainMenuGUI.SP.popupNoLabel.text = no;
    }

    void ShowNoticePopup (string title, string message)
    {
        currentMinorPopup = MinorPopups.message;
        OpenMinorPopup(title, message, "OK", "");
    }

    void AskSteamReview ()
    {
        currentMinorPopup = MinorPopups.review;
        OpenMinorPopup(Language.Get("MAINMENU_STEAMREV_TITLE", "MainMenu"),
                       Language.Get("MAINMENU_STEAMREV_TEXT", "MainMenu"),
                       Language.Get("MAINMENU_STEAMREV_YES", "MainMenu"),
                       Language.Get("MAINMENU_STEAMREV_NO", "MainMenu"));
    }

    public void SteamStartupError ()
    {
        currentMinorPopup = MinorPopups.error;
        OpenMinorPopup("Steam error", "Please start the game via the Steam Library!", "", "");
    }

    /// <summary>
    /// Any popup other than a plain message quits the game on No, including declining the review
    /// prompt.
    /// </summary>
    void OnPress_PopupNo()
    {
        if (currentMinorPopup == MinorPopups.message)
        {
            MainMenuGUI.SP.popupPanel.gameObject.SetActive(false);
            popUpState = PopUpState.None;
        }
        else
        {
            RealQuit();
        }
    }

    /// <summary>
    /// Yes on the review prompt opens the store review page and quits; for an error popup it does
    /// nothing.
    /// </summary>
    void OnPress_PopupYes()
    {
        if (currentMinorPopup == MinorPopups.review)
        {
            WriteReviewQuit();
        }
        else if (currentMinorPopup == MinorPopups.message)
        {
            MainMenuGUI.SP.popupPanel.gameObject.SetActive(false);
            popUpState = PopUpState.None;
        }
    }

    void WriteReviewQuit ()
    {
        Application.OpenURL("http://store.steampowered.com/recommended/recommendgame/343440");
        RealQuit();
    }

    public static void RealQuit()
    {
        Application.Quit();
    }


    void OnPress_SetWorldLeaderboard()
    {
        MainMenuGUI.SP.SwitchLeaderboards("World");
    }

    
    void OnPress_SetFriendsLeaderboard()
    {
        MainMenuGUI.SP.SwitchLeaderboards("Friends");
    }


    void OnPress_SetLocalLeaderboard()
    {
        MainMenuGUI.SP.SwitchLeaderboards("Local");
    }


    void OnPress_BackToMain()
    {
        if(state == MainMenuState.LevelSelect && popUpState == PopUpState.None)
        {
            LevelSelectGUI.SP.enabled = false;
            state = MainMenuState.Main;
            MainMenuGUI.SP.TransitionBackToMain();
        }
    }


    void OnPress_PrevLevel()
    {
        if(popUpState == PopUpState.None)
        {
            MainMenuGUI.SP.NextLevel();
            PlayerManager.SP.selectedLevel--;

            // Wraps from the first level to the last.
            if(PlayerManager.SP.selectedLevel < 0) {
                PlayerManager.SP.selectedLevel = GameInfo.levelCount - 1;
            }

            MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, false);
        }
    }


    void OnPress_NextLevel()
    {
        if (popUpState == PopUpState.None)
        {
            MainMenuGUI.SP.NextLevel();
            PlayerManager.SP.selectedLevel++;
            // Wraps past the last level, for example with 5 levels 4 becomes 0.
            PlayerManager.SP.selectedLevel %= GameInfo.levelCount;

            MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, true);
        }
    }


    void OnPress_WelcomeContinue()
    {
        PlayerPrefs.SetInt("FirstTime", 1);

        MainMenuGUI.SP.CloseWelcome();
    }


    void OnPress_OpenFreeCredits()
    {
        if (popUpState == PopUpState.None)
        {
            FreeCreditsGUI.SP.OpenFreeCredits();
            popUpState = PopUpState.FreeCredits;
        }
    }

    void OnPress_CloseFreeCredits()
    {
        FreeCreditsGUI.SP.CloseFreeCredits();
        popUpState = PopUpState.None;
    }


    void OnPress_OpenFriendJoin()
    {
        // The popup state changes only if the GUI reports that it opened the friend-join panel.
        if(popUpState == PopUpState.None) {
            if (MainMenuGUI.SP.OpenFriendJoin()) {
                popUpState = PopUpState.FriendJoin;
            }
        }
    }


    void OnPress_CloseFriendJoin()
    {
        MainMenuGUI.SP.CloseFriendJoin();
        popUpState = PopUpState.None;
    }

    /// <summary>
    /// Coroutine that searches for the named friend's room and joins it; OnJoinedRoom then loads
    /// the level.
    /// </summary>
    IEnumerator OnPress_FriendJoin()
    {
        string searchPlayerName = MainMenuGUI.SP.friendNameInput.text;

        if (!PhotonNetwork.connected)
        {
            MainMenuGUI.SP.SetFriendNotFound(searchPlayerName, false, false, true);
            yield break;
        }

        // Set before FindFriends so the wait below lasts until OnUpdatedFriendList clears it.
        waitingForFriendList = true;

       
        Debug.Log("OnPress_FriendJoin: " + searchPlayerName);

        //get friend room
        PhotonNetwork.FindFriends(new string[] {searchPlayerName});


        while (waitingForFriendList)
        {
            yield return 0;
        }

        bool inFullRoom = false;
        bool inworng = false;
        // Same build-index mapping as PlayLevel: selected level plus 3, with 7 turned into 8.
        int currentlevel = PlayerManager.SP.selectedLevel + 3;
        if(currentlevel == 7) {
            currentlevel = 8;
        }

        if (PhotonNetwork.Friends != null)
        {
            foreach (FriendInfo friend in PhotonNetwork.Friends)
            {
                if (friend.Name == searchPlayerName && friend.IsInRoom)
                {
                    Debug.Log("OnPress_FriendJoin Found player " + searchPlayerName + " in room " + friend.Room + "  checking if correct room..");

                    foreach (RoomInfo li in PhotonNetwork.GetRoomList())
                    {
                        if (li.name == friend.Room)
                        {
                            // Both flags describe only the last room checked and are passed to the
                            // not-found message.
                            inFullRoom = li.playerCount >= li.maxPlayers;
                            inworng = !li.customProperties.ContainsKey("level") || ("" + li.customProperties["level"]) != "" + currentlevel ;

                            // Joins only when the room's level property equals the player's
                            // selected level and a slot is free.
                            if (li.customProperties.ContainsKey("level") && "" + li.customProperties["level"] == "" + currentlevel
                                && li.playerCount < li.maxPlayers)
                            {
                                Debug.Log("OnPress_FriendJoin joining friends room");
                                // Scene sync is turned off for this join, and wasFriendJoin is
                                // raised before the room is joined.
                                PhotonNetwork.automaticallySyncScene = false;
                                wasFriendJoin = true;
                                PhotonNetwork.JoinRoom(li);

                                yield break;
                            }
                        }
                    }
                }
            }
        }


        // look through all the rooms to see if they list our friends in back
        foreach (RoomInfo li in PhotonNetwork.GetRoomList())
        {
            if (li.customProperties.ContainsKey("pList"))
            {
                string[] friends = (string[])li.customProperties["pList"];

                // Within each room an exact case-insensitive name match is tried before a
                // substring match.
                foreach (string friendName in friends)
                {
                    if (friendName.ToUpper() == searchPlayerName.ToUpper())
                    {
                        Debug.Log("OnPress_FriendJoin joining friends room via exposed pList " + friendName + " vs " + searchPlayerName + " room: " + li );
                        PhotonNetwork.automaticallySyncScene = false;
                        wasFriendJoin = true;
                        PhotonNetwork.JoinRoom(li);
                        yield break;
                    }
                }

                foreach (string friendName in friends)
                {
                    if (friendName.ToUpper().Contains(searchPlayerName.ToUpper()))
                    {
                        Debug.Log("OnPress_FriendJoin joining friends room via contains");
                        PhotonNetwork.automaticallySyncScene = false;
                        wasFriendJoin = true;
                        PhotonNetwork.JoinRoom(li);

                        yield break;
                    }
                }
            }
        }

        Debug.Log("OnPress_FriendJoin Could not join friend :(");
        MainMenuGUI.SP.SetFriendNotFound(searchPlayerName,inFullRoom, inworng,false);
    }
    
    bool waitingForFriendList = true;
    /// <summary>
    /// Photon callback after FindFriends finishes; releases the wait in OnPress_FriendJoin.
    /// </summary>
    void OnUpdatedFriendList()
    {
        waitingForFriendList = false;
    }


	IEnumerator OnJoinedRoom()
	{
        // The room's level property is a scene build index; subtracting 3 turns it back into the
        // menu's level selection.
        int levelNr = int.Parse("" + PhotonNetwork.room.customProperties["level"]);
        Debug.Log("OnJoinedRoom, levelNr: " + levelNr);

        PlayerManager.SP.selectedLevel = levelNr - 3;

        // Incoming Photon messages are paused while the new scene loads.
        PhotonNetwork.isMessageQueueRunning = false;

		OnPress_CloseFriendJoin();
		OnPress_PlayLevel();

		// Short delay before the loading wheel and the scene load.
		yield return new WaitForSeconds(0.25f);

        GUIUtils.EnableLoadingWheel();

        // Read again from the room after the delay before loading.
        levelNr = int.Parse("" + PhotonNetwork.room.customProperties["level"]);

        while(!Application.CanStreamedLevelBeLoaded(levelNr)) {
            yield return 0;
        }
        Debug.Log("load level " + levelNr);
		PhotonNetwork.LoadLevel(levelNr);
	}

    void SwitchLevel()
    {
        DisableAllLevels();

        // selectedLevel indexes levels directly, so it must stay below the array length.
        levels[PlayerManager.SP.selectedLevel].SetActive(true);
        RespawnVehicle();
    }
    
    /// <summary>
    /// Destroys any previous preview vehicle before spawning the selected car, or the selected tank
    /// in tank mode.
    /// </summary>
    void RespawnVehicle()
    {
        if(spawnedVehicle) {
            Destroy(spawnedVehicle);
        }

        Garage.CheckCanPlaySelectedCar();

        int spawnCar = PlayerManager.SP.selectedCar;
        if(GameUtils.IsInTankMode()) {
            spawnCar = PlayerManager.SP.selectedTank;
        }

        spawnedVehicle = GameUtils.SpawnVehicle(spawnCar, carSpawnPoint);
    }
    
    void DisableAllLevels()
    {
        foreach (GameObject level in levels)
        {
            level.SetActive(false);
        }
    }

    public void CheckWelcomeBackReward()
    {
        // Days since a fixed epoch, from total seconds divided by 86400.
        TimeSpan t = DateTime.UtcNow - new DateTime(2013, 1, 1);
        
        int today = int.Parse("" + (int)t.TotalSeconds/(24*60*60) );
        
        int last = PlayerPrefs.GetInt("lastDay",0);
        
        PlayerPrefs.SetInt("lastDay", today);

        // A stored 0 means no earlier visit, so only today's day is recorded.
        if(last <= 0) {
            // First time
            return;
        }

        // A stored day later than today means the clock went back; cash is set to zero unless ad
        // removal was bought or the game runs on Steam.
        if(last > today) 
        {
            //cheated!! cheated!! kick him out!!
            if(!M2HIAP.hasBoughtAdRemove && !GameUtils.IsSteam()) {
                PlayerManager.SP.GiveCash(-PlayerManager.SP.GetCash());
                PlayerManager.SP.SaveInfo(false);
            }
        }
        else if(last != today)
        {
            PlayerManager.SP.GiveCash(reward, true);
            PlayerManager.SP.SaveInfo(false);

            Invoke("DoWelcomePopup", 1);
        }
    }

    void DoWelcomePopup()
    {
        GUIUtils.SP.ShowPopup(Language.Get("WELCOMEBACK_TITLE", "MainMenu"), 
                              Language.Get("WELCOMEBACK_TEXT", "MainMenu") + "\n$" + reward, 
                              Language.Get("POPUP_CLOSEOK", "MainMenu"));
    }

}

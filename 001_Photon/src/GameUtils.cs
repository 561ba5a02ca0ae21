/*
 * Gathers game-wide static helpers on a scene object whose Awake publishes it as SP: scene-index
 * tracking, the Photon connect sequence, vehicle spawning, XP-to-level math, price parsing, and
 * platform and scene checks. PUNConnect starts the DoConnect coroutine on SP. The shared
 * connectRoutine field lets only one attempt run at a time, and DoConnect clears it on each exit.
 * DoConnect waits, in order, for auth, the closest region and a Steam key, then builds the auth
 * values and connects. Most checks read the active scene's build index, PlayerManager.SP,
 * GameManager.SP or the lazily loaded buildSettings.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine.SceneManagement;

public class GameUtils : MonoBehaviour {  
    /// <summary>
    /// Passed both as the auth version parameter and as the version string to ConnectToBestRegion.
    /// </summary>
    public static int gameversion_network = 14;
    public const int MAX_PLAYER_LEVEL = 39;    
    public static GameUtils SP;

    public static int lastLevelLoaded = 1; // Keep as 1 here
    /// <summary>
    /// Build index of the active scene; OnMyLevelWasLoaded moves it into lastLevelLoaded before
    /// overwriting it.
    /// </summary>
    static int currentLoadedLevel = 1;

    private void Awake() {
        SP = this;
        connectRoutine = null;
        transform.position = Vector3.zero;
        // The handler gets the old and new scene and records the new one's index. The SP == this
        // check keeps an instance that has been replaced as SP from updating the shared static
        // fields.
        SceneManager.activeSceneChanged += (scene, scene2)=>{ if (SP == this) OnMyLevelWasLoaded(scene2.buildIndex);};
    }

     private void OnMyLevelWasLoaded(int level) {
        lastLevelLoaded = currentLoadedLevel;
        currentLoadedLevel = level;
    }

    /// <summary>
    /// Non-null while DoConnect runs; every exit of DoConnect sets it back to null, which is what
    /// lets PUNConnect start another attempt.
    /// </summary>
    private static Coroutine connectRoutine = null;
    /// <summary>
    /// Needs SP set by Awake, since the coroutine runs on that instance. When mayConnect is false,
    /// GameManager is told through OnConnectCustomBlock and nothing starts.
    /// </summary>
    public static void PUNConnect() {           
        Debug.Log("PUNConnect");
        if(!PlatformQualitySettings.mayConnect) {
            Debug.Log("PUNconnect aborted mayConnect is false");
             if(GameManager.SP != null) {
                GameManager.SP.OnConnectCustomBlock();
             }
             return;
        } 

        if(connectRoutine == null) {
            connectRoutine = SP.StartCoroutine(SP.DoConnect()); 
        }
        else {
            Debug.LogWarning("Did not start DoConnect coroutine as we still have another coroutine active..");
        }
    }

    /// <summary>
    /// -1 means PlayerPrefs has not been read yet; IsLowEndDevice then caches the stored int there,
    /// with 1 meaning low end.
    /// </summary>
    public 
        static int isLowEnd = -1; // does not exist or is old type, which was a bool

    System.Collections.IEnumerator DoConnect() {
        DebugWrapper.Log("DoConnect, " + NetworkingConnector.AuthStatus);
        if(NetworkingConnector.AuthStatus != NetworkingConnector.AuthStatusEnum.AuthSuccess) {
            DebugWrapper.Log("Request auth code");
            NetworkingConnector.SP.RequestAuthCode();
            // Uses the realtime clock, so the wait ignores Time.timeScale. The loop also ends at
            // once in offline mode or when the status leaves RequestingAuth.
            float timeout = Time.realtimeSinceStartup+60;
            while(NetworkingConnector.AuthStatus == NetworkingConnector.AuthStatusEnum.RequestingAuth && (!PhotonNetwork.offlineMode && Time.realtimeSinceStartup < timeout)) {
                yield return 0;
            }
            DebugWrapper.Log("now auth status " + NetworkingConnector.AuthStatus);
            // Any outcome other than AuthSuccess, a timeout included, blocks further connects by
            // clearing mayConnect.
            if(NetworkingConnector.AuthStatus != NetworkingConnector.AuthStatusEnum.AuthSuccess) {
                Debug.Log("Abort DoCOnnect because of AuthStatus " + NetworkingConnector.AuthStatus);      
                PlatformQualitySettings.mayConnect = false;       
                if(GameManager.SP != null) {
                    GameManager.SP.OnConnectCustomBlock();
                }
                connectRoutine = null;
                yield break;
            }
        }

        if(!PingCloudRegions.haveClosestRegion) {
            DebugWrapper.Log("Now request ping for closest region...");
            PingCloudRegions.RefreshCloudServerRating();             
            // Unlike the auth wait, running out of these 10 seconds does not abort; the connect
            // goes ahead with whatever region state exists.
            float timeout = Time.realtimeSinceStartup+10;
            while(!PingCloudRegions.haveClosestRegion && Time.realtimeSinceStartup < timeout) {
                yield return 0;
            }
            DebugWrapper.Log("Got a closest region...");
        }      
        
        if(IsSteam()) {
            // Waits up to 5 seconds for the Steam key to be filled in; if it stays empty, an empty
            // key is sent.
            float timeout = Time.realtimeSinceStartup + 5;
            while(M2HSteamworks.SP.steamHexUTF == "" && Time.realtimeSinceStartup < timeout) {
                yield return 0;
            }
        }

        string steamHexKey = "";
        string steamAppID = "";
        if(IsSteam()) {
            steamHexKey = M2HSteamworks.SP.steamHexUTF;
            Debug.Log("Authing via APPID " + steamAppID);
        }
        PhotonNetwork.AuthValues = new AuthenticationValues();

        string storeName = IsSteam() ? "Steam" : "Unknown";
        if(Application.platform == RuntimePlatform.Android) {
            storeName = Application.platform.ToString();
        } 
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			storeName = "iOS";
		}
		else if(Application.platform == RuntimePlatform.Switch) {
            storeName = "Switch";
            // On Switch the auth code from NetworkingConnector fills the key slot instead of a
            // Steam key.
            steamHexKey = NetworkingConnector.AuthCode;
        }
        
        // Seven fields joined by "||" in this order: platform, URL, build version, key, device id,
        // store name, app id.
        PhotonNetwork.AuthValues.SetAuthParameters(Application.platform + "||" + Application.absoluteURL + "||" + buildSettings.gameVersion + "||" + steamHexKey + "||" + SystemInfo.deviceUniqueIdentifier + "||" + storeName + "||" + steamAppID, "" + gameversion_network);
        PingCloudRegions.ConnectToBestRegion(gameversion_network + "");    
        NetworkingConnector.SP.UsedAuthCode();   
        yield return 0;
         connectRoutine = null;
    }

    /// <summary>
    /// Called by name as a PUN callback; the flag it sets stays set for the rest of the session.
    /// </summary>
    void OnCustomAuthenticationFailed (string debugMessage) {
        Debug.Log("ERROR CANNOT CONNECT ONLINE! Custom auth failed " + debugMessage);
        PlatformQualitySettings.cloudAuthBlockedThisSession = true;
    }
    
    /// <summary>
    /// Instantiates the prefab named by GetCarOrTankResource at the spawn point and strips its
    /// networking, control and stat components. Physics stays enabled with the handbrake held.
    /// Destroy takes effect at the end of the frame, so the removed components still exist for the
    /// rest of this call.
    /// </summary>
    public static GameObject SpawnVehicle(int carNum, Transform spawnPoint) {
        GameObject carClass = Instantiate((GameObject)Resources.Load(PlayerManager.SP.GetCarOrTankResource(carNum), typeof(GameObject)), spawnPoint.position, spawnPoint.rotation);
        Destroy(carClass.GetComponent<VehicleStunting>());
        Destroy(carClass.GetComponent<PlayerController>());
        Destroy(carClass.GetComponent<PhotonView>());
        Destroy(carClass.GetComponent<NetworkRigidbody>());
        Destroy(carClass.GetComponent<VehicleStatsModifier>());            
        carClass.GetComponent<VehicleSound>().MuteAllButHorn();
        carClass.GetComponent<VehiclePhysics>().enabled = true;
        carClass.GetComponent<VehiclePhysics>().input.handbrakeInput = true;
        return carClass;
    }

    public const string M2H_ITUNES_LINK = "itms-apps://apps.apple.com/us/developer/gamestudio/id000000000";
    public const string M2H_ANDROID_LINK = "https://play.google.com/store/apps/dev?id=0000000000000000000";
    /// <summary>
    /// Formats as mm:ss with leading zeros; for example, 125 gives "02:05". Whole hours are
    /// dropped, so 3725 also gives "02:05".
    /// </summary>
    public static string MinSecFormat(int seconds) {
        TimeSpan t = TimeSpan.FromSeconds(seconds);        
        string answer = string.Format("{0}{1}:{2}{3}", 
                t.Minutes <= 9 ? "0" : "",
                t.Minutes, 
                t.Seconds <= 9 ? "0" : "",
                t.Seconds);
        return answer;
    }

    /// <summary>
    /// Each level costs multiplierPerLevel times the one before. With counter 250, firstLevel 100
    /// and multiplier 2, the first 100 is spent, and the next cost of 200 exceeds the remaining
    /// 150, so the result is 2. The loop stops at level 10 however much counter remains.
    /// </summary>
    public static int GetLevelFromCounter(float counter, float firstLevel, float multiplierPerLevel) {
        int level = 1;

        float levelMult = firstLevel;
        for(; counter > levelMult && level < 10; level++, levelMult*=multiplierPerLevel) {
            counter -= levelMult;
        }
    
        return level;
    }

    /// <summary>
    /// Same walk without the cap of 10, plus the fraction of the current level done: the 250/100/2
    /// case leaves 150 of 200, giving 2.75.
    /// </summary>
    public static float GetLevelFloatFromCounter(float counter, float firstLevel, float multiplierPerLevel) {
        float level = 1;
        float levelMult = firstLevel;
        while(counter > levelMult) {
            counter -= levelMult;
            level ++;
            levelMult *= multiplierPerLevel;
        }   
        level += Mathf.InverseLerp(0, levelMult, counter);
        return level;
    }

    /// <summary>
    /// Sums the costs of levels 1 through 9, the counter needed to reach level 10. With 100 and
    /// multiplier 2 this is 100+200+...+25600 = 51100.
    /// </summary>
    public static float GetXPForMaxLevel() {
        float level = 1;
        float levelMult = PlayerManager.XPPerLevel;
        float points = 0;
        while(level < 10) {
            points += levelMult;
            level ++;
            levelMult *= PlayerManager.XPMultiplyPerLevel;
        }
        return points;
    }

    public static float GetCarLevel() {
        return GetCarLevel(PlayerManager.SP.GetCarInfo());
    }

    
    /// <summary>
    /// Each of the four stats is capped at level 10, and the sum is divided by 40. The result runs
    /// from 0.1 for an untouched car to 1 when all four are maxed.
    /// </summary>
    public static float GetCarLevel(CarInfo info) {
        float accelLevel = Mathf.Min(GetLevelFloatFromCounter(info.accelCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel), 10);
        float boostLevel = Mathf.Min(GetLevelFloatFromCounter(info.boostCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel), 10);
        float handlingLevel = Mathf.Min(GetLevelFloatFromCounter(info.handlingCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel), 10);
        float topSpeedLevel = Mathf.Min(GetLevelFloatFromCounter(info.topSpeedCounter, PlayerManager.XPPerLevel, PlayerManager.XPMultiplyPerLevel), 10);

        float carLevel = accelLevel + boostLevel + handlingLevel + topSpeedLevel;

        return carLevel/40;
    }

    public static string GetColoredMoneyString(int cost) {
        // Uses one color tag when current cash covers the cost and another otherwise. "N0" groups
        // thousands by the current culture and drops decimals.
        return (PlayerManager.SP.GetCash() >= cost ? "[22EE22]" : "[FF0000]") + cost.ToString("N0") + "$";
    }
    
    public static bool AreWeInGame() {
        // Only build indexes above 2 count as in game, so index 1, which IsMainMenu treats as the
        // main menu, does not.
        return SceneManager.GetActiveScene().buildIndex > 2;
    }    

    public static string GetVehicleName(int vehicle) {
        string vehicleName = Language.Get("GARAGE_CAR_" + vehicle, "Garage");
        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(vehicleName);
    }

    public static string GetTankName(int tank) {
        string vehicleName = Language.Get("TANKBATTLE_TANK_" + tank, "TankBattle");
        return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(vehicleName);
    }

    static string UppercaseFirst(string s) {
        if (string.IsNullOrEmpty(s))
            return string.Empty;
        char[] a = s.ToCharArray();
        a[0] = char.ToUpper(a[0]);
        return new string(a);
    }    

    public static void OpenURL(string url) {
        // Fullscreen is turned off first on these desktop platforms so the opened page is not
        // hidden behind the game window.
        if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
            Screen.fullScreen = false;
        }
        Application.OpenURL(url);
    }
    


    public static BuildSettings setCache = null;
    /// <summary>
    /// Loaded from Resources on first use and cached in setCache; setting setCache to null forces a
    /// reload on the next read.
    /// </summary>
    public static BuildSettings buildSettings {
        get {
            if(setCache == null) {
                setCache = (BuildSettings)Resources.Load("BuildSettings", typeof(BuildSettings));
            }
            return setCache;
        }
    }

    public static bool IsMobile() {
        return false;
    }

    public static bool HasShop() {
        // With IsWeb returning false, this reduces to not being a Steam build.
        return !IsWeb() && !IsSteam();
    }
    public static bool HasFreeCreditsOption() {        
        return true;
    }

    public static bool HasKeyboard() {
        return !IsMobile();
    }

    public static bool HasTankMode() {
        return GameUtils.buildSettings.tankBattle;
    }
    public static bool HasJoystick() {
        return false;
    }

    /// <summary>
    /// Checks run in order and the first match wins: build indexes 7 and 8, a web tank build, the
    /// main menu with selected level 4, then any scene whose name contains "tank".
    /// </summary>
    public static bool IsInTankMode() {
        if(SceneManager.GetActiveScene().buildIndex == 7 || SceneManager.GetActiveScene().buildIndex == 8) {
            return true;
        }

        if(IsWeb() && GameUtils.buildSettings.tankBattle) {
            
            return true;
        }

        if(SceneManager.GetActiveScene().buildIndex == 1 && PlayerManager.SP != null) {
            return PlayerManager.SP.selectedLevel == 4;
        }

        if(SceneManager.GetActiveScene().name.ToLower().Contains("tank")) {
            return true;
        }
        
        return false;
    }
    
    static int CountOccurance(string targetString, char findChar) {
        int count = 0;
        foreach (char c in targetString) {
            if (c == findChar) 
                count++;
        }
        return count;
    }

    /// <summary>
    /// Turns a store price string into a number. Currencies in this list have no minor unit, so for
    /// them every separator is treated as grouping.
    /// </summary>
    public static float GetFloatFromString(string price, string currency) {
        int digits = 2;
        if(currency == "BIF" || currency == "CLP" || currency == "DJF" || 
        currency == "GNF" || currency == "ISK" || currency == "JPY" || 
        currency == "KMF" || currency == "KRW" || currency == "PYG" ||
        currency == "RWF" || currency == "UGX" || currency == "UYI" ||  
        currency == "VND" || currency == "VUV" || currency == "XAF" ||
        currency == "XOF" || currency == "XPF") {
            digits = 0;
        }        

        price = price.Replace(" ", "");
        int startPos = 0;
        
        // find where the number starts
        for(int t=0;t<price.Length;t++) {
            // Char.IsNumber skips currency prefixes such as "¥". A string with no digit leaves
            // startPos at 0, and float.Parse then throws.
            if(Char.IsNumber(price[t])) {
                startPos = t;
                break;
            }
        }
                
        // Stays -1 when only digits and separators follow, meaning the price runs to the end of
        // the string.
        int endPos = -1;
        
        // find where the number after starts
        for(int t=startPos+1;t<price.Length;t++) {
            if(Char.IsNumber(price[t]) == false && price[t] != '.' && price[t] != ',') {
                endPos = t;
                break;
            }
        }

        // Cut off what follows the number before the separators are counted and removed.
        if(endPos != -1) {
            price = price.Substring(0, endPos);
        }
        
        // have to clean the price of weird locales
        if(digits == 0) {
            price = price.Replace(",", "");
            price = price.Replace(".", "");
            // For example, "¥1,200" keeps startPos 1 and parses "1200".
            return float.Parse(price.Substring(startPos), CultureInfo.InvariantCulture);
        }
        
        int lastComma = price.LastIndexOf(',');
        int lastPoint = price.LastIndexOf('.');
        
        int commaCount = CountOccurance(price, ',');
        int pointCount = CountOccurance(price, '.');
        
        // Two or more commas means commas group thousands, so "1,234,567.89" becomes "1234567.89".
        // Two or more points means points group and a comma is decimal. Otherwise a comma after
        // the last point marks a comma decimal: "1.234,56€" is cut to "1.234,56" and becomes
        // "1234.56". A lone comma, as in "1,99", is also read as a decimal.
        if(commaCount >= 2) {
            price = price.Replace(",", "");
        }
        else if(pointCount >= 2) {
            price = price.Replace(".", "");
            price = price.Replace(",", ".");
        }
        else if(lastComma > lastPoint) {
            price = price.Replace(".", "");
            price = price.Replace(',', '.');
        }        
        
        float rtnVal = -1;
        
        
        rtnVal = float.Parse(price.Substring(startPos), CultureInfo.InvariantCulture);
        
        return rtnVal; // sometimes we get multiple currency signs after the price such as "CLP$" in Chile
    }

    public static bool IsConsole() {
        return Application.platform == RuntimePlatform.Switch || Application.isConsolePlatform;
    }

    public static bool IsSteam() {
        return Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer;
    }
    
    public static bool IsWeb() {
        return false;
    }

    public static bool IsStandalone() {
        return IsSteam() || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.WindowsPlayer;
    }
    
    /// <summary>
    /// Returns false for a null view. It also returns false while GameManager is spawning AI, or
    /// for view IDs below -1, unless aiCountsAsLocal lifts those two checks. Otherwise the view
    /// must be ours, or have no owner while offline or outside a room.
    /// </summary>
    public static bool IsLocalPlayer(PhotonView photonView, bool aiCountsAsLocal = false) {
        if(photonView == null) {
            return false;
        }
        
        if(GameManager.SP && GameManager.SP.isSpawningAI && !aiCountsAsLocal) {
            return false;
        } 

        if(photonView.viewID < -1 && !aiCountsAsLocal) {
            return false;
        }

        return photonView.isMine || (photonView.owner == null && (PhotonNetwork.offlineMode || PhotonNetwork.room == null)); // if we're offline and something is still in the scene, might have had no owner        
    }

    public 
        static bool IsLowEndDevice() {
            // Reported memory of 2 to 260 MB counts as low end regardless of the stored setting;
            // values of 1 or less skip this check.
            if(SystemInfo.systemMemorySize <= 260 && SystemInfo.systemMemorySize > 1) {
                return true;
            }

            if(isLowEnd == -1) {
                // PlayerPrefs.GetInt returns 0 for a missing key, so the cache is filled on the
                // first call and not read again.
                isLowEnd = PlayerPrefs.GetInt("IsLowEnd"); 
            }
            if(isLowEnd == 1) {
                return true;
            }
            return false;        
    }

    /// <summary>
    /// Searches GameManager.SP.GetAllPlayers linearly for the first object whose PhotonView owner
    /// is this player; returns null when none matches.
    /// </summary>
    public static GameObject GetPlayerFromPhotonPlayer(PhotonPlayer player) {
        if(player == null) {
            return null;
        }

        GameObject playerObject = null;
        foreach(GameObject p in GameManager.SP.GetAllPlayers()) {
            if(p.GetPhotonView().owner == player) {
                playerObject = p;
                break;
            }
        }
        return playerObject;
    }      

    public static bool IsMainMenu() {
        return SceneManager.GetActiveScene().buildIndex == 1;
    }  

    public static bool IsGameScene() {
        // Build indexes 3 to 6 and 8 count as game scenes.
        return SceneManager.GetActiveScene().buildIndex == 3 || 
            SceneManager.GetActiveScene().buildIndex == 4 || 
            SceneManager.GetActiveScene().buildIndex == 5 || 
            SceneManager.GetActiveScene().buildIndex == 6 ||
            SceneManager.GetActiveScene().buildIndex == 8;
    }

    public static void ShowMoreGames() {        
        OpenURL(M2H_ANDROID_LINK);
    }

    public static void WebMoreGames() {
        OpenURL("http://www.gamestudio.example/games");
    }

    public static void CheckAskForReview() {
        MobileUtilities.SP.AskForRating();
    }
    



}

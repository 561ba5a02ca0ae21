using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : Photon.MonoBehaviour
{

	public static GameManager SP;

	public VehiclePhysics currentVehicle;
	int prevAmountOfPlayers;
	[HideInInspector]
	public SpawnPoint[] spawnPoints;
	[HideInInspector]
	public bool isSpawningAI;

	List<GameObject> tankLevels = new List<GameObject> ();

	DebugUI ac;

	Dictionary<PhotonPlayer,string> playerNameCache = new Dictionary<PhotonPlayer,string> ();

	float lastInput = -1;
	bool isAFK = false;
	float aloneInServerSince = -1;

	int spawningCarID = -1;

	GameObject myCar;

	Dictionary<PhotonPlayer,GameObject> playerCars = new Dictionary<PhotonPlayer,GameObject> ();

	List<PhotonPlayer> askedForCar = new List<PhotonPlayer>() ;

	float seenMaxPlayersTime = -1;
	int seenMaxPlayers = -1;

	/// <summary>
	/// Set before anything else so other scripts can reach this instance through SP from their own
	/// Start. Cleanup of player objects is switched off only when no room exists yet. The message
	/// queue is resumed so queued Photon events get dispatched in this scene.
	/// </summary>
	private void Awake ()
	{
		SP = this;
		GUIUtils.DisableLoadingWheel ();

		if (PhotonNetwork.room == null) {
			PhotonNetwork.autoCleanUpPlayerObjects = false;//SET THIS TO FALSE TO DISABLE BUILT IN CLEANUP FUNCTIONALITY
		}
		// Photon holds incoming messages while this flag is false, so setting it true releases
		// anything that arrived during the scene load.
		PhotonNetwork.isMessageQueueRunning = true;
		// Runs once per second, starting after one second. MCUpdateFreeSlots does nothing unless
		// this client is the online master client of a room.
		InvokeRepeating ("MCUpdateFreeSlots", 1, 1);

		//Tank Level
		if (GameUtils.IsInTankMode ()) {
			// Collects LEVEL_1 through LEVEL_5. GameObject.Find returns null for a missing name,
			// so the list can hold null entries.
			for (int z = 1; z <= 5; z++) {
				tankLevels.Add (GameObject.Find ("LEVEL_" + z));
			}
		}

		ac = GetComponent<DebugUI> ();
		if (ac == null) {
			ac = gameObject.AddComponent<DebugUI> ();
		}
		// The DebugUI starts hidden. Update toggles it with the DebugMenu action.
		ac.enabled = false; 

	}

	void OnEnable() {
		// Starts a timed play-time event keyed by game mode while enabled. OnDisable ends the same
		// key.
		M2HMobileAds.SP.TrackTimedEvent(GameUtils.IsInTankMode() ?  "GameManager_Tank_PlayTime" : "GameManager_Main_PlayTime"  , true);
	}
	void OnDisable() {
		M2HMobileAds.SP.TrackTimedEvent(GameUtils.IsInTankMode() ?  "GameManager_Tank_PlayTime" : "GameManager_Main_PlayTime"  , false);
	}
	/// <summary>
	/// Returns null until RespawnVehicle has created the first vehicle.
	/// </summary>
	public GameObject GetPlayer() {
		if (currentVehicle == null) {
			return null;
		}
		return currentVehicle.gameObject;

	}

	/// <summary>
	/// PlayerManager data must be loaded first, because the player name and the selected car both
	/// come from it. Then the local car is spawned, a room is joined or created, and only then are
	/// player properties and the minute check set up.
	/// </summary>
	IEnumerator Start ()
	{
		M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.GoodMoment);

		while (!PlayerManager.SP.hasLoadedInfo) {
			yield return 0;
		}
			
		PhotonNetwork.playerName = PlayerManager.SP.playerName;
		StartCoroutine(GameGUI.SP.FadeToGame ());

		// OnJoinedRoom allocates myCarViewID, so it must run before RespawnVehicle to give the new
		// car that ID. At this point myCar is still null, so its own AssignNewCarViewID call does
		// nothing.
		if (PhotonNetwork.room != null) { //We are already connected, skip to OnJoinedRoom stuff
			OnJoinedRoom ();
		}

		// The car is spawned before any connection exists. If no room is joined yet, myCarViewID
		// is -1 and AssignNewCarViewID leaves the car's ID alone until OnJoinedRoom reassigns it.
		RespawnVehicle ();
		if (PhotonNetwork.room == null) {
			if (!PhotonNetwork.connected) {
				if (PlatformQualitySettings.mayConnect) {
					GameUtils.PUNConnect();
				} else {
					// When connecting is not allowed, GoLocal switches to offline mode after two
					// seconds and creates a local room.
					StartCoroutine(GoLocal());
				}
			} else {
				JoinGame ();
			}
			// These waits end either on joining an online room or once GoLocal's offline room
			// exists, since offline mode reports itself as connected with a room.
			while (!PhotonNetwork.connected) {
				yield return 0;
			}
			
			while (PhotonNetwork.room == null) {
				yield return 0;
			}
		}


		yield return new WaitForEndOfFrame();

		//Setup player custom properties
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		// Wins carry over only when rejoining the same room name. Example: previousRoomName "abc"
		// and the current room "abc" keep previousTotalWins. Any other room sends 0 and also
		// zeroes the saved count.
		if (PlayerManager.SP.previousRoomName == PhotonNetwork.room.name) {
			properties ["totalwins"] =(float)PlayerManager.SP.previousTotalWins;
		} else {
			properties ["totalwins"] =0f;
			PlayerManager.SP.previousTotalWins = 0;
		}
		properties ["plevel"] = PlayerManager.SP.GetPlayerLevel ();
		properties ["blevel"] = PlayerManager.SP.GetPlayerBattleLevel (); 

		PhotonNetwork.SetPlayerCustomProperties (properties);
		// Offline room names are not saved, so JoinGameCO will not try to rejoin a local room
		// later.
		if (!PhotonNetwork.offlineMode) {
			PlayerManager.SP.previousRoomName = PhotonNetwork.room.name;
			PlayerManager.SP.previousLevelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;
		}
		print ("saved room info: " + PhotonNetwork.room.name);
		// MinuteCheck first runs after 60 seconds, then every 60 seconds.
		InvokeRepeating ("MinuteCheck", 60, 60);

		// AFKCheck ignores input timing while lastInput is -1, so the three-minute AFK timer only
		// starts here.
		lastInput = Time.realtimeSinceStartup;

		CheckPlayerList ();
	} 


	//Checks... 
	//	A) if we are about to have no network events in the future, so we can disconnect and go back online to reset the room time out

	void AFKCheck() {
		float inputDelay = 180;//180 = 3 mins 

		if (SingletonMonobehaviour<RewiredCD3>.Instance.GetAnyButton() || Input.GetMouseButton(0)) {
			lastInput = Time.realtimeSinceStartup;
			isAFK = false;
		} else if (!isAFK && lastInput != -1 && lastInput < Time.realtimeSinceStartup - inputDelay) {
			if (PhotonNetwork.offlineMode == false) {
				PhotonNetwork.Disconnect ();
				StartCoroutine(GoLocal ());
			}
			isAFK = true;
		}
		if (PhotonNetwork.room != null) {
			if (!PhotonNetwork.offlineMode) {
				// The first frame spent alone in an online room records the time. After 180
				// seconds alone, the client disconnects and plays offline.
				if (PhotonNetwork.room.playerCount <= 1) {

					if (aloneInServerSince == -1 ) {
						aloneInServerSince = Time.realtimeSinceStartup;
					} else if (aloneInServerSince < Time.realtimeSinceStartup - 60 * 3) {

						// Pushing the stamp 120 seconds into the future means the 180-second test
						// only passes again 300 seconds later. Example: a trigger at 1000 stores
						// 1120, so the next one is no earlier than 1300.
						aloneInServerSince =  Time.realtimeSinceStartup + 120;//Set to 2 mins after  we called disconnect. We wait before connecting again so we dont instantly reconnect to the same room... 
						Debug.Log ("Going local to reconnect after next event since we are alone!");
						PhotonNetwork.Disconnect ();
						StartCoroutine(GoLocal ());
					}
				} else {
					// Another player is present, so the alone timer is cleared.
					aloneInServerSince = -1;
				}
			}
		}

	} 

	void OnConnectedToPhoton() {
		Debug.Log ("OnConnectedToPhoton");
	}

	/// <summary>
	/// Public entry point that drops to offline play after GoLocal's delay.
	/// </summary>
	public void OnConnectCustomBlock() {
		Debug.Log ("OnConnectCustomBlock"); 
		StartCoroutine(GoLocal());	
	}

	void OnConnectionFail() {
		Debug.Log ("OnConnectionFail");
		StartCoroutine(GoLocal());
	}

	void OnCustomAuthenticationFailed(string debugMessage) {
		// This message reloads build scene 0 with the loading wheel shown. It returns without
		// going offline.
		if (debugMessage.Contains ("KILLPRELOADER")) {
			GUIUtils.EnableLoadingWheel ();
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
			return;
		}


		int dontPlaysec = -1;
		// Only the first matching block token counts. A message with no token leaves dontPlaysec
		// at -1 and stores nothing.
		if (debugMessage.Contains ("BLOCK_THIS_PLATFORM_15MIN")) {
			dontPlaysec = 15 * 60;
		} else 	if (debugMessage.Contains ("BLOCK_THIS_PLATFORM_30MIN")) {
			dontPlaysec = 30 * 60;
		} else 	if (debugMessage.Contains ("BLOCK_THIS_PLATFORM_1HOUR")) {
			dontPlaysec = (60 * 60);
		} else 	if (debugMessage.Contains ("BLOCK_THIS_PLATFORM_1DAY")) {
			dontPlaysec = (60 * 60 * 24);
		} else 	if (debugMessage.Contains ("BLOCK_THIS_PLATFORM_1WEEK")) {
			dontPlaysec = (60 * 60 * 24 * 7);
		} else 	if (debugMessage.Contains ("BLOCK_THIS_PLATFORM_1MONTH")) {
			dontPlaysec = (60 * 60 * 24 * 30);
		}
		if (dontPlaysec > 0) {
			// DateTime.Now ticks are 100 ns each in local time, so dividing by 10,000,000 gives
			// seconds. Example: a 15-minute block stores the current second plus 900, as a string
			// under "connectBlock".
			long currentUTCSec = System.DateTime.Now.Ticks / 10000000;
			long newBlockTime = currentUTCSec + dontPlaysec;
			PlayerPrefs.SetString ("connectBlock", newBlockTime.ToString ());
			PlatformQualitySettings.currentConnectBlock = newBlockTime;
		}
		Debug.Log ("OnCustomAuthenticationFailed" + debugMessage); 
		StartCoroutine(GoLocal());
	}

	void OnFailedToConnectToPhoton() {
		Debug.Log ("OnCustomAuthenticationFailed");
		StartCoroutine(GoLocal());
	}

	/// <summary>
	/// The offlineMode guard means repeated calls create only one local room. In offline mode
	/// CreateNetworkGame's CreateRoom makes that room locally.
	/// </summary>
	public IEnumerator GoLocal() {
		Debug.Log ("GoLocal");
		yield return new WaitForSeconds (2.0f);
		if (PhotonNetwork.offlineMode == false) {
			PhotonNetwork.offlineMode = true;
			CreateNetworkGame ();
		}
	}

	void OnJoinedLobby() {
		Debug.Log ("OnJoinedLobby");
		// JoinGame runs five seconds after entering the lobby.
		Invoke ("JoinGame", 5.0f);
	}

	void OnPhotonJoinRoomFailed() {
		Debug.Log ("couldn't join this room, trying random room");
		// Clearing the stored room name makes the next JoinGameCO skip the rejoin attempt and go
		// straight to the general room search.
		PlayerManager.SP.previousRoomName = "";
		JoinGame ();
	}

	void OnPhotonRandomJoinFailed() {
		Debug.Log ("OnPhotonRandomJoinFailed");
		CreateNetworkGame ();
	}

	void OnPhotonCreateRoomFailed() {
		Debug.Log ("OnPhotonCreateRoomFailed");
		// A failed create falls back to joining, which can itself end in CreateNetworkGame again.
		JoinGame ();//Lets just try joining
	}

	public void JoinGame ()
	{
		Debug.Log ("JoinGame");
		StartCoroutine(JoinGameCO());
	}

	/// <summary>
	/// A ping over 750 ms, or over 300 ms on mobile carrier data, sends the player offline instead.
	/// Otherwise it tries the previous room, then any suitable listed room, then creates one.
	/// </summary>
	IEnumerator JoinGameCO ()
	{
		if (PhotonNetwork.GetPing () > 750) {
			PhotonNetwork.Disconnect ();
			StartCoroutine(GoLocal());
			yield break;
		}
		//make sure they have a consistent ping before piling into murkey pools on mobile
		if (GameUtils.IsMobile () && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && PhotonNetwork.GetPing () > 300) {
			PhotonNetwork.Disconnect ();
			StartCoroutine(GoLocal());
			yield break;
		}
		// The wait also ends if the connection state changes, so a dropped connection does not
		// hang here.
		while (PhotonNetwork.connectionState == ConnectionState.Connected && !PhotonNetwork.insideLobby) {
			yield return 0;
		}
		if (PlayerManager.SP.previousRoomName != "" && PlayerManager.SP.previousLevelName != "") {
			if (PlayerManager.SP.previousLevelName == UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name) {
				Debug.Log ("trying to connect to room: " + PlayerManager.SP.previousRoomName);

				// A friend join goes to the room by name without checking the lobby list. A
				// failure lands in OnPhotonJoinRoomFailed.
				if (MainMenu.wasFriendJoin) {
					PhotonNetwork.JoinRoom (PlayerManager.SP.previousRoomName);
					yield break;
				}


				RoomInfo[] rooms = PhotonNetwork.GetRoomList ();
				foreach (RoomInfo room in rooms) {
					if (room.name == PlayerManager.SP.previousRoomName) {
						if (room.customProperties.ContainsKey ("level")) {
							// Both sides are turned into strings because the room stores "level"
							// as a string. Example: build index 3 becomes "3" and matches the
							// stored "3".
							if ("" + room.customProperties["level"] == "" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex && room.playerCount < 8) {
								// A room that has no freeSlots property is accepted. One that has
								// it must report more than zero.
								if (room.customProperties.ContainsKey ("freeSlots")) {
									if ((int)room.customProperties["freeSlots"] > 0) {
										PhotonNetwork.JoinRoom (room);
										yield break;
									}
								} else {
									PhotonNetwork.JoinRoom (room);
									yield break;
								}
							}
						}
					}
				}
			}
		}

		//Check if room is already in list
		if (PhotonNetwork.room != null) {
			yield break;
		}

		RoomInfo[] rooms2 = PhotonNetwork.GetRoomList ();
		foreach (RoomInfo room in rooms2) {
			if (room.customProperties.ContainsKey ("level")) {
				// Rooms from the banned list are skipped; CheckValidMC adds to that list.
				if ("" + room.customProperties["level"] == "" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex && 
				    room.playerCount < 8 &&
				    !PlayerManager.bannedRoomNames.Contains(room.name)) {
					// A room without a gameversion property is not skipped as old. Only rooms with
					// a version below preferConnectRoomVersion are passed over.
					if (room.customProperties.ContainsKey ("gameversion") && (int)room.customProperties ["gameversion"] < GameUtils.buildSettings.preferConnectRoomVersion) {
						Debug.Log("Skip old room: " + (int)room.customProperties ["gameversion"]);
					} else {
						
						if (room.customProperties.ContainsKey ("freeSlots")) {
							if ((int)room.customProperties["freeSlots"] > 0) {
								PhotonNetwork.JoinRoom (room);
								yield break;
							}
						} else {
							PhotonNetwork.JoinRoom (room);
							yield break;
						}
					}
				}
			}
		}
		// No previous room and no listed room qualified, so a new one is created.
		CreateNetworkGame ();
	}

	void CreateNetworkGame() {
		Debug.Log ("CreateNetworkGame couldn't find a room, creating one"); 
		// Several failure callbacks lead here, so an existing room must not be replaced.
		if (PhotonNetwork.room != null) {
			return;//we are already in a room
		}
		int maxPlayers = 10;
		int firstFreeSlots = 7;
		if (GameUtils.IsInTankMode ()) {
			maxPlayers = 10;
			firstFreeSlots = 6;
		}
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		// The scene build index is stored as a string, which is the form JoinGameCO compares
		// against.
		properties.Add("level", "" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
		properties.Add ("freeSlots", firstFreeSlots);
		properties.Add ("gameversion", GameUtils.buildSettings.gameVersion);
		properties.Add ("pList", new string[]{ PhotonNetwork.playerName });
		
		// A null name lets the server pick one. The last array names the properties shown in the
		// lobby list, which JoinGameCO reads.
		PhotonNetwork.CreateRoom (null, true, true, maxPlayers, properties, new string[]{ "level", "freeSlots", "gameversion", "pList"});
	}

	void OnCreatedRoom() {
		// Gives a new room a 60-second head start before the alone timer in AFKCheck can begin
		// counting.
		aloneInServerSince = Time.realtimeSinceStartup + 60;
		Debug.Log ("created room");
	}

	public void RetryConnecting () {
		
		Debug.Log ("Possibly   RetryConnecting  isAFK=" + isAFK + "  PlatformQualitySettings.mayConnect =" + PlatformQualitySettings.mayConnect);

		// Reconnects only when the player is not AFK and connecting is allowed, and only if
		// currently disconnected or offline. Offline mode is cleared before PUNConnect so the
		// connect goes online.
		if (!isAFK && PlatformQualitySettings.mayConnect) {
			if (PhotonNetwork.connected == false || PhotonNetwork.offlineMode == true) {
				PhotonNetwork.Disconnect ();
				PhotonNetwork.offlineMode = false;
				GameUtils.PUNConnect ();
				Debug.Log ("retrying connect...");
				return;
			}
		}
		Debug.Log ("Not retyring reconnect: isAFK="+ isAFK + "    PlatformQualitySettings.mayConnect =" + PlatformQualitySettings.mayConnect + "  PhotonNetwork.connected=" + PhotonNetwork.connected + " and"  + PhotonNetwork.offlineMode);
	}

	void Update ()
	{
		AFKCheck ();
		// The Player-tagged object cache is refreshed whenever the Photon player count differs
		// from prevAmountOfPlayers.
		if (PhotonNetwork.playerList.Length != prevAmountOfPlayers) {
			RebuildAllPlayersArray ();
		}
		// The same Menu action opens the menu when it is hidden and closes it when it is shown.
		if (SingletonMonobehaviour<RewiredCD3>.Instance.GetButtonDown(RewiredCD3.RewiredActions.Menu)) {
			if (!GameGUI.showingMenu) {
				GameGUI.SP.OpenMenu ();
			} else {
				GameGUI.SP.CloseMenu();
			}
		}

		if (SingletonMonobehaviour<RewiredCD3>.Instance.GetButtonDown(RewiredCD3.RewiredActions.DebugMenu)) {
			ac.enabled = !ac.enabled;
		}

		//Toggle the GUI camera (standalone and editor only)
		if (GameUtils.IsStandalone () || Application.isEditor) {
			// F11 toggles the first camera found under the GameGUI object.
			if (Input.GetKeyDown (KeyCode.F11)) {
				Camera backbuutonCam = GameGUI.SP.transform.GetComponentInChildren<Camera>();
				backbuutonCam.enabled = !backbuutonCam.enabled;
			}
		}

		// Play time only accrues once PlayerManager data is loaded. Tank play time is counted in
		// addition to the total, not instead of it.
		if (PlayerManager.SP.hasLoadedInfo) {
			PlayerManager.SP.totalPlaytime += Time.deltaTime;
			if (GameUtils.IsInTankMode ()) {			
				PlayerManager.SP.totalTankPlaytime += Time.deltaTime;
			}
		}


	} 

	/// <summary>
	/// GetCarFromPlayer searches this array by PhotonView owner when playerCars has no entry.
	/// </summary>
	public void RebuildAllPlayersArray() {
		allPlayers = GameObject.FindGameObjectsWithTag ("Player");
	}

	void OnPress_Shop ()
	{
		// While the options popup is open, the shop, menu close and quit buttons do nothing.
		if (!OptionsGUI.SP.optionsOpen) {
			Shop.SP.OpenShop();
		}
	}

	void OnPress_OpenMenu ()
	{
		GameGUI.SP.OpenMenu();
	}

	void OnPress_CloseMenu ()
	{
		if (!OptionsGUI.SP.optionsOpen) {
			GameGUI.SP.CloseMenu();
		} else {
			Debug.Log("Not closing menu because options is open??");
		}
	}

	void OnPress_QuitGame ()
	{
		Debug.Log ("OnPress_QuitGame");

		if (!OptionsGUI.SP.optionsOpen) {
			GameGUI.SP.StartFadeOut();
		}
	}

	void QuitTheGame(){
		Debug.Log ("QUITTTHEGAME");
		StartCoroutine(QuitGame());
	}

	/// <summary>
	/// Disconnects before activating the garage fade-out object.
	/// </summary>
	void OnPress_OpenGarage () {

		if (!OptionsGUI.SP.optionsOpen) {
			if(PhotonNetwork.connected){
				PhotonNetwork.Disconnect();
			}
			GameGUI.SP.fadeOutGarage.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Disconnects and saves, waits 0.2 seconds, then loads the next build index. Example: from
	/// index 4 it loads 5.
	/// </summary>
	IEnumerator OnPress_OpenNextLevel () {
		if(PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}
		PlayerManager.SP.SaveInfo(false);
		yield return new WaitForSeconds(0.2f);
		UnityEngine.SceneManagement.SceneManager.LoadScene (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1);
	}

	void GoGarage () {
		PlayerManager.SP.SaveInfo(false);
		GUIUtils.EnableLoadingWheel ();
		UnityEngine.SceneManagement.SceneManager.LoadScene(2);
	}
	
	void OnPress_OpenOptions () {
		OptionsGUI.SP.OpenOptionsPopUp();
	}

	void OnPress_CloseOptions () {
		GameGUI.SP.CloseOptions ();
	}
	
	void GoToGarage () {
		if(PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}
		PlayerManager.SP.SaveInfo(false);
		GUIUtils.EnableLoadingWheel ();
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
	}
	

	/// <summary>
	/// The null check covers quitting before PlayerManager exists.
	/// </summary>
	void OnApplicationQuit () {
		if (PlayerManager.SP != null) {
			PlayerManager.SP.SaveInfo(false);
		}
	}

	/// <summary>
	/// Offline mode is turned off first, then the player info is saved. After 0.25 seconds an empty
	/// property set is sent and the client disconnects if still connected.
	/// </summary>
	IEnumerator QuitGame () {
		if (PhotonNetwork.offlineMode) {
			PhotonNetwork.offlineMode = false;
		}
		PlayerManager.SP.SaveInfo(false);
		yield return new WaitForSeconds(0.25f);
		if (PhotonNetwork.connected) {
			PhotonNetwork.SetPlayerCustomProperties(new ExitGames.Client.Photon.Hashtable());
		}
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();
		}
		GUIUtils.EnableLoadingWheel ();

		if (GameUtils.IsInTankMode ()) {
			UnityEngine.SceneManagement.SceneManager.LoadScene(1);
		} else {
			UnityEngine.SceneManagement.SceneManager.LoadScene(1);
		}
	}

	/// <summary>
	/// Moves an existing vehicle to a new spawn point without creating a new one. With no argument
	/// it moves the local vehicle, and only that case resets the follow camera. With neither an
	/// argument nor a current vehicle it returns.
	/// </summary>
	public void Rerespawnvehicle (GameObject vehicleToRespawn = null)
	{
		Debug.Log("Rerespawnvehicle ");
		if (currentVehicle == null && vehicleToRespawn == null) {
			return;
		}
		GameObject vehcleToRespawnRef = vehicleToRespawn;
		if (vehicleToRespawn == null) {
			vehcleToRespawnRef = currentVehicle.gameObject;
		}
		// Fallback pose used when the scene contains no SpawnPoint objects.
		Vector3 spawnPointPos = new Vector3(500, 10, 500);
		Quaternion spawnPointRot = Quaternion.identity;
		if (spawnPoints.Length == 0) {
			spawnPoints = (SpawnPoint[])Object.FindObjectsOfType(typeof(SpawnPoint));
		}
		if (spawnPoints.Length != 0) {
			SpawnPoint spawnpoint = GetSpawnPoint();
			spawnPointPos = spawnpoint.transform.position;
			spawnPointRot  = spawnpoint.transform.rotation;

		}

		vehcleToRespawnRef.GetComponent<VehiclePhysics>().Reset();
		vehcleToRespawnRef.GetComponent<VehicleGraphics>().Reset();
		vehcleToRespawnRef.transform.position = spawnPointPos;
		vehcleToRespawnRef.transform.rotation = spawnPointRot;
		// Only vehicles that carry an AIPlayer component get their AI reset.
		if (vehcleToRespawnRef.GetComponent<AIPlayer>()) {
			vehcleToRespawnRef.GetComponent<AIPlayer>().Reset();
		}
		if (vehicleToRespawn == null) {
			Camera.main.GetComponent<FollowCamera>().ResetCamera();
		}
	}


	public void RespawnVehicle ()
	{
		// Control is removed before the old car is destroyed, then a fresh prefab is spawned.
		if (currentVehicle) {
			currentVehicle.GetComponent<PlayerController>().RemoveControl();
			Destroy(currentVehicle.gameObject);
		}
		Vector3 spawnPointPos = new Vector3(500, 10, 500);
		Quaternion spawnPointRot = Quaternion.identity;
		if (spawnPoints == null || spawnPoints.Length == 0) {
			spawnPoints = (SpawnPoint[])Object.FindObjectsOfType(typeof(SpawnPoint));
		}
		if (spawnPoints.Length != 0) {
			SpawnPoint spawnpoint = GetSpawnPoint();
			spawnPointPos = spawnpoint.transform.position;
			spawnPointRot  = spawnpoint.transform.rotation;

		}
		//Check out our tank!
		spawningCarID = myCarViewID;
		GameObject cr = (GameObject)Resources.Load (PlayerManager.SP.GetCarOrTankResource(PlayerManager.SP.GetSelectedCarOrTank()), typeof(GameObject));

		myCar = (GameObject)Instantiate (cr, spawnPointPos, spawnPointRot);
		spawningCarID = -1;

		AssignNewCarViewID (myCar, myCarViewID);

		currentVehicle = myCar.GetComponent<VehiclePhysics> ();	
		Camera.main.GetComponent<FollowCamera> ().SetTarget (currentVehicle.transform);
		currentVehicle.GetComponent<PlayerController> ().AllowControl ();
		GetComponent<EventManager>().enabled = true;

		// Gameplay input is enabled unless the menu is showing or an active UI object is selected.
		// In those cases input stays on the UI-only map.
		RewiredCD3.SwitchToMapCategory(!(GameGUI.showingMenu  ||  (UICamera.selectedObject != null && UICamera.selectedObject.activeInHierarchy)) ? RewiredCD3.CD3_RewiredCategoryMaps.Default :RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
	}

	/// <summary>
	/// Static, so the offline area survives scene reloads.
	/// </summary>
	static int offlineArea = 0;

	public void GetNewLevelArea() {
		// Integer Random.Range excludes its maximum, so area is 0 to 4.
		int area = UnityEngine.Random.Range(0, 5);//AMOUNT OF LEVEL AREAS (5)

		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		properties.Add("area", area);
		if (PhotonNetwork.room != null) {
			PhotonNetwork.room.SetCustomProperties (properties);
		}
		offlineArea = area;
	}

	/// <summary>
	/// Set on every GetSpawnPoint call. It stays 0 outside tank mode or without a room.
	/// </summary>
	public int lastSpawnpointArea = 0;
	/// <summary>
	/// Static, so a racer counts as met only once per run, even across rooms.
	/// </summary>
	static List<string> otherRacerPlayerNames = new List<string>();

	/// <summary>
	/// Offline tank mode uses offlineArea. Online tank mode uses the room's "area" property and
	/// creates one if it is missing. The second read leaves area 0 if the property is still unset.
	/// </summary>
	public SpawnPoint GetSpawnPoint () {

		//Set next area if needed

		lastSpawnpointArea = 0;
		if (GameUtils.IsInTankMode ()) {
			if (PhotonNetwork.connected && PhotonNetwork.room!=null) {
				if (PhotonNetwork.offlineMode == true) {
					lastSpawnpointArea = offlineArea;
				} else {
					if (PhotonNetwork.room.customProperties["area"] == null) {
						GetNewLevelArea();
						
					}
					if (PhotonNetwork.room.customProperties["area"] != null) {
						lastSpawnpointArea = (int)PhotonNetwork.room.customProperties["area"];
					}
				}
			}
		}
		
		//Choose spawn point inside area
		List<SpawnPoint> areaSpawnPoints = new List<SpawnPoint> ();
		foreach (SpawnPoint spn in spawnPoints) {
			if (spn.spawnPointArea == lastSpawnpointArea) {
				areaSpawnPoints.Add (spn);
			}
		}
		
		return GetSpawnPointRecursiveChecked (0, areaSpawnPoints);
	}
	
	/// <summary>
	/// Draws a random point and redraws while it is occupied, up to 26 draws. The last draw is
	/// taken even if occupied. The chosen point is marked occupied before it is returned.
	/// </summary>
	SpawnPoint GetSpawnPointRecursiveChecked(int tryNumber, List<SpawnPoint> areaSpawnPoints) {
		int spawnPointNmbr = UnityEngine.Random.Range(0, areaSpawnPoints.Count);
		if (areaSpawnPoints[spawnPointNmbr].isOccupied && tryNumber < 25) {
			return GetSpawnPointRecursiveChecked(++tryNumber, areaSpawnPoints);
		}
		areaSpawnPoints[spawnPointNmbr].isOccupied = true;
		return areaSpawnPoints[spawnPointNmbr];
	}

	public void CheckMyViewID(GameObject gameObject) {
		// Nothing is reassigned offline, before a player ID exists, or while AI is spawning.
		if (PhotonNetwork.player.ID == -1 || PhotonNetwork.offlineMode || isSpawningAI) {
			return;
		}
		// The view ID is only reassigned while spawningCarID is set by RespawnVehicle or
		// SetPlayerViewIDAndCar. Otherwise it returns.
		if (spawningCarID == -1) {
			if (ShadyDealerStart.spawningShadyDealerCar) {
				return;//We are spawning the shady dealer's car!
			}
		} else {
			AssignNewCarViewID(gameObject, spawningCarID);
		}
	}

	/// <summary>
	/// -1 until OnJoinedRoom allocates an ID. OnPhotonPlayerConnected waits on this value.
	/// </summary>
	int myCarViewID = -1;

	void OnJoinedRoom() {
		// Gives a freshly joined room a 30-second grace period before the alone timer starts.
		aloneInServerSince = Time.realtimeSinceStartup + 30;
		myCarViewID = PhotonNetwork.AllocateViewID ();

		//clean anything packed before recieving player map settings
		PhotonNetwork.RemoveRPCs(PhotonNetwork.player);

		AssignNewCarViewID (myCar, myCarViewID);
		if (myCarViewID < 1) {
			Debug.LogError ("DORVAN ERROR " + myCarViewID + " as carID but I just Joined room!");
		}
		// Tells every other client which car this player drives and its view ID, so they can build
		// a copy.
		GetComponent<PhotonView> ().RPC ("SetPlayerViewIDAndCar", PhotonTargets.Others, PlayerManager.SP.GetSelectedCarOrTank (), myCarViewID);

		CheckRacersMet ();
		StartCoroutine (CheckValidMC ());
		CheckPlayerList ();
	}

	/// <summary>
	/// After 10 seconds it checks up to five times, one second apart. It stops as soon as the
	/// master client's car is registered, this client is master, or the room is gone. If all five
	/// checks fail, the room is banned and left.
	/// </summary>
	IEnumerator CheckValidMC() {
		yield return new WaitForSeconds(10);
		bool banRoom = false;
		for (int i = 0; i < 5; i++) {
			if (PhotonNetwork.room == null || PhotonNetwork.offlineMode || PhotonNetwork.masterClient == null) {
				yield break;
			}
			if (PhotonNetwork.isMasterClient) {
				yield break;
			}
			if (playerCars != null && playerCars.ContainsKey (PhotonNetwork.masterClient)) {
				yield break;
			}
			banRoom = true;
			yield return new WaitForSeconds(1);
		}
		if (banRoom) {
			//Ban this room
			Debug.LogWarning ("MC has no car, must be bugged MC. Ban room.");
			foreach(KeyValuePair<PhotonPlayer, GameObject> entry in playerCars)  {
				Debug.Log(entry.Key + " : " + entry.Value);
			}
			Debug.Log("Looking for " + PhotonNetwork.masterClient);
			PlayerManager.SP.previousRoomName = "";
			// JoinGameCO's general search skips names in this list. Clearing previousRoomName also
			// stops the rejoin attempt.
			PlayerManager.bannedRoomNames.Add (PhotonNetwork.room.name);
			PhotonNetwork.LeaveRoom ();
		}
	}

	void CheckRacersMet() {
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			if (p.isLocal == false) {
				if (!otherRacerPlayerNames.Contains (p.name)) {
					otherRacerPlayerNames.Add (p.name);
					// Each new remote name adds one to the racers-met stat.
					LevelManager.SP.AddStatRacerMet ();
				}
			}
		}
	}

	/// <summary>
	/// Runs as a coroutine so it can wait for myCarViewID when a player joins before this client's
	/// own join has finished.
	/// </summary>
	IEnumerator OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		MCReduceFreeSlots ();

		if (myCarViewID == -1) {
			Debug.LogError ("ERROR DORVAN myCarViewID is " + myCarViewID);
			while (myCarViewID == -1) {
				yield return 0;
			}
		}
		if (myCarViewID < 1) {
			Debug.LogError ("DORVAN ERROR " + myCarViewID + " as my carID but someone just Joined room!");
		}
		// Only the new player gets this client's car and view ID. The others received it on their
		// own join.
		GetComponent<PhotonView>().RPC("SetPlayerViewIDAndCar", newPlayer, PlayerManager.SP.GetSelectedCarOrTank (), myCarViewID);
		CheckRacersMet ();
		CheckPlayerList ();
	}
	void CheckPlayerList() {
		// The room's player-name list is rewritten only when its length differs from the current
		// player count. It needs a non-null room.
		if (PhotonNetwork.room.customProperties.ContainsKey ("pList")) {
			if (PhotonNetwork.playerList.Length != ((string[])PhotonNetwork.room.customProperties["pList"]).Length) {
				UpdatePlayerList_SaveRoomProps ();
			}
		}
	}

	void OnLeftRoom() {
		RemoveAllOtherPlayers ();
	}

	/// <summary>
	/// Takes the PhotonView out of PUN's local view registry, gives it the new ID, and registers it
	/// under that ID. If another view already holds viewID, that registry entry is kept. A null car
	/// or an ID of -1 changes nothing.
	/// </summary>
	public void AssignNewCarViewID(GameObject carr, int viewID) {
		if (carr != null && viewID != -1) {
			PhotonView carrPV = carr.transform.GetComponent<PhotonView> ();
			PhotonNetwork.networkingPeer.LocalCleanPhotonView(carrPV);
			carrPV.viewID = viewID;
			if (!PhotonNetwork.networkingPeer.photonViewList.ContainsKey(viewID)) {
				PhotonNetwork.networkingPeer.photonViewList.Add (viewID, carrPV);
			}
		}
	}

	[PunRPC]
	void SetPlayerViewIDAndCar(int carID, int viewID, PhotonMessageInfo info) {
		if (info.sender == null) {
			return;
		}
		// A sender whose stored car still exists is ignored. An entry whose car was destroyed gets
		// replaced.
		if (playerCars.ContainsKey (info.sender) && playerCars[info.sender] != null) {
			return;
		} 
		//A player may only register view IDs from its own allocated range
		if (viewID != -1 && viewID / PhotonNetwork.MAX_VIEW_IDS != info.sender.ID) {
			return;
		}
		GameObject cr = (GameObject)Resources.Load (PlayerManager.SP.GetCarOrTankResource(carID));
		if (cr == null) {
			return;
		}
		spawningCarID = viewID;
		// The remote copy is created at (0, -1000, 0). spawningCarID is set around Instantiate so
		// CheckMyViewID gives it the sender's ID.
		GameObject car = (GameObject)Instantiate (cr, new Vector3 (0, -1000, 0), Quaternion.identity);

		AssignNewCarViewID (car, viewID);
		spawningCarID = -1;

		if (playerCars.ContainsKey(info.sender) ) {
			playerCars [info.sender] = car;
		} else {
			playerCars.Add (info.sender, car);
		}
		allPlayers = GameObject.FindGameObjectsWithTag ("Player");
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		// Only the master client clears the leaving player's buffered RPCs. Every client destroys
		// that player's car.
		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.RemoveRPCs (otherPlayer);
		}
		RemovePlayer (otherPlayer);
	}

	void RemovePlayer(PhotonPlayer otherPlayer) {

		if (playerCars.ContainsKey(otherPlayer)) {
			if (playerCars [otherPlayer] != null) {
				Destroy( playerCars [otherPlayer]);
			}
			playerCars.Remove (otherPlayer);
		}
	}

	void RemoveAllOtherPlayers() {

		foreach (KeyValuePair<PhotonPlayer,GameObject> entry in playerCars) {
			if (entry.Value != null) {
				Destroy( entry.Value);
			}
		}
		// A new dictionary is assigned instead of removing entries inside the foreach, which would
		// throw.
		playerCars = new Dictionary<PhotonPlayer, GameObject>();
	}

	/// <summary>
	/// Looks in playerCars first, then the cached Player-tagged array, then a fresh tag search. If
	/// all fail, it asks that player once for its car and returns null.
	/// </summary>
	public GameObject GetCarFromPlayer(PhotonPlayer player) {
		if (playerCars.ContainsKey (player) && playerCars [player] != null) {
			return playerCars [player];
		} else {
			foreach (GameObject p in allPlayers) {
				if (p != null && p.GetPhotonView () != null && p.GetPhotonView ().owner == player) {
					return p;
				}
			}

		}
		allPlayers = GameObject.FindGameObjectsWithTag ("Player");
		foreach (GameObject p in allPlayers) {
			if (p != null && p.GetPhotonView () != null && p.GetPhotonView ().owner == player) {
				return p;
			}
		}

		// askedForCar limits this to one request per player until MinuteCheck clears the list.
		if (!askedForCar.Contains(player )) {
			askedForCar.Add(player);
			GetComponent<PhotonView> ().RPC ("ResendCarPlz", player);
		}
		return null;
	}

	public GameObject[] GetAllPlayers() {
		return allPlayers;
	}

	GameObject[] allPlayers;

	[PunRPC]
	void ResendCarPlz(PhotonMessageInfo inf) {
		// Replies only to the requester, with this client's current car and view ID.
		GetComponent<PhotonView> ().RPC ("SetPlayerViewIDAndCar", inf.sender, PlayerManager.SP.GetSelectedCarOrTank (), myCarViewID);
	}

	/// <summary>
	/// Calling GetCarFromPlayer for every remote player also sends resend requests for missing
	/// cars. The list is cleared afterwards so the next minute can ask again.
	/// </summary>
	void MinuteCheck() {
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			if (!p.isLocal) {
				if (GetCarFromPlayer (p) == null) {
					Debug.Log ("Null carr for " + p);
				}
			}
		}
		askedForCar = new List<PhotonPlayer>();
	}

	[PunRPC]
	void TellMCClientHasReallyQuit() {
	}

	void MCReduceFreeSlots() {
	}

	void MCUpdateFreeSlots() {
		if (PhotonNetwork.offlineMode || !PhotonNetwork.connected  || !PhotonNetwork.isMasterClient || PhotonNetwork.room == null ) {
			return;
		}
		// Tracks the peak player count for 90 seconds. Example: a peak of 6 seen at time 100 keeps
		// freeSlots at 2 even after players leave. After time 190 the peak resets to the current
		// count, say 4, which gives 4.
		if (PhotonNetwork.playerList.Length > seenMaxPlayers) {
			seenMaxPlayers = PhotonNetwork.playerList.Length;
			seenMaxPlayersTime = Time.realtimeSinceStartup;
		}
		if (seenMaxPlayersTime < Time.realtimeSinceStartup - 90) {
			seenMaxPlayers = PhotonNetwork.playerList.Length;
			seenMaxPlayersTime = Time.realtimeSinceStartup;
		}
		// Free slots are counted against 8, the same limit JoinGameCO checks. The result is
		// clamped to zero.
		int freeSlots = 8 - seenMaxPlayers;
		if (freeSlots < 0) {
			freeSlots = 0;
		}
		if (PhotonNetwork.room.customProperties.ContainsKey ("freeSlots")) {
			// An unchanged value is not resent. A change also refreshes pList.
			if ((int)PhotonNetwork.room.customProperties["freeSlots"] == freeSlots) {
				return;
			}
		}

		
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		properties.Add("freeSlots", freeSlots);
		UpdatePlayerList_SaveRoomProps(properties);
		
	}

	/// <summary>
	/// Adds the current player names as "pList" to the given table and writes it to the room.
	/// Callers must not already include "pList", because Hashtable.Add throws on a duplicate key.
	/// </summary>
	void UpdatePlayerList_SaveRoomProps(ExitGames.Client.Photon.Hashtable hashTable=null) {
		if (hashTable == null) {
			hashTable = new ExitGames.Client.Photon.Hashtable();
		}
		string[] n = new string[(PhotonNetwork.playerList.Length)];
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			n[i] = PhotonNetwork.playerList [i].name;
		}
		hashTable.Add("pList", n);
		
		PhotonNetwork.room.SetCustomProperties(hashTable);
	}


	public string GetName (PhotonPlayer p) {
		// A cache miss triggers one rebuild. A player still missing after that falls back to the
		// raw Photon name.
		if (playerNameCache.ContainsKey(p) == false) {
			RebuildNameCache();
		}
		if (playerNameCache.ContainsKey(p) == false) {
			return p.name;
		} else {
			return playerNameCache[p];
		}
	}

	public static bool ValidName (string name)
	{
		// Rejects names containing "<unknown>", names under 3 characters, and names under 2
		// characters once leading and trailing spaces are trimmed. Example: " a " has length 3 but
		// trims to 1, so it is invalid.
		if (name.Contains ("<unknown>") || name.Length < 3 || name.Trim ().Length < 2) {
			return false;
		}
		return true;
	}
	
	void RebuildNameCache() {
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			string playerName = p.name;
			// On standalone builds device words become "PC". Example: "Bob's iPhone" becomes
			// "Bob's PC".
			if(GameUtils.IsStandalone()){
				playerName = playerName.Replace("iPod Touch", "PC");
				playerName = playerName.Replace(" Touch", "PC");
				playerName = playerName.Replace("iPad", "PC");
				playerName = playerName.Replace("iPhone", "PC");
			}
			// A cached name wins over the freshly built one, so each player keeps one stable name,
			// including a random fallback.
			if (playerNameCache.ContainsKey(p)) {
				playerName = playerNameCache[p];
			}
			if (!ValidName(playerName)) {
				// Integer Random.Range excludes its maximum, so the suffix is 1 to 998.
				playerName = "CrashDriver " + Random.Range(1, 999);
			}
			if (playerNameCache.ContainsKey(p)) {
				playerNameCache[p] = playerName;
			} else {
				playerNameCache.Add(p, playerName);
			}
		}
	}
}

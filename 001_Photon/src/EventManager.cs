/*
 * Runs the cycle of networked minigame events and the pickup crates in a shared room. The master
 * client picks a random event, and a race track when one is needed, then broadcasts an absolute
 * network start time through RPCs. Every client turns that time into a local countdown and steps
 * Update through Waiting, Warmup, then InEvent or WaitingForOthers, and back to Waiting via
 * RemoveEventInfo. Joining, score and wins travel as player custom properties, which UpdateRanking
 * reads each frame to rank players and which GiveRewards uses to pay the local player. The master
 * also spawns crates and sends the existing ones to newcomers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class EventManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other scripts reach this component statically; if several instances exist,
	/// the last one to wake is kept.
	/// </summary>
	public static EventManager SP;

	private GameEventState m_eventState;

	/// <summary>
	/// The setter logs only on a real change but always stores the value.
	/// </summary>
	public GameEventState eventState
	{
		get
		{
			return m_eventState;
		}
		set
		{
			if(m_eventState != value)
			{
				DebugWrapper.Log("EventState now from " + m_eventState + " to "+value);
			}
			m_eventState = value;
		}
	}
	public GameEventType curEventType = GameEventType.None;
	private GameEventType lastEvent = GameEventType.None;

	/// <summary>
	/// One countdown reused by every state: seconds until the event starts in Waiting and Warmup,
	/// the game-over delay in InEvent, and an overrun that goes negative in WaitingForOthers.
	/// </summary>
	private float timeLeftTillNextState = 5f;
	private float warmupTime = 20f;
	private float gameOverTime = 10f;
	/// <summary>
	/// Waiting time put back by RemoveEventInfo after each event; set to zero in tank mode.
	/// </summary>
	private float timeBeforeANewEvent = 30f;

	public BaseEvent currentEvent;

	[HideInInspector]
	public PhotonPlayer[] rankedPlayers = new PhotonPlayer[0];
	[HideInInspector]
	public int[] playerRanks = new int[0];

	public GameObject arrowIndicator;
	public GameObject stuntObjectsRoot;
	public GameObject[] raceTrackFirstCheckpoints;

	/// <summary>
	/// True once the local player takes part in the upcoming event; SetNextEvent sets it true
	/// except for races, which start out unjoined.
	/// </summary>
	public bool joinedNextEvent = false;
	/// <summary>
	/// Counts GetSpawnPoint requests so each racer gets its own grid slot; reset by SetNextEvent.
	/// </summary>
	private int numPlayersJoined = 0;
	/// <summary>
	/// Guards GiveRewards so it pays once per event; cleared in RemoveEventInfo.
	/// </summary>
	private bool hadRewards = false;

	/// <summary>
	/// Copy of joinedNextEvent from the previous frame, used to fire the spawn request only on the
	/// frame the player joins.
	/// </summary>
	private bool joinedLastFrame = false;
	/// <summary>
	/// Absolute network time the current event starts at; zero means none is scheduled, which
	/// decides what late joiners are sent.
	/// </summary>
	private double eventStartNetworkTime = 0;
	/// <summary>
	/// Zero means no track; the magnitude minus one indexes raceTrackFirstCheckpoints and the sign
	/// picks the driving direction.
	/// </summary>
	public int selectedRaceTrack = 0;

	/// <summary>
	/// Local player's dense rank from UpdateRanking; zero means unranked.
	/// </summary>
	public int ranking = 0;
	AudioSource eventAudio;

	PhotonView photonViewEvents;

	public PhotonPlayer markPlayerAsYellow;

	/// <summary>
	/// The object must carry at least two PhotonViews: the inherited photonView handles pickup
	/// RPCs, and the other one, whichever index it sits at, is kept for event RPCs. Missing scene
	/// references are then looked up by object name, trying two spellings for each checkpoint.
	/// </summary>
	private void Awake()
	{
		SP = this;

		PhotonView[] views = GetComponents<PhotonView>();
		if (views[0] == this.photonView)
		{
			photonViewEvents = views[1];
		}
		else
		{
			photonViewEvents = views[0];
		}

		if (stuntObjectsRoot == null)
		{
			Debug.LogWarning("Trying to set stuntObjectsRoot via script ");
			stuntObjectsRoot = GameObject.Find("StuntObjects");
		}               

		if (raceTrackFirstCheckpoints == null || raceTrackFirstCheckpoints.Length != 2 || raceTrackFirstCheckpoints[0] == null || raceTrackFirstCheckpoints[1] == null)
		{
			Debug.LogWarning("Trying to set raceTrackFirstCheckpoints via script ");
			raceTrackFirstCheckpoints = new GameObject[2];
			raceTrackFirstCheckpoints[0] = GameObject.Find("First CheckPoint 1");
			raceTrackFirstCheckpoints[1] = GameObject.Find("First CheckPoint 2");

			if (raceTrackFirstCheckpoints[0] == null)
			{
				raceTrackFirstCheckpoints[0] = GameObject.Find("First Checkpoint 1");
			}
			if (raceTrackFirstCheckpoints[1] == null)
			{
				raceTrackFirstCheckpoints[1] = GameObject.Find("First Checkpoint 2");
			}

			if (raceTrackFirstCheckpoints[0] == null || raceTrackFirstCheckpoints[1] == null)
			{
				if(!GameUtils.IsInTankMode())
					Debug.LogError("Error! Null raceTrackFirstCheckpoints "+raceTrackFirstCheckpoints [0]+"  "+raceTrackFirstCheckpoints [1]);
			}
		}
	}

	void Start()
	{
		EventGUI.SP.SetEventText(Language.Get("EVENT_NOEVENT","Game"));

		if (stuntObjectsRoot == null)
		{
			Debug.LogWarning("No stunt root set, therefore no Tag events will take place!");
		}

		EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_TOTALWINS","Game"));

		// Tank mode shortens warmup to five seconds, removes the wait before the first event and
		// between events, and spawns crates more often.
		if(GameUtils.IsInTankMode ())
		{
			if(PhotonNetwork.offlineMode || GameUtils.IsWeb())
			{
				warmupTime = 5f;
			}else{
				warmupTime = 5f;
			}
			timeLeftTillNextState = 0f;
			timeBeforeANewEvent = 0f;
			pickupSpawnRate = 15f; //bigger numbers inTank get a wait too long issue ... 
		}
	}

	/// <summary>
	/// Only the master brings a newcomer up to date: the current crates, the chosen track, and
	/// either the scheduled event start or the absolute time the next event will be announced.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (PhotonNetwork.isMasterClient)
		{
			MCSharePickups(newPlayer);

			if (selectedRaceTrack != 0)
			{
				PhotonNetwork.RPC(photonViewEvents, "SetRaceTrack", newPlayer, selectedRaceTrack);
			}

			if (eventStartNetworkTime != 0)
			{
				double val = eventStartNetworkTime;
				if (curEventType == GameEventType.Race)
				{
					val = val - 1000; //Late joiners skip the race lobby and wait for the others instead.
				}

				PhotonNetwork.RPC(photonViewEvents, "SetNextEvent", newPlayer, val, curEventType);
			}else{
				photonViewEvents.RPC("SetTimeLeft", newPlayer, PhotonNetwork.time + timeLeftTillNextState);
			}
		}
	}

	/// <summary>
	/// Turns an absolute network time into a local countdown. When the master sends a start more
	/// than 300 seconds away while network time is running, the receiver instead broadcasts now
	/// plus 30 seconds to everyone, and each client runs this again with that value.
	/// </summary>
	[PunRPC]
	void SetTimeLeft(double startTime, PhotonMessageInfo inf)
	{
		double timeLeft = startTime - PhotonNetwork.time;
		Debug.Log("SetTimeLeft starttime: "+startTime+" time left: "+(float)timeLeft);
		if (inf.sender.isMasterClient && timeLeft > 300 && PhotonNetwork.time >0) {
			photonViewEvents.RPC("SetTimeLeft", PhotonTargets.All, PhotonNetwork.time+30);
			Debug.LogError ("Corrected event time workaround! had timeleft="+timeLeft);
		} else {
			timeLeftTillNextState = (float)timeLeft;
		}
	}

	void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		Debug.Log("OnMasterClientSwitched new="+newMasterClient);

	}

	/// <summary>
	/// Nothing runs until the local player vehicle exists. Each state below decrements
	/// timeLeftTillNextState by frame time, and after the state step the ranking and scoreboards
	/// refresh every frame, whatever the state.
	/// </summary>
	void Update()
	{
		//Wait until sapwns are set!
		if (GameManager.SP.GetPlayer() == null)
		{       
			return;
		}

		if (PhotonNetwork.isMasterClient) {
			// On the master, a countdown over 1800 seconds is dropped to zero, which makes the
			// Waiting branch announce a new event at once.
			if (timeLeftTillNextState > 1800f) {
				timeLeftTillNextState = 0;
			}
		}

		if (eventState == GameEventState.Waiting)
		{
			timeLeftTillNextState -= Time.deltaTime;
			if (timeLeftTillNextState < 0) timeLeftTillNextState = 0;


			string message = Language.Get("EVENT_NOEVENT","Game");
			if (timeLeftTillNextState != 0)
			{
				message += ". "+Language.Get("EVENT_NEXTEVENTIN","Game")+" ";
				EventGUI.SP.SetEventText(message, (int)Mathf.CeilToInt(timeLeftTillNextState));
			}else{
				EventGUI.SP.SetEventText(message);
			}

			// Only the master ends the wait. It picks an event, a track when the event value is 1,
			// and a level area, then sends a start time warmupTime seconds ahead so all clients
			// count down to the same moment.
			if (timeLeftTillNextState <= 0 && PhotonNetwork.isMasterClient)
			{
				int newEvent = GetRandomEvent();
				if (newEvent == 1)
				{
					SelectRaceTrack();
				}
				GameManager.SP.GetNewLevelArea();

				if (GameUtils.IsInTankMode ())
				{
					if (PhotonNetwork.offlineMode || GameUtils.IsWeb()) {
						timeLeftTillNextState = 0;
						warmupTime = 5f;
					}
					timeBeforeANewEvent = 0f;
					pickupSpawnRate = 15f; //bigger numbers inTank get a wait too long issue ... 
				}

				PhotonNetwork.RPC(photonViewEvents, "SetNextEvent", PhotonTargets.All, PhotonNetwork.time + warmupTime, newEvent); //1==sign race
			}
		}
		else if (eventState == GameEventState.Warmup)
		{
			float prevTimeLeft = timeLeftTillNextState;
			timeLeftTillNextState -= Time.deltaTime;

			// Comparing with the previous value catches the single frame on which the countdown
			// crosses ten seconds. At that point everyone still in warmup is joined, so a racer
			// who has not skipped by then takes part.
			if (timeLeftTillNextState <= 10 && prevTimeLeft > 10)
			{
				joinedNextEvent = true;
			}

			string message = Language.Get("EVENT_" + curEventType.ToString().ToUpper(),"Game") + " " + Language.Get("EVENT_STARTING","Game") + " " + Mathf.CeilToInt(timeLeftTillNextState);
			if (curEventType == GameEventType.TankBattle) {
				message = Language.Get ("TANKBATTLE_EVENT", "TankBattle") + " " + Language.Get ("EVENT_STARTING", "Game") + " " + Mathf.CeilToInt (timeLeftTillNextState);
			}
			if (curEventType == GameEventType.Race && joinedNextEvent == false)
			{
				if (GameUtils.IsMobile())
				{
					message += "\n" + Language.Get("EVENT_PRESSTOLEAVE_MOBILE","Game");
				}
				else
				{
					message += "\n" + Language.Get("EVENT_PRESSTOLEAVE","Game");
				}
			}
			EventGUI.SP.SetEventAnnouncement(message);
			EventGUI.SP.SetEventText(Language.Get("EVENT_EVENTCOMINGUP","Game"));

			// Marks the local player with inEvent only if it is not already set; the
			// WaitingForOthers branch on other clients counts this property.
			if (joinedNextEvent)
			{
				if (PhotonNetwork.player.customProperties["inEvent"] == null)
				{
					Hashtable props = new Hashtable();
					props["inEvent"] = true;
					if (PhotonNetwork.connected)
					{
						PhotonNetwork.SetPlayerCustomProperties(props);
					}
				}
			}

			// Fires once, on the joining frame. Every client runs GetSpawnPoint so the counter
			// advances everywhere, while only the master answers with a grid position.
			if (!joinedLastFrame && joinedNextEvent)
			{
				if (curEventType == GameEventType.Race)
				{
					photonViewEvents.RPC("GetSpawnPoint", PhotonTargets.All);
				}
			}

			if (timeLeftTillNextState <= 3 && prevTimeLeft > 3)
			{
				AudioManager.SP.PlaySound("event-countdown");
			}

			// When the countdown runs out, joined players get the event component added to this
			// object and switch to InEvent with the game-over delay loaded. Players who did not
			// join clear their properties and wait.
			if (timeLeftTillNextState < 0)
			{
				EventGUI.SP.SetEventAnnouncement("");

				if (joinedNextEvent)
				{
					currentEvent = GetEventClassNameFromType(gameObject, curEventType);
					eventState = GameEventState.InEvent;
					timeLeftTillNextState = gameOverTime;

					PlayerManager.SP.totalMatches++;
					if (GameUtils.IsInTankMode ()) {
						PlayerManager.SP.totalTankMatches++;
					}
				}
				else
				{
					RemoveNetworkProperties();
					eventState = GameEventState.WaitingForOthers;
				}
			}
		}
		else if (eventState == GameEventState.InEvent)
		{
			// The event component disables itself when it finishes, and only then does the
			// game-over countdown run. Example: with gameOverTime 10, rewards are paid once the
			// timer drops below 1, about 9 seconds after the end, and cleanup follows when it
			// passes 0. While the event is active, looping music follows the music setting.
			if (currentEvent && !currentEvent.enabled)
			{
				timeLeftTillNextState -= Time.deltaTime;

				if (eventAudio != null)
				{
					Destroy(eventAudio.gameObject);
					eventAudio = null;
				}

				if (timeLeftTillNextState < 1)
				{
					if (hadRewards == false)
					{
						GiveRewards();
					}                       
				}                       

				if (timeLeftTillNextState < 0)
				{
					RemoveEventInfo();
				}
			}
			else
			{
				if (eventAudio == null && PlayerManager.SP.enableMusic)
				{
					
					eventAudio = AudioManager.SP.PlaySound("Eventloop" + Random.Range(1, 4) + "OGG", Camera.main.transform, true, 1, false, 1f);
				}
				else if (eventAudio != null && !PlayerManager.SP.enableMusic)
				{
					Destroy(eventAudio.gameObject);
					eventAudio = null;
				}
			}
		}
		else if (eventState == GameEventState.WaitingForOthers)
		{
			timeLeftTillNextState -= Time.deltaTime;

			string message = Language.Get("EVENT_WAITINGFOROTHERS", "Game") + " " + Language.Get("EVENT_" + curEventType.ToString().ToUpper(),"Game");
			if (curEventType == GameEventType.TankBattle) {
				message = Language.Get ("EVENT_WAITINGFOROTHERS", "Game") + " " + Language.Get ("TANKBATTLE_EVENT", "TankBattle");
			}

			EventGUI.SP.SetEventText(message);

			int playersInEvent = 0;
			foreach (PhotonPlayer pl in PhotonNetwork.playerList)
			{
				if (pl.customProperties["inEvent"] != null)
				{
					playersInEvent++;
				}
			}

			// Returns to Waiting only when no player in the room carries inEvent and the countdown
			// is more than 3 seconds past zero.
			if (playersInEvent == 0 && timeLeftTillNextState < -3)
			{
				RemoveEventInfo();
			}
		}
		joinedLastFrame = joinedNextEvent;

		UpdateRanking();
		EventGUI.SP.UpdateScoreboard(rankedPlayers, playerRanks);

		if (currentEvent && currentEvent.GetType() == typeof(Event_TankBattle))
		{
			EventGUI.SP.UpdateTankBattleScoreboard(rankedPlayers, playerRanks);
		}
	}

	/// <summary>
	/// Sets hadRewards first so it runs only once, even when it returns early. Unranked players and
	/// those without a nonzero score get nothing.
	/// </summary>
	void GiveRewards()
	{
		hadRewards = true;

		if (ranking == 0)
		{
			//spectator
			return;
		}
		if (!HasAScore())
		{
			//spectator or forfiet
			return;
		}

		LevelManager.SP.AddStatEventsDone();

		if (ranking == 1)
		{
			//winner
			PlayerManager.SP.previousTotalWins++;
			PlayerManager.SP.lifeTimeWins++;
			//stat
			LevelManager.SP.AddEventWon();
			//achievements
			Achievements.SP.CheckEventsWon(PlayerManager.SP.lifeTimeWins);

			// update player custom props

			ExitGames.Client.Photon.Hashtable customP = PhotonNetwork.player.customProperties;
			// Reads totalwins as a float, so the property must already exist with a float value.
			customP["totalwins"] = (float)customP["totalwins"] + 1f;
			PhotonNetwork.SetPlayerCustomProperties(customP);

			if (GameUtils.IsInTankMode ()) {
				PlayerManager.SP.totalMatchesWon++;
			}
		}

		// rank counts the players placed worse than the local one; unranked entries hold 0 and
		// never count. Example: a local ranking of 1 with others at 2, 2 and 3 gives rank 3 and a
		// base of 1500. Tank mode replaces the base with the event's reward; otherwise a
		// multiplayer event, or a won single-player one, adds its own reward capped at 10000.
		int rank = 0;
		foreach (int otherRank in playerRanks)
		{
			if (otherRank > ranking) rank++;
		}
		int eventPlayerMoneyReward = 500 * rank;
		if (GameUtils.IsInTankMode ()) {
			eventPlayerMoneyReward = currentEvent.GetPlayerReward ();
		} else if (currentEvent) {
			if(currentEvent.IsSingleplayer() == false || currentEvent.WonSingleplayer() == true)
			{
				int moneyEvent = currentEvent.GetPlayerReward();
				if(moneyEvent > 10000)
				{
					Debug.LogError("ERROR PAT, imba event reward "+curEventType+" cash="+moneyEvent);
					moneyEvent = 10000;
				}
				eventPlayerMoneyReward += moneyEvent;
			}
		}

		Achievements.SP.CheckAchievement(Achievement.WIN_RACE_AGAINST_3, ranking == 1 && rank >= 3 && curEventType == GameEventType.Race);

		// The amount shown is what GiveCash returned, which may differ from the amount requested.
		// A lost single-player event with no cash shows its failure text instead.
		if (eventPlayerMoneyReward > 0)
		{
			int actualPlayerMoneyReward = PlayerManager.SP.GiveCash(eventPlayerMoneyReward);
			EventGUI.SP.ShowFeedback(Language.Get("YOU_EARNED","Game") + " $" + actualPlayerMoneyReward.ToString("N0") + "!", new Color(1, 0.9f, 0), 4);
		}else if(currentEvent != null && currentEvent.IsSingleplayer() && currentEvent.WonSingleplayer() == false)
		{
			EventGUI.SP.ShowFeedback(currentEvent.singlePfailedText, new Color(1, 0.9f, 0), 4);
		}

		PlayerManager.SP.SaveInfo();
	}

	/// <summary>
	/// A missing score and a score of zero both count as no score.
	/// </summary>
	private bool HasAScore()
	{
		return ((PhotonNetwork.player.customProperties["score"] != null) && (((float)PhotonNetwork.player.customProperties["score"]) != 0));
	}


	//This should be executed on every client...
	public void ForceEventStop()
	{
		if (currentEvent != null)
		{
			currentEvent.EventEnd(null);
		}
		RemoveEventInfo();
	}

	/// <summary>
	/// Returns every field to its Waiting defaults and destroys the event component. Only the owner
	/// of the events view clears its buffered RPCs. It also saves player data, runs the
	/// interstitial check two seconds later, and starts reconnecting when offline.
	/// </summary>
	public void RemoveEventInfo()
	{
		if (currentEvent != null)
		{
			Destroy(currentEvent);
			currentEvent = null;
		}
		curEventType = GameEventType.None;
		EventGUI.SP.SetEventAnnouncement("");
		EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_TOTALWINS", "Game"));
		// lastEvent is not reset here, so the tank scoreboard is hidden when the event that just
		// ended was a tank battle.
		if (lastEvent == GameEventType.TankBattle) {
			EventGUI.SP.EnableTankBattleScoreboard (false);
		}
		eventState = GameEventState.Waiting;
		timeLeftTillNextState = timeBeforeANewEvent;
		eventStartNetworkTime = 0;
		ranking = 0;

		hadRewards = false;

		markPlayerAsYellow = null;

		selectedRaceTrack = 0;

		RemoveNetworkProperties();

		if (photonViewEvents.isMine)
		{
			PhotonNetwork.RemoveRPCs(photonViewEvents);
		}

		if (eventAudio != null)
		{
			Destroy(eventAudio.gameObject);
			eventAudio = null;
		}
		        
		PlayerManager.SP.SaveInfo();

		StartCoroutine(DelayedShowAdvertisement());

		if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
		{
			GameManager.SP.RetryConnecting();
		}
	}

	IEnumerator DelayedShowAdvertisement()
	{
		yield return new WaitForSeconds(2);

		M2HMobileAds.SP.CheckShowInterstitialAd(M2HMobileAds.AdMoment.AtEventEnd);
	}

	public void StopEventMusic()
	{
		if (eventAudio != null)
		{
			Destroy(eventAudio.gameObject);
			eventAudio = null;
		}
	}

	/// <summary>
	/// Setting a custom property to null deletes it in Photon. Outside tank mode the player
	/// therefore drops out of score ranking, while in tank mode the score stays present at zero.
	/// </summary>
	private void RemoveNetworkProperties()
	{
		Hashtable customProperties = new Hashtable();
		if (GameUtils.IsInTankMode())
		{
			customProperties["score"] = (float)0;
		}
		else
		{
			customProperties["score"] = null;
		}       

		customProperties["inEvent"] = null;
		customProperties["requestStartRPC"] = null;

		PhotonNetwork.SetPlayerCustomProperties(customProperties);
	}

	/// <summary>
	/// Runs only while in a room with a spawned player.
	/// </summary>
	void FixedUpdate()
	{
		if (PhotonNetwork.room == null || GameManager.SP.GetPlayer() == null)
		{
			return;
		}

		if (arrowIndicator != null)
		{
			if (arrowIndicator.GetComponent<ParentObjectTo>().targetParent == null)
			{
				arrowIndicator.GetComponent<ParentObjectTo>().targetParent = GameManager.SP.GetPlayer().transform;
			}

			if (currentEvent != null)
			{
				Vector3 target = currentEvent.GetIndicatorTarget();      

				if (target != Vector3.zero)
				{
					arrowIndicator.SetActive(true);

					float distance = (target - arrowIndicator.transform.position).magnitude;
					// The arrow shrinks with distance: 100 units gives 1 - 0.5 = 0.5, 200 or more
					// clamps to 0.2, and 50 or closer reaches the 0.75 cap. Scale and rotation
					// ease toward their targets at a rate of 5 per second instead of snapping.
					float targetScale = Mathf.Clamp(1f - distance*0.005f, 0.2f, 0.75f);
					arrowIndicator.transform.localScale -= (arrowIndicator.transform.localScale - Vector3.one * targetScale)*5 * Time.fixedDeltaTime;
					// Flattening the target to the arrow's height keeps the arrow turning only
					// around the vertical axis.
					target.y = arrowIndicator.transform.position.y;
					Quaternion targetRot = Quaternion.LookRotation(target - arrowIndicator.transform.position);
					arrowIndicator.transform.rotation =  Quaternion.Slerp(arrowIndicator.transform.rotation, targetRot, 5 * Time.fixedDeltaTime);
				}
				else
				{
					arrowIndicator.SetActive(false);
				}
			}
			else
			{    
				arrowIndicator.SetActive(false);
			}
		}

		if (PhotonNetwork.isMasterClient)
		{
			// The chance per physics step is fixedDeltaTime divided by pickupSpawnRate, so a crate
			// appears on average once every pickupSpawnRate seconds. None spawn while
			// maxPickupCrates or more exist. Positions fall in a box 1200 wide and 50 tall around
			// the given center.
			if (Random.value < Time.fixedDeltaTime / pickupSpawnRate && FindObjectsOfType(typeof(PickupCrate)).Length < maxPickupCrates)
			{
				Vector3 position = new Vector3(750, 300, 750) + new Vector3(Random.Range(-600, 600), Random.Range(-25, 25), Random.Range(-600, 600));
				photonView.RPC("SpawnPickup", PhotonTargets.All, position);
			}
		}
	}

	/// <summary>
	/// Sends the newcomer every current crate position raised 10 units, and the receiver spawns
	/// them in list order.
	/// </summary>
	private void MCSharePickups(PhotonPlayer pl)
	{
		List<Vector3> positions = new List<Vector3>();
		foreach (GameObject pickup in pickups)
		{
			positions.Add(pickup.transform.position + new Vector3(0, 10, 0));
		}
		photonView.RPC("NewPlayerGetPickups", pl, positions.ToArray());
	}

	[PunRPC]
	private void NewPlayerGetPickups(Vector3[] pos)
	{
		foreach (Vector3 p in pos)
		{
			SpawnPickup(p);
		}
	}

	[PunRPC]
	private void SpawnPickup(Vector3 position)
	{
		GameObject go = Instantiate(Resources.Load("PickupCrate") as GameObject, position, Quaternion.identity) as GameObject;
		pickups.Add(go);
	}

	/// <summary>
	/// Pickups are removed by list index, so every client must hold the same list in the same
	/// order; RemoveAt shifts later indices down. Offline, removal happens directly.
	/// </summary>
	public void CollectPickup(GameObject go)
	{
		for (int i = 0; i < pickups.Count; i++)
		{
			if (pickups[i] == go)
			{
				if (PhotonNetwork.connected)
				{
					photonView.RPC("RemovePickup", PhotonTargets.All, i);
				}
				else
				{
					RemovePickup(i);
				}
				break;
			}
		}
	}

	[PunRPC]
	private void RemovePickup(int id)
	{
		// Ignores indices past the end, so a repeated removal does nothing once the list has
		// shrunk.
		if (id < pickups.Count)
		{
			Destroy(pickups[id]);
			pickups.RemoveAt(id);
		}
	}

	private void RemoveAllPickups()
	{
		// Walks backward so removals do not shift the indices still to visit.
		for (int i = pickups.Count - 1; i >= 0; i--) 
		{
			RemovePickup(i);
		}
	}

	void OnJoinedRoom()
	{
		RemoveAllPickups();
	}

	/// <summary>
	/// A coroutine RPC that waits frames until network time is nonzero before computing the
	/// countdown. If the start time has already passed on arrival, the player skips warmup and
	/// waits for others.
	/// </summary>
	[PunRPC]
	IEnumerator SetNextEvent(double startTime, int eventType)
	{
		Debug.Log ("SetNextEvent "+startTime+" time="+PhotonNetwork.time+" eventyype="+(GameEventType)eventType+"  photonnetwork.time="+PhotonNetwork.time);
		while(PhotonNetwork.time == 0)
		{
			yield return 0;
		}

		curEventType = (GameEventType)eventType;
		if (curEventType == GameEventType.TankBattle && PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey ("area") && GameManager.SP.lastSpawnpointArea != (int)PhotonNetwork.room.customProperties ["area"]) {
			GameManager.SP.RespawnVehicle (); // respawn for event chosen area regardless
		}
		lastEvent = curEventType;
		eventState = GameEventState.Warmup;

		// lastEvent was set to curEventType just above, so this hides the tank scoreboard whenever
		// the incoming event is a tank battle.
		if (lastEvent == GameEventType.TankBattle) {
			EventGUI.SP.EnableTankBattleScoreboard (false);
		}

		eventStartNetworkTime = startTime;
		double timeLeft = startTime - PhotonNetwork.time;

		timeLeftTillNextState = (float)timeLeft;
		joinedNextEvent = true;
		numPlayersJoined = 0;
		if (curEventType == GameEventType.Race) joinedNextEvent = false;

		if (timeLeftTillNextState < 0)
		{
			RemoveNetworkProperties();
			eventState = GameEventState.WaitingForOthers;
		}
	}

	/// <summary>
	/// The index is |selectedRaceTrack| - 1. Anything out of range, including track 0, which gives
	/// -1, falls back to the first track.
	/// </summary>
	public RaceCheckpoint GetRaceFirstCheckpoint()
	{
		int trackIndex = Mathf.Abs(selectedRaceTrack) - 1;

		if (trackIndex >= raceTrackFirstCheckpoints.Length || trackIndex < 0) {
			Debug.LogError (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex+" has ERROR PAT in GetRaceFirstCheckpoint"+trackIndex+" and "+raceTrackFirstCheckpoints.Length);
			trackIndex = 0;
		}
		return raceTrackFirstCheckpoints[trackIndex].GetComponent<RaceCheckpoint>();
	}


	/// <summary>
	/// The master computes a grid slot from numPlayersJoined: five columns 7 units apart,
	/// alternating around the center, with rows 15 units back. Example: the eighth request (count
	/// 7) gives column 2, so x = 7, and row 1, so z = -15. Positive tracks face the next checkpoint
	/// and negative ones the previous. Every client increments the counter.
	/// </summary>
	[PunRPC]
	private void GetSpawnPoint(PhotonMessageInfo info)
	{
		if (PhotonNetwork.isMasterClient)
		{

			RaceCheckpoint firstCP = GetRaceFirstCheckpoint();

			Vector3 respawnPos = firstCP.transform.position + Vector3.down * 4;
			Quaternion respawnRot = firstCP.transform.rotation;

			RaceCheckpoint nextCP = null;
			if (selectedRaceTrack > 0)
			{
				nextCP = firstCP.nextCheckpoint;
			}else{
				nextCP = firstCP.prevCheckpoint;
			}

			respawnRot = Quaternion.LookRotation(nextCP.transform.position - firstCP.transform.position);

			Vector3 localPosOffset = Vector3.zero;

			int colums = 5;
			float colDistOffset = 7;
			int tempIDcol = numPlayersJoined % colums;
			if (tempIDcol % 2 == 0)
			{
				localPosOffset.x = (tempIDcol / 2) * colDistOffset;
			}
			else
			{
				localPosOffset.x = -((tempIDcol + 1) / 2) * colDistOffset;
			}

			int tempIDrow = (numPlayersJoined / colums);
			localPosOffset.z = tempIDrow * -15;

			respawnPos += firstCP.transform.TransformDirection(localPosOffset);

			photonViewEvents.RPC("RespawnVehicleRace", info.sender, respawnPos, respawnRot);
		}

		numPlayersJoined += 1;
	}

	/// <summary>
	/// Resets the vehicle physics before moving it, then takes control away and resets the follow
	/// camera.
	/// </summary>
	[PunRPC]
	public void RespawnVehicleRace(Vector3 position, Quaternion rotation)
	{
		GameObject player = GameManager.SP.GetPlayer();

		player.GetComponent<VehiclePhysics>().Reset();

		player.transform.position = position;
		player.transform.rotation = rotation;

		player.GetComponent<PlayerController>().RemoveControl();
		Camera.main.GetComponent<FollowCamera>().ResetCamera();
	}

	/// <summary>
	/// Adds the event as a component on this object; RemoveEventInfo destroys it. An unknown type
	/// logs an error and falls back to Event_Stunt.
	/// </summary>
	private BaseEvent GetEventClassNameFromType(GameObject go, GameEventType type)
	{
		if (type == GameEventType.Race)
		{
			return go.AddComponent<Event_Race>();
		}
		else if (type == GameEventType.Stunt)
		{
			return go.AddComponent<Event_Stunt>();
		}
		else if (type == GameEventType.Collect)
		{
			return go.AddComponent<Event_Collect>();
		}
		else if (type == GameEventType.FindTheGap)
		{
			return go.AddComponent<Event_FindTheGap>();
		}
		else if (type == GameEventType.PassTheBomb)
		{
			return go.AddComponent<Event_KingOfTheCrown>();
		}
		else if (type == GameEventType.Tag)
		{
			return go.AddComponent<Event_Tag>();
		}
		else if (type == GameEventType.TankBattle)
		{
			return go.AddComponent<Event_TankBattle>();
		}
		else
		{
			Debug.LogError("We dont have an event class for this type yet!");
			return go.AddComponent<Event_Stunt>();
		}
	}

	/// <summary>
	/// Ranks by score during an event and by totalwins otherwise, including AI players. Players
	/// with the value are sorted high to low, and those without are appended with rank 0. Ranks are
	/// dense: scores 50, 50, 30 give 1, 1, 2. The local player's rank is stored in ranking.
	/// </summary>
	private void UpdateRanking()
	{
		ranking = 0;
		string sortValue = "score";
		if (currentEvent == null)
		{
			sortValue = "totalwins";
		}

		List<PhotonPlayer> normalSort = new List<PhotonPlayer>();
		List<PhotonPlayer> sideSort = new List<PhotonPlayer>();
		foreach (PhotonPlayer pl in PhotonNetwork.playerList)
		{
			if (pl.customProperties[sortValue] != null)
			{
				normalSort.Add(pl);
			}
			else
			{
				sideSort.Add(pl);
			}
		}

		foreach (GameObject go in GameManager.SP.GetAllPlayers())
		{
			if (go.GetComponent<AIPlayer>())
			{
				PhotonPlayer pl = go.GetComponent<AIPlayer>().player;
				if (pl.customProperties[sortValue] != null)
				{
					normalSort.Add(pl);
				}
				else
				{
					sideSort.Add(pl);
				}
			}
		}

		normalSort.Sort(new PlayerScoreSort(sortValue));

		normalSort.AddRange(sideSort);

		rankedPlayers = normalSort.ToArray();
		playerRanks = new int[rankedPlayers.Length];

		int rank = 0;
		float lastScore = float.MaxValue;
		for (int i = 0; i < rankedPlayers.Length; i++)
		{
			PhotonPlayer pl = rankedPlayers[i];
			if (pl.customProperties[sortValue] != null)
			{
				if ((float)pl.customProperties[sortValue] < lastScore)
				{
					rank++;
					lastScore = (float)pl.customProperties[sortValue];
				}

				playerRanks[i] = rank;
				if (pl.isLocal) ranking = rank;
			}
			else
			{
				playerRanks[i] = 0;
				if (pl.isLocal) ranking = 0;
			}
		}
	}

	/// <summary>
	/// Picks a value from 1 to the number of tracks and negates it half the time; with two tracks
	/// the result is one of -2, -1, 1 or 2.
	/// </summary>
	private void SelectRaceTrack()
	{
		int randVal = Random.Range(0, raceTrackFirstCheckpoints.Length)+1;
		if(Random.value > 0.5f) randVal = -randVal;

		PhotonNetwork.RPC(photonViewEvents, "SetRaceTrack", PhotonTargets.All, randVal);
	}

	[PunRPC]
	private void SetRaceTrack(int raceTrack)
	{
		selectedRaceTrack = raceTrack;
	}

	private void EventMessageClicked()
	{
		SkipEvent();
	}

	/// <summary>
	/// Only a race player who has not joined can leave, and only during warmup; leaving clears
	/// their properties and moves them to waiting for others.
	/// </summary>
	public void SkipEvent()
	{
		if (eventState == GameEventState.Warmup && curEventType == GameEventType.Race && !joinedNextEvent)
		{
			EventGUI.SP.SetEventAnnouncement("");

			RemoveNetworkProperties();
			eventState = GameEventState.WaitingForOthers;
		}
	}

	/// <summary>
	/// Tank mode always returns TankBattle. Otherwise it draws 1 to 6 and redraws recursively when
	/// the value repeats the last event, or is 6 with one player in the room.
	/// </summary>
	private int GetRandomEvent()
	{
		if (GameUtils.IsInTankMode ()) {
			return (int)GameEventType.TankBattle;
		}
		int newEvent = Random.Range(1, 7); // random 1-6
		bool twoEvents = ((newEvent == 6) && PhotonNetwork.playerList.Length == 1);
		if (newEvent == (int)lastEvent || twoEvents)
		{
			return GetRandomEvent();
		}
		return newEvent;
	}

	/// <summary>
	/// Mean seconds between crate spawns on the master; 15 in tank mode.
	/// </summary>
	private float pickupSpawnRate = 50f;
	private int maxPickupCrates = 15;
	/// <summary>
	/// Order must match across clients because RemovePickup works by index.
	/// </summary>
	private List<GameObject> pickups = new List<GameObject>();

}

public class PlayerScoreSort : Comparer<PhotonPlayer>
{
	string sortValue = "score";

	public PlayerScoreSort(string sortValueToUse)
	{
		sortValue = sortValueToUse;
	}

	/// <summary>
	/// Sorts high to low; a missing value counts as -1000000, so it sorts last.
	/// </summary>
	public override int Compare(PhotonPlayer x, PhotonPlayer y)
	{
		float xScore = -1e6f;
		float yScore = -1e6f;

		if (x.customProperties[sortValue] != null)
		{
			xScore = (float)x.customProperties[sortValue];
		}
		if (y.customProperties[sortValue] != null)
		{
			yScore = (float)y.customProperties[sortValue];
		}

		return -xScore.CompareTo(yScore);
	}
}

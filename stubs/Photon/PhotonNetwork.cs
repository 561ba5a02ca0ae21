// Stand-in for Photon Unity Networking (PUN classic): no server exists, so connecting fails; offline mode works for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// PhotonNetwork keeps its per-run data in one State object, which is rebuilt when the engine clock
/// goes back or the delay handler's object has been destroyed. Rooms and RPCs work only in offline
/// mode: an RPC runs the local [PunRPC] methods found by reflection, and callbacks reach every
/// active MonoBehaviour by method name.
/// </summary>
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum PeerState { PeerCreated, Connecting, ConnectedToMaster, Joined, Disconnecting, Disconnected }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum CloudServerRegion { EU, US, Asia, Japan, AU, none }

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

/// <summary>
/// Carries only the sender, while PUN's struct also gives the sending PhotonView and a timestamp.
/// </summary>
public struct PhotonMessageInfo
{
	public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
	public PhotonPlayer sender { get; }
}

public class PhotonPlayer
{
	public PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; ID = id; this.name = name; }
	public int ID { get; internal set; }
	public string UserId { get; internal set; }
	public string name { get; internal set; }
	public Hashtable customProperties { get; } = new Hashtable();
	public bool isLocal { get; }
	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }
	public override string ToString() { return (string.IsNullOrEmpty(name) ? string.Format("#{0:00}", ID) : "'" + name + "'") + (isMasterClient ? "(master)" : ""); }
}

public class RoomInfo
{
	internal RoomInfo(string name, Hashtable props, bool visible, bool open, int maxPlayers)
	{
		this.name = name; this.visible = visible; this.open = open; this.maxPlayers = maxPlayers;
		if (props != null) foreach (KeyValuePair<object, object> e in props) if (e.Value != null) customProperties[e.Key] = e.Value;
	}
	public string name { get; }
	public int maxPlayers { get; }
	public int playerCount { get; internal set; }
	public Hashtable customProperties { get; } = new Hashtable();
	internal bool visible, open;
	public override string ToString() { return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", maxPlayers, playerCount); }
}

public class Room : RoomInfo
{
	internal Room(string name, Hashtable props, bool visible, bool open, int maxPlayers) : base(name, props, visible, open, maxPlayers) { playerCount = 1; }

	// Merges the values in; a null value deletes its key.
	public void SetCustomProperties(Hashtable propertiesToSet) { PhotonNetwork.Merge(customProperties, propertiesToSet); }
}

public class FriendInfo
{
	public string Name { get; internal set; }
	public string Room { get; internal set; }
	public bool IsInRoom { get { return !string.IsNullOrEmpty(Room); } }
}

public class AuthenticationValues
{
	public string AuthGetParameters { get; set; }
	public void SetAuthParameters(string user, string token)
	{
		AuthGetParameters = "username=" + Uri.EscapeDataString(user ?? "") + "&token=" + Uri.EscapeDataString(token ?? "");
	}
}

public class NetworkingPeer : PhotonPeer
{
	public Dictionary<int, PhotonView> photonViewList = new Dictionary<int, PhotonView>();

	public void LocalCleanPhotonView(PhotonView view)
	{
		PhotonView known;
		if (view != null && photonViewList.TryGetValue(view.viewID, out known) && (object)known == view) photonViewList.Remove(view.viewID);
	}

	internal void Register(PhotonView view)
	{
		if (view.viewID != 0 && !photonViewList.ContainsKey(view.viewID)) photonViewList.Add(view.viewID, view);
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	[SerializeField] int mViewID;
	bool awoken;

	public int viewID
	{
		get { return mViewID; }
		set { bool register = awoken && mViewID == 0; mViewID = value; if (register) PhotonNetwork.networkingPeer.Register(this); }
	}
	int ownerId { get { return mViewID / PhotonNetwork.MAX_VIEW_IDS; } }
	// Views in the local player's id range are his; a scene view (owner id 0) belongs to the master client.
	public PhotonPlayer owner { get { PhotonPlayer p = PhotonNetwork.player; return ownerId > 0 && ownerId == p.ID ? p : null; } }
	public bool isMine { get { return ownerId > 0 ? ownerId == PhotonNetwork.player.ID : PhotonNetwork.isMasterClient; } }

	void Awake() { awoken = true; PhotonNetwork.networkingPeer.Register(this); }
	void OnDestroy() { PhotonNetwork.networkingPeer.LocalCleanPhotonView(this); }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC(this, methodName, target, parameters); }
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) { PhotonNetwork.RPC(this, methodName, targetPlayer, parameters); }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public static class Extensions
{
	public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

// Region pinging needs the Photon cloud, which cannot be reached here: no region is ever rated.
public static class PingCloudRegions
{
	public static CloudServerRegion closestRegion { get { return PhotonNetwork.S.region; } set { PhotonNetwork.S.region = value; } }
	public static bool haveClosestRegion { get { return PhotonNetwork.S.regionChosen; } }

	const string prefsKey = "PUNCloudBestRegion";

	// Every ping goes unanswered: only a region the player chose before (kept in PlayerPrefs, as PUN keeps it) is taken.
	public static void RefreshCloudServerRating()
	{
		CloudServerRegion saved;
		if (Enum.TryParse(PlayerPrefs.GetString(prefsKey, ""), out saved)) { closestRegion = saved; PhotonNetwork.S.regionChosen = true; }
	}

	public static void OverrideRegion(CloudServerRegion region) { closestRegion = region; PhotonNetwork.S.regionChosen = true; PlayerPrefs.SetString(prefsKey, region.ToString()); }

	/// <summary>
	/// The appVersion is ignored and no region is pinged, while PUN connects to the best-rated
	/// cloud region. The call is a plain connection attempt, which fails after a second as Connect
	/// does.
	/// </summary>
	public static void ConnectToBestRegion(string appVersion) { PhotonNetwork.Connect(); }
}

// Runs PUN's delayed work (a connection attempt's outcome) on the game clock.
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
	internal readonly List<KeyValuePair<float, Action>> due = new List<KeyValuePair<float, Action>>();

	void Update()
	{
		for (int i = 0; i < due.Count; i++)
		{
			if (due[i].Key > Time.realtimeSinceStartup) continue;
			Action a = due[i].Value;
			due.RemoveAt(i--);
			a();
		}
	}
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;

	// Everything PUN holds for one run of the engine; a fresh state after the engine was reset.
	internal class State
	{
		internal float seen;
		internal bool offline, connecting, regionChosen;
		internal CloudServerRegion region = CloudServerRegion.EU;
		internal int attempt, lastSubId;
		internal PeerState peerState = PeerState.PeerCreated;
		internal Room room;
		internal PhotonPlayer local = new PhotonPlayer(true, -1, "");
		internal NetworkingPeer peer = new NetworkingPeer();
		internal HashSet<int> allocated = new HashSet<int>();
		internal PhotonHandler handler;
	}
	static State s;
	internal static State S
	{
		get
		{
			float now = Time.realtimeSinceStartup;
			if (s == null || now < s.seen || (object)s.handler != null && s.handler == null) s = new State();
			s.seen = now;
			return s;
		}
	}

	public static AuthenticationValues AuthValues { get; set; }
	public static List<FriendInfo> Friends { get; } = new List<FriendInfo>();
	public static bool autoCleanUpPlayerObjects { get; set; } = true;
	public static bool automaticallySyncScene { get; set; }
	public static bool isMessageQueueRunning { get; set; } = true;
	public static NetworkingPeer networkingPeer { get { return S.peer; } }
	public static PhotonPlayer player { get { return S.local; } }
	public static string playerName { get { return S.local.name; } set { S.local.name = value; } }
	public static Room room { get { return S.room; } }
	public static bool connected { get { return S.offline; } }
	/// <summary>
	/// Always false here, as there is no lobby; in PUN it is true after joining one.
	/// </summary>
	public static bool insideLobby { get { return false; } }
	public static bool isMasterClient { get { return S.offline; } }
	public static PhotonPlayer masterClient { get { return S.offline ? S.local : null; } }
	// As in PUN, the local player is always listed (id -1 outside a room).
	public static PhotonPlayer[] playerList { get { return new[] { S.local }; } }
	public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
	public static double time { get { return Time.time; } }
	/// <summary>
	/// Always 0 here; PUN gives the round-trip time to the server in milliseconds.
	/// </summary>
	public static int GetPing() { return 0; }
	/// <summary>
	/// Always empty here; PUN returns the room list cached from the lobby.
	/// </summary>
	public static RoomInfo[] GetRoomList() { return new RoomInfo[0]; }

	public static ConnectionState connectionState
	{
		get { return S.offline ? ConnectionState.Connected : S.connecting ? ConnectionState.Connecting : ConnectionState.Disconnected; }
	}

	public static PeerState connectionStateDetailed
	{
		get { return S.offline ? (S.room != null ? PeerState.Joined : PeerState.ConnectedToMaster) : S.peerState; }
	}

	public static bool offlineMode
	{
		get { return S.offline; }
		set
		{
			State st = S;
			if (value == st.offline) return;
			st.connecting = false;
			st.peerState = PeerState.Disconnected;
			st.offline = value;
			st.room = null;
			st.local.ID = -1;
			if (value) SendMonoMessage("OnConnectedToMaster");
		}
	}

	// A connection attempt: after a second of game time it fails, as no Photon server answers.
	internal static void Connect()
	{
		State st = S;
		if (st.offline) offlineMode = false;
		if (st.connecting) return;
		st.connecting = true;
		st.peerState = PeerState.Connecting;
		int attempt = ++st.attempt;
		Later(1f, delegate
		{
			if (!st.connecting || st.attempt != attempt) return;
			st.connecting = false;
			st.peerState = PeerState.Disconnected;
			SendMonoMessage("OnFailedToConnectToPhoton");
		});
	}

	static void Later(float seconds, Action action)
	{
		State st = S;
		if (st.handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			st.handler = go.AddComponent<PhotonHandler>();
		}
		st.handler.due.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + seconds, action));
	}

	public static void Disconnect()
	{
		State st = S;
		if (!st.offline) return;
		st.offline = false;
		st.room = null;
		st.local.ID = -1;
		st.peerState = PeerState.Disconnected;
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!EnterRoom("CreateRoom")) return;
		S.room = new Room(roomName ?? "OfflineRoom", customRoomProperties, isVisible, isOpen, maxPlayers);
		S.local.ID = 1;
		SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
	}

	public static void JoinRoom(RoomInfo listedRoom) { JoinRoom(listedRoom.name); }

	public static void JoinRoom(string roomName)
	{
		if (!EnterRoom("JoinRoom")) return;
		S.room = new Room(roomName, null, true, true, 0);
		S.local.ID = 1;
		SendMonoMessage("OnJoinedRoom");
	}

	static bool EnterRoom(string op)
	{
		if (!S.offline) Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		else if (S.room != null) Debug.LogError(op + " failed. In offline mode you still have to leave a room to enter another.");
		else return true;
		return false;
	}

	public static void LeaveRoom()
	{
		if (S.room == null) return;
		S.room = null;
		S.local.ID = -1;
		SendMonoMessage("OnLeftRoom");
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		if (customProperties == null) S.local.customProperties.Clear();
		else Merge(S.local.customProperties, customProperties);
	}

	internal static void Merge(Hashtable into, Hashtable values)
	{
		if (values == null) return;
		foreach (KeyValuePair<object, object> e in values)
		{
			if (e.Value == null) into.Remove(e.Key); else into[e.Key] = e.Value;
		}
	}

	// No server to ask: friends cannot be looked up.
	public static bool FindFriends(string[] friendsToFind) { return false; }

	/// <summary>
	/// Only loads the scene. PUN's LoadLevel also pauses the message queue and, with
	/// automaticallySyncScene set, stores the level in the room properties.
	/// </summary>
	public static void LoadLevel(int levelNumber) { UnityEngine.SceneManagement.SceneManager.LoadScene(levelNumber); }

	// Nothing is ever buffered, so there is nothing to remove.
	public static void RemoveRPCs(PhotonPlayer targetPlayer) { }
	public static void RemoveRPCs(PhotonView targetPhotonView) { }

	// The next free view id in the local player's range (player id * MAX_VIEW_IDS + 1 ...).
	public static int AllocateViewID()
	{
		State st = S;
		int offset = Math.Max(st.local.ID, 0) * MAX_VIEW_IDS;
		for (int i = 0; i < MAX_VIEW_IDS; i++)
		{
			st.lastSubId = (st.lastSubId + 1) % MAX_VIEW_IDS;
			if (st.lastSubId == 0) continue;
			int id = offset + st.lastSubId;
			if (!st.peer.photonViewList.ContainsKey(id) && st.allocated.Add(id)) return id;
		}
		throw new Exception("AllocateViewID() failed. User " + st.local.ID + " is out of subIds, as all viewIDs are used.");
	}

	public static void RPC(PhotonView view, string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!Send(view, methodName, parameters)) return;
		if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered) Execute(view, methodName, parameters);
	}

	public static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null) { Debug.LogError("Error; Sending RPC to player null! Aborted \"" + methodName + "\""); return; }
		if (!Send(view, methodName, parameters)) return;
		if (targetPlayer == S.local) Execute(view, methodName, parameters);
	}

	// Checks that an RPC can go out and counts it as sent.
	static bool Send(PhotonView view, string methodName, object[] parameters)
	{
		if (!connected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return false; }
		if (room == null) { Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped."); return false; }
		Hashtable ev = new Hashtable();
		ev[(byte)0] = view != null ? view.viewID : 0; ev[(byte)2] = (int)(time * 1000); ev[(byte)3] = methodName; ev[(byte)4] = parameters;
		networkingPeer.CountOutgoing(12 + Protocol.Serialize(ev).Length);
		DebugLog("LogOutGoingRPCCall", methodName, parameters);
		DebugLog("LogPUNEventOutgoing", (byte)200);
		return true;
	}

	// PUN's send and receive paths report each RPC and its event (code 200) to the game's debug overlay, PhotonDebugRPCs.
	static MethodInfo[] debugLogs;
	static void DebugLog(string name, params object[] args)
	{
		if (debugLogs == null)
		{
			Type t = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) t = t ?? a.GetType("PhotonDebugRPCs");
			debugLogs = t == null ? new MethodInfo[0] : t.GetMethods(BindingFlags.Static | BindingFlags.Public);
		}
		foreach (MethodInfo m in debugLogs) if (m.Name == name) m.Invoke(null, args);
	}

	// Calls the [PunRPC] methods of that name on every component of the view's object.
	static void Execute(PhotonView view, string methodName, object[] parameters)
	{
		if (view == null) return;
		parameters = parameters ?? new object[0];
		DebugLog("LogIncomingRPCCall", methodName, parameters);
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = parameters;
				if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
				{
					args = new object[ps.Length];
					parameters.CopyTo(args, 0);
					args[ps.Length - 1] = new PhotonMessageInfo(S.local);
				}
				if (!Fits(ps, args)) continue;
				found = true;
				Call(mb, m, args);
			}
		}
		if (!found) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + parameters.Length);
	}

	static bool Fits(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length != args.Length) return false;
		for (int i = 0; i < ps.Length; i++)
		{
			Type t = ps[i].ParameterType;
			if (args[i] == null ? t.IsValueType && Nullable.GetUnderlyingType(t) == null : !t.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}

	static void Call(UnityEngine.MonoBehaviour mb, MethodInfo m, object[] args)
	{
		try
		{
			IEnumerator routine = m.Invoke(mb, args.Length == 0 ? null : args) as IEnumerator;
			if (routine != null) mb.StartCoroutine(routine);
		}
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}

	// A PUN callback: every active MonoBehaviour that has the method gets it, as PUN sends it.
	internal static void SendMonoMessage(string methodName, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (mb == null) continue;
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName) continue;
				int n = m.GetParameters().Length;
				if (n == 0) Call(mb, m, new object[0]);
				else if (n == args.Length) Call(mb, m, args);
				break;
			}
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the users, the players and the engage state that SystemConnector forwards to. Requests
/// only set a state; the subclass's Update advances it.
/// </summary>
public abstract class SystemModuleSkeleton {
  protected List<UserGDT> m_users = new List<UserGDT>();
  protected List<PlayerGDT> m_players = new List<PlayerGDT>();
  protected PlayerGDT m_primaryPlayer;

  private SystemConnector.EngageState m_engageState = SystemConnector.EngageState.Disengaged;

  public event SystemConnector.UserStatusDelegate UserSignIn;
  public event SystemConnector.UserStatusDelegate UserSignOut;
  public event SystemConnector.PrimaryPlayerChangeDelegate PrimaryPlayerChange;
  public event SystemConnector.ControllerChangeDelegate ControllerChange;
  public event SystemConnector.EngagePlayerProgressDelegate EngagePlayerProgress;
  public event SystemConnector.ActivateDelegate Activate;
  public event SystemConnector.DeactivateDelegate Deactivate;
  public event SystemConnector.SuspendDelegate Suspend;
  public event SystemConnector.ResumeDelegate Resume;
  public event SystemConnector.NetworkConnectionDownDelegate NetworkConnectionDown;
  public event SystemConnector.NetworkConnectionUpDelegate NetworkConnectionUp;
  public event SystemConnector.SafeAreaChangeDelegate SafeAreaChange;

  /// <summary>
  /// Starts from empty lists, so a second Init does not keep the users of the first.
  /// </summary>
  public virtual void Init() {
    m_users.Clear();
    m_players.Clear();
    m_primaryPlayer = null;
    m_engageState = SystemConnector.EngageState.Disengaged;
  }

  public virtual void Update() {
  }

  /// <summary>
  /// Until a player is engaged the first player, the machine account, is the primary one.
  /// </summary>
  public PlayerGDT PrimaryPlayer {
    get {
      if (m_primaryPlayer == null && m_players.Count > 0) {
        return m_players[0];
      }
      return m_primaryPlayer;
    }
  }

  public PlayerGDT[] Players {
    get { return m_players.ToArray(); }
  }

  public UserGDT[] Users {
    get { return m_users.ToArray(); }
  }

  public SystemConnector.EngageState EngageState {
    get { return m_engageState; }
  }

  public bool IsEngaged {
    get { return m_engageState == SystemConnector.EngageState.Engaged; }
  }

  public bool IsEngaging {
    get { return m_engageState != SystemConnector.EngageState.Engaged && m_engageState != SystemConnector.EngageState.Disengaged; }
  }

  // Lookups return the first match in the order the users and players were added.
  public UserGDT GetUserById(int id) {
    return m_users.Find(user => user != null && user.Id == id);
  }

  public UserGDT GetUserByName(string name) {
    return m_users.Find(user => user != null && user.Name == name);
  }

  public PlayerGDT GetPlayerByUserId(int id) {
    return m_players.Find(player => player != null && player.User.Id == id);
  }

  public PlayerGDT GetPlayerByController(int controllerId) {
    return m_players.Find(player => player != null && player.ControllerId == controllerId);
  }

  /// <summary>
  /// Returns -1 when no player has that user.
  /// </summary>
  public int GetPadIdFromUserId(int userId) {
    PlayerGDT player = GetPlayerByUserId(userId);
    return player != null ? player.ControllerId : -1;
  }

  public void EngagePrimaryPlayer() {
    _SetEngagePlayerState(SystemConnector.EngageState.Engage);
  }

  /// <summary>
  /// Binds the controller to the primary player at once; the state then waits for Update.
  /// </summary>
  public void EngagePlayer(int controllerId) {
    PlayerGDT player = PrimaryPlayer;
    if (player != null && player.ControllerId != controllerId) {
      player.ControllerId = controllerId;
      if (ControllerChange != null) {
        ControllerChange(player);
      }
    }
    _SetEngagePlayerState(SystemConnector.EngageState.EngageController);
  }

  public void ReengagePlayer() {
    _SetEngagePlayerState(SystemConnector.EngageState.Engage);
  }

  public void SwitchUser() {
    _SetEngagePlayerState(SystemConnector.EngageState.SwitchUser);
  }

  public void DisengagePlayer() {
    _SetEngagePlayerState(SystemConnector.EngageState.Disengaged);
  }

  /// <summary>
  /// Does nothing when no player has that user or it is already the primary player.
  /// </summary>
  public void ForcePrimaryPlayer(int platformUserId) {
    PlayerGDT previous = PrimaryPlayer;
    PlayerGDT player = GetPlayerByUserId(platformUserId);
    if (player != null && player != previous) {
      m_primaryPlayer = player;
      OnPrimaryPlayerChanged(player, previous);
    }
  }

  public float GetSafeAreaRatio() {
    // A desktop window has no border the UI must keep clear of.
    return 1f;
  }

  /// <summary>
  /// Only the requested checks that failed are set in the results, each with Result false. Age,
  /// chat and content restrictions and patches do not exist here, so those checks never fail.
  /// </summary>
  public IEnumerator PerformPlatformCheck(UserGDT user, PlatformChecksGDT checks, SystemConnector.PlatformChecksDelegate onCheckCompleted) {
    SystemConnector.ModuleCheckResults failedChecks = new SystemConnector.ModuleCheckResults();
    if (checks != null) {
      bool signedIn = user != null && user.Initialised;
      bool online = false;
      if (signedIn && (checks.OnlineFeatures || checks.RealtimeMultiplayer)) {
        IEnumerator networkChecks = user.PerformNetworkChecks(checks);
        while (networkChecks.MoveNext()) {
          yield return networkChecks.Current;
        }
        online = user.NetworkCheckLastResult;
      }
      failedChecks.SignedIn = FailedCheck(checks.SignedIn, signedIn);
      failedChecks.OnlineFeatures = FailedCheck(checks.OnlineFeatures, online);
      failedChecks.RealtimeMultiplayer = FailedCheck(checks.RealtimeMultiplayer, online);
    }
    if (onCheckCompleted != null) {
      onCheckCompleted(failedChecks);
    }
  }

  private static SystemConnector.ModuleCheckResult FailedCheck(bool requested, bool passed) {
    if (requested && !passed) {
      return new SystemConnector.ModuleCheckResult { Result = false };
    }
    return null;
  }

  protected void OnPrimaryPlayerChanged(PlayerGDT current, PlayerGDT previous) {
    if (PrimaryPlayerChange != null) {
      PrimaryPlayerChange(current, previous);
    }
  }

  /// <summary>
  /// Raises EngagePlayerProgress only when the state really changes.
  /// </summary>
  protected void _SetEngagePlayerState(SystemConnector.EngageState state) {
    if (m_engageState == state) {
      return;
    }
    Debug.Log("Bramble GDT System engage state " + m_engageState + " -> " + state);
    m_engageState = state;
    if (EngagePlayerProgress != null) {
      EngagePlayerProgress(state);
    }
  }
}

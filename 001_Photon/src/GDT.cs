/*
 * Holds the local user type and the static SystemConnector facade, through which game code reaches
 * the platform system module. UserGDT reports a fixed Id of 0, the operating-system account name
 * and an always-initialised state, and its network check finishes at once with a passing result.
 * SystemConnector creates one SystemModule when the class is first touched and forwards every
 * event subscription, query and engage call to it. Init should run first: it stores the config and
 * initialises the module. Update then drives the module each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public class UserGDT {
  public int Id {
    get {
      return 0;
    }
  }

  public string Name {
    get {
      // Taken from the account running the process, so every UserGDT on one machine has the same
      // Name as well as the same Id.
      return System.Environment.UserName;
    }
  }

  public UserGDT() {
  }

  public bool Initialised {
    get {
      return true;
    }
  }

  /// <summary>
  /// Written by PerformNetworkChecks; a caller can wait until NetworkCheckBusy is false and then
  /// read NetworkCheckLastResult.
  /// </summary>
  public bool NetworkCheckLastResult;
  public bool NetworkCheckBusy;

  /// <summary>
  /// Ignores the checks and both callbacks. It sets a passing, idle result and ends without
  /// yielding, so the enumerator finishes on its first MoveNext.
  /// </summary>
  public System.Collections.IEnumerator PerformNetworkChecks(PlatformChecksGDT checks, OnWaitNetworkCheck onWait = null, OnFinishedWaitingNetworkCheck onFinishedWaiting = null) {
    NetworkCheckLastResult = true;
    NetworkCheckBusy = false;

    yield break;
  }

  public override string ToString() {
    // With Id fixed at 0 this prints, for an account named alex, "{UserGDT: alex Id:0 }".
    return ("{UserGDT: "+Name + " Id:" + Id +" }");
  }

  public delegate void OnWaitNetworkCheck();
  public delegate void OnFinishedWaitingNetworkCheck();
}

// Overrule for platform module management:
public static class SystemConnector {
  public static ConfigGDT Config;
  
  // Events: state and players
  public delegate void ActivateDelegate();
  public delegate void DeactivateDelegate();
  public delegate void SuspendDelegate();
  public delegate void ResumeDelegate();
  public delegate void ControllerChangeDelegate(PlayerGDT player);
  public delegate void UserStatusDelegate(UserGDT user);
  public delegate void PrimaryPlayerChangeDelegate(PlayerGDT current, PlayerGDT previous);
  public delegate void EngagePlayerProgressDelegate(SystemConnector.EngageState state);
  /// <summary>
  /// The pairs move forward in SystemModule.Update: Engage becomes Engaging, then Engaging becomes
  /// Engaged on the next frame, while SwitchUser and EngageController go straight to Engaged.
  /// </summary>
  public enum EngageState {
    Disengaged,
    Engaged,
    Engage,
    Engaging,
    EngageUser,
    EngagingUser,
    SwitchUser,
    SwitchingUser,
    EngageController,
    EngagingController,
    LoadPlayerPrefs,
    LoadingPlayerPrefs
  }
  public delegate void NetworkConnectionDownDelegate();
  public delegate void NetworkConnectionUpDelegate();

  // Platform checks:
  public class ModuleCheckResult {
    public bool Result;
  }
  /// <summary>
  /// One result per platform check, delivered together to PlatformChecksDelegate as its
  /// failedChecks argument.
  /// </summary>
  public class ModuleCheckResults {
    public ModuleCheckResult RealtimeMultiplayer;
    public ModuleCheckResult AgeRestricted;
    public ModuleCheckResult ChatRestricted;
    public ModuleCheckResult UgcRestricted;
    public ModuleCheckResult OnlineFeatures;
    public ModuleCheckResult PatchRequired;
    public ModuleCheckResult SignedIn;
  }
  public delegate void PlatformChecksDelegate(ModuleCheckResults failedChecks);
  public delegate void SafeAreaChangeDelegate();

  /// <summary>
  /// Built by the static initialiser before Init runs, so subscriptions made before Init already
  /// reach the module. Replacing this instance later would leave those subscriptions on the old
  /// module.
  /// </summary>
  private static SystemModuleSkeleton m_impl = new SystemModule();
  /// <summary>
  /// The events below have no storage of their own: add and remove go straight to the module's
  /// event of the same name, and the module raises it.
  /// </summary>
  public static event UserStatusDelegate UserSignIn {
    add { m_impl.UserSignIn += value; }
    remove { m_impl.UserSignIn -= value; }
  }
  public static event UserStatusDelegate UserSignOut {
    add { m_impl.UserSignOut += value; }
    remove { m_impl.UserSignOut -= value; }
  }
  public static event PrimaryPlayerChangeDelegate PrimaryPlayerChange {
    add { m_impl.PrimaryPlayerChange += value; }
    remove { m_impl.PrimaryPlayerChange -= value; }
  }
  public static event ControllerChangeDelegate ControllerChange {
    add { m_impl.ControllerChange += value; }
    remove { m_impl.ControllerChange -= value; }
  }
  public static event EngagePlayerProgressDelegate EngagePlayerProgress {
    add { m_impl.EngagePlayerProgress += value; }
    remove { m_impl.EngagePlayerProgress -= value; }
  }
  public static event ActivateDelegate Activate {
    add { m_impl.Activate += value; }
    remove { m_impl.Activate -= value; }
  }
  public static event DeactivateDelegate Deactivate {
    add { m_impl.Deactivate += value; }
    remove { m_impl.Deactivate -= value; }
  }
  public static event SuspendDelegate Suspend {
    add { m_impl.Suspend += value; }
    remove { m_impl.Suspend -= value; }
  }
  public static event ResumeDelegate Resume {
    add { m_impl.Resume += value; }
    remove { m_impl.Resume -= value; }
  }

  public static event NetworkConnectionDownDelegate NetworkConnectionDown {
    add { m_impl.NetworkConnectionDown += value; }
    remove { m_impl.NetworkConnectionDown -= value; }
  }

  public static event NetworkConnectionUpDelegate NetworkConnectionUp {
    add { m_impl.NetworkConnectionUp += value; }
    remove { m_impl.NetworkConnectionUp -= value; }
  }

  public static event SafeAreaChangeDelegate SafeAreaChange {
    add { m_impl.SafeAreaChange += value; }
    remove { m_impl.SafeAreaChange -= value; }
  }

  #region System
  
  /// <summary>
  /// Config is assigned before the module's Init runs. An exception from that Init is only logged,
  /// so Config stays set and the module keeps whatever state it reached.
  /// </summary>
  public static void Init(ConfigGDT config) {
    try {
      Debug.Log("Bramble GDT System.Init()" + config +" en " + m_impl);
      Config = config;
      m_impl.Init();
    }
    catch (Exception ex) {
      Debug.LogError("Bramble GDT System.Init(" + config + ") exception: " + ex);
    }
  }

  /// <summary>
  /// Runs the module's per-frame work, such as the engage state machine, and should be called every
  /// frame after Init.
  /// </summary>
  public static void Update() {
    m_impl.Update();
  }

  #endregion

  #region Users and players
  
  public static PlayerGDT PrimaryPlayer {
    get { return m_impl.PrimaryPlayer; }
  }
  public static PlayerGDT[] Players {
    get { return m_impl.Players; }
  }
  public static UserGDT[] Users {
    get { return m_impl.Users; }
  }
  public static bool IsEngaging {
    get { return m_impl.IsEngaging; }
  }
  public static bool IsEngaged {
    get { return m_impl.IsEngaged; }
  }

  public static UserGDT GetUserById(int id) {
    return m_impl.GetUserById(id);
  }
  public static UserGDT GetUserByName(string name) {
    return m_impl.GetUserByName(name);
  }
  public static PlayerGDT GetPlayerByUserId(int id) {
    return m_impl.GetPlayerByUserId(id);
  }
  public static PlayerGDT GetPlayerByController(int controllerId) {
    return m_impl.GetPlayerByController(controllerId);
  }
  /// <summary>
  /// A negative controllerId, including the default -1, engages the primary player; an id of 0 or
  /// more engages the player on that controller.
  /// </summary>
  public static void EngagePlayer(int controllerId = -1) {
    Debug.Log("Bramble GDT System.EngagePlayer(" + controllerId + ")");
    if (controllerId < 0) {
      m_impl.EngagePrimaryPlayer();
    }
    else
      m_impl.EngagePlayer(controllerId);
  }

  public static void ForcePrimaryPlayer(int platformUserId) {
    Debug.Log("Bramble GDT System.ForcePrimaryPlayer(" + platformUserId + ")");
    m_impl.ForcePrimaryPlayer(platformUserId);
  }

  public static void EngagePrimaryPlayer() {
    Debug.Log("Bramble GDT System.EngagePrimaryPlayer()");
    m_impl.EngagePrimaryPlayer();
  }

  public static void ReengagePlayer() {
    Debug.Log("Bramble GDT System.ReengagePlayer()");
    m_impl.ReengagePlayer();
  }

  public static void SwitchUser() {
    Debug.Log("Bramble GDT System.SwitchPlayer()");
    m_impl.SwitchUser();
  }

  public static void DisengagePlayer() {
    Debug.Log("Bramble GDT System.DisengagePlayer()");
    m_impl.DisengagePlayer();
  }

  /// <summary>
  /// Returns the module's enumerator without iterating it, so the check's steps run only as the
  /// caller moves the enumerator along.
  /// </summary>
  public static System.Collections.IEnumerator PerformPlatformCheck(UserGDT user, PlatformChecksGDT checks, PlatformChecksDelegate onCheckCompleted) {
    return m_impl.PerformPlatformCheck(user, checks, onCheckCompleted);
  }

  public static float GetSafeAreaRatio() {
    return m_impl.GetSafeAreaRatio();
  }

  public static int GetPadIdFromUserId(int userId) {
    Debug.Log("Bramble GDT System.GetPadIdFromUserId(" + userId + ")");
    return m_impl.GetPadIdFromUserId(userId);
  }

  #endregion
}

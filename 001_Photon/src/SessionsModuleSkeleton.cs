/// <summary>
/// Base for session handling: it holds the current operation state and raises the created, joined,
/// left and error events for subclasses, each only when a handler is attached. The default create,
/// join and leave methods only record which operation was started and report success. The default
/// IsReady therefore turns true again only once a subclass sets the state back to
/// Session_State_NONE, while an override such as the timed one in SessionsModule may ignore the
/// state.
/// </summary>
public abstract class SessionsModuleSkeleton {
  /// <summary>
  /// Backing field; write through m_currentState so that changes are logged.
  /// </summary>
  protected Session_State m_m_currentState = Session_State.Session_State_NONE;

  protected Session_State m_currentState {
    get {
      return m_m_currentState;
    }
    set
    {
      // Only real changes are logged; setting the same state again stays silent.
      if(m_m_currentState != value)
      {
        UnityEngine.Debug.Log("Session state nu van "+ m_m_currentState +" naar "+value);
      }

      m_m_currentState = value;
    }
  }

  /// <summary>
  /// NONE is the idle state that the default IsReady waits for; the other values name the operation
  /// last started.
  /// </summary>
  public enum Session_State {
    Session_State_NONE,
    Session_State_CREATE_PUBLIC,
    Session_State_CREATE_FRIEND,
    Session_State_JOIN,
    Session_State_LEAVE
  };

  public abstract void Init();

  public abstract void Update();

  public event SessionsConnector.SessionCreatedDelegate SessionCreated;
  protected void OnSessionCreated() {
    if (SessionCreated != null) {
      SessionCreated();
    }
  }

  public event SessionsConnector.SessionJoinedDelegate SessionJoined;
  protected void OnSessionJoined() {
    if (SessionJoined != null) {
      SessionJoined();
    }
  }

  public event SessionsConnector.SessionLeftDelegate SessionLeft;
  protected void OnSessionLeft() {
    if (SessionLeft != null) {
      SessionLeft();
    }
  }

  public event SessionsConnector.SessionErrorDelegate SessionError;
  protected void OnSessionError() {
    if (SessionError != null) {
      SessionError();
    }
  }

  public abstract bool IsInSession();

  public virtual bool CreatePublicSession(string sessionName, int maxPlayers, string sessionStatus, string sessionData, string sessionTemplate) {
    m_currentState = Session_State.Session_State_CREATE_PUBLIC;

    return true;
  }

  public virtual bool CreateFriendSession(string sessionName, int maxPlayers, string sessionStatus, string sessionData, string sessionTemplate) {
    m_currentState = Session_State.Session_State_CREATE_FRIEND;

    return true;
  }

  public virtual bool JoinSession(string sessionID) {
    m_currentState = Session_State.Session_State_JOIN;
    return true;
  }

  /// <summary>
  /// Joins as JoinSession does, so the two joins cannot be told apart by state.
  /// </summary>
  public virtual bool JoinSessionWithHandle(string handle) {
    return JoinSession(handle);
  }

  /// <summary>
  /// Reports success without any effect unless a subclass overrides it.
  /// </summary>
  public virtual bool InviteToSession(string inviteMessage, int openSlots) {
    return true;
  }

  public abstract string GetSessionID();

  public virtual bool LeaveCurrentSession() {
    m_currentState = Session_State.Session_State_LEAVE;
    return true;
  }

  public virtual bool IsReady() {
    // The base create, join and leave methods only move the state away from NONE, so a subclass
    // that relies on this must set NONE again when its operation ends.
    return m_currentState == Session_State.Session_State_NONE;
  }

  public virtual void SetCurrentSessionAsActive() {

  }
}

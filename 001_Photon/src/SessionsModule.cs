/*
 * Tracks session membership locally without a platform service. Create, join and leave succeed at
 * once, set the in-session flag and state, and make IsReady false for one second afterwards. Init
 * builds a letters-only id from a new GUID. GetSessionID returns that id while in a session, and
 * the id stays the same for every session until Init runs again.
 */
using System;
using System.Linq;
using UnityEngine;

public class SessionsModule : SessionsModuleSkeleton {
  // Mean time of operation in seconds
  private float m_CreateDurationSeconds = 1.0F;
  private float m_JoinDurationSeconds = 1.0F;
  private float m_LeaveDurationSeconds = 1.0F;

  // In session
  private bool m_inSession;

  // Finish time
  private float m_lastOperationFinishTime;

  private string onlyLettersGuid;

  public override void Init() {

    // The "N" format gives 32 lowercase hex digits. Adding 17 maps '0'-'9' to 'A'-'J' and 'a'-'f'
    // to 'r'-'w', and upper-casing then leaves only capitals, so "0a" becomes "AR".
    onlyLettersGuid = Guid.NewGuid().ToString("N")
    .Select(c => (char)(c + 17))
    .Aggregate("", (previous, c) => previous + c, result => result.ToUpper());

  }

  public override void Update() {
  }

  public override bool IsReady() {
    // For example, a create at time 10 sets the finish time to 11, so this stays false until
    // Time.time passes 11.
    return Time.time > m_lastOperationFinishTime;
  }

  public override bool IsInSession() {
    return m_inSession;
  }

  public override bool CreatePublicSession(string sessionName, int maxPlayers, string sessionStatus, string sessionData, string sessionTemplate) {
    m_lastOperationFinishTime = Time.time + m_CreateDurationSeconds;
    m_currentState = Session_State.Session_State_CREATE_PUBLIC;

    m_inSession = true;
    return true;
  }

  public override bool CreateFriendSession(string sessionName, int maxPlayers, string sessionStatus, string sessionData, string sessionTemplate) {
    m_lastOperationFinishTime = Time.time + m_CreateDurationSeconds;
    m_currentState = Session_State.Session_State_CREATE_FRIEND;

    m_inSession = true;
    return true;
  }

  public override bool JoinSession(string sessionID) {
    m_lastOperationFinishTime = Time.time + m_JoinDurationSeconds;
    m_currentState = Session_State.Session_State_JOIN;

    m_inSession = true;
    return true;
  }

  public override bool InviteToSession(string inviteMessage, int openSlots) {
    return true;
  }

  public override bool LeaveCurrentSession() {
    m_lastOperationFinishTime = Time.time + m_LeaveDurationSeconds;
    m_currentState = Session_State.Session_State_LEAVE;

    m_inSession = false;
    return true;
  }

  public override string GetSessionID() {
    if (!m_inSession) {
      return "";
    }
    return onlyLettersGuid;
  }

  public override void SetCurrentSessionAsActive() {
  }
}

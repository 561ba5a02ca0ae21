/*
 * Coordinates leaderboard requests between callers and a platform subclass, with at most one
 * request running and one waiting. Request replaces the waiting one. Once m_initialized is set,
 * Update promotes the waiting request when none is running and calls _PlatformRequest for it once.
 * The subclass finishes a request either by calling OnRequestDone, or by flagging it with
 * DoSafeOnRequestDoneTrue so that the next Update reports success.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class LeaderboardsModuleSkeleton {
  protected bool m_initialized;

  protected RequestData m_currentRequest;
  protected RequestData m_pendingRequest;

  public class RequestData {
    /// <summary>
    /// True until _PlatformRequest has been called for this request, after which Update clears it
    /// so the platform call is made only once.
    /// </summary>
    public bool Run = true;

    public PlayerGDT Player;

    public LeaderboardsConnector.RequestType Type;
    public string Id;
    public int First;
    public int Count;
    /// <summary>
    /// Set by DoSafeOnRequestDoneTrue; the next Update clears it and calls OnRequestDone(true).
    /// </summary>
    public bool markMeAsSucceeded;
  }

  public abstract void SubmitScore(
      PlayerGDT player,
      string id,
      ulong score);

  public abstract int GetTotalEntryCount(LeaderboardsConnector.RequestType type);

  protected abstract void _PlatformRequest(RequestData request);

  public event LeaderboardsConnector.RequestDoneDelegate RequestDone;
  /// <summary>
  /// Does nothing when no request is running, so a second completion for the same request is
  /// ignored; the second argument passed to RequestDone is true in every call made here.
  /// </summary>
  protected void OnRequestDone(bool success) {
    if (m_currentRequest != null) {
      Debug.Log("Bramble GDT Achievements::OnRequestDone(" + success + "): "+m_currentRequest.Id);

      m_currentRequest = null;
      // If a newer request arrived while this one ran, this result is not reported, and the newer
      // request starts on a later Update.
      if (RequestDone != null && m_pendingRequest == null) {
        RequestDone(success, true);
      }
    }
  }


  protected void DoSafeOnRequestDoneTrue() {
    if (m_currentRequest != null)
      m_currentRequest.markMeAsSucceeded = true;
  }

  public List<LeaderboardEntryGDT> Entries {
    get { return m_entries; }
  }

  protected List<LeaderboardEntryGDT> m_entries = new List<LeaderboardEntryGDT>();

  public virtual void Init() {
  }

  public virtual void Update() {
    if (m_initialized) {
      bool isRequesting = false;
      if (m_currentRequest == null && m_pendingRequest != null) {
        m_currentRequest = m_pendingRequest;
        m_pendingRequest = null;
        isRequesting = true; // With platform calls running in game world frame update, any pending request can be started immediately.
      }
      else if (m_currentRequest != null) {
        if (m_currentRequest.markMeAsSucceeded) {
          m_currentRequest.markMeAsSucceeded = false;
          OnRequestDone(true);
        } else {
          // Run is true only before the first platform call, so a running request with no success
          // flag makes later Updates do nothing until it completes.
          isRequesting = m_currentRequest.Run;
        }
      }
      if (isRequesting) {
        _PlatformRequest(m_currentRequest);
        // _PlatformRequest may complete at once through OnRequestDone, which clears
        // m_currentRequest; hence the null check.
        if(m_currentRequest != null)
          m_currentRequest.Run = false;
      }
    }
  }

  /// <summary>
  /// A request that is already running keeps going, but its RequestDone is then suppressed in
  /// favour of this one.
  /// </summary>
  public void Request(PlayerGDT player, string id, LeaderboardsConnector.RequestType type, int first, int count) {
    m_pendingRequest = new RequestData {
      Player = player,
      Id = id, Type = type, First = first, Count = count
    };
  }
}

/*
 * Answers leaderboard requests with generated rows instead of a platform service. _PlatformRequest
 * records the request and picks a finish time 0.03 to 2.5 seconds ahead. Once that time has
 * passed, Update fills LeaderboardsConnector.Entries, stores the board size for the type and
 * reports success through OnRequestDone, which frees the base class to start the next request.
 */
using UnityEngine;

public class LeaderboardsModule : LeaderboardsModuleSkeleton {
  private string pendingRequestPrefix = "";

  private float minDelay = 0.03f;
  private float maxDelay = 2.5f;

  private bool requestPending;
  private LeaderboardsConnector.RequestType pendingRequestType;
  private int pendingRequestFirst;
  private int pendingRequestCount;
  private float pendingRequestEndTime;

  /// <summary>
  /// Total rows per request type, indexed by the type's integer value; a type stays at -1 until a
  /// request of it has been answered.
  /// </summary>
  private int[] m_totalEntryCount = { -1, -1, -1 };

  public override void Init() {
    base.Init();
    m_initialized = true;
  }

  public override void Update() {
    base.Update();
    if (requestPending && Time.time >= pendingRequestEndTime) {
      // Cleared first so the list holds only this answer's rows.
      LeaderboardsConnector.Entries.Clear();
      // The board size is (type value + 1) * 20. For example, type value 1 gives 40 rows, and a
      // request with first 30 and count 20 then ends at 40. It yields rows 30 to 39 with ranks 31
      // to 40 and scores 29970 down to 29961.
      int maxEntries = ((int)pendingRequestType + 1) * 20;
      int end = Mathf.Min(maxEntries, pendingRequestFirst + pendingRequestCount);
      for (int entry = pendingRequestFirst; entry < end; entry++) {
        // Each user is built from the type prefix and the row index, for example "PLYR" and 12.
        LeaderboardsConnector.Entries.Add(new LeaderboardEntryGDT {
          User = new RemoteUserGDT(pendingRequestPrefix + entry),
          Rank = entry + 1,
          Score = 30000 - entry,
          Time = 1 + (ulong)entry
        });
      }
      requestPending = false;
      // Set before OnRequestDone, so RequestDone handlers read the count of this answer.
      m_totalEntryCount[(int)pendingRequestType] = maxEntries;
      OnRequestDone(true);
    }
  }

  protected override void _PlatformRequest(LeaderboardsModuleSkeleton.RequestData request) {
    // Types outside the three cases keep "UNK"; every prefix is four characters long, counting the
    // leading space of " TOP".
    string prefix = "UNK";
    switch (request.Type) {
      case LeaderboardsConnector.RequestType.All:
      prefix = " TOP";
      break;
      case LeaderboardsConnector.RequestType.AroundPlayer:
      prefix = "PLYR";
      break;
      case LeaderboardsConnector.RequestType.Friends:
      prefix = "FRND";
      break;
    }
    // Random.value lies between 0 and 1, so the delay spans minDelay to maxDelay; a value of 0.5
    // gives 0.03 + 0.5 * 2.47 = 1.265 seconds.
    float delay = minDelay + Random.value * (maxDelay - minDelay);

    requestPending = true;
    pendingRequestType = request.Type;
    pendingRequestFirst = request.First;
    pendingRequestCount = request.Count;
    pendingRequestPrefix = prefix;
    pendingRequestEndTime = Time.time + delay;
  }

  public override void SubmitScore(PlayerGDT player, string id, ulong score) {
    Debug.LogError("LeaderboardsModule::SubmitScore: Functionality not implemented on current platform");
  }

  public override int GetTotalEntryCount(LeaderboardsConnector.RequestType type) {
    return m_totalEntryCount[(int)type];
  }
}

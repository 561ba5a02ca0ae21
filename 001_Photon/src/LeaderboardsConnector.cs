using System.Collections.Generic;

public static class LeaderboardsConnector {
  /// <summary>
  /// The int values 0..2 index per-type arrays, so keep exactly these three in this order.
  /// </summary>
  public enum RequestType {
    All,
    AroundPlayer,
    Friends
  }

  /// <summary>
  /// isLast is true when no newer request is waiting behind this one.
  /// </summary>
  public delegate void RequestDoneDelegate(bool success, bool isLast);

  private static LeaderboardsModuleSkeleton m_impl = new LeaderboardsModule();
  public static event RequestDoneDelegate RequestDone {
    add { m_impl.RequestDone += value; }
    remove { m_impl.RequestDone -= value; }
  }

  /// <summary>
  /// M2HGDT calls Init once and Update every frame; requests are only answered inside Update.
  /// </summary>
  public static void Init() {
    m_impl.Init();
  }

  public static void Update() {
    m_impl.Update();
  }

  public static void Request(PlayerGDT player, string id, RequestType type, int first, int count) {
    m_impl.Request(player, id, type, first, count);
  }

  public static int GetTotalEntryCount(RequestType type) {
    return m_impl.GetTotalEntryCount(type);
  }

  public static void SubmitScore(PlayerGDT player, string id, ulong score) {
    m_impl.SubmitScore(player, id, score);
  }

  /// <summary>
  /// The rows of the latest answered request, as LeaderboardsModule writes them. The list is the
  /// one of the connector's own module.
  /// </summary>
  public static List<LeaderboardEntryGDT> Entries {
    get { return m_impl.Entries; }
  }
}

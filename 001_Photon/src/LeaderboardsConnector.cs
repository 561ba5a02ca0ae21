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

  /// <summary>
  /// The rows of the latest answered request, as LeaderboardsModule writes them. The list is the
  /// one of the connector's own module.
  /// </summary>
  public static List<LeaderboardEntryGDT> Entries {
    get { return m_impl.Entries; }
  }
}

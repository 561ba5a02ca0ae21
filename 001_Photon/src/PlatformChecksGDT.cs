/// <summary>
/// Selects the checks PerformPlatformCheck runs. All are off by default.
/// </summary>
public class PlatformChecksGDT {
  public bool SignedIn;
  public bool OnlineFeatures;
  public bool RealtimeMultiplayer;
}

/// <summary>
/// Declares four parameterless void delegate types and holds no state or methods.
/// </summary>
public static class SessionsConnector {
  public delegate void SessionCreatedDelegate();
  public delegate void SessionJoinedDelegate();
  public delegate void SessionLeftDelegate();
  public delegate void SessionErrorDelegate();
}

public static class NetworkingConnector {
  public enum AuthStatusEnum {
    RequestingAuth,
    AuthSuccess,
    AuthFailedNotAllowed
  }

  public static NetworkingModuleSkeleton SP = new NetworkingModule();

  /// <summary>
  /// Starts as AuthSuccess: the desktop module needs no platform auth. After a RequestAuthCode it
  /// stays RequestingAuth, because nothing here answers the request.
  /// </summary>
  public static AuthStatusEnum AuthStatus = AuthStatusEnum.AuthSuccess;

  /// <summary>
  /// The platform's auth ticket; empty, as no platform here issues one.
  /// </summary>
  public static string AuthCode = "";
}

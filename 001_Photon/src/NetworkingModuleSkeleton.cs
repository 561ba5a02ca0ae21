/// <summary>
/// Defines the networking module contract. Subclasses must supply setup, per-frame work, session
/// data formatting and play-mode notices. The remaining members default to no action and no pending
/// invite, and RequestAuthCode by default only sets NetworkingConnector.AuthStatus to
/// RequestingAuth.
/// </summary>
public abstract class NetworkingModuleSkeleton {
  public abstract void Init();

  public abstract void Update();

  public abstract string FormatSessionData(string photonRoomname, bool friendsOnly, int botsAutoFill, int humansConnected);

  public abstract void NotifyAsyncPlay();

  public abstract void NotifyRealtimePlay();

  public virtual void RequestAuthCode() {
    NetworkingConnector.AuthStatus = NetworkingConnector.AuthStatusEnum.RequestingAuth;
  }

  public virtual void UsedAuthCode() {
  }

  public virtual void OnReceivedRoomListUpdate() {
  }

  public virtual bool PendingInvite {
    get {
      return false;
    }
  }

  public virtual void OnNetworkConnectionDown() {
  }

  public virtual void OnNetworkConnectionUp() {
  }
}

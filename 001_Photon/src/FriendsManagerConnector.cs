/// <summary>
/// Declares the callback types for friend list events; none of the three takes arguments.
/// </summary>
public static class FriendsManagerConnector {
  public delegate void GotFriendListDelegate();
  public delegate void FriendListUpdatedDelegate();
  public delegate void FriendsListErrorDelegate();
}

/*
 * Base for a platform friends module. Subclasses load the friend list, expose it through
 * GetFriends, and call the protected On methods. Those methods raise GotFriendList,
 * FriendListUpdated or FriendsListError, but only when at least one handler is attached.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class FriendsManagerModuleSkeleton {
  public abstract void Init();

  public abstract void Update();

  public abstract List<FriendGDT> GetFriends();

  public event FriendsManagerConnector.GotFriendListDelegate GotFriendList;
  protected void OnGotFriendsList() {
    if (GotFriendList != null) {
      GotFriendList();
    }
  }

  public event FriendsManagerConnector.FriendListUpdatedDelegate FriendListUpdated;
  protected void OnFriendsUpdated() {
    if (FriendListUpdated != null) {
      FriendListUpdated();
    }
  }

  public event FriendsManagerConnector.FriendsListErrorDelegate FriendsListError;
  protected void OnFriendsError() {
    if (FriendsListError != null) {
      FriendsListError();
    }
  }
}

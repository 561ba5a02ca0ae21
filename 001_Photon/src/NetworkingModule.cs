/*
 * Fulfils the networking contract with no behaviour: each override does nothing, and
 * FormatSessionData returns an empty string for any input.
 */
using UnityEngine;

public class NetworkingModule : NetworkingModuleSkeleton {
  public override void Init() {
  }

  public override void Update() {
  }

  public override string FormatSessionData(string photonRoomname, bool friendsOnly, int botsAutoFill, int humansConnected) {
    return "";
  }

  public override void NotifyAsyncPlay() {
  }

  public override void NotifyRealtimePlay() {
  }
}

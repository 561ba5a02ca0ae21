using System;
using UnityEngine;

/// <summary>
/// Starts the GDT platform layer (system and leaderboards) and ticks it every frame. One instance
/// is kept across scene loads; a copy placed by a later scene removes itself.
/// </summary>
public class M2HGDT : MonoBehaviour {
  public static M2HGDT SP;

  void Awake() {
    if (SP != null && SP != this) {
      Destroy(gameObject);
      return;
    }
    SP = this;
    DontDestroyOnLoad(gameObject);
    // Init runs in Awake so the primary player exists before any Start asks for its name.
    SystemConnector.Init(new ConfigGDT());
    LeaderboardsConnector.Init();
  }

  void Update() {
    // A copy that is about to go must not tick the layer a second time this frame.
    if (SP == this) {
      SystemConnector.Update();
      LeaderboardsConnector.Update();
    }
  }

  public int CurrentUnixTime() {
    return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
  }
}

/*
 * Serializable entries that pair an in-game Id with names set up on the platform side. They cover
 * a leaderboard with its score event, a presence with its argument event, a plain event, and a
 * session template. Unity shows them in the inspector with the tooltips given.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class ConfigGDTLeaderboardMappingX1 {
  public string Id;
  [Tooltip("This is the name that you've set up in XDP")]
  public string Leaderboard;
  [Tooltip("This is the name of the XDP Event for this leaderboard")]
  public string SubmitScoreEvent;
}

[Serializable]
public class ConfigGDTPresenceMappingX1 {
  public string Id;
  [Tooltip("This is the name that you've set up in XDP")]
  public string PresenceName;
  public string ArgumentEvent;
}

[Serializable]
public class ConfigGDTEventMappingX1 {
  public string Id;
  public string Event;
}

[Serializable]
public class ConfigGDTSessionTemplateMappingX1 {
  [Tooltip("This is the name you will use in-game when you want to create a session")]
  public string Id;
  [Tooltip("This is the name that you've set up in XDP")]
  public string SessionTemplate;
}

/*
 * Holds one leaderboard row; ToString prints the user's name, rank and score, and needs User to be
 * set.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public class LeaderboardEntryGDT {
  public RemoteUserGDT User;
  public int Rank;
  public long Score;
  public ulong Time;
  public Byte[] Data;

  public override string ToString() {
    return User.Name + " rank: " + Rank + " score: " +Score;
  }
}

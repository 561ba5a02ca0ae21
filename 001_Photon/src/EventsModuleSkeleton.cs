/*
 * Defines the contract for a platform stats and presence module. SetPresence reports false unless
 * a subclass overrides it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public abstract class EventsModuleSkeleton {
  public abstract void Init();
  public abstract void Update();
  public abstract bool SetStat(PlayerGDT player, string id, object[] args);
  public virtual bool SetPresence(PlayerGDT player, string id, object[] args) {
    return false;
  }
}

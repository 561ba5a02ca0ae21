/*
 * Queues achievement unlocks and passes them one at a time to a platform subclass through
 * _PlatformUnlock, which Update calls only after the subclass has set m_initialized. While a
 * command is in flight no other one starts. The subclass ends the command by calling
 * _UnlockSuccess or _UnlockFailed. Those two may only be called while a command is in flight,
 * since both read the current command.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class AchievementsModuleSkeleton {
  public const int MaxUnlockAttempts = 3;

  protected bool m_initialized;

  private UnlockCommand m_currentUnlock;
  private Queue<UnlockCommand> m_unlocks = new Queue<UnlockCommand>();


  protected class UnlockCommand {
    public PlayerGDT Player;

    public string Id;
    public object[] Parameters;

    public int Attempts;
  }

  protected abstract void _PlatformUnlock(PlayerGDT player, string id, object[] parameters);

  protected UnlockCommand CurrentUnlock {
    get { return m_currentUnlock; }
  }

  public virtual void Init() {
  }

  public virtual void Update() {
    if (m_initialized) {
      if (m_currentUnlock == null && m_unlocks.Count > 0) {
        m_currentUnlock = m_unlocks.Dequeue();
        _PlatformUnlock(m_currentUnlock.Player, m_currentUnlock.Id, m_currentUnlock.Parameters);
      }
    }
  }

  public void Unlock(PlayerGDT player, string id, object[] parameters) {
    m_unlocks.Enqueue(new UnlockCommand {
      Player = player,
      Id = id,
      Parameters = parameters
    });
  }

  protected void _UnlockSuccess() {
    Debug.Log("Bramble GDT Achievements::_UnlockSuccess("+ m_currentUnlock.Id+")");
    m_currentUnlock = null;
  }

  protected void _UnlockFailed(bool retry = true) {
    Debug.Log("Bramble GDT Achievements::_UnlockFailed(" + m_currentUnlock.Id + ")");
    m_currentUnlock.Attempts++;
    // With MaxUnlockAttempts at 3, a command goes back to the end of the queue after its first and
    // second failure and is dropped after the third. Passing retry as false drops it at once. In
    // every case the current slot is cleared so the next queued command can start.
    if (retry && m_currentUnlock.Attempts < MaxUnlockAttempts) {
      m_unlocks.Enqueue(m_currentUnlock);
    }
    m_currentUnlock = null;
  }
}

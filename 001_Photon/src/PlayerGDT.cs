/// <summary>
/// A local player, bound to one UserGDT and one controller. Every player starts on controller 0,
/// the keyboard.
/// </summary>
public class PlayerGDT {
  private UserGDT m_user;

  public int ControllerId;

  public PlayerGDT(UserGDT user) {
    m_user = user;
  }

  public UserGDT User {
    get { return m_user; }
  }

  public string Name {
    get { return m_user.Name; }
  }

  public void Update() {
    // The machine account has no sign-in or controller state to poll.
  }

  public override string ToString() {
    return "{PlayerGDT: " + Name + " Controller:" + ControllerId + " }";
  }
}

/// <summary>
/// A user known only by name, such as a leaderboard row.
/// </summary>
public class RemoteUserGDT {
  private string m_name;

  public RemoteUserGDT(string name) {
    m_name = name;
  }

  public string Name {
    get { return m_name; }
  }
}

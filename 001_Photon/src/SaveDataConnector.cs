/// <summary>
/// Declares the callback types for reserve, load, save and delete. Each callback gets a
/// SaveDataStatusGDT and a name, and only the load callback also gets the data as bytes.
/// </summary>
public static class SaveDataConnector {
  public delegate void ReserveDoneDelegate(SaveDataStatusGDT status, string name);
  public delegate void LoadDoneDelegate(SaveDataStatusGDT status, string name, byte[] data);
  public delegate void SaveDoneDelegate(SaveDataStatusGDT status, string name);
  public delegate void DeleteDoneDelegate(SaveDataStatusGDT status, string name);
}

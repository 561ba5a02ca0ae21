/// <summary>
/// Outcome passed to save-data callbacks: success, or which of the three operations failed.
/// </summary>
public enum SaveDataStatusGDT {
  OK,
  LoadError,
  SaveError,
  DeleteError
}

public enum SaveDataStatusGDT {
  /// <summary>
  /// OK is 0, so an unset status reads as OK.
  /// </summary>
  OK,
  LoadError,
  DeleteError
}

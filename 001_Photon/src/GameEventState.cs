/// <summary>
/// Four event phases in declared order, with Waiting as 0 and the default.
/// </summary>
public enum GameEventState {
    Waiting,
    Warmup,
    InEvent,
    WaitingForOthers
}

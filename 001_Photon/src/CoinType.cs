/// <summary>
/// Four coin kinds, where Random is 0 and the default for unassigned values.
/// </summary>
public enum CoinType {
    Random,
    Yellow,
    Blue,
    Red
}

/// <summary>
/// Three AI behaviour modes, where Roaming is 0 and the default value.
/// </summary>
public enum AIState {
    Roaming,
    GoToTarget,
    ShootTarget
}

/// <summary>
/// Three unlock kinds, where none is 0, so an unset value reads none.
/// </summary>
public enum CarSpecialUnlockType {
    none,
    shadydealer,
    socialmedia
}

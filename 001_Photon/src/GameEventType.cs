/// <summary>
/// Eight event kinds, where None is 0, so a default value reads None.
/// </summary>
public enum GameEventType {
    None,
    Race,
    Stunt,
    Collect,
    Tag,
    FindTheGap,
    PassTheBomb,
    TankBattle
}

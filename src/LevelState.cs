/// <summary>
/// A level's state; LOCKED, value zero, is what an unset field holds.
/// </summary>
public enum LevelState
{
    LOCKED,
    UNLOCKED,
    ATTACKED,
    PLAYED
}

// BaseLevelDTO parses it by name from the level data.
public enum Objective
{
    DEFAULT,
    KILL,
    COLLECT,
    SURVIVE,
    POINTS,
    MAX_POINTS
}

// BaseLevelDTO parses it by name from the level data. The points objective is DEFAULT to
// ObjectiveController and POINTS to GameUI: one objective under two names.
public enum Objective
{
    DEFAULT,
    KILL,
    COLLECT,
    SURVIVE,
    POINTS = DEFAULT,
    MAX_POINTS
}

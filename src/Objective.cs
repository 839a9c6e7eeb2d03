// BaseLevelDTO parses it by name from the level data. The points objective is DEFAULT to
// ObjectiveController and POINTS to GameUI: one objective under two names, last so that
// MAX_POINTS keeps a value of its own.
public enum Objective
{
    DEFAULT,
    KILL,
    COLLECT,
    SURVIVE,
    MAX_POINTS,
    POINTS = DEFAULT
}

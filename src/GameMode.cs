// CAnalytics reads mode 1 as CLASSIC; TestLevel casts the dropdown index (Enum.GetNames order) back to it.
public enum GameMode
{
    NONE,
    CLASSIC,
    TIME,
    OBJECTIVE,
    BOSS,
    SURVIVAL,
    TIME_SURVIVAL,
    WEEK_SURVIVAL,
    NINJA_SURVIVAL,
    MEMOTEST,
    CHOOSE_PRIZE,
    FAST_PUZZLE
}

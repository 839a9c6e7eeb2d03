// CMap rolls 0..2 for an attack's difficulty and CAnalytics casts it back.
public enum LevelDifficulty
{
    NONE,
    NORMAL,
    FTUE
}

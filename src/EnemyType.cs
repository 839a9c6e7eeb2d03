// EnemyConfig.Type, read as an int from the enemies_info title data (JsonUtility).
public enum EnemyType
{
    BAD,
    GOOD,
    SPECIAL
}

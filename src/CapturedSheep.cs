/// <summary>
/// Data record of a captured enemy: its affinity, awaken type, name and count.
/// </summary>
public class CapturedSheep
{
    public Enum_Affinity Affinity;
    public AwakenType Type;
    public string EnemyName;
    public int Amount;
}

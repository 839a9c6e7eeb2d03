/// <summary>
/// Data record identifying a hammer instance, with its stars and level.
/// </summary>
public class Hammer_Food
{
    public string InstanceId;
    public int Stars;
    public int Level;
}

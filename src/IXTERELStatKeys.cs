/// <summary>
/// Two stat keys, Damage and Speed, with no other members.
/// </summary>
public enum IXTERELStatKeys
{
	Damage,
	Speed,
}

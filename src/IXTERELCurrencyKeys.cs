/// <summary>
/// A single currency key, MONEY; the enum has no other members.
/// </summary>
public enum IXTERELCurrencyKeys
{
    MONEY,
}

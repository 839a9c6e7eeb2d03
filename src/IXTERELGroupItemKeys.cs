/// <summary>
/// Three item group keys: Shipyard, Mine and Other.
/// </summary>
public enum IXTERELGroupItemKeys
{
    Shipyard,
    Mine,
    Other,
}

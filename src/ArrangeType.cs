/// <summary>
/// Lists two ordering directions, ASCENDING and DESCENDING, as enum values.
/// </summary>
public enum ArrangeType
{
    ASCENDING,
    DESCENDING
}

/// <summary>
/// Holds three graded levels, low, mid and high, plus none.
/// </summary>
public enum AwakenType
{
    low,
    mid,
    high,
    none
}

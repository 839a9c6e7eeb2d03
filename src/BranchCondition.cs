/// <summary>
/// Item condition grades from NEW to POOR, plus OTHER and NONE.
/// </summary>
public enum BranchCondition
{
    OTHER,
    NEW,
    GOOD,
    FAIR,
    POOR,
    USED,
    REFURBISHED,
    EXCELLENT,
    NONE,
}

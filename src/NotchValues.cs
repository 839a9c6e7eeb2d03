/// <summary>
/// Edges adjusted for a screen notch: all, top or bottom.
/// </summary>
public enum NotchValues
{
    ADJUST_ALL,
    ADJUST_TOP,
    ADJUST_BOTTOM
}

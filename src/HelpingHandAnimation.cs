/// <summary>
/// Which animation a helping hand plays; NONE, value zero, is the default.
/// </summary>
public enum HelpingHandAnimation
{
    NONE,
    HOLD,
    SWIPE,
    SMASH
}

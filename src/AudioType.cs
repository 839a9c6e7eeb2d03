/// <summary>
/// Splits audio into two kinds: MUSIC and sound effects (SFX).
/// </summary>
public enum AudioType
{
    MUSIC,
    SFX
}

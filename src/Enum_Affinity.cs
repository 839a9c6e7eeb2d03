// HammerCardUI indexes its backgrounds with it; the sheep items are named "<AFFINITY>_low" etc.
public enum Enum_Affinity
{
    NONE,
    FIRE,
    WATER,
    GRASS
}

// HammerCardUI indexes its border materials with it; ChooseHammer sorts the higher first.
public enum Enum_Rarity
{
    COMMON,
    RARE,
    EPIC,
    LEGENDARY
}

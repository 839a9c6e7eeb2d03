// The int is the chest's ItemId in the "Chests" catalog; the name is its Chest_Model.Name in upper case.
public enum Enum_ChestTypes
{
    NONE = 0,
    NORMAL = 1,
    RARE = 2,
    EPIC = 3,
    LEGENDARY = 4,
    MYTHIC = 5
}

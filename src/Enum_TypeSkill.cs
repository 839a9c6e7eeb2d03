// Skill_Model.Type: a hammer has one active skill and up to five passives.
public enum Enum_TypeSkill
{
    ACTIVE,
    PASSIVE
}

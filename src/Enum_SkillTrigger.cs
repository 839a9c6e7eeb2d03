// The name is compared with Skill_Model.Trigger.
public enum Enum_SkillTrigger
{
    HAMMER_HIT,
    SKILL_USE,
    SKILL_HIT
}

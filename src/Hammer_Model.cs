/*
 * Hammer type data parsed from catalog JSON. Its skill ids are resolved through SkillsController
 * by the Skill_ properties on every read, and AwakenMaterials holds three counts.
 */
using Midelio;

[System.Serializable]
public class Hammer_Model
{
    public string Name;
    public Enum_Rarity Rarity;
    public float BaseDmg;
    public float MultDmg;
    public int MinStars;
    public int MaxStars;
    public Enum_Affinity Affinity;
    public AwakenMaterials AwakenMats;

    public float Damage;
    public float HoldDamage;

    /// <summary>
    /// Ids of the active skill and the five passives, looked up by the properties below.
    /// </summary>
    public string Active;
    public string P1;
    public string P2;
    public string P3;
    public string P4;
    public string P5;

    /// <summary>
    /// Not cached: each access calls GetSkill again.
    /// </summary>
    public Skill_Model Skill_Active { get { return SkillsController.Instance.GetSkill(Active); } }

    public Skill_Model Skill_Passive1 { get { return SkillsController.Instance.GetSkill(P1); } }

    public Skill_Model Skill_Passive2 { get { return SkillsController.Instance.GetSkill(P2); } }

    public Skill_Model Skill_Passive3 { get { return SkillsController.Instance.GetSkill(P3); } }

    public Skill_Model Skill_Passive4 { get { return SkillsController.Instance.GetSkill(P4); } }

    public Skill_Model Skill_Passive5 { get { return SkillsController.Instance.GetSkill(P5); } }
}

[System.Serializable]
public class AwakenMaterials
{
    public int S_low;
    public int S_mid;
    public int S_high;
}

/*
 * Owned hammer built from an inventory item's ids. Catalog data for its ItemId is fetched and
 * parsed whenever BaseHammer is read, and the stars, level cap, damage and passive skills are
 * derived from it. Bonus damage, defense ignore and freeze are plain fields that
 * ResetHammerInstance returns to their defaults.
 */
using PlayFab.ClientModels;
using UnityEngine;

[System.Serializable]
public class Hammer_Instance
{
    public int Level;
    public int Xp;
    public bool Awaken;
    public int EarnedStars;
    public string InstanceId;
    public string ItemId;

    /// <summary>
    /// Fraction of the level's XP total: 50 XP out of 200 gives 0.25.
    /// </summary>
    public float LevelPercentage { get { return (float)this.Xp / SPlayfab.GetTotalXpForHammerLevel(Stars, Level); } }

    /// <summary>
    /// The cap is 5 × Stars + 5 for one to six stars, so 3 stars caps at level 20; any other star
    /// count is never max.
    /// </summary>
    public bool IsMaxLevel { get { if ((Stars == 1 && Level == 10) || (Stars == 2 && Level == 15) || (Stars == 3 && Level == 20) || (Stars == 4 && Level == 25) || (Stars == 5 && Level == 30) || (Stars == 6 && Level == 35)) { return true; } ; return false; } }

    public int Stars { get { return BaseHammer.MinStars + EarnedStars; } }

    public Hammer_Model BaseHammer
    {
        get
        {
            // Each read repeats the catalog lookup and JSON parse, then stores the result in
            // _baseHammer.
            var catalogItem = PFGameData.GetItemFromCatalog("Hammers", ItemId);

            _baseHammer = JsonUtility.FromJson<Hammer_Model>(catalogItem.CustomData);
            return _baseHammer;
        }
    }

    public bool CanIgnoreDefense;

    private Hammer_Model _baseHammer;
    private float _damage;
    private float _holdDamage;

    public void ResetHammerInstance()
    {
        BonusDamage = 0;
        CanIgnoreDefense = false;
        OnHitFreezeDuration = 0;
        CanFreeze = false;
    }

    public float Damage { get { return BaseSmashDamage + BonusDamage; } }

    public float HoldDamage { get { return BaseHoldDamage + BonusDamage; } }

    /// <summary>
    /// BaseDmg 10 and MultDmg 2 at level 5 give 20; smash and hold damage use the same formula.
    /// </summary>
    public float BaseSmashDamage { get { return BaseHammer.BaseDmg + BaseHammer.MultDmg * this.Level; } }

    public float BaseHoldDamage { get { return BaseHammer.BaseDmg + BaseHammer.MultDmg * this.Level; } }

    public float BonusDamage = 0;


    internal bool CanFreeze;
    internal float OnHitFreezeDuration;

    /// <summary>
    /// Only the ids are copied; Level, Xp and EarnedStars start at 0.
    /// </summary>
    public static Hammer_Instance GetInstance(ItemInstance hammerItemInstance)
    {
        Hammer_Instance result = new Hammer_Instance();
        result.InstanceId = hammerItemInstance.ItemInstanceId;
        result.ItemId = hammerItemInstance.ItemId;
        return result;
    }

    private Skill_Model _activeSkill;

    // The hammer's own copy: its passives change it (cooldown, damage) for this hammer only, not the
    // title's skill that every later level starts from.
    public Skill_Model GetActiveSkill()
    {
        // Built once by a JSON round trip, which yields a separate object. If the hammer has no
        // active skill, the field stays null and is checked again on the next call.
        if (_activeSkill == null && BaseHammer.Skill_Active != null)
            _activeSkill = JsonUtility.FromJson<Skill_Model>(JsonUtility.ToJson(BaseHammer.Skill_Active));
        return _activeSkill;
    }

    public Skill_Model[] GetPassiveSkills()
    {
        // Reading Stars goes through BaseHammer, which fills _baseHammer before the branches below
        // use it. A hammer gets Stars − 1 passives; below two or above six stars, the result is
        // null.
        if (Stars == 2)
        {
            return new Skill_Model[] { _baseHammer.Skill_Passive1 };
        }
        else if (Stars == 3)
        {
            return new Skill_Model[] { _baseHammer.Skill_Passive1, _baseHammer.Skill_Passive2 };
        }
        else if (Stars == 4)
        {
            return new Skill_Model[] { _baseHammer.Skill_Passive1, _baseHammer.Skill_Passive2, _baseHammer.Skill_Passive3 };
        }
        else if (Stars == 5)
        {
            return new Skill_Model[] { _baseHammer.Skill_Passive1, _baseHammer.Skill_Passive2, _baseHammer.Skill_Passive3, _baseHammer.Skill_Passive4 };
        }
        else if (Stars == 6)
        {
            return new Skill_Model[] { _baseHammer.Skill_Passive1, _baseHammer.Skill_Passive2, _baseHammer.Skill_Passive3, _baseHammer.Skill_Passive4, _baseHammer.Skill_Passive5 };
        }

        return null;
    }
}

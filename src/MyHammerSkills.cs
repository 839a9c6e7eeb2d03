/*
 * Shows the selected hammer's skill icons, rebuilt on enable and on every selection change. Slot 0
 * holds the active skill and slot n holds the nth passive, which needs n + 1 stars; a 3-star
 * hammer therefore shows the active skill and two passives. Each shown icon also gets a collider
 * and a HelpTrigger whose keys come from the skill id.
 */
using Midelio;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using Transform = UnityEngine.Transform;

public class MyHammerSkills : MonoBehaviour
{
    public Transform SkillIconsGrid;

    private List<Image> _skillIcons;
    private Hammer_Instance _hammer;

    private void OnEnable()
    {
        SPlayfab.OnSelectedHammerChanged += HammerChanged;
        HammerChanged();
    }

    private void OnDisable()
    {
        SPlayfab.OnSelectedHammerChanged -= HammerChanged;
    }

    void HammerChanged()
    {
        ConfigMyHammerSkills(SPlayfab.GetCurrentHammer());
    }

    public void ConfigMyHammerSkills(Hammer_Instance hammer)
    {
        // The icon list is taken from the grid's children once, in child order; the grid needs six
        // children to hold every slot.
        if (_skillIcons == null)
        {
            _skillIcons = new List<Image>();
            for (int i = 0; i < SkillIconsGrid.childCount; i++)
            {
                _skillIcons.Add(SkillIconsGrid.GetChild(i).GetComponent<Image>());
            }
        }

        // Clearing first leaves the slots above the unlocked count blank.
        foreach (var s in _skillIcons)
        {
            s.sprite = null;
        }

        _hammer = hammer;

        if (_hammer.BaseHammer.Skill_Active != null)
        {
            SetupSkill(_skillIcons[0], _hammer.BaseHammer.Skill_Active);
        }

        if (_hammer.BaseHammer.Skill_Passive1 != null && _hammer.Stars >= 2)
        {
            SetupSkill(_skillIcons[1], _hammer.BaseHammer.Skill_Passive1);
        }

        if (_hammer.BaseHammer.Skill_Passive2 != null && _hammer.Stars >= 3)
        {
            SetupSkill(_skillIcons[2], _hammer.BaseHammer.Skill_Passive2);
        }

        if (_hammer.BaseHammer.Skill_Passive3 != null && _hammer.Stars >= 4)
        {
            SetupSkill(_skillIcons[3], _hammer.BaseHammer.Skill_Passive3);
        }

        if (_hammer.BaseHammer.Skill_Passive4 != null && _hammer.Stars >= 5)
        {
            SetupSkill(_skillIcons[4], _hammer.BaseHammer.Skill_Passive4);
        }

        if (_hammer.BaseHammer.Skill_Passive5 != null && _hammer.Stars >= 6)
        {
            SetupSkill(_skillIcons[5], _hammer.BaseHammer.Skill_Passive5);
        }
    }

    void SetupSkill(Image icon, Skill_Model skill)
    {
        Debug.Log(skill.ID);

        icon.sprite = SAssetBundles.LoadIcon("ui/skill_icons", "Skills Icons", skill.ID);

        var go = icon.gameObject;

        // The collider is sized to the icon's preferred size; each setup adds a new collider and
        // trigger to the icon.
        BoxCollider col = go.AddComponent<BoxCollider>();
        col.isTrigger = true;
        col.size = new Vector3(icon.preferredWidth, icon.preferredHeight, 1);

        HelpTrigger trigger = go.AddComponent<HelpTrigger>();
        // The last two characters of the id are dropped, so abc_01 gives abc_help_title.
        trigger.TitleKey = skill.ID.Substring(0, skill.ID.Length - 2) + "help_title";
        trigger.DescriptionKey = skill.ID.Substring(0, skill.ID.Length - 2) + "help_desc";
    }

}

// "03 Game": the hammer's skills. Each skill of skills_info is a prefab in bundle "skills" named by
// its id, holding its Skill_* script; the game UI holds the button that uses the active skill.
using System;
using AssetBundles;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        /// <summary>The active skill's button in the bottom right corner of the game UI, below the field's holes (a tap uses the skill).</summary>
        private static void SkillButton(Transform ui)
        {
            var image = Scenes.Image("SkillButton", ui);
            image.rectTransform.anchoredPosition = new Vector2(450f, -820f);
            image.gameObject.AddComponent<SkillButton>();
        }

        private static void Skill<T>(string id, Action<T> set = null) where T : Skill_Gameplay
        {
            AssetBundleManager.RegisterAsset("skills", id, EngineLoop.Prefab(id, go =>
            {
                var skill = go.AddComponent<T>();
                set?.Invoke(skill);
            }));
        }

        public static void RegisterSkills()
        {
            Skill<Skill_Heal>("heal_1");
            Skill<Skill_Heal>("heal_2");
            Skill<Skill_Freeze>("freeze_1");
            Skill<Skill_Freeze>("freeze_2");
            Skill<Skill_Explotion>("explosion_1", s => s.OnlyBadEnemies = true);
            Skill<Skill_Explotion>("explosion_2", s => s.OnlyBadEnemies = true);
            Skill<Skill_Clear>("clear_1");
            Skill<Skill_CollectSheeps>("collect_1");
            Skill<Skill_BuffDamage>("buffdmg_1");
            Skill<Skill_BuffDamage>("buffdmg_2");
            Skill<Skill_BuffIgnoreDefense>("ignoredef_1");
            Skill<Skill_FreezeOnHitBuff>("freezebuff_1");
            Skill<Skill_CDR>("cdr_1");
            Skill<Skill_ImproveDMG>("improvedmg_1");
            Skill<Skill_ImproveDuration>("improveduration_1");
            Skill<Skill_ExtraCoins>("extracoins_1");
            Skill<Skill_ExtraXp>("extraxp_1");
            Skill<Skill_SlowerEnemies>("slower_1");
            Skill<Skill_Increase_Enemy_Chance>("enemychance_1", s => s.EnemyName = "Sheep");
            Skill<Skill_WoolAmount>("wool_1");
        }
    }
}

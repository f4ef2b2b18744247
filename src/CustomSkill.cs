using System;
using HarmonyLib;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// A skill of the mod's own, with a skill type made from its name. While it is on, the players'
    /// Skills know its definition, so it can be raised and read like any other skill.
    /// </summary>
    public class CustomSkill
    {
        private static Skills.SkillDef skillDef = null;
        private static string iconPrefab = null;
        private static bool skillEnabled = false;

        /// <summary>
        /// Creates the skill's definition and its translated name; the icon is taken from the icon
        /// prefab once the item database exists.
        /// </summary>
        public static void ConfigureSkillDef(string name, string description, string iconPrefabName)
        {
            skillDef = new Skills.SkillDef
            {
                m_skill = (Skills.SkillType)Math.Abs(name.GetStableHashCode()),
                m_description = description,
                m_increseStep = 1f
            };
            iconPrefab = iconPrefabName;
            Utils.SetTranslator((int)skillDef.m_skill, name);
            ToggleCustomSkill(Cfg.useSkill.Value);
        }

        public static Skills.SkillType GetCustomSkillType()
        {
            return skillDef.m_skill;
        }

        /// <summary>Adds the skill to, or removes it from, every player's Skills.</summary>
        public static void ToggleCustomSkill(bool enable)
        {
            skillEnabled = enable;
            foreach (Player player in Player.GetAllPlayers())
            {
                ApplyTo(player.GetSkills());
            }
        }

        private static void ApplyTo(Skills skills)
        {
            if (skills == null || skillDef == null) return;
            skills.m_skills.Remove(skillDef);
            if (!skillEnabled) return;
            if (skillDef.m_icon == null) skillDef.m_icon = Utils.GetPrefabIcon(iconPrefab);
            skills.m_skills.Add(skillDef);
        }

        [HarmonyPatch(typeof(Skills), "Awake")]
        private static class Skills_Awake_Patch
        {
            private static void Postfix(Skills __instance)
            {
                ApplyTo(__instance);
            }
        }
    }
}

/*
 * Bundles a throwing skill level with the attack's skill type and derives a factor from the level,
 * all fixed at construction by private setters.
 */
using HarmonyLib;
using UnityEngine;
using static Skills;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// Helper class to keep track of related throwing skill fields.
    /// </summary>
    class ThrowingSkillHelper
    {
        public float ThrowingLevel { get; private set; }
        public SkillType CurrentAttackSkill { get; private set; }
        public float ThrowingFactor { get; private set; }
        public ThrowingSkillHelper(float throwingLevel, SkillType currentAttackSkill)
        {
            ThrowingLevel = throwingLevel;
            CurrentAttackSkill = currentAttackSkill;
            // Maps the level to 0..1: level 50 gives 0.5, 150 clamps to 1, negatives clamp to 0.
            ThrowingFactor = Mathf.Clamp(throwingLevel / 100f, 0f, 1f);
        }
    }
}

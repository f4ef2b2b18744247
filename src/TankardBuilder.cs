using System.Linq;
using static ItemDrop;
using static ItemDrop.ItemData;
using UnityEngine;
using static Skills;
using HarmonyLib;


namespace soldavex.ValheimMods
{
    static class TankardBuilder
    {

        /// <summary>
        /// Changes the tankard's shared data in place, so every tankard sharing m_shared gets no
        /// skill and 9 blunt before its attacks are built.
        /// </summary>
        public static SecondaryAttacks GetSecondaryAttacks(ItemData item)
        {
            var ret = new SecondaryAttacks();

            AttackPrototype maceType = Prototypes.GetAttackPrototype("MaceBronze");
            AttackPrototype spearType = Prototypes.GetAttackPrototype("SpearBronze");

            Logging Log = Logging.GetLogger();

            // Set the skill 
            item.m_shared.m_skillType = Skills.SkillType.None;
            // 9 blunt is the same as the vanilla sword primary
            item.m_shared.m_damages.m_blunt = 9f;

            // Clone the mace primary attack and adjust it to fit the Tankard. 
            // Ends up with the same supergimped attack, which is fine.
            Log.Debug("Creating Tankard secondary melee attack");
            ret.melee = maceType.primaryAttack.Clone();
            // Stats come from the mace primary, then animation, event, type and angle are replaced
            // with the spear primary's. Only the look changes, not the scaling.
            Prototypes.ConfigAttackForWeapon(ret.melee, item, maceType.primaryAttack, 1f, 1f, 1f, 1f, 1f);
            ret.melee.m_attackAnimation = spearType.primaryAttack.m_attackAnimation;
            Traverse.Create(ret.melee).Field("m_animEvent").SetValue(spearType.primaryAnimationEvent);
            ret.melee.m_attackType = spearType.primaryAttack.m_attackType;
            ret.melee.m_attackAngle = spearType.primaryAttack.m_attackAngle;

            // Pass to our helper function and borrow the attack from spears
            Log.Debug("Creating Tankard secondary projectile attack");
            ret.projectile = spearType.secondaryAttack.Clone();
            ret.projectile.m_attackAnimation = spearType.secondaryAttack.m_attackAnimation;
            Traverse.Create(ret.projectile).Field("m_animEvent").SetValue(spearType.secondaryAnimationEvent);
            // The tankard's primary attack is the reference here, because the secondary being
            // replaced is not the basis used.
            Prototypes.ConfigAttackForWeapon(ret.projectile, item, item.m_shared.m_attack, 1f, 1f, 1f, 1f, 1f);
            // Cleared after configuring, so no projectile prefab from the spear clone remains.
            ret.projectile.m_attackProjectile = null;

            return ret;
        }

    }

}

/*
 * Builds an axe's secondary attacks: the melee one is a clone of the item's own secondary attack,
 * and the projectile one is cloned from the SpearBronze prototype's secondary attack. It is
 * configured against the item's secondary attack with all five factors at 1 and left with no
 * projectile prefab. It keeps the cloned attack type, consume flag and accuracy.
 */
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace soldavex.ValheimMods
{
    class AxeBuilder
    {
        public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item) {
            var attacks = new SecondaryAttacks();
            var prototype = Prototypes.GetAttackPrototype("SpearBronze");
            var log = Logging.GetLogger();
            log.Debug("Using axe secondary melee attack");
            attacks.melee = item.m_shared.m_secondaryAttack.Clone();
            log.Debug("Creating axe secondary projectile attack");
            attacks.projectile = prototype.secondaryAttack.Clone();
            Prototypes.ConfigAttackForWeapon(attacks.projectile, item, item.m_shared.m_secondaryAttack, 1f, 1f, 1f, 1f, 1f);
            attacks.projectile.m_attackProjectile = null;
            return attacks;
        }
    }
}

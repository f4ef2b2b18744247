/*
 * Builds an atgeir's secondary attacks: the melee one is a clone of the item's own secondary
 * attack, while the projectile one is cloned from the AtgeirBronze prototype's secondary attack.
 * That clone is switched to a projectile type that consumes the item with accuracy 1, tuned
 * through ConfigAttackForWeapon against the item's secondary attack, and left with no projectile
 * prefab.
 */
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace soldavex.ValheimMods
{
    class AtgeirBuilder
    {
        public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item) {
            var attacks = new SecondaryAttacks();
            var prototype = Prototypes.GetAttackPrototype("AtgeirBronze");
            var log = Logging.GetLogger();
            log.Debug("Using atgeir secondary melee attack");
            attacks.melee = item.m_shared.m_secondaryAttack.Clone();
            log.Debug("Creating atgeir secondary projectile attack");
            attacks.projectile = prototype.secondaryAttack.Clone();
            attacks.projectile.m_attackType = Attack.AttackType.Projectile;
            attacks.projectile.m_consumeItem = true;
            attacks.projectile.m_projectileAccuracy = 1f;
            Prototypes.ConfigAttackForWeapon(attacks.projectile, item, item.m_shared.m_secondaryAttack, 2f, 1f, 2f, 1.5f, 1f);
            attacks.projectile.m_attackProjectile = null;
            return attacks;
        }
    }
}

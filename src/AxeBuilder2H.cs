/*
 * Builds a two-handed axe's secondary attacks: the melee one clones the item's own secondary
 * attack, and the projectile one starts from the Battleaxe prototype's secondary attack but
 * borrows the PickaxeBronze prototype's primary animation. It is then made a projectile attack
 * that consumes the item, with accuracy 1, tuned against the item's primary attack rather than its
 * secondary, and left with no projectile prefab.
 */
using BepInEx;
using HarmonyLib;
using System.IO;
using UnityEngine;
using UnityEngine.Serialization;

namespace soldavex.ValheimMods
{
    class AxeBuilder2H
    {
        public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item) {
            var attacks = new SecondaryAttacks();
            var battleAxePrototype = Prototypes.GetAttackPrototype("Battleaxe");
            var pickAxePrototype = Prototypes.GetAttackPrototype("PickaxeBronze");
            var log = Logging.GetLogger();
            log.Debug("Using 2H axe secondary melee attack");
            attacks.melee = item.m_shared.m_secondaryAttack.Clone();
            log.Debug("Creating 2H axe secondary projectile attack");
            attacks.projectile = battleAxePrototype.secondaryAttack.Clone();
            attacks.projectile.m_attackAnimation = pickAxePrototype.primaryAttack.m_attackAnimation;
            // m_animEvent is written through Traverse reflection so that the animation event
            // matches the borrowed pickaxe animation.
            Traverse.Create(attacks.projectile).Field("m_animEvent").SetValue(pickAxePrototype.primaryAnimationEvent);
            attacks.projectile.m_attackType = Attack.AttackType.Projectile;
            attacks.projectile.m_consumeItem = true;
            attacks.projectile.m_projectileAccuracy = 1f;
            Prototypes.ConfigAttackForWeapon(attacks.projectile, item, item.m_shared.m_attack, 1.5f, 1f, 2f, 1.5f, 2f);
            attacks.projectile.m_attackProjectile = null;
            return attacks;
        }
    }
}

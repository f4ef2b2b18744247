/*
 * Builds a two-handed club's secondary attacks from the bronze atgeir's secondary attack, taking
 * stats from the item's primary attack with damage, force and stagger doubled.
 */
using HarmonyLib;

namespace soldavex.ValheimMods
{
    class SledgeBuilder
    {
        public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item)
        {

            var attacks = new SecondaryAttacks();
            var bronzeAtgeir = Prototypes.GetAttackPrototype("AtgeirBronze");
            var BronzePick = Prototypes.GetAttackPrototype("PickaxeBronze");
            var log = Logging.GetLogger();
            log.Debug("Creating sledge secondary melee attack");
            attacks.melee = bronzeAtgeir.secondaryAttack.Clone();
            // For example, a primary damage multiplier of 1.0 becomes 2.0, while stamina and noise
            // stay at the primary's values.
            Prototypes.ConfigAttackForWeapon(attacks.melee, item, item.m_shared.m_attack, 1f, 1f, 2f, 2f, 2f);
            log.Debug("Creating sledge secondary projectile attack");
            attacks.projectile = bronzeAtgeir.secondaryAttack.Clone();
            // The projectile variant uses the bronze pickaxe's primary swing animation and event,
            // consumes the item when used and has full accuracy.
            attacks.projectile.m_attackAnimation = BronzePick.primaryAttack.m_attackAnimation;
            Traverse.Create(attacks.projectile).Field("m_animEvent").SetValue(BronzePick.primaryAnimationEvent);
            attacks.projectile.m_attackType = Attack.AttackType.Projectile;
            attacks.projectile.m_consumeItem = true;
            attacks.projectile.m_projectileAccuracy = 1f;
            Prototypes.ConfigAttackForWeapon(attacks.projectile, item, item.m_shared.m_attack, 1f, 1f, 2f, 2f, 2f);
            attacks.projectile.m_attackProjectile = null;

            return attacks;
        }

    }
}

/*
 * Builds a spear's attack set: its own throw as the projectile, plus a melee attack that uses the
 * item's primary attack with the bronze sword's secondary animation.
 */
using HarmonyLib;

namespace soldavex.ValheimMods
{
    class SpearBuilder
    {
        public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item)
        {
            var attacks = new SecondaryAttacks();
            var bronzeSword = Prototypes.GetAttackPrototype("SwordBronze");
            var log = Logging.GetLogger();
            log.Debug("Using spear secondary projectile attack");
            attacks.projectile = item.m_shared.m_secondaryAttack.Clone();
            // Kept so TryGetNativeProjectile can return the spear's own projectile prefab.
            attacks.nativeProjectile = item.m_shared.m_secondaryAttack.m_attackProjectile;
            log.Debug("Creating spear secondary melee attack");
            attacks.melee = item.m_shared.m_attack.Clone();
            attacks.melee.m_attackAnimation = bronzeSword.secondaryAttack.m_attackAnimation;
            Traverse.Create(attacks.melee).Field("m_animEvent").SetValue(bronzeSword.secondaryAnimationEvent);
            // Stamina, noise and damage are scaled by 1.5, force and stagger by 1.75; for example,
            // stamina 10 becomes 15.
            Prototypes.ConfigAttackForWeapon(attacks.melee, item, item.m_shared.m_attack, 1.5f, 1.5f, 1.5f, 1.75f, 1.75f);

            return attacks;
        }

    }
}

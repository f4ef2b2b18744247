/*
 * Builds a shield's thrown secondary attack from bronze spear and mace prototypes, and can switch
 * a shield attack's throw animation between the two. The resulting set holds only a projectile
 * attack.
 */
using HarmonyLib;

namespace soldavex.ValheimMods
{
    class ShieldBuilder
    {
        public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item)
        {


            var attacks = new SecondaryAttacks();
            var SpearBronze = Prototypes.GetAttackPrototype("SpearBronze");
            var BronzeMace = Prototypes.GetAttackPrototype("MaceBronze");
            var log = Logging.GetLogger();
            log.Debug("Creating shield secondary projectile attack");

            // Overwrites the shield's shared blunt damage with its base block power, so a thrown
            // shield hits with its block value; the change stays on the item.
            item.m_shared.m_damages.m_blunt = item.GetBaseBlockPower();

            attacks.projectile = SpearBronze.secondaryAttack.Clone();
            // The spear throw is the template; stamina, noise, damage, force and stagger come
            // unchanged from the mace's secondary attack.
            Prototypes.ConfigAttackForWeapon(attacks.projectile, item, BronzeMace.secondaryAttack, 1f, 1f, 1f, 1f, 1f);
            attacks.projectile.m_attackProjectile = null;


            return attacks;
        }

        /// <summary>
        /// This would need to be called at start
        /// </summary>
        public static void SetShieldThrowType(Attack attack, bool isUnderhand)
        {
            var SpearBronze = Prototypes.GetAttackPrototype("SpearBronze");
            var BronzeMace = Prototypes.GetAttackPrototype("MaceBronze");

            // Underhand uses the mace's throw animation and event, otherwise the spear's; the
            // event field is private, hence Traverse.
            if (isUnderhand)
            {
                attack.m_attackAnimation = BronzeMace.secondaryAttack.m_attackAnimation;
                Traverse.Create(attack).Field("m_animEvent").SetValue(BronzeMace.secondaryAnimationEvent);
            }
            else
            {
                attack.m_attackAnimation = SpearBronze.secondaryAttack.m_attackAnimation;
                Traverse.Create(attack).Field("m_animEvent").SetValue(SpearBronze.secondaryAnimationEvent);
            }
        }

    }
}

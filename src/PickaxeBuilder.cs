/*
 * Builds a pickaxe item's two secondary attacks from attack prototypes looked up by name. The
 * melee attack is a clone of one prototype's secondary attack. The projectile attack starts from
 * the same clone, then takes the other prototype's primary animation and animation event. Both
 * attacks are configured against the item's primary attack with every scale factor at 1.0.
 */
using System.Linq.Expressions;
using System.Reflection.Emit;
using soldavex.ValheimMods;



namespace soldavex.ValheimMods {
    class PickaxeBuilder {

        public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item) {
            SecondaryAttacks attacks = new SecondaryAttacks();
            AttackPrototype meleePattern = Prototypes.GetAttackPrototype("AtgeirBronze");
            AttackPrototype projectilePattern = Prototypes.GetAttackPrototype("PickaxeBronze");

            var logger = Logging.GetLogger();
            logger.Debug("Creating pickaxe secondary melee attack");
            attacks.melee = meleePattern.secondaryAttack.Clone();
            Prototypes.ConfigAttackForWeapon(attacks.melee, item, item.m_shared.m_attack, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f);

            logger.Debug("Creating pickaxe secondary projectile attack");
            attacks.projectile = meleePattern.secondaryAttack.Clone();
            attacks.projectile.m_attackAnimation = projectilePattern.primaryAttack.m_attackAnimation;
            // The animation event is written through Harmony's Traverse reflection helper,
            // matching the animation copied on the previous line.
            HarmonyLib.Traverse.Create(attacks.projectile).Field("m_animEvent").SetValue(projectilePattern.primaryAnimationEvent);
            attacks.projectile.m_attackType = Attack.AttackType.Projectile;
            // Each projectile use consumes the item and is fired at full accuracy.
            attacks.projectile.m_consumeItem = true;
            attacks.projectile.m_projectileAccuracy = 1.0f;
            // Whatever projectile the attack holds after this call is cleared just below.
            Prototypes.ConfigAttackForWeapon(attacks.projectile, item, item.m_shared.m_attack, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f);
            // Disable the weapon's projectile

            attacks.projectile.m_attackProjectile = null;
            
            return attacks;
        }

    }
}

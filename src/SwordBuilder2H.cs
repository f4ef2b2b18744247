using static ItemDrop;
using static ItemDrop.ItemData;
using UnityEngine;
using static Skills;
using HarmonyLib;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// Build the secondary attacks for the two-handed Sword.
    /// 
    /// https://valheim-modding.github.io/Jotunn/data/objects/item-recipes.html
    ///     Secondary attack mixing swords and spears
    /// https://valheim-modding.github.io/Jotunn/tutorials/making-custom-item.html
    ///     How to make a custom item
    /// https://valheim-modding.github.io/Jotunn/data/objects/item-recipes.html
    ///     Creating recipe
    /// https://github.com/search?q=m_attackProjectile&ref=opensearch&type=code
    ///     Search for m_attackProjectiles
    /// </summary>
    class SwordBuilder2H
    {

        /// <summary>
        /// Builds a melee and a thrown secondary for a two-handed sword. The thrust look comes from
        /// the pickaxe while the 2H sword skill is kept.
        /// </summary>
        public static SecondaryAttacks GetSecondaryAttacks(ItemData item)
        {
            var ret = new SecondaryAttacks();

            AttackPrototype swordType = Prototypes.GetAttackPrototype("THSwordKrom");
            AttackPrototype pickaxeType = Prototypes.GetAttackPrototype("PickaxeBronze");

            // Clone the sword secondary attack and adjust it to fit the material we're cloning
            Logging Log = Logging.GetLogger();
            Log.Debug("Using 2H sword secondary melee attack");
            ret.melee = item.m_shared.m_secondaryAttack.Clone();

            // Pass to our helper function ... pickaxes and 2-handed swords have the same skill type, so
            // we're using the 2h swords as the input and the pickaxe animations to give the "look" of the
            // 2h sword thrust while using the 2h sword primary skill
            Log.Debug("Creating 2H sword secondary projectile attack");
            ret.projectile = swordType.secondaryAttack.Clone();
            // The animation name and its event are swapped together. Changing only one would pair
            // the pickaxe motion with the sword's timing.
            ret.projectile.m_attackAnimation = pickaxeType.primaryAttack.m_attackAnimation;
            // m_animEvent is set through Traverse because it is not reachable as a plain field
            // here.
            Traverse.Create(ret.projectile).Field("m_animEvent").SetValue(pickaxeType.primaryAnimationEvent);
            // Forced to Projectile with the item consumed, since the 2H sword secondary being
            // cloned is not a throw.
            ret.projectile.m_attackType = Attack.AttackType.Projectile;
            ret.projectile.m_consumeItem = true;
            ret.projectile.m_projectileAccuracy = 1f;
            Prototypes.ConfigAttackForWeapon(ret.projectile, item, item.m_shared.m_secondaryAttack, 1f, 1f, 1f, 1f, 1f);
            // Cleared last, after ConfigAttackForWeapon, so no projectile prefab from the clone
            // remains.
            ret.projectile.m_attackProjectile = null;

            return ret;
        }


    }
}

using static ItemDrop;
using static ItemDrop.ItemData;
using UnityEngine;
using static Skills;
using HarmonyLib;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// Build the secondary attacks for the Sword.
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
    static class SwordBuilder
    {

        /// <summary>
        /// Builds a melee and a thrown secondary for a one-handed sword. Both are clones, so edits
        /// here leave the item's own attacks and the spear prototype untouched.
        /// </summary>
        public static SecondaryAttacks GetSecondaryAttacks(ItemData item)
        {
            var ret = new SecondaryAttacks();

            AttackPrototype spearType = Prototypes.GetAttackPrototype("SpearBronze");

            // Clone the sword secondary attack and adjust it to fit the material we're cloning
            Logging Log = Logging.GetLogger();
            Log.Debug("Using sword secondary melee attack");
            ret.melee = item.m_shared.m_secondaryAttack.Clone();

            // Pass to our helper function ... spears and swords have the same skill type, so
            // we're using the spears as the input
            Log.Debug("Creating sword secondary projectile attack");
            // The thrown attack starts from the spear secondary because spears and swords share a
            // skill type, then is tuned to this sword's own secondary.
            ret.projectile = spearType.secondaryAttack.Clone();
            Prototypes.ConfigAttackForWeapon(ret.projectile, item, item.m_shared.m_secondaryAttack, 1f, 1f, 1f, 1f, 1f);
            // Cleared after configuring, so no projectile prefab is carried over from the spear
            // clone.
            ret.projectile.m_attackProjectile = null;

            return ret;
        }


    }
}

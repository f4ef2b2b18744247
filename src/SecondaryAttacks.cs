using UnityEngine;
using static ItemDrop;
using static ItemDrop.ItemData;
using static Skills;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// To collect secondary attacks we're configuring in case we need to switch them later.
    /// This prevent reimplementing the same calc for quality.
    /// </summary>
    public class SecondaryAttacks
    {
        // To track which weapon this was built for
        public ItemData weapon = null;
        // Either the SwordBuilder or TankardBuilder configured attack
        public Attack melee = null;
        // Either the SwordBuilder or TankardBuilder configured projectile attack
        public Attack projectile = null;
        // In case we decide to switch back to the original
        public Attack original = null;
        // Original stake prefab
        public GameObject nativeProjectile = null;
        //  Need this to adjust number of times to remove
        public float baseDurabilityDrain = 0f;
    }
}

/*
 * Builds secondary attacks for knife items. The melee attack is a plain clone of the knife's own
 * secondary attack. The projectile attack is cloned from the bronze spear prototype's secondary
 * attack, configured against the knife's secondary attack with every factor set to 1f, and has its
 * projectile prefab cleared.
 */
using UnityEngine;
using static soldavex.ValheimMods.Prototypes;

namespace soldavex.ValheimMods
{
  class KnifeBuilder
  {
    public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item)
    {
      SecondaryAttacks attacks = new SecondaryAttacks();
      AttackPrototype spear = GetAttackPrototype("SpearBronze");
      Logging log = Logging.GetLogger();

      log.Debug("Using knife secondary melee attack");
      // Unlike the club builder, this does not check for a secondary animation and always clones
      // the item's existing secondary attack.
      attacks.melee = item.m_shared.m_secondaryAttack.Clone();
      log.Debug("Creating knife secondary projectile attack");
      attacks.projectile = spear.secondaryAttack.Clone();
      ConfigAttackForWeapon(attacks.projectile, item, item.m_shared.m_secondaryAttack, 1f, 1f, 1f, 1f, 1f);
      attacks.projectile.m_attackProjectile = null;
 
      return attacks;
    }
  }
}

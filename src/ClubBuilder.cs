/*
 * Builds the melee and projectile secondary attacks for a club-type item. If the item already has
 * a secondary animation, the melee attack is a clone of that secondary attack. Otherwise the melee
 * attack is cloned from the item's primary attack and given the bronze mace prototype's secondary
 * animation, event, type and angle. The projectile attack is always cloned from the bronze spear
 * prototype's secondary attack and configured against the item's own secondary attack.
 */
using UnityEngine;
using static soldavex.ValheimMods.Prototypes;
using HarmonyLib;

namespace soldavex.ValheimMods
{
  class ClubBuilder
  {
    public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item)
    {
      SecondaryAttacks attacks = new SecondaryAttacks();
      AttackPrototype spear = GetAttackPrototype("SpearBronze");
      AttackPrototype club = GetAttackPrototype("MaceBronze");
      Logging log = Logging.GetLogger();
      // A non-empty secondary animation name counts as the item having a usable secondary melee
      // attack.
      if (!string.IsNullOrEmpty(item.m_shared.m_secondaryAttack.m_attackAnimation))
      {
        log.Debug("Using club secondary melee attack");
        attacks.melee = item.m_shared.m_secondaryAttack.Clone();
      }
      else
      {
        log.Debug("Creating club secondary melee attack");
        attacks.melee = item.m_shared.m_attack.Clone();
        // The primary attack is the template, configured with every factor set to 2f. The
        // projectile below uses 1f for every factor.
        ConfigAttackForWeapon(attacks.melee, item, item.m_shared.m_attack, 2f, 2f, 2f, 2f, 2f);
        attacks.melee.m_attackAnimation = club.secondaryAttack.m_attackAnimation;
        // m_animEvent is set through Harmony's Traverse reflection, not by direct field access.
        Traverse.Create(attacks.melee).Field("m_animEvent").SetValue(club.secondaryAnimationEvent);
        attacks.melee.m_attackType = club.secondaryAttack.m_attackType;
        attacks.melee.m_attackAngle = club.secondaryAttack.m_attackAngle;
      }

      log.Debug("Creating club secondary projectile attack");
      attacks.projectile = spear.secondaryAttack.Clone();
      ConfigAttackForWeapon(attacks.projectile, item, item.m_shared.m_secondaryAttack, 1f, 1f, 1f, 1f, 1f);
      // The spear's projectile prefab is cleared from the clone, so the throw carries none of the
      // spear's projectile.
      attacks.projectile.m_attackProjectile = null;

      return attacks;
    }
  }
}

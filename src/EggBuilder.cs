/*
 * Builds a throw-only secondary attack for egg items. There is no melee attack, and the projectile
 * is a clone of the bronze spear prototype's secondary attack with stamina cost 2, the spear's
 * animation and event, and no projectile prefab.
 */
using UnityEngine;
using static soldavex.ValheimMods.Prototypes;
using HarmonyLib;

namespace soldavex.ValheimMods
{
  class EggBuilder
  {
    public static SecondaryAttacks GetSecondaryAttacks(ItemDrop.ItemData item)
    {
      SecondaryAttacks attacks = new SecondaryAttacks();
      AttackPrototype spear = GetAttackPrototype("SpearBronze");
      Logging log = Logging.GetLogger();

      // A null melee entry means eggs get no secondary melee attack.
      attacks.melee = null;

      log.Debug("Creating egg secondary projectile attack");
      attacks.projectile = spear.secondaryAttack.Clone();
      attacks.projectile.m_attackStamina = 2f;
      attacks.projectile.m_attackAnimation = spear.secondaryAttack.m_attackAnimation;
      // The animation event is copied from the spear prototype through Traverse reflection, as in
      // the other builders.
      Traverse.Create(attacks.projectile).Field("m_animEvent").SetValue(spear.secondaryAnimationEvent);
      attacks.projectile.m_attackProjectile = null;

      return attacks;
    }
  }
}

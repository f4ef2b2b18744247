/*
 * Exposes four game methods as callable copies through Harmony reverse patches: attack burst
 * firing, humanoid attack start, attack start and player resource use. When Harmony applies them,
 * each stub body is replaced by the game method's original code, so RunUnpatched runs it without
 * prefixes or postfixes patched onto it. The instance is passed as the first argument. A stub's
 * exception is thrown only if it is called before patching.
 */
using HarmonyLib;
using System;
using UnityEngine;

namespace soldavex.ValheimMods
{
    public class ReversePatches : MonoBehaviour
    {
        [HarmonyPatch]
        public static class FireProjectile_Burst
        {

            [HarmonyReversePatch]
            [HarmonyPatch(typeof(Attack), "FireProjectileBurst")]
            public static void RunUnpatched(Attack instance)
            {
                throw new NotImplementedException("It's a stub");
            }
        }

        [HarmonyPatch]
        public static class HumanoidStartAttack
        {

            [HarmonyReversePatch]
            [HarmonyPatch(typeof(Humanoid), "StartAttack")]
            public static bool RunUnpatched(Humanoid instance, Character target, bool secondaryAttack) {
                throw new NotImplementedException("It's a stub");
            }
        }

        [HarmonyPatch]
        public static class AttackStart
        {

            /// <summary>
            /// The parameters must match Attack.Start in order and type, or the reverse patch
            /// cannot be applied.
            /// </summary>
            [HarmonyReversePatch]
            [HarmonyPatch(typeof(Attack), "Start")]
            public static bool RunUnpatched(Attack instance, Humanoid character, Rigidbody body, ZSyncAnimation zanim, CharacterAnimEvent animEvent, VisEquipment visEquipment, ItemDrop.ItemData weapon, 
                                            Attack previousAttack, float timeSinceLastAttack, float attackDrawPercentage) {
                throw new NotImplementedException("It's a stub");
            }
        }

        [HarmonyPatch]
        public static class ConsumeResources
        {

            [HarmonyReversePatch]
            [HarmonyPatch(typeof(Player), "ConsumeResources")]
            public static void RunUnpatched(Player instance, Piece.Requirement[] requirements, int qualityLevel, int itemQuality) {
                throw new NotImplementedException("It's a stub");
            }
        }
    }
}

/*
 * Holds one reference item with its primary and secondary attacks and animation events, which the
 * weapon builders read as templates; every field starts null.
 */
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace soldavex.ValheimMods
{
    public class AttackPrototype {
        public ItemDrop.ItemData item = null;
        public Attack secondaryAttack = null;
        public Attack primaryAttack = null;
        public CharacterAnimEvent secondaryAnimationEvent = null;
        public CharacterAnimEvent primaryAnimationEvent = null;
    }
}

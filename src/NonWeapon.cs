/*
 * Defines the fixed set of four ordinary items (stone, wisp, eitr and chicken egg) that can be
 * wielded and thrown, with the data Prototypes.Weaponize needs to turn each into a one-handed
 * weapon. GetNonWeapons builds a fresh dictionary on every call, keyed by the stable hash of each
 * prefab name. Each NonWeapon is a read-only record of prefab and item names, a model child name,
 * item and skill type, hand offsets, scale, an on/off config entry and the hit effects to play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace soldavex.ValheimMods
{
    public class NonWeapon
    {
        public static Dictionary<int, NonWeapon> GetNonWeapons()
        {
            var weapons = new Dictionary<int, NonWeapon>();


            // GetStableHashCode gives the same key on every run and machine, unlike
            // string.GetHashCode. A repeated prefab name would make Add throw.
            weapons.Add(
              "Stone".GetStableHashCode(),
              new NonWeapon(
                 "Stone",
                 "$item_stone",
                 "model",
                 ItemDrop.ItemData.ItemType.OneHandedWeapon,
                 Skills.SkillType.Clubs,
                 new Vector3(-0.01f, -0.05f, 0.02f),
                 new Vector3(-0.02f, 0.0f, 0.03f),
                 new Vector3(0.25f, 0.25f, 0.25f),
                 Cfg.weaponStones,
                 new EffectGroup(
                      1.0f,
                      new HashSet<string> {
                   "sfx_club_hit"
                      })
                      )
                    );

            // Prototypes.GetSecondaryAttack accepts ElementalMagic only for the drop prefab names
            // Wisp and Eitr, sending them to MagicBuilder; any other magic item is unsupported
            // there.
            weapons.Add(
              "Wisp".GetStableHashCode(),
              new NonWeapon(
                 "Wisp",
                 "$item_wisp",
                 "demister_ball",
                 ItemDrop.ItemData.ItemType.OneHandedWeapon,
                 Skills.SkillType.ElementalMagic,
                 new Vector3(0.02f, -0.02f, 0.08f),
                 new Vector3(0.02f, 0.03f, 0.1f),
                 new Vector3(0.75f, 0.75f, 0.75f),
                 Cfg.weaponWisps,
                  new EffectGroup(
                      1.0f,
                      new HashSet<string> {
                   "sfx_hatchling_coldball_explode",
                   "vfx_frostarrow_hit",
                   "vfx_HitSparks"
                      })
                      )
                    );
            weapons.Add(
              "Eitr".GetStableHashCode(),
              new NonWeapon(
                 "Eitr",
                 "$item_eitr",
                 null,
                 ItemDrop.ItemData.ItemType.OneHandedWeapon,
                 Skills.SkillType.ElementalMagic,
                 new Vector3(0.02f, -0.02f, 0.02f),
                 new Vector3(0.02f, 0.03f, 0.03f),
                 new Vector3(0.5f, 0.5f, 0.5f),
                 Cfg.weaponEitr,
                  new EffectGroup(
                      1.0f,
                      new HashSet<string> {
                   "sfx_ProjectileHit",
                   "vfx_blob_hit",
                   "fx_radiation_hit"
                      })
                      )
                    );
            // Skill None sends the egg to EggBuilder in GetSecondaryAttack, which matches the drop
            // prefab name ChickenEgg exactly.
            weapons.Add(
              "ChickenEgg".GetStableHashCode(),
              new NonWeapon(
                 "ChickenEgg",
                 "$item_chicken_egg",
                 null,
                 ItemDrop.ItemData.ItemType.OneHandedWeapon,
                 Skills.SkillType.None,
                 new Vector3(0f, -0.04f, 0.05f),
                 new Vector3(-0.1f, 0.03f, 0.06f),
                 new Vector3(0.5f, 0.5f, 0.5f),
                 Cfg.weaponEggs,
                  new EffectGroup(
                      0.01f,
                      new HashSet<string> {
                   "fx_egg_splash"
                      })
                      )
                    );

            return weapons;
        }

        /// <summary>
        /// Takes the right-hand offset before the left-hand one, the reverse of the property order
        /// below, so swapping them at a call site would put each offset on the wrong hand.
        /// </summary>
        public NonWeapon(
            string prefabName,
            string itemName,
            string transformName,
            ItemDrop.ItemData.ItemType itemType,
            Skills.SkillType skillType,
            Vector3 rightHandOffset,
            Vector3 leftHandOffset,
            Vector3 localScale,
            DelegatedConfigEntry<bool> configEntry,
            EffectGroup effectGroup
            )
        {
            this.prefabName = prefabName;
            this.itemName = itemName;
            this.transformName = transformName;
            this.rightHandOffset = rightHandOffset;
            this.leftHandOffset = leftHandOffset;
            this.localScale = localScale;
            this.itemType = itemType;
            this.skillType = skillType;
            this.configEntry = configEntry;
            this.effectGroup = effectGroup;

        }

        public string prefabName { get; }
        public Vector3 leftHandOffset { get; }
        public Vector3 rightHandOffset { get; }
        public Vector3 localScale { get; }
        public string itemName { get; }
        public string transformName { get; }
        public ItemDrop.ItemData.ItemType itemType { get; }
        public Skills.SkillType skillType { get; }
        public EffectGroup effectGroup { get; }
        public DelegatedConfigEntry<bool> configEntry { get; }

    }
}

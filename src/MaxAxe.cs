/*
 * Turns the secondary attack of Valheim weapons, shields, torches and some items that are not
 * weapons into a throw, and can let weapons stack in the inventory. Awake applies every nested
 * Harmony patch class and fills the static tables that the patches later read, such as the skill
 * toggles, the item groups, the excluded prefabs and the items that are not weapons. A throw
 * passes through several patches in order. StartAttack puts in a throwing attack,
 * ProjectileAttackTriggered and FireProjectileBurst supply and tune the projectile, and
 * Projectile.Setup and FixedUpdate shape its flight. ItemDrop.DropItem and Pickup then handle the
 * thrown object, and Attack.Stop clears the per-throw state. The patches pass data to each other
 * through static fields, so each field is set by one patch and read or reset by a later one. The
 * inventory, durability and ObjectDB patches keep stack sizes in line with the StackableWeapons
 * setting, using the stackables table built by UpdateObjectDb.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static ItemDrop.ItemData;
using static ItemDrop;
using static Projectile;
using static SEMan;
using static Skills;
using static Humanoid;
using static Attack;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// The plugin GUID also serves as the Harmony id in Awake, so OnDestroy removes only the
    /// patches made under this id. The two process attributes let the plugin load in both the game
    /// client and the dedicated server.
    /// </summary>
    [BepInPlugin("soldavex.valheim_mod.maxaxe", "MaxAxe", "0.4.0")]
    [BepInProcess("valheim.exe")]
    [BepInProcess("valheim_server.exe")]
    public class MaxAxe : BaseUnityPlugin
    {
        #region Constants
        /// <summary>
        /// Set in Awake. Nested patch classes are static and cannot start coroutines themselves, so
        /// they start them through this instance.
        /// </summary>
        internal static MaxAxe _modinstance;
        /// <summary>
        /// Created in ConfigureMod; LogChange updates its level whenever the debug level setting
        /// changes.
        /// </summary>
        public static Logging Log;
        /// <summary>
        /// Logged by StackableChange when StackableWeapons is switched off while a stack of more
        /// than one still exists, just before the setting is forced back on.
        /// </summary>
        internal const string stackWarning = "Unstack weapons before disabling. Resetting StackableWeapons to true.";
        /// <summary>
        /// Created from the plugin GUID in Awake. It is also handed to HarmonyHelper.UnpatchMods
        /// when the start screen wakes.
        /// </summary>
        private static Harmony harmony;
        /// <summary>
        /// Degrees per second for a thrown shield's visual spin. Projectile_UpdateRotation
        /// multiplies it by the frame time, so a 0.02 s step turns the attach child by -14.4
        /// degrees; the sign sets the direction of the spin.
        /// </summary>
        private const float SHIELD_REV_DEG = -720f;

        private static Dictionary<string, string> unpatchMods = new Dictionary<string, string>();
        /// <summary>
        /// lMod is the lowercase form of this name, and abbrMod is the prefix that the console
        /// command patch looks for.
        /// </summary>
        internal static string Mod = "MaxAxe";
        internal static string lMod = Mod.ToLower();
        internal static string abbrMod = lMod;
        /// <summary>
        /// Created lazily by CreateThrowingStatusEffect the first time the HUD status prefix needs
        /// it, then reused. Its icon and flash flag are rewritten on every HUD update.
        /// </summary>
        internal static SE_Stats throwingSE = null;
        /// <summary>
        /// Icon of the vanilla Unarmed skill, shown on the throwing status when the current weapon
        /// uses the Unarmed skill.
        /// </summary>
        internal static Sprite unarmedIcon = null;
        /// <summary>
        /// Stable hash of the mod name. It is used as the ZDO key that marks thrown projectiles,
        /// and its string form is the custom data key that carries a saved stack count through
        /// loading.
        /// </summary>
        private static int Z_MAXAXE = Mod.GetStableHashCode();
        /// <summary>
        /// Shared random source for the torch extinguish delay and the accuracy jitter of
        /// skill-based throws.
        /// </summary>
        private static System.Random rand = new System.Random();
        /// <summary>
        /// Set by ForceThrow so that IsThrow answers true for one attack even in melee mode. The
        /// Attack.Stop postfix clears it.
        /// </summary>
        private static bool forceThrowingAttack = false;
        /// <summary>
        /// Style variant of the shield being thrown. The next player AttachItem postfix applies it
        /// to the hand model and then resets it; zero means nothing is pending.
        /// </summary>
        private static int shieldVariant = 0;
        /// <summary>
        /// Right-hand item held before a shield throw. RestoreInterrupted re-equips it after the
        /// throw unless it uses the Unarmed skill, and then clears it.
        /// </summary>
        private static ItemData shieldReplacedWeapon = null;
        /// <summary>
        /// Set by the Projectile.OnHit prefix when an active item that is not a weapon has an
        /// effect scale other than 1. The next EffectList.Create prefix that finds a matching
        /// effect consumes it.
        /// </summary>
        private static NonWeapon scaleEffect = null;
        /// <summary>
        /// Raised just before a broken stack member is dropped, so the ItemDrop.DropItem postfix
        /// adds a finder to that drop and skips the thrown-item handling.
        /// </summary>
        private static bool wasDropped = false;
        /// <summary>
        /// The attack's projectile velocity before the throw tuning overwrites it.
        /// Player_FixedUpdate uses it as the returning weapon's speed in units per second.
        /// </summary>
        private static float returnSpeed = 20f;
        /// <summary>
        /// Animator controller captured when the player spawns. It is put back when the dual-wield
        /// plugin fires sword_secondary while a spear is held.
        /// </summary>
        private static RuntimeAnimatorController originalRAC = null;
        /// <summary>
        /// Dropped object of a returnable weapon in flight back to the player. While it is set, the
        /// StartAttack prefix refuses every new secondary attack.
        /// </summary>
        private static GameObject returningWeapon = null;
        /// <summary>
        /// True from the moment a returnable weapon is launched until it is picked up or its object
        /// disappears.
        /// </summary>
        private static bool inReturnableAttack = false;
        /// <summary>
        /// Skill data for the current throw, read by the GetSkillLevel postfix. It is null outside
        /// a skill-based throw.
        /// </summary>
        private static ThrowingSkillHelper throwingSkill = null;
        /// <summary>
        /// The tankard's own start effect, saved while the empty list below takes its place during
        /// a throw, and restored by RestoreInterrupted.
        /// </summary>
        private static EffectList tankardEffectList = null;
        private static EffectList emptyTankardEffectList = new EffectList();

        /// <summary>
        /// Order matters: Equip looks for a backup in one-handed weapons first, then two-handed
        /// weapons, then bows, and stops at the first type that has an eligible item.
        /// </summary>
        private static List<ItemType> weaponTypes = new List<ItemType>()
        {
            ItemType.OneHandedWeapon, ItemType.TwoHandedWeapon, ItemType.Bow
        };

        /// <summary>
        /// Item types that can be thrown when their skill is enabled. GetSpecificItems uses the
        /// same list to pick ObjectDB items for stack sizing.
        /// </summary>
        private static List<ItemType> itemTypes = new List<ItemType>()
        {
            ItemType.OneHandedWeapon, ItemType.Torch, ItemType.Shield, ItemType.TwoHandedWeapon
        };

        /// <summary>
        /// Drop prefab names that fly back to the player instead of staying on the ground when
        /// mjolnir mode is on.
        /// </summary>
        private static List<string> returnables = new List<string>() { "MaceSilver", "Mjolnir" };

        /// <summary>
        /// Trigger effect prefab names removed from a two-handed club's effects for attacks that do
        /// not use the sledge swing animation.
        /// </summary>
        private static HashSet<string> sledgeAnimationExcludes = new HashSet<string>()
        {
            "vfx_sledge_hit", "vfx_sledge_iron_hit", "fx_sledge_demolisher_hit", "sfx_sledge_hit", "sfx_sledge_iron_hit"
        };

        /// <summary>
        /// Prefabs that can never be thrown. ConfigExcludedPrefabs merges them with the external
        /// and configured lists into prefabExcludes.
        /// </summary>
        private static List<string> internalExcludes = new List<string>()
        {
            "KnifeButcher", "SpearChitin", "FishingRod", "ShieldBlackmetalTower", "ShieldBoneTower", "ShieldIronSquare",
            "ShieldIronTower", "ShieldKnight", "ShieldSerpentscale", "ShieldCarapace", "ShieldCarapaceBuckler"
        };

        /// <summary>
        /// Stays null until ConfigExcludedPrefabs runs from ConfigureMod; the whole set is replaced
        /// whenever the exclude setting changes.
        /// </summary>
        private static HashSet<string> prefabExcludes = null;

        /// <summary>
        /// Maps a drop prefab name to the key of its enable switch in weaponGroups, so the three
        /// tankard prefabs share the single Tankard switch.
        /// </summary>
        private static Dictionary<string, string> nonSkillConfigGroups = new Dictionary<string, string>()
        {
            { "Wisp", "Wisp" },
            { "Eitr", "Eitr" },
            { "ChickenEgg", "ChickenEgg" },
            { "Stone", "Stone" },
            { "Tankard", "Tankard" },
            { "TankardAnniversary", "Tankard" },
            { "TankardOdin", "Tankard" }
        };

        /// <summary>
        /// Keyed by the stable hash of the un-cloned prefab name, which lets lookups from a spawned
        /// projectile's name and from an item's drop prefab find the same entry.
        /// </summary>
        private static Dictionary<int, NonWeapon> throwableNonWeapons = new Dictionary<int, NonWeapon>();
        /// <summary>
        /// Skill to enable toggle. A skill with no entry here, such as Unarmed, can never pass
        /// IsActiveWeapon or the skill step of IsThrowable.
        /// </summary>
        private static Dictionary<SkillType, DelegatedConfigEntry<bool>> weaponSkills = new Dictionary<SkillType, DelegatedConfigEntry<bool>>();
        private static Dictionary<string, DelegatedConfigEntry<bool>> weaponGroups = new Dictionary<string, DelegatedConfigEntry<bool>>();

        /// <summary>
        /// Fraction of velocity lost per second under Better dynamics; it also lowers the launch
        /// angle by five times the factor. For an axe at 0.35, the angle drops 1.75 degrees and
        /// each 0.02 s physics step removes 0.7 percent of the speed.
        /// </summary>
        private static Dictionary<SkillType, float> dragFactors = new Dictionary<SkillType, float>()
        {
            { SkillType.Axes, 0.35f },
            { SkillType.Knives, 0.2f },
            { SkillType.Spears, 0.01f },
            { SkillType.Swords, 0.5f },
            { SkillType.Clubs, 0.75f },
            { SkillType.Blocking, 0.15f },
            { SkillType.Polearms, 0.3f }
        };

        /// <summary>
        /// Display name to stack size, rebuilt by UpdateObjectDb and empty while stacking is off.
        /// Other code treats having a key here as meaning that the item stacks.
        /// </summary>
        private static Dictionary<string, int> stackables = new Dictionary<string, int>();

        /// <summary>
        /// Shared names whose maximum stack size UpdatePlayerStackables leaves alone when it resets
        /// weapons to a stack size of one.
        /// </summary>
        private static HashSet<string> stacksExclude = new HashSet<string>()
        {
            "$item_stone", "$item_wisp", "$item_eitr", "$item_chicken_egg"
        };

        /// <summary>
        /// Prefab name prefix to minimum stack size. Any ObjectDB item in itemTypes whose prefab
        /// name starts with the prefix gets at least this size. Because the match is by prefix,
        /// Mace also matches MaceSilver.
        /// </summary>
        private static Dictionary<string, int> stackSizes = new Dictionary<string, int>()
        {
            { "Spear", 5 },
            { "Axe", 3 },
            { "Knife", 10 },
            { "Club", 3 },
            { "Mace", 3 },
            { "Torch", 5 }
        };

        /// <summary>
        /// Finder effect prefab and the offset from the item at which it spawns. Finders.None has
        /// no entry, so Co_Finder spawns nothing for it.
        /// </summary>
        private static Dictionary<Finders, Finder> weaponFinders = new Dictionary<Finders, Finder>()
        {
            { Finders.Wishbone, new Finder("vfx_WishbonePing", new Vector3(0f, -1.3f, 0f)) },
            { Finders.Autopick, new Finder("vfx_auto_pickup", new Vector3(0f, 0.1f, 0f)) }
        };

        private static bool doOnce = true;
        private static int frameCount = 0;
        #endregion Constants

        #region Getters
        public static MaxAxe GetInstance() { return _modinstance; }
        #endregion Getters

        #region Init
        /// <summary>
        /// Patching comes before configuration. The patched game methods only run later, when the
        /// game calls them.
        /// </summary>
        private void Awake()
        {
            _modinstance = this;
            harmony = new Harmony(Info.Metadata.GUID);
            harmony.PatchAll(Assembly.GetExecutingAssembly());
            ConfigureMod();
            Log.Info("Awake");
        }

        /// <summary>
        /// The order of steps matters. The exclude list reads Cfg.externalExclude, so the BepInEx
        /// bindings must exist first, and the dictionaries use Add, so running this a second time
        /// would throw on duplicate keys.
        /// </summary>
        private void ConfigureMod()
        {
            Log = Logging.GetLogger(Logging.LogLevels.Info, Mod);

            // Registers the config with the server synchronisation helper before the local
            // bindings are made.
            ServerConfiguration.Instance.Setup(Config, this);
            Cfg.BepInExConfig(_modinstance);

            ConfigExcludedPrefabs();
            throwableNonWeapons = NonWeapon.GetNonWeapons();

            // Registers the custom throwing skill, whose level drives the skill-based accuracy,
            // the velocity bonus and the skill blend.
            CustomSkill.ConfigureSkillDef("Throwing", "Skill throwing things.", "MaceSilver");

            weaponSkills.Add(SkillType.Blocking, Cfg.enableShields);
            weaponSkills.Add(SkillType.Axes, Cfg.enableAxes);
            weaponSkills.Add(SkillType.Swords, Cfg.enableSwords);
            weaponSkills.Add(SkillType.Clubs, Cfg.enableClubs);
            weaponSkills.Add(SkillType.Knives, Cfg.enableKnives);
            weaponSkills.Add(SkillType.Spears, Cfg.enableSpears);
            weaponSkills.Add(SkillType.Polearms, Cfg.enablePolearms);

            weaponGroups.Add("Tankard", Cfg.weaponTankards);
            weaponGroups.Add("Stone", Cfg.weaponStones);
            weaponGroups.Add("Eitr", Cfg.weaponEitr);
            weaponGroups.Add("Wisp", Cfg.weaponWisps);
            weaponGroups.Add("ChickenEgg", Cfg.weaponEggs);
        }

        private void OnDestroy() 
        {
            // Removes only the patches made under this plugin's Harmony id; patches from other
            // plugins stay in place.
            harmony.UnpatchAll(harmony.Id);
        }


        #endregion Init

        #region Static API
        /// <summary>
        /// A null item or drop prefab returns false and leaves nonWeapon null; otherwise the lookup
        /// goes by the drop prefab's name.
        /// </summary>
        public static bool TryGetActiveNonWeapon(ItemData item, out NonWeapon nonWeapon)
        {
            string dropName = item?.m_dropPrefab?.name;
            nonWeapon = null;
            return dropName != null && TryGetActiveNonWeapon(dropName, out nonWeapon);
        }

        public static bool TryGetActiveNonWeapon(string prefabName, out NonWeapon nonWeapon)
        {
            // UnClonifiedName strips the clone suffix, so a spawned projectile's object name
            // hashes the same as its prefab. A null name looks up hash 0.
            int prefabHash = prefabName == null ? 0 : Utils.UnClonifiedName(prefabName).GetStableHashCode();
            return TryGetActiveNonWeapon(prefabHash, out nonWeapon);
        }

        public static bool TryGetActiveNonWeapon(int prefabHash, out NonWeapon nonWeapon)
        {
            // True only when the item is registered and its config entry is on. A registered but
            // disabled item still comes back through the out value.
            return throwableNonWeapons.TryGetValue(prefabHash, out nonWeapon) && nonWeapon.configEntry.Value;
        }

        /// <summary>
        /// Returns the group switch whatever its current value, so callers can read the switch as
        /// well as check that the group exists.
        /// </summary>
        private static bool TryGetWeaponGroup(ItemData item, out DelegatedConfigEntry<bool> dce)
        {
            dce = null;
            return item?.m_dropPrefab != null
                && nonSkillConfigGroups.TryGetValue(item.m_dropPrefab.name, out string group) 
                && weaponGroups.TryGetValue(group, out dce);
        }

        /// <summary>
        /// Needs both an allowed item type and an enabled skill toggle. Groups and exclusions are
        /// not considered here.
        /// </summary>
        public static bool IsActiveWeapon(ItemData item)
        {
            return item != null 
                && itemTypes.Contains(item.m_shared.m_itemType) 
                && weaponSkills.TryGetValue(item.m_shared.m_skillType, out DelegatedConfigEntry<bool> c) && c.Value;
        }

        /// <summary>
        /// Checks registration only and ignores the config switch, unlike TryGetActiveNonWeapon.
        /// </summary>
        public static bool IsNonWeapon(ItemData item)
        {
            return item?.m_dropPrefab != null && throwableNonWeapons.ContainsKey(item.m_dropPrefab.name.GetStableHashCode());
        }

        /// <summary>
        /// Throwing unless the melee secondary attack is selected.
        /// Alternatively throwing can be forced by a key
        /// </summary>
        /// <returns>True when to throw</returns>
        public static bool IsThrow()
        {
            // The forced flag lets a throw key throw for one attack even while melee mode is
            // selected.
            return !Cfg.useMelee.Value || forceThrowingAttack;
        }

        public static bool IsActiveWeaponGroup(ItemData item)
        {
            // A null item or drop prefab gives false before the name lookup runs.
            return item?.m_dropPrefab != null && IsActiveWeaponGroup( item?.m_dropPrefab?.name );
        }
        private static bool IsActiveWeaponGroup(string name)
        {
            // Group items are active only when their group's switch is on; names outside
            // nonSkillConfigGroups are never active here.
            return nonSkillConfigGroups.TryGetValue(name, out string group) 
                && weaponGroups.TryGetValue(group, out DelegatedConfigEntry<bool> dce) 
                && dce.Value;
        }

        public static bool IsExcluded(ItemData item)
        {
            // Reads prefabExcludes, so it must not be called before ConfigureMod has filled it.
            return item?.m_dropPrefab != null && prefabExcludes.Contains( item.m_dropPrefab.name );
        }

        /// <summary>
        /// Only a null item returns 1. For an item whose skill has no entry, TryGetValue writes 0
        /// into dF, so the result is 0 and there is no drag. A buckler (Blocking 0.15) gets 0.15 /
        /// 1.5 = 0.1; a two-handed axe gets 0.35 × 1.5 = 0.525.
        /// </summary>
        public static float GetDragFactor(ItemData item)
        {
            float dF = 1f;

            if (item != null && dragFactors.TryGetValue(item.m_shared.m_skillType, out dF))
            {
                // The buckler check goes by the lowercased shared name, and it takes precedence
                // over the two-handed factor.
                if (item.m_shared.m_name.ToLower().Contains("buckler")) dF /= 1.5f; 
                else if (item.m_shared.m_itemType == ItemType.TwoHandedWeapon) dF *= 1.5f;
            }

            return dF;
        }

        private void DisplayThrowableState()
        {
            // Needs a local player; callers run only from player key handling, spawning or
            // dropping.
            Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, 
                Cfg.useMelee.Value ? "Using Melee Secondary Attack" : "Using Throwing Secondary Attack");
        }

        /// <summary>
        /// Determines if this weapon is capable of throwing. Evaluates to false if
        /// - In the exclude list
        /// Otherwise evaluates to true if
        /// - In an enabled weapon group, i.e., Tankards, or
        /// - The weapon's skill is enabled, and two-handed weapons are allowed if it is two-handed
        /// </summary>
        public static bool IsThrowable(ItemData item)
        {
            // The steps run in order. An exclusion beats everything, and a group switch is checked
            // before the two-handed rule, so group items ignore allow2Handed. Only after these
            // does the skill toggle decide.
            if (item?.m_dropPrefab == null || prefabExcludes.Contains(item.m_dropPrefab.name)) return false;

            if (nonSkillConfigGroups.TryGetValue(item.m_dropPrefab.name, out string group)
                && weaponGroups.TryGetValue(group, out DelegatedConfigEntry<bool> dce)) return dce.Value;

            if (item.m_shared.m_itemType == ItemType.TwoHandedWeapon && !Cfg.allow2Handed.Value) return false;

            if(itemTypes.Contains(item.m_shared.m_itemType)
                && weaponSkills.TryGetValue(item.m_shared.m_skillType, out DelegatedConfigEntry<bool> d)) return d.Value;

            return false;
        }

        public static void LogChange(object o, EventArgs e)
        {
            // Event handler for the debug level setting; the sender and the arguments are ignored.
            Log.LogLevel = Cfg.debugLevel.Value;
        }

        public static void ToggleSkill(object o, EventArgs e)
        {
            // Shows or hides the custom throwing skill to match the useSkill setting.
            CustomSkill.ToggleCustomSkill(Cfg.useSkill.Value);
        }

        public static void ExcludeChange(object o, EventArgs e)
        {
            // Rebuilds prefabExcludes when the exclude list setting changes.
            ConfigExcludedPrefabs();
        }

        public static void GroupsChange(object o, EventArgs e)
        {
            // Expects the BepInEx setting-changed arguments and acts only when a group has just
            // been switched off.
            SettingChangedEventArgs eventArgs = e as SettingChangedEventArgs;
            if(!(bool) eventArgs.ChangedSetting.BoxedValue)
            {
                // Each disabled group unequips a right-hand item whose drop prefab name equals the
                // group's prefab name. Tankards have no action here.
                switch (eventArgs.ChangedSetting.Definition.Key)
                {
                    case "WeaponStones":
                        UnEquipNonWeapon("Stone");
                        break;
                    case "WeaponWisps":
                        UnEquipNonWeapon("Wisp");
                        break;
                    case "WeaponEitr":
                        UnEquipNonWeapon("Eitr");
                        break;
                    case "WeaponEggs":
                        UnEquipNonWeapon("ChickenEgg");
                        break;
                    case "WeaponTankards":
                        break;
                }
            }
        }

        public static void StackableChange(object o, EventArgs e)
        {
            Log.Debug("StackableChange");
            // The handler is turned off during the change so that writing the value back to true
            // below does not start this handler again.
            Cfg.stackableWeapons.EnableHandler(false);

            // Turning stacking off is refused while any stack of more than one exists. Otherwise
            // the ObjectDB sizes are rebuilt first, because UpdateObjectDb clears stackables, and
            // only then is the player's inventory updated from it.
            if (!Cfg.stackableWeapons.Value)
            {
                if (HasStackedWeapons())
                {
                    Log.Warning(MaxAxe.stackWarning);
                    Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft,
                        "Unstack weapons before disabling StackableWeapons");
                    Cfg.stackableWeapons.Value = true;
                }
                else
                {
                    UpdateObjectDb(ObjectDB.instance, false);
                    UpdatePlayerStackables(false);
                }
            }
            else
            {
                UpdateObjectDb(ObjectDB.instance, true);
                UpdatePlayerStackables(true);
            }
            Cfg.stackableWeapons.EnableHandler(true);
        }
        #endregion Static API

        #region Stackables
        /// <summary>
        /// Covers one-handed weapons and torches, but not items registered as non-weapons; shields
        /// and two-handed weapons never count.
        /// </summary>
        private static bool IsStackableWeapon(ItemData item)
        {
            return item != null 
                && (item.m_shared.m_itemType == ItemData.ItemType.OneHandedWeapon || item.m_shared.m_itemType == ItemData.ItemType.Torch)
                && !IsNonWeapon(item);
        }

        private static bool IsStacked(string name)
        {
            return name != null && stackables.ContainsKey(name);
        }

        /// <summary>
        /// Puts one-handed weapons and then torches into one list; a player without an inventory
        /// yields an empty list.
        /// </summary>
        private static List<ItemData> GetStackableWeaponInventory(Player player)
        {
            List<ItemData> inv = new List<ItemData>();
            Inventory i = player.GetInventory();

            if (i != null)
            {
                i.GetAllItems(ItemData.ItemType.OneHandedWeapon, inv);
                i.GetAllItems(ItemData.ItemType.Torch, inv);
            }

            return inv;
        }

        /// <summary>
        /// True on the first item that has a stackables entry and holds more than one; used to
        /// refuse turning stacking off.
        /// </summary>
        private static bool HasStackedWeapons()
        {
            Log.Trace("HasStackedWeapons");
            if (Player.m_localPlayer != null)
            {
                foreach (ItemData item in GetStackableWeaponInventory(Player.m_localPlayer))
                {
                    if (stackables.ContainsKey(item.m_shared.m_name) && item.m_stack > 1)
                    {
                        Log.Debug("Found stacked " + item.m_shared.m_name);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When turning stacking on, items found in stackables take its size. All other items, and
        /// every item when turning it off, are reset to 1, except those in stacksExclude.
        /// </summary>
        private static void UpdatePlayerStackables(bool stackable)
        {
            Log.Trace("UpdateInventoryStackables");
            if (Player.m_localPlayer != null)
            {
                foreach (ItemData item in GetStackableWeaponInventory(Player.m_localPlayer))
                {
                    if (item != null)
                    {
                        // Called after UpdateObjectDb, so when stacking is off stackables is
                        // already empty and every item except the excluded ones drops to a stack
                        // size of 1.
                        if (stackable && stackables.ContainsKey(item.m_shared.m_name))
                        {
                            item.m_shared.m_maxStackSize = stackables[item.m_shared.m_name];
                        }
                        else
                        {
                            if (!stacksExclude.Contains(item.m_shared.m_name)) item.m_shared.m_maxStackSize = 1;
                        }
                        Log.Debug(String.Format("Updated inventory item {0} stack size to {1}", item.m_shared.m_name, item.m_shared.m_maxStackSize));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first slot in list order with the same name and quality, room left in the
        /// stack, and zero or negative durability.
        /// </summary>
        private static ItemData FindAvailableBrokenStack(List<ItemData> m_inventory, ItemData item)
        {
            Log.Trace("FindAvailableBrokenStack");
            if (item == null) return null;

            foreach (ItemData i in m_inventory)
            {
                if (i != null && i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality
                  && i.m_stack < i.m_shared.m_maxStackSize && i.m_durability <= 0
                  )
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Counterpart of FindAvailableBrokenStack for stacks that still have durability, so broken
        /// and intact items are never merged together.
        /// </summary>
        private static ItemData FindAvailableDurableStack(List<ItemData> m_inventory, ItemData item)
        {
            Log.Trace("FindAvailableDurableStack");
            if (item == null) return null;

            foreach (ItemData i in m_inventory)
            {
                if (i != null && i.m_shared.m_name == item.m_shared.m_name && i.m_quality == item.m_quality
                  && i.m_stack < i.m_shared.m_maxStackSize && i.m_durability > 0
                  )
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the broken or the durable search from the incoming item's own durability.
        /// </summary>
        private static ItemData FindAvailableStack(List<ItemData> m_inventory, ItemData item)
        {
            Log.Trace("FindFreeItem");
            if (item == null) return null;

            return item.m_durability <= 0 ? FindAvailableBrokenStack(m_inventory, item) : FindAvailableDurableStack(m_inventory, item);
        }
        #endregion Stackables
        #region Various Functions
        /// <summary>
        /// Duplicates across the three sources collapse when the list becomes a set. The set is
        /// replaced as a whole rather than changed in place.
        /// </summary>
        public static void ConfigExcludedPrefabs()
        {
            List<string> allExcludes = new List<string>(internalExcludes);
            List<string> externalExcludes = Prefabs.GetExternalExcludes();
            if (externalExcludes != null) allExcludes.AddRange(externalExcludes);
            // The configured list is split on commas, so several prefab names can be excluded from
            // one setting.
            allExcludes.AddRange(Utils.GetDelimitedStringAsList(Cfg.externalExclude.Value, ','));

            prefabExcludes = allExcludes.ToHashSet();
        }
        /// <summary>
        /// Looks only at the right hand and matches the drop prefab name exactly; a null player or
        /// an empty hand does nothing.
        /// </summary>
        private static void UnEquipNonWeapon(string prefabName)
        {
            Log.Debug("UnEquipNonWeapon");

            Player p = Player.m_localPlayer;

            ItemData right = p?.GetRightItem();

            if (right?.m_dropPrefab != null && right.m_dropPrefab.name == prefabName)
            {
                p?.UnequipItem(right, false);
            }
        }
        #region Mod Checks
        /// <summary>
        /// Each check asks HarmonyHelper whether a plugin with the given Harmony id is loaded;
        /// these ids are among those registered for detection in FejdStartup_Awake_Patch.
        /// </summary>
        private static bool JewelcraftingDetected()
        {
            return HarmonyHelper.IsModDetected("org.bepinex.plugins.jewelcrafting");
        }

        private static bool DualWieldDetected()
        {
            return HarmonyHelper.IsModDetected("org.bepinex.plugins.dualwield");
        }

        private static bool SecondaryAttacksDetected()
        {
            return HarmonyHelper.IsModDetected("com.SecondaryAttacks.patch");
        }

        private static bool EpicLootDetected()
        {
            return HarmonyHelper.IsModDetected("modauthorone.mods.epicloot");
        }

        private static bool TerraheimDetected()
        {
            return HarmonyHelper.IsModDetected("ModAuthorFour.Terraheim");
        }

        private static bool AzumatMjolnirDetected()
        {
            return HarmonyHelper.IsModDetected("ModAuthorTwo.Mjolnir");
        }
        private static bool EQSDetected()
        {
            return HarmonyHelper.IsModDetected("modauthorone.mods.equipmentandquickslots");
        }
        #endregion Mod Checks
        #endregion Various Functions

        #region ObjectDB
        /// <summary>
        /// Every entry in m_items is expected to carry an ItemDrop. The items are matched by
        /// GameObject name prefix and filtered to itemTypes.
        /// </summary>
        public static List<ItemDrop> GetSpecificItems(ObjectDB odb, string startWith)
        {
            Log.Trace("GetSpecificItems");

            List<ItemDrop> itemList = new List<ItemDrop>();

            foreach (GameObject go in odb.m_items)
            {
                ItemDrop i = go.GetComponent<ItemDrop>();
                if (itemTypes.Contains(i.m_itemData.m_shared.m_itemType) && i.gameObject.name.StartsWith(startWith))
                {
                    itemList.Add(i);
                }
            }
            return itemList;
        }
        #endregion ObjectDB
        #region Attack
        #region Equip
        /// <summary>
        /// Blockable damage at the item's quality, times the top of the player's random range for
        /// that skill. For example, 20 base damage plus 5 per level at quality 3 gives 30, which is
        /// then multiplied by the range maximum.
        /// </summary>
        private static float WeaponValue(ItemData item)
        {
            if (item == null) return 0;


            Player.m_localPlayer.GetSkills().GetRandomSkillRange(out float min, out float max, item.m_shared.m_skillType);

            float primaryDamage = item.m_shared.m_damages.GetTotalBlockableDamage() + Mathf.Max(0, item.m_quality - 1) * item.m_shared.m_damagesPerLevel.GetTotalBlockableDamage();

            return primaryDamage * max;
        }

        /// <summary>
        /// Equip a replacement weapon if possible
        /// </summary>
        /// <param name="attackingWeapon">Throwing weapon null if none</param>
        /// <param name="forceWeapon">If true, equip a weapon regardless of whether another is already equipped</param>
        private static void Equip(ItemData attackingWeapon = null, bool forceWeapon = false)
        {
            Log.Trace("Equip");
            Player player = Player.m_localPlayer;

            ItemData rItem = player.GetRightItem();

            // Occasionally something else may have equipped something already
            if (!forceWeapon && rItem != null) return;

            // prevent replacing a two-handed weapon after throwing a shield
            if (rItem != null && attackingWeapon != null && attackingWeapon.m_shared.m_itemType == ItemType.Shield 
                && rItem.m_shared.m_itemType == ItemType.TwoHandedWeapon) return;

            Inventory inventory = player.GetInventory();

            // Search inventory for equipables
            var equips = inventory.GetAllItems().FindAll(i => i.IsEquipable());
            ItemData sameItem = null;

            // Find same named item and equip if possible
            if (attackingWeapon != null) sameItem = equips.Find(x => x.m_shared.m_name.Equals(attackingWeapon.m_shared.m_name));
            // The same-named item must still have durability. A shield found this way goes to the
            // left hand, so the search goes on to fill the right hand unless forceWeapon is set.
            if (sameItem != null && sameItem.m_durability > 0)
            {
                Log.Debug("Equipping same item from another slot");
                player.EquipItem(sameItem);
                if (sameItem.m_shared.m_itemType != ItemType.Shield || forceWeapon) return;
            }

            // Locate and equip from weapon types list if any are eligible
            List<ItemData> eligible = null;
            // eligible is rebuilt for each type in weaponTypes order, so a weaker one-handed
            // weapon is still preferred over a stronger two-handed weapon.
            foreach (ItemType iType in weaponTypes)
            {
                eligible = equips.FindAll(x => x.m_shared.m_itemType == iType && x.m_durability > 0);

                // do not backup-equip non-weapons
                eligible.RemoveAll(x => x.m_dropPrefab != null 
                  && (
                       prefabExcludes.Contains(x.m_dropPrefab.name) 
                    || throwableNonWeapons.ContainsKey(x.m_dropPrefab.name.GetStableHashCode()) 
                    || x.m_shared.m_skillType == SkillType.Pickaxes
                  )
                );

                if (eligible.Count > 0)
                {
                    // If more than one, equip the strongest
                    if (eligible.Count > 1)
                        eligible.Sort((x1, x2) => WeaponValue(x2).CompareTo(WeaponValue(x1)));

                    Log.Debug("Equipping backup item");
                    player.EquipItem(eligible[0]);

                    break;
                }
                Log.Debug(string.Format("No suitable {0} found", iType));
            }
        }


        /// <summary>
        /// Polls every 0.2 s until the local player's attack ends, because equipping during an
        /// attack would interfere with it. A null item does nothing after the wait.
        /// </summary>
        IEnumerator Co_WaitEquip(ItemData item, bool forceWeapon = false)
        {
            Log.Trace("Co_WaitEquip");
            while (Player.m_localPlayer.InAttack())
            {
                yield return new WaitForSeconds(0.2f);
            }
            if(item != null) Equip(item, forceWeapon);
        }
        #endregion Equip
        #endregion Attack
        #region Finders
        /// <summary>
        /// Random.Next's upper bound is exclusive, so the flame lasts 15 to 24 whole seconds. A
        /// finder is then started on the root object, and the flame child is hidden.
        /// </summary>
        IEnumerator Co_Extinguish(GameObject torch)
        {
            Log.Trace("Co_Extinguish");
            yield return new WaitForSeconds(rand.Next(15, 25));
            if(torch != null)
            {
                StartCoroutine(Co_Finder(torch.transform.root.gameObject));
                torch.SetActive(false);
            }
        }

        /// <summary>
        /// Every 2 s it spawns the configured finder effect above the item at the finder's offset.
        /// It ends once Unity reports the object destroyed, which also ends it on pickup.
        /// </summary>
        IEnumerator Co_Finder(GameObject item)
        {
            while(item != null)
            {
                Log.Trace("Co_Finder");
                yield return new WaitForSeconds(2);
                if (item != null)
                {
                    if (weaponFinders.TryGetValue(Cfg.weaponFinder.Value, out Finder finder))
                    {
                        Log.Trace("Using Finder " + finder.FinderEffect?.name);
                        if(finder.FinderEffect != null) Instantiate(finder.FinderEffect, item.transform.position + finder.Offset, Quaternion.identity);
                    }
                } else yield break;
            }
        }
        #endregion Finders
        #region Custom Skill
        /// <summary>
        /// Needs the local player's skills to borrow the Unarmed icon. The status effect carries
        /// only a name and tooltip, and the HUD patch sets its icon each time.
        /// </summary>
        private static void CreateThrowingStatusEffect()
        {
            Log.Trace("CreateThrowingStatusEffect");

            // Vanilla icon for unarmed status
            Skills s = Player.m_localPlayer.GetSkills();
            Skills.SkillDef sd = s.m_skills.Find(x => x.m_skill == Skills.SkillType.Unarmed);
            unarmedIcon = sd.m_icon;

            // Throwing custom status
            throwingSE = ScriptableObject.CreateInstance<SE_Stats>();
            throwingSE.name = "se_max_axe_throwing";
            throwingSE.m_name = "Throwing";
            throwingSE.m_tooltip = "Throwing Mode On";
        }
        #endregion Custom Skill

        #region Projectile
        /// <summary>
        /// The scale is read before SetActive and written back after, so activation keeps the size
        /// given to the projectile earlier.
        /// </summary>
        private static void ActivateProjectile(GameObject pgo)
        {
            if (pgo == null) return;

            Vector3 scale = pgo.transform.localScale;
            pgo.SetActive(true);
            pgo.transform.localScale = scale;

            PostActiveProjectileSetup(pgo);
        }

        /// <summary>
        /// Turns auto-pickup off so the thrower does not grab the item at launch, syncs the scale
        /// over the network, and marks the ZDO with the mod flag and scale. Marking the ZDO needs a
        /// valid network view.
        /// </summary>
        private static void PostActiveProjectileSetup(GameObject pgo, ZNetView znv = null)
        {
            Log.Trace("PostActiveProjectileSetup");

            if (pgo == null) return;

            if (pgo.TryGetComponent(out ItemDrop i))
            {
                Log.Debug("Setting projectile autopickup off");
                i.m_autoPickup = false;
            }

            if (pgo.TryGetComponent(out ZSyncTransform s))
            {
                Log.Debug("Setting sync scale true");
                s.m_syncScale = true;
            }

            if ((znv != null || pgo.TryGetComponent(out znv)) && znv.IsValid())
            {
                Log.Debug("Setting MaxAxe flag on projectile ZDO");
                ZDO zdo = znv.GetZDO();
                zdo.Set(Z_MAXAXE, true);
                zdo.Set("scale", pgo.transform.localScale);

                // Set to false so when Owner Despawns they not get loaded back up
                zdo.m_persistent = false;
            }
        }

        /// <summary>
        /// A supplied network view is used as is; otherwise one is looked up on the object. Without
        /// either, the result is false.
        /// </summary>
        private static bool IsMaxAxeProjectile(GameObject pgo, ZNetView znv = null)
        {
            if (znv != null || (pgo != null && pgo.TryGetComponent(out znv)))
            {
                return IsMaxAxeProjectile(znv);
            }
            return false;
        }

        /// <summary>
        /// A projectile counts as a mod projectile only when its ZDO carries the flag set in
        /// PostActiveProjectileSetup.
        /// </summary>
        private static bool IsMaxAxeProjectile(ZNetView znv)
        {
            return znv != null && znv.IsValid() && znv.GetZDO().GetBool(Z_MAXAXE, false);
        }
        #endregion Projectile

        #region UpdateObjectDB
        /// <summary>
        /// Clears stackables first, then for each prefix sizes the matching items. For Axe (3), an
        /// item with a maximum of 1 becomes 3, while one with 50 keeps 50. With stacking off, every
        /// match becomes 1.
        /// </summary>
        private static void UpdateObjectDb(ObjectDB db, bool stackable)
        {
            Log.Debug("UpdateObjectDb");

            stackables.Clear();

            if (db.m_items.Count > 0)
            {
                foreach (var kvp in stackSizes)
                {
                    foreach (var i in GetSpecificItems(db, kvp.Key)) 
                    {
                        // Excluded prefabs and registered non-weapons keep their sizes and never
                        // enter stackables.
                        if (!prefabExcludes.Contains(i.name) && !throwableNonWeapons.ContainsKey(i.name.GetStableHashCode()))
                        {
                            int size = i.m_itemData.m_shared.m_maxStackSize;
                            if (stackable)
                            {
                                size = Math.Max(kvp.Value, size);
                                // Only the first prefab with a given shared name records its size,
                                // so later duplicates do not overwrite it.
                                if (!stackables.ContainsKey(i.m_itemData.m_shared.m_name)) 
                                    stackables.Add(i.m_itemData.m_shared.m_name, size);
                            }
                            else
                            {
                                size = 1;
                            }
                            i.m_itemData.m_shared.m_maxStackSize = size;
                            Log.Debug(String.Format("Adjusted stack size for {0} item {1} to {2}", i.name, i.m_itemData.m_shared.m_name, size));
                        }
                        else Log.Debug("Excluded "+ i.name);
                    } 
                }
            }
        }
        #endregion UpdateObjectDB
        #region Destructible
        /// <summary>
        /// Decides whether a hit should raise the throwing skill. Non-character targets always
        /// count, the thrower never does, and a dodgeable projectile does not count against a
        /// dodge-invincible target.
        /// </summary>
        private static bool IsValidTarget(IDestructible destr, Character m_owner, Projectile projectile)
        {
            if (destr is Character character)
            {
                if (character == m_owner)
                {
                    return false;
                }
                if (m_owner != null)
                {
                    // By operator precedence, this is true when the target is an enemy, or when it
                    // has an aggravatable AI and the owner is a player.
                    bool flag = BaseAI.IsEnemy(m_owner, character) || (character.GetBaseAI() && character.GetBaseAI()
                                                                         .IsAggravatable()) && m_owner.IsPlayer();
                    // A non-player owner needs a real enemy. A player without PvP also needs the
                    // flag, while a player with PvP may count any character.
                    if (!m_owner.IsPlayer() && !flag)
                    {
                        return false;
                    }
                    if (m_owner.IsPlayer() && !m_owner.IsPVPEnabled() && !flag)
                    {
                        return false;
                    }
                }
                if (projectile.m_dodgeable && character.IsDodgeInvincible())
                {
                    return false;
                }
            }
            return true;
        }
        #endregion Destructible
        #region DualWield
        /// <summary>
        /// Only two one-handed weapons count; a shield or torch in the other hand does not.
        /// </summary>
        private static bool IsDualWielding(Player player)
        {
            ItemData lItem = player.GetLeftItem();
            ItemData rItem = player.GetRightItem();

            return lItem != null && rItem != null && lItem.m_shared.m_itemType == ItemData.ItemType.OneHandedWeapon
                && rItem.m_shared.m_itemType == ItemData.ItemType.OneHandedWeapon;
        }
        #endregion DualWield
        #region Inventory
        /// <summary>
        /// For example, a maximum of 100 plus 50 per level at quality 3 gives 200; a null item
        /// gives 0.
        /// </summary>
        private static float MaxLeveledDurability(ItemData item)
        {
            if (item == null) return 0;

            return item.m_shared.m_maxDurability + item.m_shared.m_durabilityPerLevel * (item.m_quality - 1);
        }
        #endregion Inventory
        #region Forced stack text
        
        /// <summary>
        /// Reads the private element list of an inventory grid or hotkey bar through Traverse. Each
        /// amount text takes the configured color while stacking is on and white otherwise.
        /// </summary>
        private static void ReconfigGuiAmountText(HarmonyLib.Traverse t)
        {
            IEnumerable elements = t.Field("m_elements").GetValue<IEnumerable>();
            if (elements != null)
            {
                // forcing the gui text z-order to last in list fixes a draw problem when rarity gobj 
                // is enabled and expanded due to text not being child of box sprite parent
                foreach (object e in elements)
                {
                    var ute = HarmonyLib.Traverse.Create(e);
                    Text itemStackSize = ute.Field("m_amount").GetValue<Text>();
                    itemStackSize.color = Cfg.stackableWeapons.Value ? Cfg.itemAmountColor.Value : Color.white;
                    itemStackSize.gameObject.transform.SetAsLastSibling();
                }
            }
        }
        #endregion Forced stack text
        #region Player Turns
        private static bool OkToKey(Player player)
        {
            // Keys are ignored while any menu, chat, console, map, text input, inventory or store
            // is open, or while the player is teleporting, in a cutscene or placing. A missing
            // text viewer also blocks keys.
            return !Menu.IsVisible() && !Chat.instance.HasFocus() && !Console.IsVisible()
            && TextViewer.instance != null && !TextViewer.instance.IsVisible() && !GameCamera.InFreeFly()
            && !Minimap.IsOpen() && !TextInput.IsVisible() && !InventoryGui.IsVisible() && !StoreGui.IsVisible()
            && !player.IsTeleporting() && !player.InCutscene() && !player.InPlaceMode();
        }
        #endregion Player Turns

        #region Inventory Patches
        [HarmonyPatch(typeof(Inventory), "AddItem", new Type[] { typeof(string), typeof(int), typeof(float), typeof(Vector2i), typeof(bool), typeof(int), typeof(int), typeof(long), typeof(string), typeof(Dictionary<string, string>) })]
        private static class Inventory_AddItem_AddOnLoad_Patch
        {
            // Runs when a saved item is loaded. A stack count above one is placed in custom data
            // under the Z_MAXAXE key, where the ToSlot prefix reads it back.
            private static void Prefix(Inventory __instance, string name, int stack, float durability, Vector2i pos, bool equiped, int quality, int variant, long crafterID, string crafterName, Dictionary<string, string> customData)
            {
                Log.Trace(String.Format("AddItem_OnLoad prefix {0} stack {1}", name, stack));
                if (stack > 1)
                {
                    if (customData == null) customData = new Dictionary<string, string>();
                    customData.Add(Z_MAXAXE.ToString(), stack.ToString());
                }
            }
        }

        [HarmonyPatch(typeof(Inventory), "AddItem", new Type[] { typeof(ItemData) })]
        private static class Inventory_AddItem_AddNew_Patch
        {
            // With stacking off, a stackable weapon arriving as a stack is split into single
            // items, one per empty slot, through the private FindEmptySlot and slot AddItem.
            // Returning false skips the original method.
            private static bool Prefix(Inventory __instance, ItemData item, string ___m_name, out bool __result)
            {
                Log.Trace("InventoryAddItem_AddNew prefix " + __instance.GetName());
                __result = true;

                // Every other case goes to the original AddItem; __result is set now only because
                // out parameters must be assigned.
                if (item == null || Cfg.stackableWeapons.Value || !IsStackableWeapon(item) || item.m_stack <= 1) return true;

                __result = false;
                Traverse inventory = Traverse.Create(__instance);
                int count = item.m_stack;
                bool added = false;
                // The loop stops as soon as an add fails, for example when no slot is free at the
                // start.
                for (int n = 0; n < count; n++)
                {
                    Vector2i slot = inventory.Method("FindEmptySlot", new object[] { true }).GetValue<Vector2i>();
                    if (slot.x >= 0)
                    {
                        added = inventory.Method("AddItem", new object[] { item, 1, slot.x, slot.y }).GetValue<bool>();
                    }
                    if (!added) break;
                }
                if (added) item.m_shared.m_maxStackSize = Math.Max(item.m_stack, 1);
                __result = added;
                return false;
            }
        }

        [HarmonyPatch(typeof(Inventory), "AddItem", new Type[] { typeof(ItemData), typeof(int), typeof(int), typeof(int) })]
        private static class Inventory_AddItem_ToSlot_Patch
        {
            // First restores a stack count saved at load time, then applies the stacking rules
            // before the original places the item at x and y.
            private static bool Prefix(Inventory __instance, ItemData item, ref int amount, int x, int y, string ___m_name)
            {
                Log.Trace("AddItem_ToSlot prefix " + __instance.GetName());
                string key = Z_MAXAXE.ToString();

                if (item != null && item.m_customData.TryGetValue(key, out string savedStack))
                {
                    if (IsStackableWeapon(item))
                    {
                        // The saved count sets both the item stack and the amount to add, and
                        // raises the maximum stack size if it is too small. The key is removed
                        // afterwards, so the restore happens only once.
                        int size = int.Parse(savedStack);
                        item.m_stack = size;
                        amount = size;
                        if (item.m_shared.m_maxStackSize < size) item.m_shared.m_maxStackSize = size;
                    }
                    item.m_customData.Remove(key);
                }

                if (item != null && Cfg.stackableWeapons.Value && stackables.ContainsKey(item.m_shared.m_name))
                {
                    ItemData target = __instance.GetItemAt(x, y);
                    // In an empty target slot, the item gets its recorded stack size before it is
                    // placed.
                    if (target == null)
                    {
                        item.m_shared.m_maxStackSize = stackables[item.m_shared.m_name];
                        return true;
                    }

                    // broken and durable items never share a stack
                    if (item.m_durability <= 0f && target.m_durability <= 0f) return true;
                    // Returning false skips the original AddItem, so the add fails.
                    if (item.m_durability <= 0f || target.m_durability <= 0f) return false;

                    // Merging keeps the lower durability, so 80 and 50 give 50, and merged stacks
                    // are never treated better than their worst member.
                    target.m_durability = Mathf.Min(item.m_durability, target.m_durability);
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(Inventory), "MoveItemToThis", new Type[] { typeof(Inventory), typeof(ItemData), typeof(int), typeof(int), typeof(int) })]
        private static class Inventory_MoveItemToThis_Slot_Patch
        {
            private static void Prefix(Inventory __instance, Inventory fromInventory, ItemData item, ref int amount, int x, int y, string ___m_name)
            {
                Log.Trace("MoveItemToThis_Slot to " + __instance.GetName() + " from " + fromInventory.GetName() + " item " + item?.m_shared.m_name);
                // With stacking off, a stackable weapon moves into a slot one at a time.
                if (item != null && !Cfg.stackableWeapons.Value && IsStackableWeapon(item)) amount = 1;
            }
        }

        [HarmonyPatch(typeof(Inventory), "MoveItemToThis", new Type[] { typeof(Inventory), typeof(ItemData) })]
        private static class Inventory_MoveItemToThis_Patch
        {
            // The whole-item move is split into single moves into empty slots, like the AddNew
            // prefix, and the original move is always skipped for these items.
            private static bool Prefix(Inventory __instance, Inventory fromInventory, ItemData item, string ___m_name)
            {
                Log.Trace("MoveItemToThis to " + __instance.GetName() + " from " + fromInventory?.GetName() + " item " + item?.m_shared.m_name);

                if (item == null || Cfg.stackableWeapons.Value || !IsStackableWeapon(item) || item.m_stack <= 1) return true;

                Traverse inventory = Traverse.Create(__instance);
                int count = item.m_stack;
                bool moved = false;
                for (int n = 0; n < count; n++)
                {
                    Vector2i slot = inventory.Method("FindEmptySlot", new object[] { true }).GetValue<Vector2i>();
                    if (slot.x >= 0)
                    {
                        moved = inventory.Method("MoveItemToThis", new object[] { fromInventory, item, 1, slot.x, slot.y }).GetValue<bool>();
                    }
                    if (!moved) break;
                }
                if (moved) item.m_shared.m_maxStackSize = Math.Max(item.m_stack, 1);
                return false;
            }
        }
        #endregion Inventory Patches

        #region Visual Patches
        [HarmonyPatch(typeof(VisEquipment), "AttachItem")]
        private static class VisEquipment_AttachItem_Patch
        {
            /// <summary>
            /// Only player attachments are affected. The first attach after a shield is prepared
            /// for a throw takes the saved style, after which the variant is cleared.
            /// </summary>
            private static void Postfix(VisEquipment __instance, int itemHash, int variant, Transform joint, bool enableEquipEffects, GameObject __result)
            {
                if (shieldVariant != 0 && __instance.m_isPlayer)
                {
                    __result.GetComponentInChildren<ItemStyle>()?.Setup(shieldVariant);
                    shieldVariant = 0;
                }
            }
        }

        [HarmonyPatch(typeof(VisEquipment), "SetRightHandEquiped")]
        private static class VisEquipment_SetRightHandEquiped_Patch
        {
            /// <summary>
            /// HarmonyAfter orders this after a holster plugin's patch. Active items that are not
            /// weapons get their own scale, hand offset and a visible renderer whenever the hand
            /// model changes.
            /// </summary>
            [HarmonyAfter(new string[] { "modauthorthree.WeaponHolsterOverhaul" })]
            private static void Postfix(bool __result, int hash, GameObject ___m_rightItemInstance, int ___m_currentRightItemHash, Transform ___m_rightHand)
            {
                if (TryGetActiveNonWeapon(hash, out NonWeapon nonWeapon) && __result && ___m_rightItemInstance != null)
                {
                    ___m_rightItemInstance.transform.localScale = nonWeapon.localScale;
                    ___m_rightItemInstance.transform.localPosition = nonWeapon.rightHandOffset;
                    if (___m_rightItemInstance.TryGetComponent(out MeshRenderer renderer))
                    {
                        renderer.enabled = true;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(VisEquipment), "SetLeftHandEquiped")]
        private static class VisEquipment_SetLeftHandEquiped_Patch
        {
            /// <summary>
            /// The same handling as the right hand, using the left-hand offset.
            /// </summary>
            [HarmonyAfter(new string[] { "modauthorthree.WeaponHolsterOverhaul" })]
            private static void Postfix(bool __result, int hash, GameObject ___m_leftItemInstance)
            {
                if (TryGetActiveNonWeapon(hash, out NonWeapon nonWeapon) && __result && ___m_leftItemInstance != null)
                {
                    ___m_leftItemInstance.transform.localScale = nonWeapon.localScale;
                    ___m_leftItemInstance.transform.localPosition = nonWeapon.leftHandOffset;
                    if (___m_leftItemInstance.TryGetComponent(out MeshRenderer renderer))
                    {
                        renderer.enabled = true;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(VisEquipment), "AttachBackItem")]
        private static class VisEquipment_AttachBackItem_Patch
        {
            /// <summary>
            /// Back models of active items that are not weapons are hidden, so sheathed stones or
            /// tankards do not show on the player.
            /// </summary>
            [HarmonyAfter(new string[] { "modauthorthree.WeaponHolsterOverhaul" })]
            private static void Postfix(GameObject __result, int hash, int variant, bool rightHand)
            {
                Log.Debug("VisEquipment AttachBackItem postfix");
                if (TryGetActiveNonWeapon(hash, out NonWeapon nonWeapon))
                {
                    Log.Debug("Attaching back item");
                    __result.SetActive(false);
                }
            }
        }

        [HarmonyPatch(typeof(SEMan), "GetHUDStatusEffects")]
        private static class Hud_GetHUDStatusEffects_Patch
        {
            /// <summary>
            /// Adds the throwing status only in throw mode and outside placing. A flashing icon
            /// marks a current weapon that cannot be thrown.
            /// </summary>
            private static void Prefix(List<StatusEffect> effects)
            {
                if (!Cfg.throwingStatus.Value || Cfg.useMelee.Value || Player.m_localPlayer.InPlaceMode()) return;

                if (throwingSE == null) CreateThrowingStatusEffect();

                ItemData weapon = Player.m_localPlayer.GetCurrentWeapon();
                if (weapon == null) return;

                if (weapon.m_shared.m_skillType == SkillType.Unarmed)
                {
                    throwingSE.m_icon = unarmedIcon;
                    throwingSE.m_flashIcon = false;
                }
                else
                {
                    throwingSE.m_icon = weapon.GetIcon();
                    // The checks mirror IsThrowable: excluded items and disallowed two-handed
                    // weapons flash first, then a group switch decides, and otherwise the skill
                    // toggle decides.
                    if (IsExcluded(weapon) || (weapon.m_shared.m_itemType == ItemType.TwoHandedWeapon && !Cfg.allow2Handed.Value))
                    {
                        throwingSE.m_flashIcon = true;
                    }
                    else if (TryGetWeaponGroup(weapon, out DelegatedConfigEntry<bool> group))
                    {
                        throwingSE.m_flashIcon = !group.Value;
                    }
                    else
                    {
                        throwingSE.m_flashIcon = !IsActiveWeapon(weapon);
                    }
                }
                effects.Add(throwingSE);
            }
        }
        #endregion Visual Patches

        #region Durability Patches
        [HarmonyPatch(typeof(Humanoid), "DrainEquipedItemDurability")]
        private static class Humanoid_DrainEquipedItemDurability_Patch
        {
            /// <summary>
            /// Takes over durability loss only for recorded stackables with more than one item;
            /// single items use the vanilla drain. Returning false always skips the original for
            /// these stacks.
            /// </summary>
            private static bool Prefix(Humanoid __instance, ItemData item, float dt, Inventory ___m_inventory)
            {
                if (item == null || !Cfg.stackableWeapons.Value || !stackables.ContainsKey(item.m_shared.m_name) || item.m_stack <= 1) return true;

                item.m_durability -= item.m_shared.m_durabilityDrain * dt;

                // An item with a projectile still in flight is not split here, so a thrown weapon
                // does not break off part of the stack.
                if (item.m_durability <= 0f && item.m_lastProjectile == null)
                {
                    __instance.Message(MessageHud.MessageType.TopLeft, Localization.instance.Localize("$msg_broke", item.m_shared.m_name), 0, item.GetIcon());

                    // The clone is taken before removing one from the stack, so the broken copy
                    // keeps the zero durability.
                    ItemData broken = item.Clone();
                    broken.m_equiped = false;

                    Log.Debug("Removing broken item from stack");
                    ___m_inventory.RemoveItem(item, 1);
                    // The rest of the stack starts again at full durability, so each broken member
                    // costs exactly one item.
                    item.m_durability = MaxLeveledDurability(item);
                    Log.Debug("Set remaining stack durability to max");

                    // A broken copy goes onto an existing broken stack, into a free slot, or onto
                    // the ground, in that order. Items set to be destroyed when broken just
                    // vanish.
                    if (!item.m_shared.m_destroyBroken)
                    {
                        Traverse inventory = Traverse.Create(___m_inventory);
                        List<ItemData> items = inventory.Field("m_inventory").GetValue<List<ItemData>>();
                        ItemData brokenStack = FindAvailableBrokenStack(items, item);

                        if (brokenStack != null)
                        {
                            brokenStack.m_stack++;
                            Log.Debug("Broken item added to existing stack");
                        }
                        else if (___m_inventory.HaveEmptySlot())
                        {
                            broken.m_gridPos = inventory.Method("FindEmptySlot", new object[] { false }).GetValue<Vector2i>();
                            items.Add(broken);
                            broken.m_stack = 1;
                            inventory.Method("Changed").GetValue();
                            Log.Debug("Broken item was added to new slot");
                        }
                        else
                        {
                            // Raised before DropItem so that its postfix adds a finder for this
                            // drop.
                            wasDropped = true;
                            __instance.DropItem(___m_inventory, broken, 1);
                            Log.Debug("Broken item was dropped");
                        }
                    }
                }
                return false;
            }
        }
        #endregion Durability Patches

        #region Attack Patches
        [HarmonyPatch(typeof(Humanoid), "StartAttack")]
        private static class Humanoid_StartAttack_Patch
        {
            /// <summary>
            /// VeryHigh priority runs this ahead of other prefixes. It only handles a secondary
            /// attack by the local player that starts while the player is not attacking and has an
            /// item with a drop prefab.
            /// </summary>
            [HarmonyPriority(HarmonyLib.Priority.VeryHigh)]
            private static bool Prefix(Humanoid __instance, Character target, bool secondaryAttack, out StateResult __state, float ___m_timeSinceLastAttack, ref ItemData ___m_rightItem)
            {
                __state = new StateResult();
                Log.Trace("Humanoid_StartAttack_Patch prefix");

                if (__instance != Player.m_localPlayer || __instance.InAttack() || !secondaryAttack) return true;

                ItemData item = ___m_rightItem;
                if (item?.m_dropPrefab == null) return true;

                // No new secondary attack starts while a returning weapon is still in flight.
                if (returningWeapon != null) return false;

                if (item.m_shared.m_itemType == ItemType.Shield)
                {
                    // A shield becomes a one-handed weapon for the throw; RestoreInterrupted or
                    // the DropItem prefix turns it back into a shield.
                    item.m_shared.m_itemType = ItemType.OneHandedWeapon;
                }

                if (!Prototypes.IsConfigured(item.m_shared.m_name) && !IsThrowable(item))
                {
                    Log.Debug("Using default secondary attack");
                    return true;
                }

                Log.Debug("Humanoid StartAttack");
                Attack attack = Prototypes.GetSecondaryAttack(item, !IsThrow());

                if (attack == null || item.m_dropPrefab == null)
                {
                    Log.Debug("Item does not have special attack");
                    return false;
                }

                Log.Debug("Attacking with prefab " + item.m_dropPrefab?.name);

                // Attacks less than 0.3 s after the last one are dropped, so a held button does
                // not start repeated throws.
                if (___m_timeSinceLastAttack < 0.3f)
                {
                    Log.Trace("Aborting secondary spammed attack");
                    return false;
                }

                if (item.m_dropPrefab.name.StartsWith("Shield"))
                {
                    ShieldBuilder.SetShieldThrowType(attack, Cfg.throwUnderhand.Value);
                }

                if (item.m_dropPrefab.name.Contains("Tankard"))
                {
                    Log.Debug("Tankard secondary attack");
                    // Clearing the ammo type and swapping in an empty start effect keeps the throw
                    // from playing the tankard's drinking behaviour; RestoreInterrupted puts both
                    // back.
                    item.m_shared.m_ammoType = null;
                    tankardEffectList = item.m_shared.m_startEffect;
                    item.m_shared.m_startEffect = emptyTankardEffectList;
                }

                // The item's own secondary attack is kept in __state so the postfix can put it
                // back once the game has started the built attack.
                __state.SecondaryAttack = item.m_shared.m_secondaryAttack;
                item.m_shared.m_secondaryAttack = attack;
                Log.Debug(string.Format("Initiating {0} secondary attack", attack.m_attackType));

                // When that loot plugin is loaded, the unpatched original is run now and its
                // result stored, and the postfix then uses that result as the return value.
                if (EpicLootDetected())
                {
                    Log.Debug("Bypassing EpicLoot Humanoid StartAttack patch");
                    __state.Result = ReversePatches.HumanoidStartAttack.RunUnpatched(__instance, target, secondaryAttack);
                    __state.UseState = true;
                }
                return true;
            }

            /// <summary>
            /// VeryLow priority makes this run after the other postfixes, so the restored attack
            /// and any stored result come last.
            /// </summary>
            [HarmonyPriority(HarmonyLib.Priority.VeryLow)]
            private static void Postfix(Humanoid __instance, Character target, bool secondaryAttack, StateResult __state, ref bool __result, ref ItemData ___m_rightItem)
            {
                Log.Trace("Humanoid_StartAttack_Patch postfix");
                if (__state.UseState) __result = __state.Result;
                // The game has taken its copy of the built attack; the item's own secondary
                // attack goes back into its shared data, which is also the prefab's.
                if (__state.SecondaryAttack != null) ___m_rightItem.m_shared.m_secondaryAttack = __state.SecondaryAttack;
            }
        }

        [HarmonyPatch(typeof(Attack), "OnAttackTrigger")]
        private static class Attack_OnAttackTrigger_Patch
        {
            /// <summary>
            /// For two-handed clubs using any attack other than the sledge swing, the sledge area
            /// effects are filtered out. A copy of the array goes to the postfix, which puts it
            /// back.
            /// </summary>
            [HarmonyPrefix]
            private static void Attack_OnAttackTrigger_Prefix(Attack __instance, ItemData ___m_weapon, Humanoid ___m_character, out EffectList.EffectData[] __state)
            {
                Log.Debug("Attack_OnAttackTrigger_Patch_Prefix");
                __state = null;

                if (___m_character == Player.m_localPlayer && Cfg.allow2Handed.Value
                    && ___m_weapon.m_shared.m_skillType == SkillType.Clubs
                    && ___m_weapon.m_shared.m_itemType == ItemType.TwoHandedWeapon
                    && __instance.m_attackAnimation != "swing_sledge")
                {
                    __state = ___m_weapon.m_shared.m_triggerEffect.m_effectPrefabs.Clone() as EffectList.EffectData[];
                    Log.Debug("Removing sledge AOE effects");
                    ___m_weapon.m_shared.m_triggerEffect.m_effectPrefabs = Prototypes.FilterEffectData(___m_weapon.m_shared.m_triggerEffect.m_effectPrefabs, sledgeAnimationExcludes);
                }
            }

            [HarmonyPostfix]
            private static void Attack_OnAttackTrigger_Postfix(Attack __instance, ItemData ___m_weapon, EffectList.EffectData[] __state)
            {
                Log.Debug("Attack_OnAttackTrigger_Patch_Postfix");
                if (__state != null)
                {
                    Log.Debug("Replacing sledge AOE effects");
                    ___m_weapon.m_shared.m_triggerEffect.m_effectPrefabs = __state;
                }
            }
        }

        [HarmonyPatch(typeof(Attack), "ProjectileAttackTriggered")]
        [HarmonyPriority(HarmonyLib.Priority.VeryHigh)]
        private static class Attack_ProjectileAttackTriggered_Patch
        {
            /// <summary>
            /// Supplies a projectile prefab made from the weapon only when the attack has none, so
            /// weapons with a native projectile keep it.
            /// </summary>
            private static void Prefix(Attack __instance, ItemData ___m_weapon, Humanoid ___m_character)
            {
                Log.Trace("Attack_ProjectileAttackTriggered_Patch prefix");

                if (___m_character == Player.m_localPlayer && ___m_weapon != null
                    && Prototypes.IsConfigured(___m_weapon.m_shared.m_name) && IsThrow()
                    && __instance.m_attackProjectile == null && ___m_weapon.m_dropPrefab != null)
                {
                    __instance.m_attackProjectile = Prototypes.GetProjectileizedPrefab(___m_weapon,
                        TryGetActiveNonWeapon(___m_weapon.m_dropPrefab.name, out NonWeapon nonWeapon));
                }
            }
        }

        [HarmonyPatch(typeof(Attack), "FireProjectileBurst")]
        private static class Attack_FireProjectileBurst_Patch
        {
            /// <summary>
            /// VeryLow priority runs this after other prefixes, so its velocity and accuracy values
            /// are the ones the burst uses. It applies only to configured throws by the local
            /// player.
            /// </summary>
            [HarmonyPriority(HarmonyLib.Priority.VeryLow)]
            private static bool Prefix(Attack __instance, Character ___m_character, ItemData ___m_weapon, ref bool __state)
            {
                Log.Trace("Attack_FireProjectileBurst_Patch prefix");
                __state = false;

                if (___m_character != Player.m_localPlayer || ___m_weapon == null
                    || !Prototypes.IsConfigured(___m_weapon.m_shared.m_name) || !IsThrow()) return true;

                Log.Debug("Attack_FireProjectileBurst");

                // A missing or unusable projectile prefab cancels the burst; __state stays false,
                // so the postfix does nothing.
                if (__instance.m_attackProjectile == null || __instance.m_attackProjectile.GetComponent<Projectile>() == null)
                {
                    Log.Warning("Projectile is missing or invalid");
                    __state = false;
                    return false;
                }

                __state = true;
                // The velocity is saved before being overwritten, so a returning weapon comes back
                // at the attack's own speed.
                returnSpeed = __instance.m_projectileVel;
                __instance.m_launchAngle = Cfg.targetAdjustment.Value;

                // Better dynamics subtracts the weapon weight from 28 and lowers the angle by
                // drag. A 2-weight axe flies at 26 and aims 1.75 degrees lower; default dynamics
                // use a flat 20.
                if (Cfg.gravity.Value == Dynamics.Better)
                {
                    __instance.m_projectileVel = 28f;
                    __instance.m_projectileVel -= ___m_weapon.m_shared.m_weight;
                    __instance.m_launchAngle -= 5f * GetDragFactor(___m_weapon);
                }
                else
                {
                    __instance.m_projectileVel = 20f;
                }

                // The skill path uses a spread of 2 to 3 and adds up to 3 velocity; a throwing
                // factor of 0.5 adds 1.5.
                if (Cfg.useSkill.Value)
                {
                    Log.Debug("Using throwing skill");
                    throwingSkill = new ThrowingSkillHelper(___m_character.GetSkillLevel(CustomSkill.GetCustomSkillType()), ___m_weapon.m_shared.m_skillType);
                    __instance.m_skillAccuracy = true;
                    __instance.m_projectileAccuracy = 0f;
                    __instance.m_projectileAccuracyMin = 2f + (float)rand.NextDouble();
                    __instance.m_projectileVel += Mathf.Lerp(0f, 3f, throwingSkill.ThrowingFactor);
                }
                else
                {
                    __instance.m_skillAccuracy = false;
                }

                if (Log.LogLevel >= Logging.LogLevels.Trace)
                    Log.Trace("Projectile m_attackProjectile " + __instance.m_attackProjectile?.name + " is configured");

                // With the loot plugin present, the unpatched burst runs here and the original,
                // with any other patches on it, is skipped.
                if (EpicLootDetected())
                {
                    Log.Debug("Skipping other Attack FireProjectileBurst patches");
                    ReversePatches.FireProjectile_Burst.RunUnpatched(__instance);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// VeryHigh priority runs this first among the postfixes, so the new projectile is
            /// activated and tagged before others see it.
            /// </summary>
            [HarmonyPriority(HarmonyLib.Priority.VeryHigh)]
            private static void Postfix(Attack __instance, Character ___m_character, ItemData ___m_weapon, ref bool __state)
            {
                Log.Trace("Attack_FireProjectileBurst_Patch postfix");
                if (__state && ___m_weapon != null && IsThrow())
                {
                    ActivateProjectile(___m_weapon.m_lastProjectile.gameObject);
                }
            }
        }

        [HarmonyPatch(typeof(Projectile), "Setup")]
        private static class Projectile_Setup_Patch
        {
            private static void Postfix(Projectile __instance, Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemData item, ZNetView ___m_nview)
            {
                Log.Trace("Projectile_Setup_Patch postfix");

                // Only projectiles of the local player with a source item are adjusted.
                if (owner != Player.m_localPlayer || item == null) return;

                GameObject projectile = __instance.gameObject;

                if (TryGetActiveNonWeapon(item, out NonWeapon nonWeapon))
                {
                    Log.Debug("Setting local scale for non-item types");
                    projectile.transform.localScale = nonWeapon.localScale;
                }

                if (Prototypes.IsConfigured(item.m_shared.m_name) && IsThrow())
                {
                    Log.Debug("Projectile Setup postfix");

                    if (item.m_shared.m_skillType == SkillType.Blocking)
                    {
                        Log.Debug("Set Shield orientation");
                        // Shields are tilted by -70 degrees when thrown underhand and by 15
                        // otherwise. The rotateVisual value feeds the spin in
                        // Projectile_UpdateRotation.
                        __instance.transform.rotation *= Quaternion.Euler(new Vector3(0f, 0f, Cfg.throwUnderhand.Value ? -70f : 15f));
                        __instance.m_rotateVisual = SHIELD_REV_DEG;
                    }

                    if (item.m_shared.m_itemType == ItemType.Torch)
                    {
                        // The torch's flame child is turned on so the thrown torch appears lit.
                        projectile.transform.Find("attach").Find("equiped").gameObject.SetActive(true);
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Skills), "GetSkillLevel")]
        private static class Skills_GetSkillLevel_Patch
        {
            /// <summary>
            /// During a skill-based throw, the level of the weapon's own skill is blended with the
            /// throwing skill as (base + 2 × throwing) / 3. Axes 30 and throwing 60 give 50.
            /// </summary>
            [HarmonyPostfix]
            private static void Skills_GetSkillLevel_Postfix(Skills __instance, SkillType skillType, ref float __result, Player ___m_player)
            {
                if (___m_player == Player.m_localPlayer && Cfg.useSkill.Value && throwingSkill != null
                    && throwingSkill.CurrentAttackSkill == skillType && throwingSkill.ThrowingLevel > 0f)
                {
                    __result = (__result + throwingSkill.ThrowingLevel * 2f) / 3f;
                }
            }
        }

        [HarmonyPatch(typeof(SEMan), "ModifyAttack")]
        private static class SEMan_ModifyAttack_Patch
        {
            /// <summary>
            /// Reshapes damage types for the local player's secondary attacks. The private attack
            /// fields are read through Traverse, and thrown is true only for projectile attacks.
            /// </summary>
            private static void Postfix(SEMan __instance, ref SkillType skill, ref HitData hitData, Character ___m_character)
            {
                Log.Trace("SEMan_ModifyAttack_Patch_Postfix");

                if (___m_character != Player.m_localPlayer) return;

                Player player = ___m_character as Player;
                Traverse playerTraverse = Traverse.Create(player);
                bool isSecondary = playerTraverse.Field("m_currentAttackIsSecondary").GetValue<bool>();
                Attack attack = playerTraverse.Field("m_currentAttack").GetValue<Attack>();
                ItemData weapon = attack?.GetWeapon();

                if (attack == null || weapon == null || !isSecondary) return;

                bool thrown = attack.m_attackType == Attack.AttackType.Projectile;

                switch (skill)
                {
                    // A melee spear secondary turns pierce into blunt only when there is no blunt
                    // damage already.
                    case SkillType.Spears:
                        if (!thrown && hitData.m_damage.m_pierce != 0f && hitData.m_damage.m_blunt == 0f)
                        {
                            hitData.m_damage.m_blunt = hitData.m_damage.m_pierce;
                            hitData.m_damage.m_pierce = 0f;
                        }
                        break;
                    case SkillType.Axes:
                        // Thrown axes lose chop damage. A two-handed axe's melee secondary turns
                        // slash into blunt.
                        if (thrown)
                        {
                            hitData.m_damage.m_chop = 0f;
                        }
                        else if (weapon.m_shared.m_itemType == ItemType.TwoHandedWeapon
                            && hitData.m_damage.m_slash != 0f && hitData.m_damage.m_blunt == 0f)
                        {
                            hitData.m_damage.m_blunt = hitData.m_damage.m_slash;
                            hitData.m_damage.m_slash = 0f;
                        }
                        break;
                    case SkillType.Knives:
                        // Thrown knives add their slash damage to pierce.
                        if (thrown && hitData.m_damage.m_slash != 0f)
                        {
                            hitData.m_damage.m_pierce += hitData.m_damage.m_slash;
                            hitData.m_damage.m_slash = 0f;
                        }
                        break;
                    case SkillType.Swords:
                        // Swords turn slash into pierce unless the player is dual wielding, and
                        // this applies whether or not the sword is thrown.
                        if (!IsDualWielding(player) && hitData.m_damage.m_slash != 0f && hitData.m_damage.m_pierce == 0f)
                        {
                            hitData.m_damage.m_pierce = hitData.m_damage.m_slash;
                            hitData.m_damage.m_slash = 0f;
                        }
                        break;
                    case SkillType.Polearms:
                        // A melee polearm secondary turns pierce into slash.
                        if (!thrown && hitData.m_damage.m_pierce != 0f && hitData.m_damage.m_slash == 0f)
                        {
                            hitData.m_damage.m_slash = hitData.m_damage.m_pierce;
                            hitData.m_damage.m_pierce = 0f;
                        }
                        break;
                }

                Log.Debug(string.Format("Item {0} skill {1} Damages blunt {2} slash {3} pierce {4}",
                    weapon.m_shared.m_name, skill, hitData.m_damage.m_blunt, hitData.m_damage.m_slash, hitData.m_damage.m_pierce));
            }
        }

        [HarmonyPatch(typeof(Attack), "Stop")]
        private static class Attack_Stop_Patch
        {
            /// <summary>
            /// Records whether the attack stopped before finishing while it was still in progress,
            /// which is what the postfix treats as interrupted.
            /// </summary>
            private static void Prefix(Attack __instance, Character ___m_character, bool ___m_attackDone, bool ___m_wasInAttack, out bool __state)
            {
                Log.Trace("Attack_Stop_Patch prefix");
                __state = !___m_attackDone && ___m_wasInAttack;
            }

            private static void Postfix(Attack __instance, Character ___m_character, bool __state)
            {
                Log.Trace("Attack_Stop_Patch postfix");

                if (___m_character != Player.m_localPlayer) return;

                if (__state) RestoreInterrupted(__instance);

                // Forced throw and the skill helper apply to one attack only, cleared after the
                // interrupted-throw clean-up has read the forced flag.
                forceThrowingAttack = false;
                throwingSkill = null;
            }

            /// <summary>
            /// Only configured throws are handled. A projectile throw gets its shield type
            /// restored, a re-equip scheduled and its built projectile destroyed, while tankards
            /// get their ammo and start effect back.
            /// </summary>
            private static void RestoreInterrupted(Attack __instance)
            {
                ItemData weapon = __instance.GetWeapon();
                if (weapon?.m_dropPrefab == null || !Prototypes.IsConfigured(weapon.m_shared?.m_name) || !IsThrow()) return;

                string prefabName = Utils.UnClonifiedName(weapon.m_dropPrefab.name);
                bool restoreReplaced = false;

                if (__instance.m_attackType == Attack.AttackType.Projectile)
                {
                    if (prefabName.Contains("Shield"))
                    {
                        weapon.m_shared.m_itemType = ItemType.Shield;
                        if (shieldReplacedWeapon != null && shieldReplacedWeapon.m_shared.m_skillType != SkillType.Unarmed)
                        {
                            restoreReplaced = true;
                        }
                    }

                    // Returnable weapons in mjolnir mode are skipped because they come back on
                    // their own; the re-equip also needs auto-equip to be on.
                    if ((!Cfg.mjolnirMode.Value || !returnables.Contains(prefabName)) && Cfg.autoEquip.Value)
                    {
                        Log.Debug("Triggered re-equip");
                        _modinstance.StartCoroutine(_modinstance.Co_WaitEquip(restoreReplaced ? shieldReplacedWeapon : weapon, false));
                    }
                    // Cleared here whether or not the re-equip was scheduled, so it applies to one
                    // shield throw only.
                    shieldReplacedWeapon = null;

                    // Only a built projectile is destroyed; a weapon's native projectile prefab is
                    // left alone.
                    if (__instance.m_attackProjectile != null && !Prototypes.TryGetNativeProjectile(weapon, out GameObject nativeProjectile))
                    {
                        Log.Debug("Cleaning up pseudo-projectile");
                        ZNetScene.instance.Destroy(__instance.m_attackProjectile);
                    }
                }

                // An empty ammo type marks a tankard still altered by the StartAttack prefix.
                if (prefabName.Contains("Tankard") && string.IsNullOrWhiteSpace(weapon.m_shared.m_ammoType))
                {
                    Log.Debug("Restoring Tankard animations");
                    weapon.m_shared.m_ammoType = "mead";
                    weapon.m_shared.m_startEffect = tankardEffectList;
                }
            }
        }

        [HarmonyPatch(typeof(Projectile), "OnHit")]
        private static class Projectile_OnHit_Patch
        {
            /// <summary>
            /// A flagged projectile of the local player raises the throwing skill by 1 for each
            /// valid character it hits. Registered items that are not weapons also hand their
            /// effect scale to the next effect creation.
            /// </summary>
            [HarmonyPrefix]
            private static void Projectile_OnHit_Patch_Prefix(Projectile __instance, Collider collider, Vector3 hitPoint, bool water, ZNetView ___m_nview, Character ___m_owner)
            {
                Log.Trace("Projectile_OnHit_AfterHunting_Patch_Prefix");

                if (___m_owner != Player.m_localPlayer) return;

                ZDO zdo = ___m_nview?.GetZDO();
                if (zdo != null && zdo.GetBool(Z_MAXAXE, false))
                {
                    GameObject hitObject = collider ? Projectile.FindHitObject(collider) : null;
                    IDestructible destructible = hitObject ? hitObject.GetComponent<IDestructible>() : null;
                    if (destructible is Character && IsValidTarget(destructible, ___m_owner, __instance))
                    {
                        ___m_owner.RaiseSkill(CustomSkill.GetCustomSkillType(), 1f);
                    }
                }

                if (TryGetActiveNonWeapon(__instance.gameObject.name, out NonWeapon nonWeapon) && nonWeapon.effectGroup.scale != 1f)
                {
                    scaleEffect = nonWeapon;
                    Log.Debug("Setting up effects to scale");
                    return;
                }
                scaleEffect = null;
            }
        }

        [HarmonyPatch(typeof(ZSyncAnimation), "RPC_SetTrigger")]
        private static class ZSyncAnimation_RPC_SetTrigger_Patch
        {
            [HarmonyAfter(new string[] { "org.bepinex.plugins.dualwield" })]
            private static void Prefix(ZSyncAnimation __instance, string name)
            {
                if (name == "sword_secondary" && DualWieldDetected()
                    && Player.m_localPlayer.GetRightItem().m_shared.m_skillType == SkillType.Spears)
                {
                    Log.Debug("Resetting RAC");
                    Animator animator = Traverse.Create(Player.m_localPlayer).Field("m_animator").GetValue<Animator>();
                    Log.Trace(string.Format("Replacing RAC {0} with original {1}", animator.runtimeAnimatorController.GetHashCode(), originalRAC.GetHashCode()));
                    animator.runtimeAnimatorController = originalRAC;
                }
            }
        }

        [HarmonyPatch(typeof(EffectList), "Create")]
        private static class EffectList_Create_Patch
        {
            /// <summary>
            /// The scale passed to Create is replaced for the first effect list that holds an
            /// enabled, scalable prefab from the item's effect group, and scaleEffect is then
            /// cleared.
            /// </summary>
            private static void Prefix(EffectList __instance, Vector3 basePos, Quaternion baseRot, Transform baseParent, ref float scale, int variant)
            {
                if (scaleEffect == null || __instance.m_effectPrefabs == null) return;

                Log.Debug("EffectList_Create_Patch prefix");
                foreach (EffectList.EffectData effect in __instance.m_effectPrefabs)
                {
                    if (scaleEffect.effectGroup.effects.Contains(effect.m_prefab.name) && effect.m_enabled && effect.m_scale)
                    {
                        scale = scaleEffect.effectGroup.scale;
                        scaleEffect = null;
                        Log.Debug("Scaled effects");
                        return;
                    }
                }
            }
        }
        #endregion Attack Patches

        #region Drop and Pickup Patches
        [HarmonyPatch(typeof(InventoryGrid), "DropItem")]
        private static class InventoryGrid_DropItem_Patch
        {
            /// <summary>
            /// With stacking off, a drag drop moves one item at a time, and dropping onto an
            /// identical item is cancelled so the two do not merge.
            /// </summary>
            private static bool Prefix(InventoryGrid __instance, Inventory fromInventory, ItemData item, ref int amount, Vector2i pos, Inventory ___m_inventory)
            {
                Log.Trace("InventoryGrid_DropItem " + item?.m_shared.m_name + " to " + ___m_inventory.GetName());

                if (item != null && !Cfg.stackableWeapons.Value && IsStackableWeapon(item))
                {
                    amount = 1;
                    ItemData target = ___m_inventory.GetItemAt(pos.x, pos.y);
                    if (target != null && target.m_shared.m_name == item.m_shared.m_name
                        && target.m_quality == item.m_quality && target.m_variant == item.m_variant)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(ItemDrop), "DropItem")]
        private static class ItemDrop_DropItem_Patch
        {
            /// <summary>
            /// Only items whose last projectile carries the mod flag are affected. One item of a
            /// stack is dropped, and a thrown shield becomes a shield again on the ground.
            /// </summary>
            private static void Prefix(ItemDrop __instance, ItemData item, ref int amount, Vector3 position, Quaternion rotation, ZNetView ___m_nview, ref bool __state)
            {
                Log.Trace("ItemDrop_DropItem_Patch prefix");
                __state = false;

                if (item?.m_lastProjectile != null && IsMaxAxeProjectile(item.m_lastProjectile, null))
                {
                    __state = true;
                    if (Cfg.stackableWeapons.Value && item.m_stack > 1)
                    {
                        Log.Debug("Overriding stack size to drop 1");
                        amount = 1;
                    }
                    if (item.m_dropPrefab != null && item.m_dropPrefab.name.Contains("Shield"))
                    {
                        item.m_shared.m_itemType = ItemType.Shield;
                    }
                }
            }

            /// <summary>
            /// Finishes a throw once the weapon lands as a dropped item. __state from the prefix
            /// marks thrown mod items.
            /// </summary>
            private static void Postfix(ItemDrop __result, ItemData item, ref int amount, Vector3 position, Quaternion rotation, ZNetView ___m_nview, ref bool __state)
            {
                Log.Trace("ItemDrop_DropItem_Patch postfix");

                // A broken item dropped by the durability patch only gets a finder and skips the
                // throw handling.
                if (wasDropped)
                {
                    wasDropped = false;
                    Log.Debug("Adding finder for dropped " + __result.gameObject.name);
                    _modinstance.StartCoroutine(_modinstance.Co_Finder(__result.gameObject));
                    return;
                }

                if (!__state) return;

                if (__result?.gameObject != null && __result.gameObject.name != "Torch(Clone)")
                {
                    // A returnable weapon in mjolnir mode is made kinematic and tagged, and
                    // Player_FixedUpdate then pulls it back each physics step.
                    if (Cfg.mjolnirMode.Value && item?.m_dropPrefab != null && returnables.Contains(item.m_dropPrefab.name))
                    {
                        returningWeapon = __result.gameObject;
                        inReturnableAttack = true;
                        PostActiveProjectileSetup(returningWeapon);
                        if (returningWeapon.TryGetComponent(out Rigidbody body))
                        {
                            Log.Debug("Neither rain, nor snow, nor gloom of night shall keep Frostner from returning");
                            body.collisionDetectionMode = CollisionDetectionMode.Discrete;
                            body.isKinematic = true;
                        }
                    }
                    else
                    {
                        // With a particular overhaul plugin loaded, thrown spears get a tall box
                        // collider of their own.
                        if (TerraheimDetected() && item.m_shared.m_skillType == SkillType.Spears)
                        {
                            BoxCollider box = __result.gameObject.AddComponent<BoxCollider>();
                            box.center = new Vector3(0f, 1.2f, 0f);
                            box.size = new Vector3(0.2f, 2.4f, 0.1f);
                            box.enabled = true;
                        }
                        Log.Debug("Adding finder for thrown " + __result.gameObject.name);
                        _modinstance.StartCoroutine(_modinstance.Co_Finder(__result.gameObject));
                    }
                }

                // Throwing the last item of a stack switches to melee mode when auto-melee is on.
                if (item != null && item.m_stack == 1 && Cfg.autoMelee.Value)
                {
                    Cfg.useMelee.Value = true;
                    _modinstance.DisplayThrowableState();
                }

                if (item != null && item.m_stack > 1)
                {
                    // The items left in the stack get full durability, as in the durability patch.
                    item.m_durability = MaxLeveledDurability(item);
                }

                __result.m_itemData.m_equiped = false;

                // A thrown torch stays lit until Co_Extinguish hides its flame.
                if (__result != null && __result.m_itemData?.m_shared?.m_itemType == ItemType.Torch)
                {
                    Transform flame = __result.gameObject.transform.root.Find("attach").Find("equiped");
                    flame.gameObject.SetActive(true);
                    _modinstance.StartCoroutine(_modinstance.Co_Extinguish(flame.gameObject));
                }
            }
        }

        [HarmonyPatch(typeof(Humanoid), "Pickup")]
        private static class Humanoid_Pickup_Patch
        {
            /// <summary>
            /// The item data is cloned before pickup, since the dropped object may be gone
            /// afterwards. Picking up the returning weapon clears the return state.
            /// </summary>
            private static void Prefix(Humanoid __instance, GameObject go, bool autoequip, bool autoPickupDelay, out PickupState __state)
            {
                Log.Trace("Humanoid_Pickup_Patch prefix");
                __state = new PickupState();
                ItemDrop itemDrop = go.GetComponent<ItemDrop>();
                __state.State = false;
                __state.Item = itemDrop?.m_itemData?.Clone();

                if (__instance == Player.m_localPlayer && returningWeapon != null && go == returningWeapon)
                {
                    __state.State = true;
                    inReturnableAttack = false;
                    Log.Debug(Utils.UnClonifiedName(go.name) + " returned");
                    returningWeapon = null;
                }
            }

            /// <summary>
            /// If the returning weapon cannot be picked up, it becomes a normal physics item with
            /// auto-pickup, a collider and a finder.
            /// </summary>
            private static void Postfix(Humanoid __instance, GameObject go, bool autoequip, bool autoPickupDelay, ref PickupState __state, bool __result)
            {
                if (__state.State && !__result)
                {
                    if (go.TryGetComponent(out Rigidbody body) && go.TryGetComponent(out ItemDrop itemDrop))
                    {
                        body.isKinematic = false;
                        itemDrop.m_autoDestroy = false;
                        itemDrop.m_autoPickup = true;
                        BoxCollider box = go.AddComponent<BoxCollider>();
                        box.center = new Vector3(0f, 0.5f, 0f);
                        box.size = new Vector3(0.2f, 1f, 0.1f);
                        box.enabled = true;
                        _modinstance.StartCoroutine(_modinstance.Co_Finder(go));
                    }
                }
                else if (__instance == Player.m_localPlayer && __state.Item != null && __result)
                {
                    ItemData picked = __state.Item;
                    ItemData leftItem = __instance.GetLeftItem();
                    // After a successful pickup, a shield is equipped when auto-equip shields is
                    // on and the left hand is empty, and a returned weapon is equipped as well.
                    // The match is by name, through the coroutine with forceWeapon set.
                    bool equipShield = Cfg.autoEquipShields.Value && autoequip
                        && picked.m_shared.m_itemType == ItemType.Shield && leftItem == null;

                    if (equipShield || __state.State)
                    {
                        ItemData owned = __instance.GetInventory().GetAllItems().Find(x => x.m_shared.m_name == picked.m_shared.m_name);
                        if (owned != null && !__instance.IsItemEquiped(owned))
                        {
                            _modinstance.StartCoroutine(_modinstance.Co_WaitEquip(owned, true));
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(ItemDrop), "Load")]
        public static class ItemDrop_Load_Patch
        {
            /// <summary>
            /// Flagged items loaded from the network keep auto-pickup off, as they had at launch.
            /// </summary>
            public static void Postfix(ItemDrop __instance, ZNetView ___m_nview)
            {
                if (IsMaxAxeProjectile(___m_nview))
                {
                    Log.Trace("Set thrown item autoPickup off");
                    __instance.m_autoPickup = false;
                }
            }
        }
        #endregion Drop and Pickup Patches

        #region Motion Patches
        [HarmonyPatch(typeof(Projectile), "UpdateRotation")]
        private static class Projectile_UpdateRotation_Patch
        {
            /// <summary>
            /// Thrown shields spin their attach child around the projectile's up axis, and the
            /// vanilla rotation is skipped.
            /// </summary>
            private static bool Prefix(Projectile __instance, float dt, ItemData ___m_spawnItem)
            {
                if (___m_spawnItem == null || ___m_spawnItem.m_shared.m_itemType != ItemType.Shield) return true;

                Transform attach = __instance.transform.Find("attach");
                if (attach != null) attach.Rotate(__instance.transform.up, __instance.m_rotateVisual * dt, Space.World);
                return false;
            }
        }

        [HarmonyPatch(typeof(Player), "FixedUpdate")]
        public static class Player_FixedUpdate_Patch
        {
            /// <summary>
            /// Each physics step moves the returning weapon toward a point 1.5 up, 0.5 right and
            /// 0.25 forward of the player. At a speed of 20 and 0.02 s steps it moves 0.4 units,
            /// and pickup is tried within 0.5.
            /// </summary>
            private static void Postfix(Player __instance)
            {
                if (__instance != Player.m_localPlayer) return;

                if (returningWeapon != null)
                {
                    Transform playerTransform = __instance.transform;
                    Transform weaponTransform = returningWeapon.transform;

                    weaponTransform.LookAt(playerTransform, playerTransform.up * 1.5f + playerTransform.right * 0.4f);
                    // Mjolnir and other returnables use different extra rotations so they point at
                    // the player during the return.
                    if (Utils.UnClonifiedName(weaponTransform.name) == "Mjolnir")
                    {
                        weaponTransform.rotation *= Quaternion.Euler(180f, 180f, 0f);
                    }
                    else
                    {
                        weaponTransform.rotation *= Quaternion.Euler(0f, 180f, -90f);
                    }

                    Vector3 target = playerTransform.position + playerTransform.up * 1.5f + playerTransform.right * 0.5f + playerTransform.forward * 0.25f;
                    weaponTransform.position = Vector3.MoveTowards(weaponTransform.position, target, returnSpeed * Time.fixedDeltaTime);

                    if (Log.LogLevel >= Logging.LogLevels.Trace)
                        Log.Trace(string.Format("Player FixedUpdate returning {0} target {1}", weaponTransform.position, target));

                    if (Vector3.Distance(weaponTransform.position, target) < 0.5f)
                    {
                        Log.Debug("Attempting pickup");
                        if (__instance.Pickup(returningWeapon, true, false))
                        {
                            inReturnableAttack = false;
                            returningWeapon = null;
                        }
                    }
                }
                else if (inReturnableAttack)
                {
                    Log.Info("Returning item has been captured");
                    inReturnableAttack = false;
                }
            }
        }

        [HarmonyPatch(typeof(Projectile), "FixedUpdate")]
        private static class Projectile_FixedUpdate_Patch
        {
            /// <summary>
            /// Better dynamics subtracts drag from velocity as k × v × dt. With k 0.35, v 20 and dt
            /// 0.02, the speed drops to 19.86.
            /// </summary>
            private static void Prefix(ref Projectile __instance, Character ___m_owner)
            {
                if (___m_owner != Player.m_localPlayer) return;

                ItemData item = __instance.gameObject.GetComponent<ItemDrop>()?.m_itemData;
                if (item != null && Prototypes.IsConfigured(item.m_shared.m_name) && Cfg.gravity.Value == Dynamics.Better)
                {
                    Traverse velocityField = Traverse.Create(__instance).Field("m_vel");
                    Vector3 velocity = velocityField.GetValue<Vector3>();
                    velocity -= GetDragFactor(item) * velocity * Time.fixedDeltaTime;
                    velocityField.SetValue(velocity);
                }
            }

            /// <summary>
            /// After each vanilla update, a fixed tilt is applied by skill so that thrown axes and
            /// clubs face forward. Shields with a variant get their style.
            /// </summary>
            private static void Postfix(ref Projectile __instance, Character ___m_owner)
            {
                if (___m_owner != Player.m_localPlayer) return;

                ItemData item = __instance.gameObject.GetComponent<ItemDrop>()?.m_itemData;
                if (item == null || !Prototypes.IsConfigured(item.m_shared.m_name)) return;

                switch (item.m_shared.m_skillType)
                {
                    case SkillType.Axes:
                        __instance.transform.rotation *= Quaternion.Euler(-45f, 0f, -90f);
                        break;
                    case SkillType.Clubs:
                        if (item.m_shared.m_name == "$item_mjolnir")
                        {
                            __instance.transform.rotation *= Quaternion.Euler(-210f, 0f, 0f);
                        }
                        else
                        {
                            __instance.transform.rotation *= Quaternion.Euler(-30f, 0f, -90f);
                        }
                        break;
                    case SkillType.Blocking:
                        if (item.m_variant > 0) __instance.gameObject.GetComponentInChildren<ItemStyle>()?.Setup(item.m_variant);
                        break;
                }
            }
        }
        #endregion Motion Patches

        #region Startup Patches
        [HarmonyPatch(typeof(FejdStartup), "Awake")]
        private class FejdStartup_Awake_Patch
        {
            /// <summary>
            /// Registers the Harmony ids of known plugins for detection, adds exclusions, including
            /// an anonymous damage postfix if one is found, and then unpatches the excluded mods'
            /// conflicting patches.
            /// </summary>
            private static void Postfix(FejdStartup __instance)
            {
                Log.Debug("FejdStartup Awake postfix");

                HarmonyHelper.GetDetectionSet(new Dictionary<string, string>()
                {
                    { "org.bepinex.plugins.dualwield", "Dual Wield" },
                    { "modauthorone.mods.epicloot", "Epic Loot" },
                    { "ModAuthorTwo.Mjolnir", "Mjolnir" },
                    { "modauthorone.mods.equipmentandquickslots", "Equipment and Quickslots" },
                    { "ModAuthorFour.Terraheim", "Terraheim" },
                    { "com.SecondaryAttacks.patch", "Secondary Attacks" },
                    { "org.bepinex.plugins.jewelcrafting", "Jewelcrafting" },
                    { "modauthorthree.WeaponHolsterOverhaul", "Weapon Holster Overhaul" },
                    { "modauthorthree.CombatIncentivesREwrite", "Combat Incentives Rewrite" },
                    { "modauthorfive.mods.adventurebackpacks", "Adventure Backpacks" },
                    { "modauthorthree.Hunting", "Hunting" }
                });

                HarmonyHelper.AddExclusion("com.SecondaryAttacks.patch");

                string anonymousPatch = HarmonyHelper.AddAnonymousPatch("RPC_Damage", HarmonyHelper.PatchType.Postfix, "Valheim Combat Incentives", "PostfixOnDamage");
                if (anonymousPatch != null) HarmonyHelper.AddExclusion(anonymousPatch);

                HarmonyHelper.UnpatchMods(harmony);
            }
        }

        [HarmonyPatch(typeof(FejdStartup), "SetupObjectDB")]
        private class FejdStartup_SetupObjectDB_Patch
        {
            /// <summary>
            /// VeryLow priority runs this after other postfixes, so items added by other mods are
            /// already in the prefab ObjectDB when stack sizes are applied.
            /// </summary>
            [HarmonyPriority(HarmonyLib.Priority.VeryLow)]
            private static void Postfix(FejdStartup __instance, GameObject ___m_objectDBPrefab)
            {
                ObjectDB objectDB = ___m_objectDBPrefab.GetComponent<ObjectDB>();
                UpdateObjectDb(objectDB, Cfg.stackableWeapons.Value);
            }
        }

        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        private class ObjectDB_Awake_Patch
        {
            /// <summary>
            /// Once the live instance exists, the effects are reset and every registered item that
            /// is not a weapon is turned into a weapon.
            /// </summary>
            private static void Postfix(ObjectDB __instance, ObjectDB ___m_instance)
            {
                Log.Debug("ObjectDB_Awake postfix");
                if (___m_instance != null)
                {
                    Log.Debug("Weaponizing prototypes");
                    Prototypes.ResetNonWeaponEffects();
                    foreach (NonWeapon nonWeapon in throwableNonWeapons.Values)
                    {
                        Prototypes.Weaponize(nonWeapon);
                    }
                }
            }
        }
        #endregion Startup Patches

        #region Player Patches
        [HarmonyPatch(typeof(Player), "Update")]
        public static class Player_Update_Patch
        {
            /// <summary>
            /// Handles the mode toggle and the throw keys for the local player only, and only when
            /// OkToKey allows it. The throw keys can fire on release or on press.
            /// </summary>
            private static void Prefix(Player __instance)
            {
                if (__instance != Player.m_localPlayer || !OkToKey(__instance)) return;

                if (Cfg.toggleMeleeKey.IsKeyPressed())
                {
                    Log.Debug("Toggle Melee key is down");
                    Cfg.useMelee.Value = !Cfg.useMelee.Value;
                    _modinstance.DisplayThrowableState();
                }

                bool throwShield = Cfg.useKeyRelease.Value ? Cfg.throwShieldKey.IsKeyReleased() : Cfg.throwShieldKey.IsKeyPressed();
                if (throwShield)
                {
                    Log.Debug("Throw Shield key is activated");
                    if (Cfg.enableShields.Value)
                    {
                        // For a shield throw, the right-hand item is saved and the shield is
                        // unequipped. The shield is equipped again as a one-handed weapon so that
                        // it goes to the right hand; its type is restored and a throw is forced.
                        ItemData shield = __instance.GetInventory().GetEquipedtems().Find(x => x.m_dropPrefab != null && x.m_dropPrefab.name.Contains("Shield"));
                        if (shield?.m_dropPrefab != null && !prefabExcludes.Contains(shield.m_dropPrefab.name))
                        {
                            shieldReplacedWeapon = Player.m_localPlayer.GetRightItem();
                            __instance.UnequipItem(shield, true);
                            shield.m_shared.m_itemType = ItemType.OneHandedWeapon;
                            shieldVariant = shield.m_variant;
                            __instance.EquipItem(shield, true);
                            shield.m_shared.m_itemType = ItemType.Shield;
                            ForceThrow(__instance);
                        }
                    }
                }

                bool throwOne = Cfg.useKeyRelease.Value ? Cfg.throwOneKey.IsKeyReleased() : Cfg.throwOneKey.IsKeyPressed();
                if (throwOne)
                {
                    // Throw One needs the current weapon to pass IsThrowable.
                    ItemData weapon = __instance.GetCurrentWeapon();
                    if (weapon != null && IsThrowable(weapon))
                    {
                        Log.Debug("Throwing One");
                        ForceThrow(__instance);
                    }
                }
            }

            /// <summary>
            /// Starts a forced throw; when it does not start, the flag is put back as it was, so it
            /// stays only for an attack in progress.
            /// </summary>
            private static void ForceThrow(Player player)
            {
                bool wasForced = forceThrowingAttack;
                forceThrowingAttack = true;
                if (!player.StartAttack(null, true)) forceThrowingAttack = wasForced;
            }
        }

        [HarmonyPatch(typeof(Player), "OnSpawned")]
        private static class Player_OnSpawned_Patch
        {
            /// <summary>
            /// Saves the animator controller for the dual-wield spear fix and resets the prototype
            /// cache for the new character.
            /// </summary>
            private static void Postfix(Player __instance)
            {
                Log.Debug("Player_OnSpawned_Patch postfix");
                _modinstance.DisplayThrowableState();
                Animator animator = Traverse.Create(__instance).Field("m_animator").GetValue<Animator>();
                originalRAC = animator.runtimeAnimatorController;
                Log.Debug(string.Format("Saving original RAC {0}", originalRAC.GetHashCode()));
                Prototypes.ResetCache();
            }
        }
        #endregion Player Patches

        #region Gui Patches
        [HarmonyPatch(typeof(InventoryGui), "UpdateRecipe")]
        private static class InventoryGui_UpdateRecipe_Patch
        {
            /// <summary>
            /// After a holster plugin's patch, crafting or upgrading a throwable stack of more than
            /// one is blocked with a tooltip and label.
            /// </summary>
            [HarmonyAfter(new string[] { "org.bepinex.plugins.jewelcrafting" })]
            private static void Postfix(InventoryGui __instance, Player player, float dt, KeyValuePair<Recipe, ItemData> ___m_selectedRecipe)
            {
                if (___m_selectedRecipe.Key == null || ___m_selectedRecipe.Value == null) return;

                ItemData item = ___m_selectedRecipe.Value;
                if (item.m_stack > 1 && IsThrowable(item))
                {
                    __instance.m_craftButton.GetComponent<UITooltip>().m_text = "Item must be unstacked";
                    __instance.m_itemCraftType.gameObject.SetActive(true);
                    __instance.m_craftButton.interactable = false;
                    __instance.m_itemCraftType.text = Localization.instance.Localize("Item must be unstacked");
                }
            }
        }

        [HarmonyPatch(typeof(ItemData), "IsEquipable")]
        private static class ItemDropItemData_IsEquipable_Patch
        {
            /// <summary>
            /// For registered items that are not weapons, equipping follows their config switch and
            /// the vanilla check is skipped; all other items use the vanilla rule.
            /// </summary>
            private static bool Prefix(ItemData __instance, ref bool __result)
            {
                if (__instance.m_dropPrefab != null
                    && throwableNonWeapons.TryGetValue(__instance.m_dropPrefab.name.GetStableHashCode(), out NonWeapon nonWeapon))
                {
                    __result = nonWeapon.configEntry.Value;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(ItemData), "IsWeapon")]
        private static class ItemDropItemData_IsWeapon_Patch
        {
            /// <summary>
            /// Only active items that are not weapons report true. Disabled ones fall through to
            /// the vanilla check.
            /// </summary>
            private static bool Prefix(ItemData __instance, ref bool __result)
            {
                if (__instance?.m_dropPrefab?.name != null && TryGetActiveNonWeapon(__instance, out NonWeapon nonWeapon))
                {
                    __result = nonWeapon.configEntry.Value;
                    return false;
                }
                return true;
            }
        }

        [HarmonyPatch(typeof(InventoryGrid), "UpdateGui")]
        private static class InventoryGrid_UpdateGui_Patch
        {
            /// <summary>
            /// Recolors and reorders the amount texts before each inventory grid redraw.
            /// </summary>
            private static void Prefix(InventoryGrid __instance, Player player, ItemData dragItem)
            {
                ReconfigGuiAmountText(Traverse.Create(__instance));
            }
        }

        [HarmonyPatch(typeof(HotkeyBar), "UpdateIcons")]
        private static class HotkeyBar_UpdateIcons_Patch
        {
            private static void Prefix(HotkeyBar __instance, Player player)
            {
                ReconfigGuiAmountText(Traverse.Create(__instance));
            }
        }
        #endregion Gui Patches

        #region Console Command
        [HarmonyPatch(typeof(Terminal), "TryRunCommand")]
        private static class Try_Run_Command_Patch
        {
            /// <summary>
            /// Handles commands starting with the lowercase mod name. For example, "maxaxe
            /// enableaxes=false" leaves command "enableaxes=false" after one separator character is
            /// skipped.
            /// </summary>
            private static void Prefix(Terminal __instance, ref string text)
            {
                if (text == null) return;

                string lowered = text.ToLower();
                if (!lowered.StartsWith(abbrMod)) return;

                string command = lowered.Length > abbrMod.Length ? lowered.Substring(abbrMod.Length + 1).Trim() : "";
                Log.Debug(Mod + " configuration command: " + command);

                // Reloads the config file from disk; anything else is read as a key=value pair
                // split on the first equals sign.
                if (command.Equals("config"))
                {
                    _modinstance.Config.Reload();
                }
                else
                {
                    string[] parts = command.Split(new string[] { "=" }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2)
                    {
                        // The text is already lowercase, so "True" works. Any value other than
                        // "true" sets a switch to false.
                        string value = parts[1].Trim();
                        switch (parts[0].Trim())
                        {
                            case "loglevel":
                                Cfg.debugLevel.Value = Utils.Guardrails<Logging.LogLevels>(value, Logging.LogLevels.Info);
                                break;
                            case "enableaxes":
                                Cfg.enableAxes.Value = value.Equals("true");
                                break;
                            case "enableknives":
                                Cfg.enableKnives.Value = value.Equals("true");
                                break;
                            case "enablespears":
                                Cfg.enableSpears.Value = value.Equals("true");
                                break;
                            case "enableclubs":
                                Cfg.enableClubs.Value = value.Equals("true");
                                break;
                            case "enableswords":
                                Cfg.enableSwords.Value = value.Equals("true");
                                break;
                            case "weapontankards":
                                Cfg.weaponTankards.Value = value.Equals("true");
                                break;
                            case "enableshields":
                                Cfg.enableShields.Value = value.Equals("true");
                                break;
                            case "enablepolearms":
                                Cfg.enablePolearms.Value = value.Equals("true");
                                break;
                            case "underhandshield":
                                Cfg.throwUnderhand.Value = value.Equals("true");
                                break;
                            case "automelee":
                                Cfg.autoMelee.Value = value.Equals("true");
                                break;
                            case "autoequip":
                                Cfg.autoEquip.Value = value.Equals("true");
                                break;
                            case "throwingstatus":
                                Cfg.throwingStatus.Value = value.Equals("true");
                                break;
                            case "allowtwohandedweapons":
                                Cfg.allow2Handed.Value = value.Equals("true");
                                break;
                            case "stackableweapons":
                                Cfg.stackableWeapons.Value = value.Equals("true");
                                break;
                            case "dynamics":
                                Cfg.gravity.Value = Utils.Guardrails<Dynamics>(value, Dynamics.Default);
                                break;
                            case "weaponstones":
                                Cfg.weaponStones.Value = value.Equals("true");
                                break;
                            case "weaponwisps":
                                Cfg.weaponWisps.Value = value.Equals("true");
                                break;
                            case "weaponeitr":
                                Cfg.weaponEitr.Value = value.Equals("true");
                                break;
                            case "weaponeggs":
                                Cfg.weaponEggs.Value = value.Equals("true");
                                break;
                            case "disableincompatible":
                                Cfg.disableIncompatible.Value = value.Equals("true");
                                break;
                            case "weaponfinder":
                                Cfg.weaponFinder.Value = Utils.Guardrails<Finders>(value, Finders.Wishbone);
                                break;
                            case "targetadjustment":
                                // Non-numeric values are ignored. Numbers pass through
                                // Utils.Guardrails with the bounds -20 and 20.
                                if (int.TryParse(value, out int adjustment)) Cfg.targetAdjustment.Value = Utils.Guardrails(adjustment, -20, 20);
                                break;
                        }
                    }
                }
                // Emptying the text keeps the terminal from running the command as its own.
                text = "";
            }
        }
        #endregion Console Command

        #region Enums
        /// <summary>
        /// Better turns on the weight-based launch speed, the lowered launch angle and the per-step
        /// drag; Default uses a flat speed of 20.
        /// </summary>
        public enum Dynamics
        {
            Default = 0,
            Better = 1,
        }

        /// <summary>
        /// None has no weaponFinders entry, so no finder effect appears.
        /// </summary>
        public enum Finders
        {
            Wishbone = 0,
            Autopick = 1,
            None = 2,
        }
        #endregion Enums
    }
}

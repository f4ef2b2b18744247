/*
 * Registers the mod's settings with the plugin's BepInEx config file and keeps each bound entry in
 * a static field that the rest of the mod reads. BepInExConfig must run once with the plugin
 * instance before any field is read, because every field is null until then. Plain ConfigEntry
 * fields are bound directly. Each DelegatedConfigEntry is built first, with a change callback
 * where one is given (LogChange, GroupsChange, StackableChange, ToggleSkill, ExcludeChange), and
 * then gets its bound ConfigEntry assigned. The Order values count down from 29 to 1 and set the
 * order in which the configuration manager lists the General, Skill and Throwing Dynamics entries.
 */
using BepInEx.Configuration;
using UnityEngine;
using static soldavex.ValheimMods.MaxAxe;

namespace soldavex.ValheimMods
{
  class Cfg
  {
    #region Config

    // Shortcuts
    private static KeyCode[] keyModifiers = { KeyCode.LeftAlt };
    /// <summary>
    /// The default toggle shortcut is Left Alt plus B, using the shared modifier array declared
    /// above.
    /// </summary>
    private static KeyboardShortcut toggleMeleeKeyDefault = new KeyboardShortcut(KeyCode.B, keyModifiers);
    /// <summary>
    /// Stays null until BepInExConfig wraps and binds it, like every config field in this class.
    /// </summary>
    public static DelegatedConfigEntry<KeyboardShortcut> toggleMeleeKey = null;

    /// <summary>
    /// The default is T with no modifier keys.
    /// </summary>
    private static KeyboardShortcut throwOneKeyDefault = new KeyboardShortcut(KeyCode.T);
    public static DelegatedConfigEntry<KeyboardShortcut> throwOneKey = null;

    /// <summary>
    /// The default is G with no modifier keys.
    /// </summary>
    private static KeyboardShortcut throwShieldKeyDefault = new KeyboardShortcut(KeyCode.G);
    public static DelegatedConfigEntry<KeyboardShortcut> throwShieldKey = null;

    // Melee
    public static ConfigEntry<bool> useMelee = null;

    // Custom Throwing Mode
    public static ConfigEntry<bool> useKeyRelease = null;

    // Weapon Types
    public static DelegatedConfigEntry<bool> enableAxes = null;
    public static DelegatedConfigEntry<bool> enableKnives = null;
    public static DelegatedConfigEntry<bool> enableSpears = null;
    public static DelegatedConfigEntry<bool> enableClubs = null;
    public static DelegatedConfigEntry<bool> enableSwords = null;
    /// <summary>
    /// The wrappers for the five item-group toggles (stones, wisps, eitr, eggs, tankards) are the
    /// only ones built with the GroupsChange callback. The weapon-type toggles above them have no
    /// callback.
    /// </summary>
    public static DelegatedConfigEntry<bool> weaponStones = null;
    public static DelegatedConfigEntry<bool> weaponWisps = null;
    public static DelegatedConfigEntry<bool> weaponEitr = null;
    public static DelegatedConfigEntry<bool> weaponEggs = null;
    public static DelegatedConfigEntry<bool> weaponTankards = null;
    
    // Shields 
    public static DelegatedConfigEntry<bool> enableShields = null;
    public static DelegatedConfigEntry<bool> throwUnderhand = null;

    /// <summary>
    /// An integer offset for the impact point. Binding limits it to -20..20, with a default of -7.
    /// </summary>
    public static DelegatedConfigEntry<int> targetAdjustment = null;
    public static DelegatedConfigEntry<Logging.LogLevels> debugLevel = null;
    public static DelegatedConfigEntry<Dynamics> gravity = null;
    public static DelegatedConfigEntry<bool> useSkill = null;
    /// <summary>
    /// A comma-delimited list of prefab names, such as "PrefabNameA,PrefabNameB". Its wrapper
    /// reports edits through ExcludeChange.
    /// </summary>
    public static DelegatedConfigEntry<string> externalExclude = null;
    public static DelegatedConfigEntry<bool> stackableWeapons = null;
    public static DelegatedConfigEntry<bool> mjolnirMode = null;
    public static DelegatedConfigEntry<bool> enablePolearms = null;
    public static DelegatedConfigEntry<bool> allow2Handed = null;

    public static ConfigEntry<bool> autoMelee = null;
    public static ConfigEntry<bool> autoEquip = null;
    public static ConfigEntry<bool> throwingStatus = null;

    /// <summary>
    /// Both are enum- or Color-typed entries bound without a wrapper, so nothing in this class
    /// reacts when they change.
    /// </summary>
    public static ConfigEntry<Finders> weaponFinder = null;
    public static ConfigEntry<Color> itemAmountColor = null;
    public static ConfigEntry<bool> forceSimpleTrail = null;

    // Mod Compatibility Setting
    public static ConfigEntry<bool> disableIncompatible = null;

    // Shield Settings
    public static ConfigEntry<bool> autoEquipShields = null;

    /// <summary>Sets config values using BepInEx.</summary>
    /// <param name="_instance">The running MaxAxe instance.</param>
    public static void BepInExConfig(BepInEx.BaseUnityPlugin _instance)
    {

      // The log level is bound before every other setting, and its value is copied into MaxAxe.Log
      // immediately. The wrapper is created with LogChange first, and the bound entry is then
      // assigned to its ConfigEntry, which is the pattern every delegated entry below follows.
      debugLevel = new DelegatedConfigEntry<Logging.LogLevels>(LogChange, false);
      debugLevel.ConfigEntry = _instance.Config.Bind<Logging.LogLevels>(
        "Utility", "LogLevel", Logging.LogLevels.Info,
        "Controls the level of information contained in the log. Set to 'Info' for normal use."
      );
      // Applies the loaded level to the shared logger at startup. Later edits are handed to the
      // LogChange callback given above.
      MaxAxe.Log.LogLevel = debugLevel.Value;

      useMelee = _instance.Config.Bind<bool>(
        "General", "MeleeAttack", true,
        new ConfigDescription("When True, uses a melee secondary attack. Toggled in-game using the ToggleMeleeAttack key.", null,
          new ConfigurationManagerAttributes { Order = 29 })
      );
      // The three shortcut wrappers are created without a change callback.
      toggleMeleeKey = new DelegatedConfigEntry<KeyboardShortcut>(false);
      toggleMeleeKey.ConfigEntry=
        _instance.Config.Bind<KeyboardShortcut>(
          "General", "ToggleMeleeAttack", toggleMeleeKeyDefault,
          new ConfigDescription("Press this key to toggle in-game between Throw and Melee mode for enabled weapons.", null,
          new ConfigurationManagerAttributes { Order = 28 })
        );
      throwOneKey = new DelegatedConfigEntry<KeyboardShortcut>(false);
      throwOneKey.ConfigEntry=
        _instance.Config.Bind<KeyboardShortcut>(
          "General", "ThrowOne", throwOneKeyDefault,
          new ConfigDescription("Press this key to throw the current weapon, regardless of Melee or Throw mode.", null,
          new ConfigurationManagerAttributes { Order = 27 })
        );
      // One flag governs both the ThrowOne and the ThrowShield keys. It decides whether the throw
      // fires on key release or on key press.
      useKeyRelease = _instance.Config.Bind<bool>(
        "General", "ThrowOnRelease", false,
        new ConfigDescription("Set to True to throw when the ThrowOne or ThrowShield keys are released instead of pressed.", null,
          new ConfigurationManagerAttributes { Order = 26 })
      );
      throwShieldKey = new DelegatedConfigEntry<KeyboardShortcut>(false);
      throwShieldKey.ConfigEntry =
      _instance.Config.Bind<KeyboardShortcut>(
        "General", "ThrowShield", throwShieldKeyDefault,
        new ConfigDescription("Press this key to throw an equipped round shield.", null,
        new ConfigurationManagerAttributes { Order = 25 })
      );
      throwUnderhand = new DelegatedConfigEntry<bool>(false);
      throwUnderhand.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "UnderhandShield", false,
        new ConfigDescription("Set to True to throw your shield using an underhand throw. Shields must also be enabled.", null,
        new ConfigurationManagerAttributes { Order = 24 })
      );
      enableAxes = new DelegatedConfigEntry<bool>(true);
      enableAxes.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "EnableAxes", true,
        new ConfigDescription("Set to True to enable secondary melee and throwing attacks for one-handed axes.", null,
        new ConfigurationManagerAttributes { Order = 23 })
      );
      enableClubs = new DelegatedConfigEntry<bool>(true);
      enableClubs.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "EnableClubs", true,
        new ConfigDescription("Set to True to enable secondary throwing attacks for blunt weapons & torches. Torches, stones & wooden clubs also get secondary melee attacks.", null,
        new ConfigurationManagerAttributes { Order = 22 })
      );
      enableKnives = new DelegatedConfigEntry<bool>(true);
      enableKnives.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "EnableKnives", true,
        new ConfigDescription("Set to True to enable secondary throwing attacks for knives.", null,
        new ConfigurationManagerAttributes { Order = 21 })
      );
      // Polearms default to enabled, but AllowTwoHandedWeapons defaults to false. With the
      // defaults, polearm throwing therefore needs that second setting switched on as well.
      enablePolearms = new DelegatedConfigEntry<bool>(true);
      enablePolearms.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "EnablePolearms", true,
        new ConfigDescription("Set to True to enable secondary throwing attacks for polearms. AllowTwoHandedWeapons must also be true.", null,
        new ConfigurationManagerAttributes { Order = 20 })
      );
      enableSpears = new DelegatedConfigEntry<bool>(true);
      enableSpears.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "EnableSpears", true,
        new ConfigDescription("Set to True to enable secondary melee attack for spears.", null,
        new ConfigurationManagerAttributes { Order = 19 })
      );
      enableSwords = new DelegatedConfigEntry<bool>(true);
      enableSwords.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "EnableSwords", true,
        new ConfigDescription("Set to True to enable secondary throwing attacks for swords.", null,
        new ConfigurationManagerAttributes { Order = 18 })
      );
      enableShields = new DelegatedConfigEntry<bool>(true);
      enableShields.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "EnableShields", true,
        new ConfigDescription("Set to True to enable throwing round shields, by using the ThrowShield key.", null,
        new ConfigurationManagerAttributes { Order = 17 })
      );
      // This wrapper is built with GroupsChange as its change callback.
      weaponStones = new DelegatedConfigEntry<bool>(GroupsChange, true);
      weaponStones.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "WeaponStones", true,
        new ConfigDescription("Set to True to enable equipping and attacking with stones.", null,
        new ConfigurationManagerAttributes { Order = 16 })
      );
      weaponWisps = new DelegatedConfigEntry<bool>(GroupsChange, true);
      weaponWisps.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "WeaponWisps", true,
        new ConfigDescription("Set to True to enable equipping and attacking with Wisps.", null,
        new ConfigurationManagerAttributes { Order = 15 })
      );
      weaponEitr = new DelegatedConfigEntry<bool>(GroupsChange, true);
      weaponEitr.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "WeaponEitr", true,
        new ConfigDescription("Set to True to enable equipping and attacking with refined Eitr.", null,
        new ConfigurationManagerAttributes { Order = 14 })
      );
      weaponEggs = new DelegatedConfigEntry<bool>(GroupsChange, true);
      weaponEggs.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "WeaponEggs", true,
        new ConfigDescription("Set to True to enable equipping and attacking with Eggs.", null,
        new ConfigurationManagerAttributes { Order = 13 })
      );
      weaponTankards = new DelegatedConfigEntry<bool>(GroupsChange, true);
      weaponTankards.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "WeaponTankards", true,
        new ConfigDescription("Set to True to enable equipping and attacking with Tankards.", null,
        new ConfigurationManagerAttributes { Order = 12 })
      );
      mjolnirMode = new DelegatedConfigEntry<bool>(true);
      mjolnirMode.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "MjolnirMode", false,
        new ConfigDescription("Set to True to enable Frostner returning to your hand after throwing.", null,
        new ConfigurationManagerAttributes { Order = 11 })
      );
      // The default is false, so with default settings two-handed weapons, polearms among them,
      // are not thrown.
      allow2Handed = new DelegatedConfigEntry<bool>(true);
      allow2Handed.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "AllowTwoHandedWeapons", false,
        new ConfigDescription("Set to True to allow two-handed weapons to be thrown.", null,
        new ConfigurationManagerAttributes { Order = 10 })
      );
      // The default is false. Edits are routed through StackableChange.
      stackableWeapons = new DelegatedConfigEntry<bool>(StackableChange, true);
      stackableWeapons.ConfigEntry = _instance.Config.Bind<bool>(
        "General", "StackableWeapons", false,
        new ConfigDescription("Set to True to allow throwable weapons to stack. See documentation for details before enabling stackable weapons.", null,
        new ConfigurationManagerAttributes { Order = 9 })
      );
      throwingStatus = _instance.Config.Bind<bool>(
        "General", "ThrowingStatus", true,
        new ConfigDescription("Set to True to display a status effect if throwing is active.", null,
        new ConfigurationManagerAttributes { Order = 8 })
      );
      // This is the only entry in the "Skill" section. Its wrapper is built with the ToggleSkill
      // callback.
      useSkill = new DelegatedConfigEntry<bool>(ToggleSkill, true);
      useSkill.ConfigEntry = _instance.Config.Bind<bool>(
        "Skill", "UseThrowingSkill", false,
        new ConfigDescription("Set to True to enable the Throwing skill. Used in place of specific weapon skills to improve stats for all thrown items.", null,
        new ConfigurationManagerAttributes { Order = 7 })
      );
      autoMelee = _instance.Config.Bind<bool>(
        "General", "AutoMelee", false,
        new ConfigDescription("Set to True to automatically switch to melee mode after throwing a weapon, OR if last weapon in a stack (if StackableWeapons is True).", null,
        new ConfigurationManagerAttributes { Order = 6 })
      );
      autoEquip = _instance.Config.Bind<bool>(
        "General", "AutoEquip", true,
        new ConfigDescription("Set to True to automatically equip another weapon after throwing a weapon.", null,
        new ConfigurationManagerAttributes { Order = 5 })
      );
      autoEquipShields = _instance.Config.Bind<bool>(
        "General", "AutoEquipShields", true,
        new ConfigDescription("Set to True to automatically equip shields after picking them up.", null,
        new ConfigurationManagerAttributes { Order = 4 })
      );
      // The AcceptableValueRange makes BepInEx clamp stored values into -20..20. For example, 35
      // in the file becomes 20.
      targetAdjustment = new DelegatedConfigEntry<int>(false);
      targetAdjustment.ConfigEntry = _instance.Config.Bind<int>(
        "General", "TargetAdjustment", -7,
        new ConfigDescription("Adjusts the throwing impact point in relation to the target reticle (the +). Set _instanced upon your 'typical' throwing distance. Default is -7.",
          new AcceptableValueRange<int>(-20, 20),
          new ConfigurationManagerAttributes { Order=3 }
        )
      );
      // This is the only entry in the "Throwing Dynamics" section. It selects a Dynamics mode,
      // defaulting to Dynamics.Default.
      gravity = new DelegatedConfigEntry<Dynamics>(true);
      gravity.ConfigEntry = _instance.Config.Bind<Dynamics>(
        "Throwing Dynamics", "ThrowingMode", Dynamics.Default,
        new ConfigDescription("Sets the type of weapon dynamics in flight. Better uses earth nominal gravity and applies inertia and drag to thrown weapons.", null,
        new ConfigurationManagerAttributes { Order = 2 })
      );
      weaponFinder = _instance.Config.Bind<Finders>(
        "General", "WeaponFinder", Finders.Wishbone,
        new ConfigDescription("Type of 'locator' effect added to thrown weapon to make it easier to find.", null,
        new ConfigurationManagerAttributes { Order = 1 })
      );
      // This entry and the ones after it are bound with a plain description string, so they carry
      // no ConfigurationManagerAttributes Order.
      itemAmountColor = _instance.Config.Bind<Color>(
        "Utility", "ItemAmountColor", UnityEngine.Color.yellow,
        "Color of item quantity text in hotbar and inventory."
      );
      forceSimpleTrail = _instance.Config.Bind<bool>(
        "Utility", "ForceSimpleTrail", false,
        "Set to True for MaxAxe to use the 'simple' trail of earlier releases."
      );
      // The wrapper is built with ExcludeChange as its callback, so edits to the list are passed
      // to that handler.
      externalExclude = new DelegatedConfigEntry<string>(ExcludeChange, true);
      externalExclude.ConfigEntry = _instance.Config.Bind<string>(
        "Mod Compatibility", "ExcludePrefabs", "",
        "A comma delimited string of prefabs to exclude from being thrown. Example: PrefabNameA,PrefabNameB"
      );
      // A plain boolean with a default of true, read by the mod's compatibility handling.
      disableIncompatible = _instance.Config.Bind<bool>(
        "Mod Compatibility", "DisableIncompatibleMods", true,
        "Automatically disable incompatible mods. Only those fully incompatible without a workaround will be disabled. See log file for warnings."
      );
    }
    #endregion
  }
}

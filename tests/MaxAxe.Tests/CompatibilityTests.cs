/*
 * Checks how the mod handles other mods' Harmony patches. Each test patches a game method under
 * another mod's id and then does one of two things: it re-creates the main menu through Startup,
 * which captures the console log of the compatibility check and puts back the objects it replaced,
 * or it plays a short command script through the shared GameFixture. The static counter
 * s_otherRuns shows whether the foreign patches still run. The DisableIncompatibleMods setting
 * decides whether a detected mod is removed or only warned about. Every test unpatches its id in
 * finally, so no leftover patch reaches the next test in the Game collection, whose tests xUnit
 * runs one at a time.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace MaxAxe.Tests
{
    /// <summary>
    /// Other mods' Harmony patches, made here under their ids, found and handled when the main
    /// menu starts again (FejdStartup.Awake) or while playing.
    /// </summary>
    [Collection("Game")]
    public class CompatibilityTests
    {
        /// <summary>
        /// These are the Harmony owner ids the fake patches are made under; the detection log names
        /// a mod by such an id, as in "Secondary Attacks (com.SecondaryAttacks.patch)".
        /// </summary>
        private const string SecondaryAttacks = "com.SecondaryAttacks.patch";
        private const string Incentives = "tests.combatincentives";
        private const string EpicLoot = "modauthorone.mods.epicloot";
        private const string DualWield = "org.bepinex.plugins.dualwield";
        /// <summary>
        /// Counts runs of the patch methods below. It is static because Harmony calls static patch
        /// methods, and tests set it to zero just before the part they measure.
        /// </summary>
        private static int s_otherRuns;
        private readonly GameFixture game;

        public CompatibilityTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Serves as either a prefix or a postfix; returning void lets the patched method still
        /// run.
        /// </summary>
        private static void Mark() => s_otherRuns++;
        private static void PostfixOnDamage() => s_otherRuns++;
        /// <summary>
        /// As a prefix, returning false makes Harmony skip the original method, and __result set to
        /// false becomes the patched method's return value.
        /// </summary>
        private static bool Replace(ref bool __result) { __result = false; return false; }

        /// <summary>
        /// Patches one method under the given owner id, so HasAnyPatches and UnpatchAll can find
        /// the patch by that id. A null name adds no prefix or postfix.
        /// </summary>
        private static void Patch(string id, System.Type type, string method, string prefix = null, string postfix = null)
        {
            HarmonyMethod Own(string name) => name == null ? null : new HarmonyMethod(typeof(CompatibilityTests), name);
            new Harmony(id).Patch(AccessTools.Method(type, method), Own(prefix), Own(postfix));
        }

        /// <summary>Opens the main menu again as the game does, returns its log and puts the game's objects back.</summary>
        private static string Startup()
        {
            // The current ObjectDB and menu are kept so that any the new FejdStartup installs can
            // be swapped back afterwards.
            ObjectDB db = ObjectDB.instance;
            FejdStartup menu = FejdStartup.instance;
            TextWriter console = System.Console.Out;
            StringWriter log = new StringWriter();
            // Console output is captured only while the component is added, since that is when the
            // compatibility messages the tests read are written.
            System.Console.SetOut(log);
            GameObject startup = new GameObject("FejdStartup");
            try
            {
                startup.AddComponent<FejdStartup>();
            }
            finally
            {
                // The console is restored first, even if adding the component throws, so later
                // output is not lost. An ObjectDB created during startup is then destroyed, and
                // the private static m_instance is set back to the old one.
                System.Console.SetOut(console);
                Object.DestroyImmediate(startup);
                if (ObjectDB.instance != db) Object.DestroyImmediate(ObjectDB.instance.gameObject);
                Traverse.Create<ObjectDB>().Field("m_instance").SetValue(db);
                FejdStartup.instance = menu;
            }
            return log.ToString();
        }

        /// <summary>
        /// Removes only the patches owned by this id, so each finally block can clean up whether or
        /// not the mod already removed them.
        /// </summary>
        private static void Unpatch(string id) => new Harmony(id).UnpatchAll(id);

        [Fact]
        public void SecondaryAttacksIsFoundAndRemovedAtTheMainMenu()
        {
            game.Reset();
            Patch(SecondaryAttacks, typeof(Character), "Damage", prefix: nameof(Mark));
            try
            {
                string log = Startup();
                Assert.Contains("Detected mod Secondary Attacks (com.SecondaryAttacks.patch)", log);
                Assert.Contains("Disabled incompatible mod Secondary Attacks", log);
                Assert.False(Harmony.HasAnyPatches(SecondaryAttacks));

                // Counting starts after the menu check; zero runs during a real hit proves the
                // Damage prefix is gone and not just reported as gone.
                s_otherRuns = 0;
                string output = game.Run("spawn Greyling 1.5", "give AxeBronze", "equip AxeBronze", "attack", "wait 1");
                Assert.Contains("Greyling took", output);
                Assert.Equal(0, s_otherRuns);
            }
            finally { Unpatch(SecondaryAttacks); }
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void DetectionAndDisableSetting(bool present, bool disable)
        {
            // With (false, true) nothing is patched and nothing about the mod may be logged. With
            // (true, false) the mod must be detected and warned about while its patch stays. No
            // case may log a removal.
            game.Reset("Mod Compatibility", "DisableIncompatibleMods", disable);
            if (present) Patch(SecondaryAttacks, typeof(Character), "Damage", prefix: nameof(Mark));
            try
            {
                string log = Startup();
                Assert.Equal(present, log.Contains("Detected mod Secondary Attacks"));
                Assert.Equal(present, log.Contains("Incompatible mod Secondary Attacks (com.SecondaryAttacks.patch) is present and DisableIncompatibleMods is off"));
                Assert.DoesNotContain("Disabled incompatible mod", log);
                Assert.Equal(present, Harmony.HasAnyPatches(SecondaryAttacks));
            }
            finally { Unpatch(SecondaryAttacks); }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CombatIncentivesDamagePostfixIsRemovedAlone(bool disable)
        {
            game.Reset("Mod Compatibility", "DisableIncompatibleMods", disable);
            Patch(Incentives, typeof(Character), "RPC_Damage", postfix: nameof(PostfixOnDamage));
            Patch(Incentives, typeof(Character), "Damage", postfix: nameof(Mark));
            try
            {
                string log = Startup();
                Assert.Contains((disable ? "Disabled incompatible mod" : "Incompatible mod") + " Valheim Combat Incentives", log);

                // RPC_Damage is invoked directly through Traverse with 0 as the sender, so no
                // attack path adds extra runs to the count.
                game.Run("spawn Greyling 2");
                Character greyling = Character.GetAllCharacters().Single(c => !c.IsPlayer());
                s_otherRuns = 0;
                HitData hit = new HitData();
                hit.m_damage.m_blunt = 10f;
                Traverse.Create(greyling).Method("RPC_Damage", 0L, hit).GetValue();
                // Health of 990 under either setting means the damage is applied the same way. One
                // run instead of two when disabling shows that only one of the two patches under
                // that id is taken away.
                Assert.Equal(990f, greyling.GetHealth(), 3);
                Assert.Equal(disable ? 1 : 2, s_otherRuns);
            }
            finally { Unpatch(Incentives); }
        }

        [Fact]
        public void EpicLootStartAttackIsBypassedAndTheThrowHappens()
        {
            // With MeleeAttack off the secondary attack is a throw. The foreign prefix replaces
            // StartAttack and returns false, yet the attack must still start, and within 0.1
            // seconds the axe must leave the inventory and appear in the world as a projectile.
            game.Reset("General", "MeleeAttack", false);
            Patch(EpicLoot, typeof(Humanoid), "StartAttack", prefix: nameof(Replace));
            try
            {
                Assert.Contains("Secondary attack started", game.Run("give AxeBronze", "equip AxeBronze", "attack"));
                string output = game.Run("wait 0.1", "inv", "world");
                Assert.DoesNotContain("AxeBronze 1/1", output);
                Assert.Contains("AxeBronze(Clone) pos", output);
                Assert.Contains("projectile speed", output);
            }
            finally { Unpatch(EpicLoot); }
        }

        [Fact]
        public void DualWieldSpearSecondaryRestoresTheOriginalAnimator()
        {
            game.Reset();
            // The player's private animator is read so its controller can be swapped for an
            // override controller that wraps the original.
            Animator animator = Traverse.Create(game.Player).Field("m_animator").GetValue<Animator>();
            RuntimeAnimatorController original = animator.runtimeAnimatorController;
            Patch(DualWield, typeof(ZSyncAnimation), "RPC_SetTrigger", postfix: nameof(Mark));
            try
            {
                animator.runtimeAnimatorController = new AnimatorOverrideController(original);
                string output = game.Run("give SpearBronze", "equip SpearBronze", "attack");
                Assert.Contains("Secondary attack started", output);
                Assert.Equal("sword_secondary", animator.LastTrigger);
                // The spear secondary must fire the sword_secondary trigger and put back the very
                // same original controller object, undoing the override.
                Assert.Same(original, animator.runtimeAnimatorController);
            }
            finally
            {
                Unpatch(DualWield);
                // Puts the controller back even when an assertion fails, since the fixture's
                // player is shared with later tests.
                animator.runtimeAnimatorController = original;
            }
        }
    }
}

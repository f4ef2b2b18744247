/*
 * Checks key bindings, the in-game /maxaxe console command and the cfg file round trip against the
 * shared fixture. Keys are pressed either with the fixture's key command or by setting held keys
 * on Input directly. Settings are read back in their serialized form. EditCfg rewrites the cfg on
 * disk so that a later /maxaxe config can be seen reloading it, and ConsoleParses checks that one
 * console line changes no setting other than its own key.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace MaxAxe.Tests
{
    [Collection("Game")]
    public class KeysAndConsoleTests
    {
        private readonly GameFixture game;

        public KeysAndConsoleTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// The cfg file is named after the plugin GUID and sits in the BepInEx config folder under
        /// the work directory.
        /// </summary>
        private string CfgPath => Path.Combine(game.WorkDir, "BepInEx", "config", game.Plugin.Info.Metadata.GUID + ".cfg");

        /// <summary>
        /// The serialized form lets tests compare against strings such as "true" or "20" whatever
        /// the setting's type.
        /// </summary>
        private string Value(string section, string key) => game.Setting(section, key).GetSerializedValue();

        /// <summary>Replaces the "Key = value" line in the cfg file, as a player editing it would.</summary>
        private void EditCfg(string key, string value)
        {
            // The trailing " =" means only that exact key is rewritten, and a longer key sharing
            // the prefix is left alone. Every matching line is replaced.
            string[] lines = File.ReadAllLines(CfgPath).Select(l => l.StartsWith(key + " =") ? key + " = " + value : l).ToArray();
            File.WriteAllLines(CfgPath, lines);
        }

        [Fact]
        public void ToggleKeyFlipsMeleeModeAndSaysSo()
        {
            game.Reset();
            game.Run("give AxeBronze", "equip AxeBronze");
            // B alone must not toggle, because the chord needs LeftAlt. Each chord press flips
            // MeleeAttack and prints the new mode.
            Assert.DoesNotContain("Secondary Attack", game.Run("key B"));
            Assert.Contains("Using Throwing Secondary Attack", game.Run("key LeftAlt+B"));
            Assert.Equal("false", Value("General", "MeleeAttack"));
            Assert.Contains("Using Melee Secondary Attack", game.Run("key LeftAlt+B"));
            Assert.Equal("true", Value("General", "MeleeAttack"));
        }

        [Fact]
        public void ThrowOneKeyThrowsInMeleeModeAndOnReleaseWhenSet()
        {
            game.Reset();
            game.Run("give AxeBronze", "equip AxeBronze");
            // In the default melee mode, T still throws, so the axe leaves the right hand.
            Assert.Contains("Right hand empty", game.Run("key T", "wait 0.5", "inv"));

            game.Reset("General", "ThrowOnRelease", true);
            game.Run("give AxeBronze", "equip AxeBronze");
            // Holding T through Input keeps the axe in hand. Emptying the key list is the release
            // that throws it when ThrowOnRelease is set.
            Input.SetKeys(new[] { KeyCode.T });
            Assert.Contains("Right hand AxeBronze", game.Run("wait 0.5", "inv"));
            Input.SetKeys(new KeyCode[0]);
            Assert.Contains("Right hand empty", game.Run("wait 0.5", "inv"));
        }

        [Fact]
        public void ForcedThrowFromAStackLeavesTheNextSecondaryAttackMelee()
        {
            game.Reset();
            // T throws one of three stones. The axe's following attack must stay melee: two stones
            // remain and the axe is still in hand.
            string inv = game.Run("give Stone 3", "give AxeBronze", "spawn Greyling 1.5", "equip Stone", "key T", "wait 1",
                "equip AxeBronze", "attack", "wait 1", "inv");
            Assert.Contains("Stone 2/", inv);
            Assert.Contains("Right hand AxeBronze", inv);
        }

        [Fact]
        public void ConsoleSetsAndReloadsSettingsAndKeepsMaxAxeLinesFromTheGame()
        {
            game.Reset("General", "MeleeAttack", false);
            game.Run("give AxeBronze", "equip AxeBronze");
            // The lowercase line must set EnableAxes, write it to the cfg and stay out of the game
            // console. With axes off, the attack does not throw.
            string output = game.Run("/maxaxe enableaxes=false", "attack", "wait 0.5", "inv");
            Assert.Contains("Right hand AxeBronze", output);
            Assert.Contains("EnableAxes = false", File.ReadAllText(CfgPath));
            Assert.DoesNotContain("Console:", output);
            // Unknown slash commands still reach the game console, so only maxaxe lines are held
            // back.
            Assert.Contains("Console: unknown command 'say Hello'", game.Run("/say Hello"));

            // Editing the file changes nothing until /MaxAxe config reloads it. Mixed case is
            // accepted, and afterwards the same attack throws the axe.
            EditCfg("EnableAxes", "true");
            game.Run("/MaxAxe config", "wait 0.5");
            Assert.Equal("true", Value("General", "EnableAxes"));
            Assert.Contains("Right hand empty", game.Run("attack", "wait 0.5", "inv"));
        }

        [Fact]
        public void RebindingInTheCfgTakesEffectAfterConfigReload()
        {
            game.Reset();
            EditCfg("ToggleMeleeAttack", "N + LeftControl");
            game.Run("/maxaxe config");
            // After the reload, the old LeftAlt+B no longer toggles. The cfg's "N + LeftControl"
            // is pressed as LeftControl+N.
            Assert.DoesNotContain("Secondary Attack", game.Run("key LeftAlt+B"));
            Assert.Contains("Using Throwing Secondary Attack", game.Run("key LeftControl+N"));
        }

        /// <summary>
        /// Expected values follow the parsing: a bare key gives true, 50 is clamped to 20, better
        /// becomes Better, and nonsense for WeaponFinder, starting from Autopick, ends at Wishbone.
        /// </summary>
        [Theory]
        [InlineData("maxaxe enableaxes", "General", "EnableAxes", null, "true")]
        [InlineData("maxaxe nosuchsetting=1", null, null, null, null)]
        [InlineData("maxaxe targetadjustment=50", "General", "TargetAdjustment", null, "20")]
        [InlineData("maxaxe dynamics=better", "Throwing Dynamics", "ThrowingMode", null, "Better")]
        [InlineData("maxaxe weaponfinder=nonsense", "General", "WeaponFinder", "Autopick", "Wishbone")]
        [InlineData("maxaxe weaponeitr=false", "General", "WeaponEitr", null, "false")]
        public void ConsoleParsesValuesWithClampingAndFallbacks(string line, string section, string key, string start, string expected)
        {
            game.Reset();
            // An optional start value moves the setting away first, so a fallback can be seen.
            if (start != null) game.Setting(section, key).SetSerializedValue(start);
            // Snapshot of every setting's serialized value by name. It proves the line changes
            // nothing but its own key.
            var before = game.Plugin.Config.ToDictionary(e => e.Key.Key, e => e.Value.GetSerializedValue());

            string output = game.Run("/" + line);

            Assert.DoesNotContain("Console:", output);
            // When key is null (an unknown setting), no entry is skipped, so no value may change
            // at all.
            foreach (var entry in game.Plugin.Config.Where(e => e.Key.Key != key))
            {
                Assert.Equal(before[entry.Key.Key], entry.Value.GetSerializedValue());
            }
            if (key != null) Assert.Equal(expected, Value(section, key));
        }

        [Fact]
        public void ExcludedPrefabsAreNeverThrownNorBackupEquipped()
        {
            // AxeBronze is excluded. After the flint knife is thrown the hand stays empty, so the
            // excluded axe is not equipped in its place, and no flint knife remains.
            game.Reset("General", "MeleeAttack", false, "Mod Compatibility", "ExcludePrefabs", "AxeBronze");
            game.Run("give KnifeFlint", "give KnifeButcher", "give AxeBronze", "equip KnifeFlint");
            string output = game.Run("attack", "wait 1", "inv");
            Assert.Contains("Right hand empty", output);
            Assert.DoesNotContain("KnifeFlint 1/", output);

            // The excluded axe stays in hand on attack, and so does the butcher knife.
            Assert.Contains("Right hand AxeBronze", game.Run("equip AxeBronze", "attack", "wait 1", "inv"));
            Assert.Contains("Right hand KnifeButcher", game.Run("equip KnifeButcher", "attack", "wait 1", "inv"));

            // Once the list is cleared, the same axe is thrown and leaves the inventory.
            game.Set("Mod Compatibility", "ExcludePrefabs", "");
            output = game.Run("equip AxeBronze", "attack", "wait 1", "inv");
            Assert.DoesNotContain("AxeBronze 1/", output);
            Assert.Contains("Right hand empty", output);
        }

        [Fact]
        public void LogLevelFromTheConsoleShowsAndHidesDebugLines()
        {
            game.Reset();
            // The debug line appears only after loglevel=debug, and loglevel=info hides it again.
            Assert.Contains("MaxAxe: Toggle Melee key is down", game.Run("/maxaxe loglevel=debug", "key LeftAlt+B"));
            Assert.DoesNotContain("MaxAxe: Toggle Melee key is down", game.Run("/maxaxe loglevel=info", "key LeftAlt+B"));
        }
    }
}

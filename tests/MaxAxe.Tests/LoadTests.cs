/*
 * Checks startup in the shared fixture and shutdown in a separate host process. Harmony patches
 * owned by the plugin GUID are counted, every config entry's default must appear in the written
 * cfg, and the exclude list must exist only as ExcludePrefabs.txt.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using Xunit;

namespace MaxAxe.Tests
{
    [Collection("Game")]
    public class LoadTests
    {
        private readonly GameFixture game;

        public LoadTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void LoadAppliesEveryPatchWritesDefaultsAndRenamesExcludeList()
        {
            Assert.Contains("MaxAxe: Awake", game.StartOutput);
            Assert.DoesNotContain("Exception", game.StartOutput);
            string id = game.Plugin.Info.Metadata.GUID;
            // Counts only methods whose patch info lists the plugin's GUID as an owner, so patches
            // from others are ignored.
            var patched = Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains(id)).ToList();
            Assert.Equal(43, patched.Count);

            string cfg = File.ReadAllText(Path.Combine(game.WorkDir, "BepInEx", "config", id + ".cfg"));
            Assert.Equal(34, game.Plugin.Config.Count());
            foreach (var entry in game.Plugin.Config)
            {
                // Defaults go through the TOML converter, the same text form the cfg uses, so each
                // "Key = default" line must match exactly.
                Assert.Contains($"{entry.Key.Key} = {TomlTypeConverter.ConvertToString(entry.Value.DefaultValue, entry.Value.SettingType)}", cfg);
            }
            Assert.True(File.Exists(Path.Combine(game.PluginDir, "ExcludePrefabs.txt")));
            Assert.False(File.Exists(Path.Combine(game.PluginDir, "DefaultExcludePrefabs.txt")));
        }

        [Fact]
        public void QuittingTheHostUnpatches()
        {
            // A fresh host in its own quit folder receives quit on stdin, so the shutdown does not
            // disturb the shared fixture.
            string output = GameFixture.RunHostProcess(Path.Combine(game.WorkDir, "quit"), "quit\n");
            Assert.Contains("MaxAxe: Awake", output);
            Assert.Contains("Using Melee Secondary Attack", output);
            Assert.Contains("Quit, 0 methods still patched", output);
        }
    }
}

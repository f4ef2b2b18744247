/*
 * Starts one in-process game through HostProgram.Start inside a new temporary working folder and
 * redirects console output into a buffer, so each Run call returns only the text its commands
 * added. Setting and Set reach the plugin's config entries by section and key. Reset puts settings
 * back and empties the player's inventory, the dropped items and the non-player characters.
 * RunHostProcess instead runs the host as a separate dotnet process in another folder.
 * GameCollection gives every test class marked [Collection("Game")] the same fixture instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using Xunit;

namespace MaxAxe.Tests
{
    /// <summary>
    /// One game for all tests, started by the host's own start-up in a fresh working folder (MaxAxe
    /// keeps its state in statics and loads once per process). Tests run one at a time and reset
    /// what they change.
    /// </summary>
    public class GameFixture : IDisposable
    {
        private readonly StringBuilder output = new StringBuilder();
        public string WorkDir { get; }
        public string PluginDir { get; } = Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins");
        public BaseUnityPlugin Plugin { get; }
        public string StartOutput { get; }

        public GameFixture()
        {
            // Making the new folder the current directory means relative paths, such as the
            // BepInEx/config cfg file that SyncTests reads, resolve inside it.
            WorkDir = Path.Combine(Path.GetTempPath(), "maxaxe-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkDir);
            Directory.SetCurrentDirectory(WorkDir);
            // Start-up therefore sees no leftover ExcludePrefabs.txt and an empty
            // DefaultExcludePrefabs.txt.
            File.Delete(Path.Combine(PluginDir, "ExcludePrefabs.txt"));
            File.WriteAllText(Path.Combine(PluginDir, "DefaultExcludePrefabs.txt"), "");
            // This has to come before Start so that start-up text lands in the buffer that
            // StartOutput copies.
            System.Console.SetOut(new StringWriter(output));
            HostProgram.Start(PluginDir, false);
            // Single throws unless exactly one plugin was loaded.
            Plugin = HostProgram.Plugins.Single();
            StartOutput = output.ToString();
        }

        /// <summary>Runs host command lines and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            // For example, if the buffer holds 120 characters and the commands print 30 more, only
            // those 30 are returned.
            int start = output.Length;
            foreach (string line in lines) HostProgram.Execute(line);
            return output.ToString().Substring(start);
        }

        public Player Player => Player.m_localPlayer;

        public ConfigEntryBase Setting(string section, string key) => Plugin.Config[section, key];

        public void Set(string section, string key, object value) => Setting(section, key).BoxedValue = value;

        /// <summary>Settings back to their defaults, hands and inventory empty, the world cleared.</summary>
        public void Reset(params object[] settings)
        {
            Run("wait 1");
            foreach (KeyValuePair<ConfigDefinition, ConfigEntryBase> entry in Plugin.Config)
            {
                // The static Equals compares the boxed values, so only entries that differ from
                // their defaults are written.
                if (!Equals(entry.Value.BoxedValue, entry.Value.DefaultValue)) entry.Value.BoxedValue = entry.Value.DefaultValue;
            }
            // Arguments are read as section, key, value triples, and one or two trailing extras
            // are ignored.
            for (int i = 0; i + 2 < settings.Length; i += 3) Set((string)settings[i], (string)settings[i + 1], settings[i + 2]);
            // ToList copies the list, so unequipping during the loop is safe, and every item is
            // unequipped before the list is cleared.
            foreach (ItemDrop.ItemData item in Player.GetInventory().GetAllItems().ToList()) Player.UnequipItem(item, false);
            Player.GetInventory().GetAllItems().Clear();
            foreach (ItemDrop drop in UnityEngine.Object.FindObjectsOfType<ItemDrop>()) UnityEngine.Object.DestroyImmediate(drop.gameObject);
            foreach (Character c in Character.GetAllCharacters().Where(c => !c.IsPlayer()).ToList()) UnityEngine.Object.DestroyImmediate(c.gameObject);
            Run("wait 0.1");
        }

        /// <summary>Runs the host program in its own folder with the given input and returns its output.</summary>
        public static string RunHostProcess(string workDir, string input, params string[] args)
        {
            Directory.CreateDirectory(workDir);
            var start = new System.Diagnostics.ProcessStartInfo("dotnet")
            {
                WorkingDirectory = workDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MaxAxeHost.dll"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            using var process = System.Diagnostics.Process.Start(start);
            process.StandardInput.Write(input);
            // Closing input gives the host end-of-input. ReadToEnd then blocks until the host
            // closes its output.
            process.StandardInput.Close();
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit(60000);
            return text;
        }

        public void Dispose()
        {
            HostProgram.Quit();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}

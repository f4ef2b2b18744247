using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace MaxAxe.Tests
{
    /// <summary>The in-process game joins a dedicated server run by the host in its own process and folder.</summary>
    [Collection("Game")]
    public class SyncTests
    {
        private readonly GameFixture game;

        public SyncTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Starts a server on a free loopback port with the cfg text, runs the lines connected to it and
        /// checks their output, then clears the game, stops the server and sees the game disconnect.
        /// </summary>
        private void RunAgainstServer(string cfg, Action<string> check, params string[] lines)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string dir = Path.Combine(game.WorkDir, "server-" + port);
            Directory.CreateDirectory(Path.Combine(dir, "BepInEx", "config"));
            File.WriteAllText(Path.Combine(dir, "BepInEx", "config", game.Plugin.Info.Metadata.GUID + ".cfg"), cfg);
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MaxAxeHost.dll"));
            start.ArgumentList.Add("--server");
            start.ArgumentList.Add(port.ToString());
            using Process server = Process.Start(start);
            string after;
            try
            {
                string line;
                while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("Server listening")) { }
                string output = game.Run($"connect 127.0.0.1:{port}");
                check(output + game.Run(lines));
            }
            finally
            {
                game.Reset();
                server.Kill();
                server.WaitForExit();
                after = game.Run("wait 0.2");
            }
            Assert.Contains("Disconnected", after);
        }

        [Fact]
        public void ClientUsesTheServersSyncedValuesAndKeepsItsFile()
        {
            game.Reset("General", "MeleeAttack", false);
            string cfgPath = Path.Combine(game.WorkDir, "BepInEx", "config", game.Plugin.Info.Metadata.GUID + ".cfg");
            string before = File.ReadAllText(cfgPath);

            RunAgainstServer("[General]\nEnableAxes = false\nStackableWeapons = true\n", output =>
            {
                Assert.Contains("Using 18 synced settings from the server", output);
                Assert.Contains("AxeBronze 3/3", output);
                Assert.DoesNotContain("projectile speed", output);
                Assert.Equal(before, File.ReadAllText(cfgPath));
            }, "give AxeBronze 3", "inv", "equip AxeBronze", "attack", "wait 0.5", "inv", "world");

            // Back on its own values once the server is gone: axes are thrown and no longer stack.
            game.Set("General", "MeleeAttack", false);
            string output = game.Run("give AxeBronze 2", "equip AxeBronze", "attack", "wait 0.5", "inv", "world");
            Assert.Contains("AxeBronze 1/1", output);
            Assert.Contains("projectile speed", output);
            game.Reset();
        }

        [Fact]
        public void UnsyncedSettingsStayLocalAndEqualValuesChangeNothing()
        {
            game.Reset();
            RunAgainstServer("[General]\nThrowOne = G\nUnderhandShield = true\n[Utility]\nLogLevel = Debug\n", output =>
            {
                Assert.Contains("Using 18 synced settings from the server", output);
                // Not stacked, thrown by the client's own ThrowOne key T, logged at the client's own level.
                Assert.Equal(5, output.Split("AxeBronze 1/1").Length - 1);
                Assert.DoesNotContain("Throwing One", output);
            }, "give AxeBronze 3", "inv", "equip AxeBronze", "key T", "wait 0.5", "inv");
        }
    }
}

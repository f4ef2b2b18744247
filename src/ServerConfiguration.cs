using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// Keeps the synced settings the same on a server and its clients: a server sends each client
    /// that connects the values of the synced entries, and a client puts the received values in
    /// force on those entries, leaving its own file alone, until it disconnects.
    /// </summary>
    public class ServerConfiguration
    {
        /// <summary>What a synced entry offers: its place in the file, its local value and a way to take the server's.</summary>
        public interface ISyncedEntry
        {
            string Section { get; }
            string Name { get; }
            string LocalValue { get; }
            /// <summary>Puts the server's value in force; null gives the local value back.</summary>
            void SetServerValue(string serialized);
        }

        public static ServerConfiguration Instance { get; } = new ServerConfiguration();

        private readonly List<ISyncedEntry> syncedEntries = new List<ISyncedEntry>();
        private string rpcName = null;

        public void Setup(ConfigFile config, BaseUnityPlugin plugin)
        {
            rpcName = plugin.Info.Metadata.GUID + ".ConfigSync";
        }

        public void Register(ISyncedEntry entry)
        {
            syncedEntries.Add(entry);
        }

        private void OnNewConnection(ZNet znet, ZNetPeer peer)
        {
            if (rpcName == null) return;
            if (znet.IsServer())
            {
                ZPackage package = new ZPackage();
                package.Write(syncedEntries.Count);
                foreach (ISyncedEntry entry in syncedEntries)
                {
                    package.Write(entry.Section);
                    package.Write(entry.Name);
                    package.Write(entry.LocalValue);
                }
                Logging.GetLogger().Info($"Sending {syncedEntries.Count} synced settings to a new client");
                peer.m_rpc.Invoke(rpcName, package);
            }
            else
            {
                peer.m_rpc.Register<ZPackage>(rpcName, ReceiveSettings);
            }
        }

        private void ReceiveSettings(ZRpc rpc, ZPackage package)
        {
            int count = package.ReadInt();
            for (int i = 0; i < count; i++)
            {
                string section = package.ReadString();
                string name = package.ReadString();
                string value = package.ReadString();
                syncedEntries.Find(x => x.Section == section && x.Name == name)?.SetServerValue(value);
            }
            Logging.GetLogger().Info($"Using {count} synced settings from the server");
        }

        [HarmonyPatch(typeof(ZNet), "Disconnect")]
        private static class ZNet_Disconnect_Patch
        {
            private static void Postfix(ZNet __instance)
            {
                if (!__instance.IsServer()) Instance.syncedEntries.ForEach(x => x.SetServerValue(null));
            }
        }

        [HarmonyPatch(typeof(ZNet), "OnNewConnection")]
        private static class ZNet_OnNewConnection_Patch
        {
            private static void Postfix(ZNet __instance, ZNetPeer peer)
            {
                Instance.OnNewConnection(__instance, peer);
            }
        }
    }
}

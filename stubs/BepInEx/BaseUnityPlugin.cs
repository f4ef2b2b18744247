// Stand-in for the BepInEx mod loader: the base class of every plugin, giving it its metadata and config file.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        private PluginInfo info;
        private ConfigFile config;

        /// <summary>Reads the [BepInPlugin] attribute and opens BepInEx/config/&lt;GUID&gt;.cfg.</summary>
        protected BaseUnityPlugin()
        {
            info = CreateInfo();
            config = CreateConfig();
        }

        /// <summary>Created on first access when the constructor did not run.</summary>
        public PluginInfo Info
        {
            get
            {
                if (info == null)
                {
                    info = CreateInfo();
                }
                return info;
            }
        }

        /// <summary>Created on first access when the constructor did not run.</summary>
        public ConfigFile Config
        {
            get
            {
                if (config == null)
                {
                    config = CreateConfig();
                }
                return config;
            }
        }

        private PluginInfo CreateInfo()
        {
            Type type = GetType();
            BepInPlugin metadata = type.GetCustomAttribute<BepInPlugin>();
            if (metadata == null)
            {
                throw new InvalidOperationException("Plugin type " + type.FullName + " has no [BepInPlugin] attribute.");
            }
            return new PluginInfo { Metadata = metadata };
        }

        private ConfigFile CreateConfig()
        {
            Directory.CreateDirectory(Paths.ConfigPath);
            BepInPlugin metadata = Info.Metadata;
            return new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"), false, metadata);
        }
    }
}

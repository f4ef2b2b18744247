// Stand-in for the BepInEx mod loader: the well-known folders, rooted at the current working directory.
using System.IO;

namespace BepInEx
{
    public static class Paths
    {
        private static string pluginPath;

        /// <summary>BepInEx/config under the current directory.</summary>
        public static string ConfigPath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config"); }
        }

        /// <summary>BepInEx/plugins under the current directory unless the host has set another folder.</summary>
        public static string PluginPath
        {
            get { return pluginPath ?? Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "plugins"); }
            set { pluginPath = value; }
        }
    }
}

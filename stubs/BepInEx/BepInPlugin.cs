// Stand-in for the BepInEx mod loader: the attributes that describe a plugin and the processes it loads in.
using System;

namespace BepInEx
{
    /// <summary>Marks a BaseUnityPlugin subclass as a plugin and gives its identity.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = System.Version.TryParse(Version, out Version parsed) ? parsed : null;
        }

        public string GUID { get; }

        public string Name { get; }

        /// <summary>The parsed version, or null when the text is not a valid System.Version.</summary>
        public Version Version { get; }
    }

    /// <summary>Names an executable the plugin is meant to be loaded in.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string processName)
        {
            ProcessName = processName;
        }

        public string ProcessName { get; }
    }
}

// Stand-in for the BepInEx mod loader: what the loader knows about one loaded plugin.
namespace BepInEx
{
    public class PluginInfo
    {
        /// <summary>The plugin's [BepInPlugin] attribute.</summary>
        public BepInPlugin Metadata { get; internal set; }

        public override string ToString()
        {
            return Metadata == null ? "PluginInfo" : Metadata.Name + " " + Metadata.Version;
        }
    }
}

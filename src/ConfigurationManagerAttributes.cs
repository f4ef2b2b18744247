namespace soldavex.ValheimMods
{
    /// <summary>
    /// Display hints for a configuration manager, passed as a tag of a setting's ConfigDescription.
    /// </summary>
    internal sealed class ConfigurationManagerAttributes
    {
        /// <summary>
        /// Position of the setting within its section; higher values are listed first. Null keeps the default order.
        /// </summary>
        public int? Order;
    }
}

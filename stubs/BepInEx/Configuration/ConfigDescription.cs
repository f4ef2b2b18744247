// Stand-in for the BepInEx mod loader: the description and allowed values of a setting.
namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
        }

        public static ConfigDescription Empty { get; } = new ConfigDescription("", null);

        public string Description { get; }

        /// <summary>Limits the values the setting accepts, or null for no limit.</summary>
        public AcceptableValueBase AcceptableValues { get; }
    }
}

// Stand-in for the BepInEx mod loader: the description, allowed values and free-form tags of a setting.
using System;

namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
            Tags = tags ?? Array.Empty<object>();
        }

        public static ConfigDescription Empty { get; } = new ConfigDescription("", null);

        public string Description { get; }

        /// <summary>Limits the values the setting accepts, or null for no limit.</summary>
        public AcceptableValueBase AcceptableValues { get; }

        /// <summary>Objects for other tools, such as a configuration manager's display hints.</summary>
        public object[] Tags { get; }
    }
}

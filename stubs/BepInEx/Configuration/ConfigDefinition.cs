// Stand-in for the BepInEx mod loader: the section and key that identify one setting.
using System;

namespace BepInEx.Configuration
{
    public class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public ConfigDefinition(string section, string key)
        {
            // BepInEx's ConfigDefinition also rejects tabs, backslashes and quote marks in section
            // and key names; this stub accepts them.
            Check(section, "section", "[]=\r\n");
            Check(key, "key", "=[]\r\n");
            Section = section;
            Key = key;
        }

        public string Section { get; }

        public string Key { get; }

        public bool Equals(ConfigDefinition other)
        {
            return other != null && Section == other.Section && Key == other.Key;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ConfigDefinition);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Section, Key);
        }

        public override string ToString()
        {
            return Section + "." + Key;
        }

        /// <summary>Rejects names that could not be written to and read back from the file.</summary>
        private static void Check(string value, string name, string invalid)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("The " + name + " must not be empty.", name);
            }
            if (value != value.Trim() || value.IndexOfAny(invalid.ToCharArray()) >= 0)
            {
                throw new ArgumentException("The " + name + " '" + value + "' has surrounding spaces or one of the characters [ ] = or a line break.", name);
            }
        }
    }
}

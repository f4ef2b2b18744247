// Stand-in for the BepInEx mod loader: one bound setting, seen without its value type.
using System;
using System.IO;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription configDescription)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            Description = configDescription ?? ConfigDescription.Empty;
            if (Description.AcceptableValues != null && !settingType.IsAssignableFrom(Description.AcceptableValues.ValueType))
            {
                throw new ArgumentException("The acceptable values are for " + Description.AcceptableValues.ValueType.Name + ", not " + settingType.Name + ".");
            }
            DefaultValue = defaultValue;
        }

        public ConfigFile ConfigFile { get; }

        public ConfigDefinition Definition { get; }

        public ConfigDescription Description { get; }

        public Type SettingType { get; }

        public object DefaultValue { get; }

        public abstract object BoxedValue { get; set; }

        public string GetSerializedValue()
        {
            return TomlTypeConverter.ConvertToString(BoxedValue, SettingType);
        }

        /// <summary>Sets the value from its file text; text that does not parse leaves the value as it was.</summary>
        public void SetSerializedValue(string value)
        {
            object parsed;
            try
            {
                parsed = TomlTypeConverter.ConvertToValue(value, SettingType);
            }
            catch (Exception)
            {
                return;
            }
            BoxedValue = parsed;
        }

        /// <summary>Writes the comment lines that go above the setting in the file.</summary>
        public void WriteDescription(StreamWriter writer)
        {
            if (!string.IsNullOrEmpty(Description.Description))
            {
                foreach (string line in Description.Description.Replace("\r\n", "\n").Split('\n'))
                {
                    writer.WriteLine("## " + line);
                }
            }
            writer.WriteLine("# Setting type: " + SettingType.Name);
            writer.WriteLine("# Default value: " + TomlTypeConverter.ConvertToString(DefaultValue, SettingType));
            if (Description.AcceptableValues != null)
            {
                writer.WriteLine(Description.AcceptableValues.ToDescriptionString());
            }
            else if (SettingType.IsEnum)
            {
                writer.WriteLine("# Acceptable values: " + string.Join(", ", Enum.GetNames(SettingType)));
                if (SettingType.IsDefined(typeof(FlagsAttribute), false))
                {
                    writer.WriteLine("# Multiple values can be set at the same time by separating them with , (e.g. A, B)");
                }
            }
        }

        /// <summary>Applies the acceptable-value limits, if any.</summary>
        protected object ClampValue(object value)
        {
            return Description.AcceptableValues != null ? Description.AcceptableValues.Clamp(value) : value;
        }

        /// <summary>Raises the entry's event, then saves the file when it saves on every set.</summary>
        internal abstract void OnSettingChanged();
    }
}

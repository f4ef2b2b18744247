// Stand-in for the BepInEx mod loader: one bound setting with a typed value.
using System;
using System.Collections.Generic;

namespace BepInEx.Configuration
{
    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T typedValue;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription configDescription)
            : base(configFile, definition, typeof(T), defaultValue, configDescription)
        {
            typedValue = (T)ClampValue(defaultValue);
        }

        /// <summary>Raised after the value changed; the sender is this entry.</summary>
        public event EventHandler SettingChanged;

        /// <summary>Setting a different value clamps it, raises the change events and saves the file.</summary>
        public T Value
        {
            get { return typedValue; }
            set
            {
                T clamped = (T)ClampValue(value);
                if (EqualityComparer<T>.Default.Equals(typedValue, clamped))
                {
                    return;
                }
                typedValue = clamped;
                OnSettingChanged();
            }
        }

        public override object BoxedValue
        {
            get { return Value; }
            set { Value = (T)value; }
        }

        /// <summary>Sets the value without raising events or saving, used while binding.</summary>
        internal void SetValueQuietly(T value)
        {
            typedValue = (T)ClampValue(value);
        }

        internal override void OnSettingChanged()
        {
            SettingChanged?.Invoke(this, new SettingChangedEventArgs(this));
            ConfigFile.OnSettingChanged(this);
        }
    }
}

using System;
using System.Linq;
using BepInEx.Configuration;
using UnityEngine;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// Wraps a bound config entry. Its handler runs when the value in force changes, key entries
    /// are kept current in UnityKeyHandler, and synced entries take the server's value while one is
    /// in force, without touching the local file.
    /// </summary>
    public class DelegatedConfigEntry<T> : ServerConfiguration.ISyncedEntry
    {
        private ConfigEntry<T> configEntry;
        private readonly EventHandler handler;
        private readonly bool sync;
        private bool handlerEnabled = true;
        private bool hasServerValue = false;
        private T serverValue;

        public DelegatedConfigEntry(EventHandler handler, bool sync)
        {
            this.handler = handler;
            this.sync = sync;
        }

        public DelegatedConfigEntry(bool sync) : this(null, sync)
        {
        }

        /// <summary>
        /// Setting the bound entry hooks its SettingChanged and registers the entry with the key
        /// handler and, when synced, with the server configuration.
        /// </summary>
        public ConfigEntry<T> ConfigEntry
        {
            get => configEntry;
            set
            {
                configEntry = value;
                configEntry.SettingChanged += (o, e) =>
                {
                    // While the server's value is in force a local change does not change it.
                    if (!hasServerValue) RunHandler(o, e);
                };
                if (this is DelegatedConfigEntry<KeyboardShortcut> key)
                {
                    UnityKeyHandler.Register(key);
                    configEntry.SettingChanged += UnityKeyHandler.ChangeKeyBinding;
                }
                if (sync) ServerConfiguration.Instance.Register(this);
            }
        }

        /// <summary>The server's value while one is in force, else the local entry's; writing sets the local entry.</summary>
        public T Value
        {
            get => hasServerValue ? serverValue : configEntry.Value;
            set => configEntry.Value = value;
        }

        public string Name => configEntry.Definition.Key;

        public string Section => configEntry.Definition.Section;

        public void EnableHandler(bool enable)
        {
            handlerEnabled = enable;
        }

        public bool IsKeyPressed()
        {
            return this is DelegatedConfigEntry<KeyboardShortcut> key && UnityKeyHandler.IsKeyPressed(key);
        }

        /// <summary>True on the frame the main key is let go while the modifiers are held.</summary>
        public bool IsKeyReleased()
        {
            if (!(Value is KeyboardShortcut shortcut)) return false;
            return Input.GetKeyUp(shortcut.MainKey) && shortcut.Modifiers.All(Input.GetKey);
        }

        private void RunHandler(object o, EventArgs e)
        {
            if (handlerEnabled) handler?.Invoke(o, e);
        }

        string ServerConfiguration.ISyncedEntry.LocalValue => configEntry.GetSerializedValue();

        void ServerConfiguration.ISyncedEntry.SetServerValue(string serialized)
        {
            T before = Value;
            hasServerValue = serialized != null;
            if (hasServerValue) serverValue = (T)TomlTypeConverter.ConvertToValue(serialized, typeof(T));
            if (!Equals(before, Value)) RunHandler(configEntry, new SettingChangedEventArgs(configEntry));
        }
    }
}

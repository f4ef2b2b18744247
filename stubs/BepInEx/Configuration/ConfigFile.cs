// Stand-in for the BepInEx mod loader: a plugin's settings file, holding bound entries and unbound values read from disk.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        private readonly Dictionary<ConfigDefinition, string> orphans = new Dictionary<ConfigDefinition, string>();
        private readonly BepInPlugin ownerMetadata;
        private bool reloading;

        /// <summary>Reads the file when it exists, and writes it straight away when saveOnInit is true.</summary>
        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            if (configPath == null)
            {
                throw new ArgumentNullException(nameof(configPath));
            }
            ConfigFilePath = Path.GetFullPath(configPath);
            this.ownerMetadata = ownerMetadata;
            if (File.Exists(ConfigFilePath))
            {
                foreach (KeyValuePair<ConfigDefinition, string> pair in ReadFile())
                {
                    orphans[pair.Key] = pair.Value;
                }
            }
            // BepInEx saves on init only when no file exists yet. This stub writes whenever
            // saveOnInit is true, rewriting an existing file.
            if (saveOnInit)
            {
                Save();
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>When true, binding and every value change write the file.</summary>
        public bool SaveOnConfigSet { get; } = true;

        public ConfigEntryBase this[string section, string key]
        {
            get { return entries[new ConfigDefinition(section, key)]; }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            return Bind(new ConfigDefinition(section, key), defaultValue, configDescription);
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description, null));
        }

        /// <summary>
        /// Returns the entry already bound to the definition, or binds a new one whose value is the one
        /// read from the file (if it parses) or else the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            if (!TomlTypeConverter.CanConvert(typeof(T)))
            {
                throw new ArgumentException("Type " + typeof(T) + " is not supported by the config system.");
            }
            if (entries.TryGetValue(configDefinition, out ConfigEntryBase existing))
            {
                if (existing is ConfigEntry<T> same)
                {
                    return same;
                }
                throw new InvalidOperationException(configDefinition + " is already bound with type " + existing.SettingType.Name + ".");
            }

            ConfigEntry<T> entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
            if (orphans.TryGetValue(configDefinition, out string text))
            {
                try
                {
                    entry.SetValueQuietly(TomlTypeConverter.ConvertToValue<T>(text));
                }
                catch (Exception)
                {
                    // Unparsable text in the file: the default stays.
                }
                orphans.Remove(configDefinition);
            }
            entries[configDefinition] = entry;
            // SaveOnConfigSet is fixed to true in this stub, while BepInEx lets it be set, so
            // every new binding here writes the file.
            if (SaveOnConfigSet)
            {
                Save();
            }
            return entry;
        }

        /// <summary>Writes every bound entry, with its description, and every unbound value read earlier.</summary>
        public void Save()
        {
            string directory = Path.GetDirectoryName(ConfigFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            List<string> sections = entries.Keys.Concat(orphans.Keys).Select(x => x.Section)
                .Distinct().OrderBy(x => x, StringComparer.Ordinal).ToList();
            using (StreamWriter writer = new StreamWriter(ConfigFilePath, false, new UTF8Encoding(false)))
            {
                if (ownerMetadata != null)
                {
                    writer.WriteLine("## Settings file was created by plugin " + ownerMetadata.Name + " v" + ownerMetadata.Version);
                    writer.WriteLine("## Plugin GUID: " + ownerMetadata.GUID);
                    writer.WriteLine();
                }
                foreach (string section in sections)
                {
                    writer.WriteLine("[" + section + "]");
                    writer.WriteLine();
                    foreach (ConfigEntryBase entry in entries.Values.Where(x => x.Definition.Section == section))
                    {
                        entry.WriteDescription(writer);
                        writer.WriteLine(entry.Definition.Key + " = " + entry.GetSerializedValue());
                        writer.WriteLine();
                    }
                    foreach (KeyValuePair<ConfigDefinition, string> orphan in orphans.Where(x => x.Key.Section == section))
                    {
                        writer.WriteLine(orphan.Key.Key + " = " + orphan.Value);
                        writer.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the file: bound entries take the file's values (raising their change events), other
        /// values are kept unbound. The file is not rewritten meanwhile.
        /// </summary>
        public void Reload()
        {
            // BepInEx clears its orphaned values before reading and raises ConfigReloaded
            // afterwards. This stub keeps earlier unbound values and raises no reload event.
            List<KeyValuePair<ConfigDefinition, string>> values = ReadFile();
            reloading = true;
            try
            {
                foreach (KeyValuePair<ConfigDefinition, string> pair in values)
                {
                    if (entries.TryGetValue(pair.Key, out ConfigEntryBase entry))
                    {
                        if (entry.GetSerializedValue() != pair.Value)
                        {
                            entry.SetSerializedValue(pair.Value);
                        }
                    }
                    else
                    {
                        orphans[pair.Key] = pair.Value;
                    }
                }
            }
            finally
            {
                reloading = false;
            }
        }

        public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator()
        {
            return entries.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// This only saves. BepInEx's ConfigFile also raises its SettingChanged event here, which
        /// this stub does not have.
        /// </summary>
        internal void OnSettingChanged(ConfigEntryBase entry)
        {
            if (SaveOnConfigSet && !reloading)
            {
                Save();
            }
        }

        /// <summary>Parses every "Key = value" line under a "[Section]" line; comments and other lines are skipped.</summary>
        private List<KeyValuePair<ConfigDefinition, string>> ReadFile()
        {
            List<KeyValuePair<ConfigDefinition, string>> values = new List<KeyValuePair<ConfigDefinition, string>>();
            if (!File.Exists(ConfigFilePath))
            {
                return values;
            }
            string section = null;
            foreach (string rawLine in File.ReadAllLines(ConfigFilePath))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int split = line.IndexOf('=');
                if (section == null || split <= 0)
                {
                    continue;
                }
                string key = line.Substring(0, split).Trim();
                try
                {
                    values.Add(new KeyValuePair<ConfigDefinition, string>(new ConfigDefinition(section, key), line.Substring(split + 1).Trim()));
                }
                catch (ArgumentException)
                {
                    // A section or key that could never be bound.
                }
            }
            return values;
        }
    }
}

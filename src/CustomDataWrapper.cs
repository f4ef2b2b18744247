/*
 * Keeps a separate dictionary of the entries from a shared string dictionary whose keys start with
 * a given prefix. Changes made through the wrapper go to both dictionaries. The constructor copies
 * the matching entries once, and Add, Set and Remove then change both dictionaries. Get and
 * ContainsKey read only the separate copy. PreSaveSync copies back any copied entries that the
 * shared dictionary lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Emit;
using soldavex.ValheimMods;





namespace soldavex.ValheimMods {
    class CustomDataWrapper {
        private Dictionary<string, string> playerData;

        private Dictionary<string, string> Data { get; set; }

        public CustomDataWrapper(Dictionary<string, string> sourceData, string keyPrefix) {
            playerData = sourceData;
            Data = new Dictionary<string, string>();

            // copy our key prefixed values from player data to Data
            sourceData.Keys.ToList().ForEach((key) => {
                // Only keys that begin with the prefix are copied, and their values are taken at
                // this moment, so later direct edits to the source are not seen by Get.
                if (key.StartsWith(keyPrefix)) {
                    Data.Add(key, sourceData[key]);
                }
            });
        }
        public void Add(String key, String value) {
            Data.Add(key, value);
            playerData.Add(key, value);
        }
        public bool Remove(String key) {
            // The non-short-circuit & runs both removals, and the result is true only if the key
            // was removed from both dictionaries.
            return Data.Remove(key) & playerData.Remove(key);
        }
        /// <summary>
        /// An upsert applied to each dictionary independently, so it never throws on an existing
        /// key.
        /// </summary>
        public void Set(String key, String value) {
            if (Data.ContainsKey(key)) {
                Data[key] = value;
            } else {
                Data.Add(key, value);
            }

            if (playerData.ContainsKey(key)) {
                playerData[key] = value;
            } else {
                playerData.Add(key, value);
            }
        }

        public String Get(String key) {
            // A missing key yields null.
            return Data.ContainsKey(key) ? Data[key] : null;
        }

        public bool ContainsKey(String key) {
            return Data.ContainsKey(key);
        }

        public void PreSaveSync() {
            foreach (var entry in Data) {
                // Existing source entries are not overwritten, so only keys absent from the source
                // are restored.
                if (!playerData.ContainsKey(entry.Key)) {
                    playerData.Add(entry.Key, entry.Value);
                }
            }
        }
    }
}

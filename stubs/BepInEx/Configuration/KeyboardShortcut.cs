// Stand-in for the BepInEx mod loader: a main key plus modifier keys, stored in the config file as "B + LeftAlt".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    public struct KeyboardShortcut : IEquatable<KeyboardShortcut>
    {
        /// <summary>Main key first, then the modifiers; null for Empty.</summary>
        private readonly KeyCode[] keys;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            if (mainKey == KeyCode.None)
            {
                keys = null;
                return;
            }
            IEnumerable<KeyCode> rest = (modifiers ?? Array.Empty<KeyCode>()).Where(x => x != KeyCode.None && x != mainKey).Distinct();
            keys = new[] { mainKey }.Concat(rest).ToArray();
        }

        /// <summary>No key at all; never reported as pressed.</summary>
        public static KeyboardShortcut Empty
        {
            get { return new KeyboardShortcut(); }
        }

        public KeyCode MainKey
        {
            get { return keys == null ? KeyCode.None : keys[0]; }
        }

        public IEnumerable<KeyCode> Modifiers
        {
            get { return keys == null ? Enumerable.Empty<KeyCode>() : keys.Skip(1); }
        }

        /// <summary>"B + LeftAlt", "T" with no modifiers, "" for Empty.</summary>
        public string Serialize()
        {
            return keys == null ? "" : string.Join(" + ", keys);
        }

        /// <summary>Reads text made by Serialize; text that does not name keys gives Empty.</summary>
        public static KeyboardShortcut Deserialize(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return Empty;
            }
            List<KeyCode> parsed = new List<KeyCode>();
            foreach (string part in str.Split('+'))
            {
                if (!Enum.TryParse(part.Trim(), true, out KeyCode key))
                {
                    return Empty;
                }
                parsed.Add(key);
            }
            return new KeyboardShortcut(parsed[0], parsed.Skip(1).ToArray());
        }

        public bool Equals(KeyboardShortcut other)
        {
            return MainKey == other.MainKey && Modifiers.OrderBy(x => x).SequenceEqual(other.Modifiers.OrderBy(x => x));
        }

        public override bool Equals(object obj)
        {
            return obj is KeyboardShortcut other && Equals(other);
        }

        public override int GetHashCode()
        {
            int hash = (int)MainKey;
            foreach (KeyCode key in Modifiers)
            {
                hash ^= ((int)key) * 397;
            }
            return hash;
        }

        public override string ToString()
        {
            return Serialize();
        }
    }
}

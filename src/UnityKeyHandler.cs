/*
 * Keeps a static list of keyboard shortcuts taken from config entries, matched by name and
 * section, and tells whether one fired this frame. Register stores a copy of the entry's keys.
 * IsKeyPressed reads that copy, not the live entry. ChangeKeyBinding refreshes the copy when a
 * setting changes. An entry that was never registered never reports a press.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BepInEx.Configuration;

namespace soldavex.ValheimMods
{
    public class UnityKeyHandler
    {
        /// <summary>
        /// Shared by every instance. Find returns the first match, so registering the same name and
        /// section twice leaves the later copy unused.
        /// </summary>
        private static List<UnityKeyHandler> MappedKeys = new List<UnityKeyHandler>();

        private string Name;
        private string Section;
        private KeyCode MainKey;
        private IEnumerable<KeyCode> Modifiers;

        public UnityKeyHandler(DelegatedConfigEntry<KeyboardShortcut> dce)
        {
            this.Name = dce.Name;
            this.Section = dce.Section;
            this.MainKey = dce.Value.MainKey;
            this.Modifiers = dce.Value.Modifiers;
        }

        public static bool IsKeyPressed(DelegatedConfigEntry<KeyboardShortcut> dce)
        {
            UnityKeyHandler ukh = MappedKeys.Find(x => x.Name == dce.Name && x.Section == dce.Section);

            if (ukh == null)
            {
                return false;
            }

            // Every modifier must be held, and an empty set passes.
            foreach (KeyCode key in ukh.Modifiers)
            {
                if (!Input.GetKey(key))
                {
                    return false;
                }
            }

            // GetKeyDown is true only on the frame the key goes down, so holding the key counts as
            // one press.
            if (!Input.GetKeyDown(ukh.MainKey))
            {
                return false;
            }

            return true;
        }

        public static void Register(DelegatedConfigEntry<KeyboardShortcut> dce)
        {
            UnityKeyHandler.MappedKeys.Add(new UnityKeyHandler(dce));
        }

        public static void ChangeKeyBinding(object o, EventArgs e)
        {
            SettingChangedEventArgs eventArgs = e as SettingChangedEventArgs;
            string name = eventArgs.ChangedSetting.Definition.Key;
            string section = eventArgs.ChangedSetting.Definition.Section;
            // Settings that were never registered are ignored.
            UnityKeyHandler ukh = MappedKeys.Find(x => x.Name == name && x.Section == section);
            if (ukh != null)
            {
                ukh.Name = name;
                ukh.Section = section;
                KeyboardShortcut key = (KeyboardShortcut)eventArgs.ChangedSetting.BoxedValue;
                ukh.MainKey = key.MainKey;
                ukh.Modifiers = key.Modifiers;
            }
        }
    }
}

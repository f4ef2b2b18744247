using HarmonyLib;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace soldavex.ValheimMods
{
    /// <summary>
    /// Detects other mods through HarmonyLib's process-wide patch registry and removes the patches
    /// of mods, or single patches, that are marked as incompatible.
    /// </summary>
    public static class HarmonyHelper
    {
        /// <summary>
        /// The kind of Harmony patch looked up by AddAnonymousPatch.
        /// </summary>
        public enum PatchType { Prefix, Postfix, Transpiler, Finalizer }

        /// <summary>
        /// Prefix of the keys returned by AddAnonymousPatch; it contains a colon so that it is kept
        /// apart from the Harmony ids (reverse domain names) passed to AddExclusion.
        /// </summary>
        private const string AnonymousPrefix = "anonymous:";

        /// <summary>
        /// One patch found by AddAnonymousPatch: the patched method, the patch method itself, the
        /// Harmony id that owns it and the name shown in the log.
        /// </summary>
        private class AnonymousPatch
        {
            public MethodBase Original;
            public MethodInfo PatchMethod;
            public PatchType Type;
            public string Owner;
            public string ModName;
        }

        /// <summary>
        /// Harmony id to display name of the mods found by the last GetDetectionSet call.
        /// </summary>
        private static Dictionary<string, string> detectedMods = new Dictionary<string, string>();
        private static Dictionary<string, AnonymousPatch> anonymousPatches = new Dictionary<string, AnonymousPatch>();

        /// <summary>
        /// Harmony ids and anonymous patch keys to remove in UnpatchMods, in the order they were added.
        /// </summary>
        private static List<string> exclusions = new List<string>();

        /// <summary>
        /// Fetched on use, because the logger is created by the plugin's Awake.
        /// </summary>
        private static Logging Log => Logging.GetLogger();

        /// <summary>
        /// Checks which of the given mods (Harmony id to display name) currently own patches, logs
        /// each one found and remembers it; returns the ids found.
        /// </summary>
        public static HashSet<string> GetDetectionSet(Dictionary<string, string> ids)
        {
            HashSet<string> owners = new HashSet<string>(Harmony.GetAllPatchedMethods().ToList()
                .Select(m => Harmony.GetPatchInfo(m)).Where(p => p != null).SelectMany(p => p.Owners));

            detectedMods.Clear();
            foreach (KeyValuePair<string, string> mod in ids)
            {
                if (!owners.Contains(mod.Key)) continue;
                detectedMods[mod.Key] = mod.Value;
                Log.Info($"Detected mod {mod.Value} ({mod.Key})");
            }
            return new HashSet<string>(detectedMods.Keys);
        }

        /// <summary>
        /// Whether the Harmony id owns any patch right now, so it also reflects later unpatching.
        /// </summary>
        public static bool IsModDetected(string id)
        {
            return !string.IsNullOrEmpty(id) && Harmony.HasAnyPatches(id);
        }

        /// <summary>
        /// Marks a Harmony id (all of its patches) or an AddAnonymousPatch key (that patch only)
        /// for removal by UnpatchMods. Adding the same one twice has no effect.
        /// </summary>
        public static void AddExclusion(string idOrKey)
        {
            if (!string.IsNullOrEmpty(idOrKey) && !exclusions.Contains(idOrKey))
                exclusions.Add(idOrKey);
        }

        /// <summary>
        /// Finds a patch of the given type named patchMethod, from any owner, on a method named
        /// method. Returns a key for AddExclusion, or null when no such patch exists.
        /// </summary>
        public static string AddAnonymousPatch(string method, PatchType type, string modName, string patchMethod)
        {
            foreach (MethodBase original in Harmony.GetAllPatchedMethods().Where(m => m.Name == method).ToList())
            {
                Patch patch = PatchesOf(Harmony.GetPatchInfo(original), type)
                    .FirstOrDefault(p => p.PatchMethod?.Name == patchMethod);
                if (patch == null) continue;

                string key = $"{AnonymousPrefix}{patch.owner}:{original.DeclaringType?.FullName}.{original.Name}:{patch.PatchMethod.DeclaringType?.FullName}.{patchMethod}";
                anonymousPatches[key] = new AnonymousPatch { Original = original, PatchMethod = patch.PatchMethod, Type = type, Owner = patch.owner, ModName = modName };
                Log.Debug($"Found {type} {patchMethod} of {modName} ({patch.owner}) on {original.DeclaringType?.Name}.{original.Name}");
                return key;
            }
            return null;
        }

        /// <summary>
        /// Removes every excluded mod or patch that is present when DisableIncompatibleMods is on,
        /// otherwise only warns about it. Exclusions that are not present are skipped.
        /// </summary>
        public static void UnpatchMods(Harmony harmony)
        {
            bool disable = Cfg.disableIncompatible != null && Cfg.disableIncompatible.Value;
            foreach (string exclusion in exclusions)
            {
                string name;
                if (anonymousPatches.TryGetValue(exclusion, out AnonymousPatch anon))
                {
                    if (!PatchesOf(Harmony.GetPatchInfo(anon.Original), anon.Type).Any(p => p.PatchMethod == anon.PatchMethod))
                    {
                        Log.Debug($"Excluded patch {exclusion} not present");
                        continue;
                    }
                    name = $"{anon.ModName} ({anon.Owner} {anon.PatchMethod.Name} on {anon.Original.DeclaringType?.Name}.{anon.Original.Name})";
                    if (disable) harmony.Unpatch(anon.Original, anon.PatchMethod);
                }
                else
                {
                    if (!IsModDetected(exclusion))
                    {
                        Log.Debug($"Excluded mod {exclusion} not present");
                        continue;
                    }
                    name = detectedMods.TryGetValue(exclusion, out string modName) ? $"{modName} ({exclusion})" : exclusion;
                    if (disable) harmony.UnpatchAll(exclusion);
                }

                if (disable)
                    Log.Warning($"Disabled incompatible mod {name}");
                else
                    Log.Warning($"Incompatible mod {name} is present and DisableIncompatibleMods is off; it is left active");
            }
        }

        /// <summary>
        /// The patches of one type in a method's patch info; empty when the method is not patched.
        /// </summary>
        private static IEnumerable<Patch> PatchesOf(HarmonyLib.Patches info, PatchType type)
        {
            if (info == null) return Enumerable.Empty<Patch>();
            switch (type)
            {
                case PatchType.Prefix: return info.Prefixes;
                case PatchType.Postfix: return info.Postfixes;
                case PatchType.Transpiler: return info.Transpilers;
                default: return info.Finalizers;
            }
        }
    }
}

/*
 * Holds the prefab name and position offset of the locator effect, and loads the effect prefab
 * lazily through Utils.GetPrefab the first time it is requested.
 */
using UnityEngine;

namespace soldavex.ValheimMods
{
  class Finder
  {
    UnityEngine.GameObject _finderEffect = null;

    internal Finder(string name, Vector3 offset)
    {
      PrefabName = name;
      Offset = offset;
    }

    private string PrefabName { get; }

    internal Vector3 Offset { get; }

    /// <summary>
    /// The lookup result is cached in _finderEffect. If the lookup returns null, the next access
    /// looks the prefab up again.
    /// </summary>
    internal GameObject FinderEffect { get => _finderEffect == null? _finderEffect = Utils.GetPrefab(PrefabName) : _finderEffect; }
  }
}

using System.Collections.Generic;

namespace soldavex.ValheimMods
{

  /// <summary>
  /// Describes a group of effects to match when executing code prefixes, postfixes, etc.
  /// </summary>
  public class EffectGroup
  {
    /// <summary>
    /// The scaling to apply to effects in the group.
    /// </summary>
    public float scale { get; }

    /// <summary>
    /// HashSet of effect names to look for.
    /// </summary>
    public HashSet<string> effects { get; }

    /// <summary>
    /// Creates a new EffectGroup instance.
    /// </summary>
    /// <param name="scale">The scaling to apply to effects in the group.</param>
    /// <param name="effects">HashSet of effect names to look for</param>
    public EffectGroup(float scale, HashSet<string> effects)
    {
      // Keeps the caller's HashSet reference, so later changes to that set show up in this group.
      this.effects = effects;
      this.scale = scale;
    }
  }
}

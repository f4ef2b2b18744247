/*
 * Holds a mutable velocity and drag pair, created only from inside the assembly through the
 * internal constructor.
 */
namespace soldavex.ValheimMods
{
  public class DynamicProps
  {
    internal DynamicProps(float v, float d)
    {
      Vel = v;
      Drag = d;

    }
    public float Vel { get; set;}
    public float Drag { get; set;}
  }
}

// Stand-in for the Unity engine (UnityEngine): Physics queries without a physics world, RaycastHit, LayerMask.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; }

        public Collider collider { get; }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // There is no physics world: rays never hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// A fixed list stands in for the project's layer settings that Unity's LayerMask reads; a
        /// layer's number is its index in this list.
        /// </summary>
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Enemy", "Item", "Terrain", "Projectile", "Trigger", "Ragdoll", "Effect",
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(s_Names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}

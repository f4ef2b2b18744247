// Stand-in for the Unity engine (UnityEngine): Physics queries without a physics world, RaycastHit, LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // There is no physics world: rays never hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity)
        {
            return false;
        }

        // Enabled colliders of live active objects whose bounds come within radius of position.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var result = new List<Collider>();
            foreach (GameObject go in EngineLoop.s_Live.ToArray())
            {
                if (go.m_Destroyed || ((1 << go.m_Layer) & layerMask) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is Collider col && !col.m_Destroyed && col.enabled
                        && (col.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                    {
                        result.Add(col);
                    }
                }
            }
            return result.ToArray();
        }
    }

    public struct LayerMask
    {
        private static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Enemy", "Item", "Terrain", "Projectile", "Trigger", "Ragdoll", "Effect",
        };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(s_Names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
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

// Stand-in for the Unity engine (UnityEngine): Rigidbody, colliders and Collision (data only, no simulation).
namespace UnityEngine
{
    public enum CollisionDetectionMode
    {
        Discrete = 0,
        ContinuousSpeculative = 3,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public CollisionDetectionMode collisionDetectionMode { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;
    }

    public class CapsuleCollider : Collider
    {
    }

    /// <summary>
    /// Empty here, whereas Unity's Collision carries contacts, the other collider and the relative
    /// velocity.
    /// </summary>
    public class Collision
    {
    }
}

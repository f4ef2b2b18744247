/*
 * Halves a thrown object's Rigidbody velocity each time it collides, using the GameObject cached
 * in Awake.
 */
using HarmonyLib;
using UnityEngine;


namespace soldavex.ValheimMods
{
    public class ThrowingCollision : MonoBehaviour
    {
        private static Logging Log = Logging.GetLogger();

        private GameObject fgo;

        public void Awake()
        {
            fgo = this.gameObject;
        }


        // Slow the projectile down on collision
        public void OnCollisionEnter(UnityEngine.Collision collision)
        {
            Log.Debug("Colliding");
            // Repeated hits compound: two collisions leave a quarter of the original speed.
            fgo.GetComponent<Rigidbody>().velocity /= 2f;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): Input, fed by the host through Input.SetKeys (stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        private static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();

        // Stand-in only: the keys held from now on (until changed).
        public static void SetKeys(IEnumerable<KeyCode> held)
        {
            s_Held = held == null ? new HashSet<KeyCode>() : new HashSet<KeyCode>(held);
        }

        // Stand-in only: ends the input frame (this frame's held keys become the previous frame's).
        public static void EndFrame()
        {
            s_Previous = new HashSet<KeyCode>(s_Held);
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Held.Contains(key) && !s_Previous.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_Held.Contains(key) && s_Previous.Contains(key);
        }
    }
}

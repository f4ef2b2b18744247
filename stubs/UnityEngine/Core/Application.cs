// Stand-in for the Unity engine (UnityEngine): Application.
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isBatchMode
        {
            get { return false; }
        }

        public static string persistentDataPath
        {
            get { return Directory.GetCurrentDirectory(); }
        }

        // Stand-in only: set once Quit() was called.
        public static bool QuitRequested { get; private set; }

        public static void Quit()
        {
            QuitRequested = true;
        }
    }
}

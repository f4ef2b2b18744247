// Stand-in for the Unity engine (UnityEngine): Debug, logging one line per message to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Info   ", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error  ", message);
        }

        public static void LogException(Exception exception)
        {
            string text = exception == null ? "null" : exception.ToString().Replace("\r", "").Replace("\n", " | ");
            Write("Error  ", text);
        }

        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (System.Console.Out)
            {
                // Every level goes to standard output with this prefix. Unity writes to its
                // Console window and log file instead.
                System.Console.Out.WriteLine("[" + level + ": Unity Log] " + text);
                System.Console.Out.Flush();
            }
        }
    }
}

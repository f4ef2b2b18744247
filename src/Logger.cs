/*
 * Filters log messages by a numeric verbosity threshold and writes them to Unity's console,
 * prefixing each with the mod name. Each method compares LogLevel to its own fixed minimum, from 5
 * for Trace down to 0 for Critical, so a higher level lets more through.
 */
using System;
using UnityEngine;

namespace soldavex.ValheimMods
{
    public class Logger
    {
        public int LogLevel { get; set; }

        public string ModName { get; set; }

        public Logger(int level, string name)
        {
            LogLevel = level;
            ModName = name;
        }

        public Logger()
        {
            // Level 3 passes Info, Warning, Error and Critical but drops Debug and Trace.
            LogLevel = 3;
            ModName = "Mod";
        }


        public void Trace(string msg)
        {
            if (LogLevel >= 5)
                UnityEngine.Debug.Log(Message(msg));
        }

        public void Debug(string msg)
        {
            if (LogLevel >= 4)
                UnityEngine.Debug.Log(Message(msg));
        }

        public void Info(string msg)
        {
            if (LogLevel >= 3)
                UnityEngine.Debug.Log(Message(msg));
        }

        public void Warning(string msg)
        {
            if (LogLevel >= 2)
                UnityEngine.Debug.LogWarning(Message(msg));
        }

        public void Error(string msg)
        {
            if (LogLevel >= 1)
                UnityEngine.Debug.LogWarning(Message(msg));
        }

        public void Error(Exception e, bool stackTrace = false)
        {
            if (LogLevel >= 1)
            {
                UnityEngine.Debug.LogWarning(Message(e.Message));
                // The stack trace goes out as a separate entry without the mod-name prefix.
                if (stackTrace)
                    UnityEngine.Debug.LogWarning(e.StackTrace);

            }
        }

        public void Critical(Exception e)
        {
            // Only a negative LogLevel suppresses critical output.
            if (LogLevel >= 0)
            {
                UnityEngine.Debug.LogError(Message(e.Message));
                UnityEngine.Debug.LogError(e.StackTrace);
            }
        }

        private string Message(string msg)
        {
            // For example, ModName "Mod" and msg "started" give "Mod started".
            return ModName + " " + msg;
        }
    }
}

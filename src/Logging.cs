/*
 * Provides one shared logger for the mod. GetLogger(level, name) must be called first to create
 * it. The parameterless GetLogger then returns it everywhere else. Each write method checks the
 * current LogLevel against the enum order and prefixes the message with ModName before passing it
 * to Unity's Debug log.
 */
using UnityEngine;
using System;

namespace soldavex.ValheimMods
{
  public class Logging
  {
    private static Logging _logger;

    /// <summary>
    /// Declaration order sets the numeric values, Critical = 0 up to Trace = 5. A message is
    /// written when LogLevel is at least its level. For example, at Info (3), Warning (2) passes
    /// and Debug (4) is dropped.
    /// </summary>
    public enum LogLevels { Critical, Error, Warning, Info, Debug, Trace };

    public LogLevels LogLevel { get; set; }
    public string ModName { get; set; }

    private Logging(LogLevels level, string name)
    {
      LogLevel = level;
      ModName = name;
    }

    /// <summary>
    /// Only the first call creates the logger. Later calls return the same instance and ignore
    /// their level and name arguments.
    /// </summary>
    public static Logging GetLogger(LogLevels level, string name)
    {
      if (_logger == null)
        _logger = new Logging(level, name);
      return _logger;
    }

    /// <summary>
    /// Throws NullReferenceException if the two-argument GetLogger has not run yet.
    /// </summary>
    public static Logging GetLogger()
    {
      if (_logger == null)
        throw new NullReferenceException("Logger not initialized");
      return _logger;
    }

    public void Trace(string msg) { 
      if (LogLevel >= LogLevels.Trace)
        UnityEngine.Debug.Log(Message(msg)); 
    }
    
    public void Debug(string msg) { 
      if (LogLevel >= LogLevels.Debug)
        UnityEngine.Debug.Log(Message(msg)); 
    }
    
    public void Info(string msg) { 
      if (LogLevel >= LogLevels.Info)
        UnityEngine.Debug.Log(Message(msg)); 
    }

    public void Warning(string msg)
    {
      if (LogLevel >= LogLevels.Warning)
        UnityEngine.Debug.LogWarning(Message(msg));
    }

    /// <summary>
    /// Errors are written to Unity's warning channel. Only Critical uses LogError.
    /// </summary>
    public void Error(string msg) { 
      if (LogLevel >= LogLevels.Error)
        UnityEngine.Debug.LogWarning(Message(msg));
    }

    public void Error(Exception e) {
      Error(e, false);
    }

    /// <summary>
    /// The stack trace is written as a separate warning, and only when stackTrace is true.
    /// </summary>
    public void Error(Exception e, bool stackTrace) { 
      if (LogLevel >= LogLevels.Error) {
        UnityEngine.Debug.LogWarning(Message(e.Message));
        if (stackTrace)
          UnityEngine.Debug.LogWarning(e.StackTrace);
      }
    }

    /// <summary>
    /// Critical is the lowest value (0), so this check passes at every defined level. The message
    /// and its stack trace are always written.
    /// </summary>
    public void Critical(Exception e) {
      if (LogLevel >= LogLevels.Critical) {
        UnityEngine.Debug.LogError(Message(e.Message)); 
        UnityEngine.Debug.LogError(e.StackTrace);
      }
    }

    /// <summary>
    /// For example, with ModName "MaxAxe", the message "x" becomes "MaxAxe: x".
    /// </summary>
    private string Message(string msg)
    {
      return $"{ModName}: {msg}";
    }
  }
}

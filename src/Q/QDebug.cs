using UnityEngine;

/// <summary>
/// The project's logging and assert front end. Everything is printed through UnityEngine.Debug;
/// a failed assert is logged as an error and the game carries on, as Unity's own asserts do.
/// </summary>
public static class QDebug
{
    #region Enums

    /// <summary>
    /// What a message is about; printed in front of the message.
    /// </summary>
    public enum DebugType
    {
        Verbose,
        Loading,
        Critical,
    }

    public enum LogLevel
    {
        COMM,
    }

    public enum QLogLevel
    {
        Production,
    }

    #endregion

    #region Assert

    public static void Assert(bool condition)
    {
        Assert(condition, string.Empty);
    }

    /// <summary>
    /// Logs the message with the call stack when the condition is false.
    /// </summary>
    public static void Assert(bool condition, string message)
    {
        if (condition)
        {
            return;
        }

        Debug.LogError("ASSERT FAILED: " + message + "\n" + System.Environment.StackTrace);
    }

    #endregion

    #region Log

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// The number is the caller's own verbosity level; it is printed with the message.
    /// </summary>
    public static void Log(string message, int level)
    {
        Debug.Log("[" + level.ToString() + "] " + message);
    }

    public static void Log(string message, DebugType type)
    {
        Debug.Log("[" + type.ToString() + "] " + message);
    }

    public static void Log(string message, LogLevel level)
    {
        Debug.Log("[" + level.ToString() + "] " + message);
    }

    public static void Log(string message, QLogLevel level)
    {
        Debug.Log("[" + level.ToString() + "] " + message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    #endregion
}

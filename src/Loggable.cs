/*
 * Base of the static PlayFab data holders (PFPlayerData, PFGameData): a tagged log whose output
 * LogMode filters. SPlayfab sets LogMode from its inspector value at start.
 */
using UnityEngine;

public enum ELogType
{
    Info,
    Error
}

/// <summary>
/// NONE logs nothing, ERRORS only errors, ALL errors and info.
/// </summary>
public enum ELogMode
{
    NONE,
    ERRORS,
    ALL
}

public class Loggable
{
    public static ELogMode LogMode = ELogMode.ALL;

    /// <summary>
    /// Writes "[tag] message" to the Unity log, as an error for ELogType.Error.
    /// </summary>
    public static void Log(ELogType type, string tag, string message)
    {
        if (type == ELogType.Error)
        {
            if (LogMode != ELogMode.NONE)
            {
                Debug.LogError(string.Format("[{0}] {1}", tag, message));
            }
        }
        else if (LogMode == ELogMode.ALL)
        {
            Debug.Log(string.Format("[{0}] {1}", tag, message));
        }
    }
}

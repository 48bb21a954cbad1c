using System;
using UnityEngine;

/// <summary>
/// Passes the engine's application messages on to static events, for plain C# objects that need
/// them. The events are static, so Clear must run when the game restarts, or the old run's
/// handlers stay alive.
/// </summary>
public class MonoEventSender : MonoBehaviour
{
    public static event Action<bool> onApplicationPause;

    void OnApplicationPause(bool pauseStatus)
    {
        if (onApplicationPause != null)
        {
            onApplicationPause(pauseStatus);
        }
    }

    public static void Clear()
    {
        onApplicationPause = null;
    }
}

using System;
using UnityEngine;

/// <summary>
/// Sits beside an Animator and passes the animation events of its clips on to one listener. Each
/// clip event calls OnAnimEvent with its string, e.g. "OnAttackCompleted".
/// </summary>
public class AnimatorAnimListener : MonoBehaviour
{
    private Action<string> m_listener;

    public void SetListener(Action<string> listener)
    {
        m_listener = listener;
    }

    /// <summary>
    /// Called by the animation events. Without a listener the event is dropped.
    /// </summary>
    public void OnAnimEvent(string id)
    {
        if (m_listener != null)
        {
            m_listener(id);
        }
    }
}

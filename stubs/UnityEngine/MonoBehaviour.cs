// Stand-in for Unity's MonoBehaviour: coroutines and Invoke timers; the message methods (Awake, Start, Update ...) are called by the Player's frame loop.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Hands coroutines and Invoke timers to the Player loop, and sends OnEnable or OnDisable only
    /// after Awake, on an active object in the scene.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_enableNotified;

        internal override void OnEnabledChanged()
        {
            if (m_gameObject == null || !m_gameObject.m_inScene || !m_gameObject.m_notifiedActive || !m_awoken) return;
            if (enabled && !m_enableNotified)
            {
                m_enableNotified = true;
                Player.CallMessage(this, "OnEnable", null);
            }
            else if (!enabled && m_enableNotified)
            {
                m_enableNotified = false;
                Player.CallMessage(this, "OnDisable", null);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Player.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() { Player.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { Player.CancelInvokes(this); }
    }
}

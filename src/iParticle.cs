/*
 * Base script for a particle prefab; it keeps one completion callback, replaced on each
 * registration, and invokes it from OnCompleted.
 */
using UnityEngine;

public class iParticle : MonoBehaviour {

    System.Action m_onComplete;
    public void RegisterCallbackOnComplete(System.Action callback)
    {
        m_onComplete = callback;
    }

    public virtual void Reset()
    { }

    public virtual void OnCompleted()
    {
        QDebug.Assert(m_onComplete != null, string.Empty);
        m_onComplete();
    }
}

/*
 * Base session class with empty virtual lifecycle, update and loading hooks; LoadUpdate returns
 * false unless a subclass overrides it.
 */
using UnityEngine;

public class ISession
{
    public ISession()
    {
    }

    public virtual void Pause() { }
    public virtual void Resume() { }

    public virtual void Update() { }
    public virtual bool LoadUpdate() { return false; }

    public virtual float LoadingProgress { get; protected set; }

    public virtual void DeInit() { }
	public virtual void OnCompleted(){ }

}

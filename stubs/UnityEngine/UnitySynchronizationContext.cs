// Stand-in for Unity's UnitySynchronizationContext: the SynchronizationContext of the thread that runs the frames; what is posted to it (from any thread) runs on that thread at the start of the next frame.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal sealed class UnitySynchronizationContext : SynchronizationContext
    {
        readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_posted)
                m_posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        /// <summary>Makes this the current context of the calling thread (the one running the frames).</summary>
        internal void Install()
        {
            if (Current != this)
                SetSynchronizationContext(this);
        }

        /// <summary>Runs what was posted before this call.</summary>
        internal void RunPosted()
        {
            KeyValuePair<SendOrPostCallback, object>[] posted;
            lock (m_posted)
            {
                posted = m_posted.ToArray();
                m_posted.Clear();
            }
            foreach (var p in posted)
            {
                try { p.Key(p.Value); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear()
        {
            lock (m_posted)
                m_posted.Clear();
        }
    }
}

/*
 * Interface for objects that accept QIEvent instances through a single OnEvent call.
 */
using Q;

namespace Q.Game
{
    public interface QIEventRecv
    {
        void OnEvent(QIEvent evnt);
    }
}

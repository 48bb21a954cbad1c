/*
 * Abstract base for states that subclasses drive through Start, Update and End; each keeps a fixed
 * id and ignores events unless OnEvent is overridden.
 */
using Q.Game;

namespace Q.Game
{
    public abstract class QGPState : QIEventRecv
    {


        public readonly int id;


        public abstract void Start();
        public abstract void End();
        public abstract void Update();

#region Implement Interface

        public QGPState(int uniqueIDL)
        {
            this.id = uniqueIDL;
        }


        public virtual void OnEvent(QIEvent evnt)
        {
        }

#endregion Implement Interface

    }

}

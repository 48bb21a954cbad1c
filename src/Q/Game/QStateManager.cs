using System.Collections.Generic;

namespace Q.Game
{
    /// <summary>
    /// A stack of game states. Only the state on top is updated; a state pushed with
    /// PushIndependantState runs on its own, and the states under it wait until it is popped.
    /// Start and End are called at the moment a state is pushed or popped, so a state may pop
    /// itself and push the next one from inside its own Update.
    /// </summary>
    public class QStateManager
    {
        #region Data Members

        private static QStateManager m_instance = null;

        private List<QGPState> m_states = new List<QGPState>();

        #endregion

        #region Singleton

        public static QStateManager instance
        {
            get
            {
                return m_instance;
            }
        }

        /// <summary>
        /// Creating again keeps the existing manager and its states.
        /// </summary>
        public static void CreateInstance()
        {
            if (m_instance == null)
            {
                m_instance = new QStateManager();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts the state on top of the stack and starts it.
        /// </summary>
        public void PushIndependantState(QGPState state)
        {
            QDebug.Assert(state != null, "QStateManager: pushing a null state");

            m_states.Add(state);
            state.Start();
        }

        /// <summary>
        /// Removes the state on top of the stack and ends it; the state under it becomes current
        /// again. Popping an empty stack does nothing.
        /// </summary>
        public void PopImmediate()
        {
            QGPState state = GetCurrentState();
            if (state == null)
            {
                return;
            }

            m_states.RemoveAt(m_states.Count - 1);
            state.End();
        }

        /// <summary>
        /// The state on top of the stack, or null when the stack is empty.
        /// </summary>
        public QGPState GetCurrentState()
        {
            if (m_states.Count == 0)
            {
                return null;
            }

            return m_states[m_states.Count - 1];
        }

        /// <summary>
        /// Updates the current state once per frame.
        /// </summary>
        public void Update()
        {
            QGPState state = GetCurrentState();
            if (state != null)
            {
                state.Update();
            }
        }

        #endregion
    }
}

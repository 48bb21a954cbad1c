
namespace sAstar
{
    /// <summary>
    /// Asks the game for the cost of stepping onto a grid cell. The last wrapper created is the one
    /// the nodes use (PathFinder.Init creates it).
    /// </summary>
    public class NodeWeightWrapper
    {
        /// <summary>
        /// Returns the cost of the cell (1 for a free cell) and sets rejectedNode when the cell must
        /// not be entered at all.
        /// </summary>
        public delegate int GetNodeWeightDelegate(int x, int y, object userData, ref bool rejectedNode);

        private static NodeWeightWrapper m_instance = null;

        private GetNodeWeightDelegate m_getNodeWeightDelegate;

        public NodeWeightWrapper(GetNodeWeightDelegate getNodeWeightDelegate)
        {
            m_getNodeWeightDelegate = getNodeWeightDelegate;
            m_instance = this;
        }

        public static NodeWeightWrapper GetInstance()
        {
            return m_instance;
        }

        public int GetWeightOfGridNode(int x, int y, object userData, ref bool isChecked)
        {
            return m_getNodeWeightDelegate(x, y, userData, ref isChecked);
        }
    }
}

// Stand-in for Unity's GridLayoutGroup: holds the cell size and the fixed count of columns or rows; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
        }

        public int constraintCount
        {
            get { return m_ConstraintCount; }
        }
    }
}

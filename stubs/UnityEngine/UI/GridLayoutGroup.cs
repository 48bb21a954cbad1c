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
            set { m_CellSize = value; }
        }

        // At least 1.
        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Mathf.Max(1, value); }
        }
    }
}

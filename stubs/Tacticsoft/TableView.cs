// Stand-in for Tacticsoft's TableView: when given a data source (or reloaded) it asks it for the rows, lays their cells out top-down under itself and keeps released cells for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace Tacticsoft
{
    public class TableView : MonoBehaviour
    {
        ITableViewDataSource m_dataSource;
        readonly List<TableViewCell> m_visibleCells = new List<TableViewCell>();
        readonly List<TableViewCell> m_reusableCells = new List<TableViewCell>();

        public ITableViewDataSource dataSource
        {
            get { return m_dataSource; }
            set
            {
                m_dataSource = value;
                ReloadData();
            }
        }

        // Releases every cell, then asks the data source again for the row count and each row's cell.
        public void ReloadData()
        {
            foreach (TableViewCell cell in m_visibleCells)
            {
                if (cell == null)
                    continue;
                cell.gameObject.SetActive(false);
                m_reusableCells.Add(cell);
            }
            m_visibleCells.Clear();
            if (m_dataSource == null)
                return;

            float top = 0f;
            int rows = m_dataSource.GetNumberOfRowsForTableView(this);
            for (int row = 0; row < rows; row++)
            {
                float height = m_dataSource.GetHeightForRowInTableView(this, row);
                TableViewCell cell = m_dataSource.GetCellForRowInTableView(this, row);
                m_reusableCells.Remove(cell);
                cell.transform.SetParent(transform, false);
                cell.transform.localPosition = new Vector3(0f, -top, 0f);
                cell.gameObject.SetActive(true);
                m_visibleCells.Add(cell);
                top += height;
            }
        }

        // A released cell with this identifier (taken out of the pool), or null when there is none.
        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            for (int i = 0; i < m_reusableCells.Count; i++)
            {
                TableViewCell cell = m_reusableCells[i];
                if (cell != null && cell.reuseIdentifier == reuseIdentifier)
                {
                    m_reusableCells.RemoveAt(i);
                    return cell;
                }
            }
            return null;
        }
    }
}

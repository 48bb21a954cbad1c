/*
 * Keeps a rectangular grid of FVGridUnit cells addressed by signed column/row coordinates around a
 * centre cell, stored in an array offset by the west and south counts. OnEnable builds the array,
 * a lookup of regions by ID and a draw order for every cell, so it must run before any other call.
 * AdjustMapRegionsAccordingToUserData then copies each region's authored cells onto the shared
 * grid and rebuilds the walkable list, and UnlockRegion changes one region afterwards. PostInit
 * links regions to scene objects under a map root and copies costs; pathfinding and placement read
 * the grid through GetNodeWeight and GetRandomEmptyPosition. The truck classes turn paths under
 * the map root into point arrays in both directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace Model {
    /// <summary>
    /// ScriptableObject asset that holds the grid size and regions; the cell array, region lookup
    /// and walkable list are rebuilt at runtime rather than loaded.
    /// </summary>
    [CreateAssetMenu(fileName = "FVGridSettings", menuName = "ScriptableObjects/FVGridSettings")]
    public class FVGridSettings : ScriptableObject {
		[SerializeField]
        private UnityEngine.Object mapObject;
		[SerializeField]
		private UnityEngine.Object[] m_mapChildObjects;
		/// <summary>
		/// Slash-separated transform paths, each one extending the previous one.
		/// </summary>
		public string m_pathToMapRoot = "Transform/Rotate/RotateOrtho/Scale/InsideArea";
		public string m_pathToMapCenter = "Transform/Rotate/RotateOrtho/Scale/InsideArea/GridCenter";
        public string m_YAxisDirectionMarker ="Transform/Rotate/RotateOrtho/Scale/InsideArea/GridCenter/YAxisMarker";
		[SerializeField]
        private float widthOfGridTile;
        [SerializeField]
        private float heightOfGridTile;
        /// <summary>
        /// Cells on each side of the centre; columns run from -West to East and rows from -South to
        /// North, both inclusive.
        /// </summary>
        [SerializeField]
        private int m_northUnitCount;
        [SerializeField]
        private int m_southUnitCount;
        [SerializeField]
        private int m_eastUnitCount;
        [SerializeField]
        private int m_westUnitCount;
        /// <summary>
        /// Not serialized; set only at the end of OnEnable.
        /// </summary>
        private IntVector2 northEast;
		[SerializeField]
        private FVMapRegion[] m_mapRegions;
		/// <summary>
		/// Filled once in OnEnable; the lookup answers GetRegion, UnlockRegion and the region-1
		/// search by ID.
		/// </summary>
		private Dictionary<int,FVMapRegion> m_mapRegionsSorted=new Dictionary<int,FVMapRegion>();
		/// <summary>
		/// Null until AdjustMapRegionsAccordingToUserData runs, and replaced as a whole each time
		/// it runs.
		/// </summary>
		private FVGridUnit[] m_allGridUnitsWhichAreWalkable;
		/// <summary>
		/// Indexed [array column, array row], not by signed coordinates; convert with
		/// RowColToArrayIndex first.
		/// </summary>
		public FVGridUnit[,] m_sortedMapUnits;
		public Material debug_defaultMaterialForGridLines;
		public Material debug_selectionMaterialForGridLines;
		public UnityEngine.Object MapObject
		{
			get
			{
				return mapObject;
			}
		}
		public UnityEngine.Object[] mapChildObjects
		{
			get
			{
				return m_mapChildObjects;
			}
		}
        public float WidthOfGridTile {
            get {
                return widthOfGridTile;
            }
        }
        public float HeightOfGridTile {
            get {
                return heightOfGridTile;
            }
        }
        public int NorthUnitCount {
            get {
                return m_northUnitCount;
            }
        }
        public int SouthUnitCount {
            get {
                return m_southUnitCount;
            }
        }
        public int EastUnitCount {
            get {
                return m_eastUnitCount;
            }
        }
        public int WestUnitCount {
            get {
                return m_westUnitCount;
            }
        }
		public int MaxRows
		{
			get
			{
				// The centre row is counted once, so North 10 and South 5 give 16 rows, from -5 to
				// 10.
				return ((NorthUnitCount +SouthUnitCount+ 1));
			}
		}
		public int MaxColumns
		{
			get
			{
				return ((EastUnitCount +WestUnitCount+ 1));
			}
		}
        public IntVector2 NorthEast {
            get {
                return northEast;
            }
        }
        /// <summary>
        /// Offsets a signed column into the array: with West 5, column -5 maps to 0 and column 0
        /// maps to 5. Bounds are not checked here; callers check with IsRowColValid.
        /// </summary>
        public int ColToArrayIndex(int col) {
            return col+WestUnitCount;
        }
        public int ArrayIndexToCol(int arrayIndex) {
            return arrayIndex-WestUnitCount;
        }
        /// <summary>
        /// Same offset for rows using the south count: with South 5, row 10 maps to 15.
        /// </summary>
        public int RowToArrayIndex(int row) {
            return row + SouthUnitCount;
        }
        public int ArrayIndexToRow(int arrayIndex) {
            return arrayIndex - SouthUnitCount;
        }
		/// <summary>
		/// x holds the column and y holds the row in both the input and the result.
		/// </summary>
		public IntVector2 ArrayIndexToRowCol(IntVector2 index)
		{
			return new IntVector2(ArrayIndexToCol(index.x), ArrayIndexToRow(index.y));
		}
		public IntVector2 RowColToArrayIndex(IntVector2 rowCol)
		{
			return new IntVector2(ColToArrayIndex(rowCol.x), RowToArrayIndex(rowCol.y));
		}
		public IntVector2 RowColToArrayIndex(int col,int row)
		{
			return new IntVector2(ColToArrayIndex(col), RowToArrayIndex(row));
		}
		/// <summary>
		/// Mirrors an array index through the middle of the array: with 16 columns, x 0 becomes 15
		/// and x 3 becomes 12.
		/// </summary>
		public IntVector2 GetReverseIndex(IntVector2 index)
		{
            index.x = MaxColumns - 1 - index.x;
            index.y = MaxRows - 1 - index.y;
			return index;
		}
		/// <summary>
		/// Runs when Unity loads the asset. It rebuilds the cell array, the region lookup, the
		/// per-cell z-order and northEast, and every other method depends on this state.
		/// </summary>
		public void OnEnable()
		{
			m_sortedMapUnits = new FVGridUnit[MaxColumns, MaxRows];
            // The lookup is expected to be empty here, because an ID added twice would trip the
            // duplicate assert below.
            QDebug.Assert(m_mapRegionsSorted.Count == 0,string.Empty);
            for (int i = 0; i < m_mapRegions.Length; i++)
            {
                QDebug.Assert(!m_mapRegionsSorted.ContainsKey(m_mapRegions[i].ID), string.Empty);
                m_mapRegionsSorted[m_mapRegions[i].ID] = m_mapRegions[i];
            }
            // Every cell starts inaccessible, belongs to no region (-1) and knows its own signed
            // position.
            for (int r = 0; r < MaxRows; r++)
            {
                for (int c = 0; c < MaxColumns; c++)
                {
					m_sortedMapUnits[c, r] = new FVGridUnit();
					m_sortedMapUnits[c,r].SetAsAccessable(false);
					m_sortedMapUnits[c,r].SetRegion(-1);
					m_sortedMapUnits[c, r].m_gridPosition.y = ArrayIndexToRow(r);
					m_sortedMapUnits[c, r].m_gridPosition.x = ArrayIndexToCol(c);

                }
            }


            // Assigns z-order one diagonal (constant column + row) at a time, starting at the
            // top-right cell and moving toward (0,0), so cells with a smaller column + row get
            // higher values. With a 2x2 grid: (1,1)=-10000, (0,1)=-9999, (1,0)=-9998, (0,0)=-9997.
            IntVector2 cellMaxIndex = new IntVector2(MaxColumns, MaxRows);
            int zOrderTracker = -10000;
            int colIndex = cellMaxIndex.x - 1;
            int rowIndex = cellMaxIndex.y-1;
            while (true)
            {
                // Walks one diagonal down and to the right (column up, row down) until it leaves
                // the array.
                for (int i = colIndex, j = rowIndex; i < cellMaxIndex.x && i >= 0 && j < cellMaxIndex.y && j >= 0; j--, i++)
                {
					m_sortedMapUnits[i,j].SetZOrder(zOrderTracker);
                    zOrderTracker++;

                }

                // Starting cells run along the top row leftward first, then down the left column;
                // the loop stops after the diagonal that starts at (0,0).
                if (colIndex > 0)
                    colIndex--;
                else if (rowIndex > 0)
                    rowIndex--;
                else
                    break;
            }
			// Signed point four cells inside the east and north edges: East 10 and North 8 give
			// (6,4).
			northEast = new IntVector2(EastUnitCount-4,NorthUnitCount-4);
		}
		/// <summary>
		/// Clears only the primary occupant of every cell; the shadow and secondary slots keep
		/// their values.
		/// </summary>
		public void Clear()
		{
            for (int r = 0; r < MaxRows; r++)
            {
                for (int c = 0; c < MaxColumns; c++)
                {
					m_sortedMapUnits[c, r].SetUnitOnMap(null);
                }
            }
		}
        /// <summary>
        /// Resets every cell, then applies each region in array order: sets its locked overlay,
        /// copies its cells onto the grid and collects the cells that are both unlocked and
        /// accessible. Only the keys of the two dictionaries are read; their bool values are
        /// ignored.
        /// </summary>
        public void AdjustMapRegionsAccordingToUserData(IDictionary<int, bool> unlockedMapRegions, Dictionary<int, bool> accessableMapRegions)
        {
            for (int r = 0; r < MaxRows; r++)
            {
                for (int c = 0; c < MaxColumns; c++)
                {
                    m_sortedMapUnits[c, r].SetAsAccessable(false);
                    m_sortedMapUnits[c, r].SetRegion(-1);
                    m_sortedMapUnits[c, r].m_gridPosition.y = ArrayIndexToRow(r);
                    m_sortedMapUnits[c, r].m_gridPosition.x = ArrayIndexToCol(c);
                    // The used flag is cleared here so that the duplicate check below only sees
                    // claims made during this call.
                    m_sortedMapUnits[c,r].Debug_SetAsUsed(false);
                }
            }
            int colTemp = 0;
            int rowTemp = 0;
            List<FVGridUnit> walkableUnits=new List<FVGridUnit>();
            foreach (FVMapRegion region in m_mapRegions)
            {
                QDebug.Assert(m_mapRegionsSorted.ContainsKey(region.ID), string.Empty);
                region.accessableToUser = false;
                region.unlocked = false;
                bool accesssibleToUser = accessableMapRegions.ContainsKey(region.ID);
                bool regionIsunlocked = unlockedMapRegions.ContainsKey(region.ID);
                // Only the assert depends on this if; the lines that follow run for every region.
                if (accesssibleToUser)
                    QDebug.Assert(regionIsunlocked, "Map region is accessable , but its not unlocked yet");
                    region.accessableToUser=accesssibleToUser;
                    region.unlocked = regionIsunlocked;
                    // The locked overlay is shown for regions the user cannot access and hidden
                    // otherwise; regions without an overlay object are skipped.
                    if (!region.accessableToUser)
                    {
                        if (region.lockedRegionObject != null)
                        {
                            region.lockedRegionObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (region.lockedRegionObject != null)
                        {
                            region.lockedRegionObject.SetActive(false);
                        }
                    }
                    // Each authored unit gives only a position and the animal flag; the state is
                    // written onto the grid's own cell at that position, not onto the authored
                    // unit.
                    foreach (FVGridUnit unit in region.mapUnits)
                    {
                        if (IsRowColValid(unit.m_gridPosition.x, unit.m_gridPosition.y))
                        {
                            rowTemp = RowToArrayIndex(unit.m_gridPosition.y);
                            colTemp = ColToArrayIndex(unit.m_gridPosition.x);
                            // The first region that claims a cell keeps it; later claims on the
                            // same cell are logged and skipped.
                            if (!m_sortedMapUnits[colTemp, rowTemp].Debug_IsAlreadyUsed())
                            {
                                m_sortedMapUnits[colTemp, rowTemp].SetAsAccessable(accesssibleToUser);
                                m_sortedMapUnits[colTemp,rowTemp].Debug_SetAsUsed(true);
                                m_sortedMapUnits[colTemp, rowTemp].SetRegion(region.ID);
                                m_sortedMapUnits[colTemp,rowTemp].IsAccessibleForAnimals=unit.IsAccessibleForAnimals;
                                // A cell goes into the walkable list only if its region is both
                                // unlocked and accessible.
                                if (region.unlocked && region.accessableToUser)
                                    walkableUnits.Add(m_sortedMapUnits[colTemp, rowTemp]);
                            }
                            else
                            {
                                QDebug.LogError("ERROR. MapSetting as improper data. same map unit is set more than once:" + unit.m_gridPosition.x.ToString() + "," + unit.m_gridPosition.y.ToString()+" in "+region.ID.ToString());
                            }
                        }
                        else
                        {
                            QDebug.LogError("ERROR. MapSetting as improper data. Row and Column value is improper :" + unit.m_gridPosition.x.ToString() + "," + unit.m_gridPosition.y.ToString()+" in "+region.ID.ToString());
                        }
                    }
            }
            m_allGridUnitsWhichAreWalkable=walkableUnits.ToArray();            
        }
        /// <summary>
        /// Marks one region unlocked and accessible, hides its overlay and opens its cells. Unlike
        /// AdjustMapRegionsAccordingToUserData it ignores the used flag, so it can take over cells
        /// that another region claimed. It also leaves the walkable array unchanged; that array
        /// only changes on the next full adjust.
        /// </summary>
        public void UnlockRegion(int regionID)
        {
            QDebug.Assert(m_mapRegionsSorted.ContainsKey(regionID), string.Empty);
            // The dictionary indexer throws KeyNotFoundException for an unknown ID.
            FVMapRegion region = m_mapRegionsSorted[regionID];
            region.unlocked = true;
            region.accessableToUser = true;
            if (region.lockedRegionObject != null)
            {
                region.lockedRegionObject.SetActive(false);
            }
            int colTemp = 0;
            int rowTemp = 0;
            foreach (FVGridUnit unit in region.mapUnits)
            {
                if (IsRowColValid(unit.m_gridPosition.x, unit.m_gridPosition.y))
                {
                    rowTemp = RowToArrayIndex(unit.m_gridPosition.y);
                    colTemp = ColToArrayIndex(unit.m_gridPosition.x);
                    m_sortedMapUnits[colTemp, rowTemp].SetAsAccessable(true);
                    m_sortedMapUnits[colTemp, rowTemp].Debug_SetAsUsed(true);
                    m_sortedMapUnits[colTemp, rowTemp].SetRegion(region.ID);
                    m_sortedMapUnits[colTemp, rowTemp].IsAccessibleForAnimals = unit.IsAccessibleForAnimals;
                }
                else
                {
                    QDebug.LogError("ERROR. MapSetting as improper data. Row and Column value is improper :" + unit.m_gridPosition.x.ToString() + "," + unit.m_gridPosition.y.ToString());
                }
            }
        }
        /// <summary>
        /// Finds overlay and highlight objects by path under mapRoot for regions that have none
        /// assigned, hides the highlights and copies each region's cost from regionProperties. Any
        /// path given must exist under mapRoot, because the result of Find is read with no check.
        /// </summary>
        public void PostInit(GameObject mapRoot,Dictionary<int,FVMapRegionData> regionProperties)
        {
            for (int i = 0; i < m_mapRegions.Length; i++)
            {
                if (m_mapRegions[i].lockedRegionObject == null)
                {
                    if (!string.IsNullOrEmpty(m_mapRegions[i].lockedAreaObjectPath))
                    {
                        m_mapRegions[i].lockedRegionObject = mapRoot.transform.Find(m_mapRegions[i].lockedAreaObjectPath).gameObject;
                    }
                }
                if (m_mapRegions[i].lockedRegionHighlightObject == null)
                {
                    if (!string.IsNullOrEmpty(m_mapRegions[i].lockedAreaHighlightObjectPath))
                    {
                        m_mapRegions[i].lockedRegionHighlightObject = mapRoot.transform.Find(m_mapRegions[i].lockedAreaHighlightObjectPath).gameObject;
                        if (m_mapRegions[i].lockedRegionHighlightObject != null)
                        {
                            m_mapRegions[i].lockedRegionHighlightObject.SetActive(false);
                        }
                    }
                }
                // A region with no entry keeps its previous cost.
                if (regionProperties.ContainsKey(m_mapRegions[i].ID))
                {
                    m_mapRegions[i].cost = regionProperties[m_mapRegions[i].ID].cost;
                }
                else
                {
                    QDebug.Assert(false, "Region properties are missing for region ID:" + m_mapRegions[i].ID);
                }
            }
        }
        /// <summary>
        /// Checks signed coordinates, both ends inclusive: with West 5 and East 10, columns -5
        /// through 10 pass and 11 fails.
        /// </summary>
        public bool IsRowColValid(int col, int row)
        {
            if (col <= EastUnitCount && col >= -WestUnitCount && row <= NorthUnitCount && row >= -SouthUnitCount)
            {
                return true;
            }
            return false;
        }
		/// <summary>
		/// Stores obj in the secondary slot of the 3x3 block centred on rowCol (x is the column),
		/// skipping cells off the grid, so a corner call touches only 4 cells.
		/// </summary>
		public void SetSecondaryObjectAround(IntVector2 rowCol, object obj)
		{
			m_temp_rowcol_toIndex = rowCol;
			for (int i = -1; i <= 1; i++)
			{
				for (int j = -1; j <= 1; j++)
				{
					if (IsRowColValid(m_temp_rowcol_toIndex.x + i, m_temp_rowcol_toIndex.y + j))
					{
						m_temp_rowcol_toIndex_2.x = ColToArrayIndex(m_temp_rowcol_toIndex.x + i);
						m_temp_rowcol_toIndex_2.y = RowToArrayIndex(m_temp_rowcol_toIndex.y + j);
						m_sortedMapUnits[m_temp_rowcol_toIndex_2.x, m_temp_rowcol_toIndex_2.y].SetSecondaryAllocatedUnitOnMap(obj);
					}
				}
			}

		}
		/// <summary>
		/// Scratch fields shared by GetGridUnit, GetNodeWeight and SetSecondaryObjectAround, so
		/// these calls must not overlap.
		/// </summary>
		IntVector2 m_temp_rowcol_toIndex;
		IntVector2 m_temp_rowcol_toIndex_2;
		/// <summary>
		/// Returns null off the grid; otherwise returns the shared cell object itself, so changes
		/// made through it change the grid.
		/// </summary>
		public FVGridUnit GetGridUnit(IntVector2 rowCol)
		{
			m_temp_rowcol_toIndex=rowCol;
			if (!IsRowColValid(m_temp_rowcol_toIndex.x,m_temp_rowcol_toIndex.y))
			{
				return null;
			}
			m_temp_rowcol_toIndex.x = ColToArrayIndex(m_temp_rowcol_toIndex.x);
			m_temp_rowcol_toIndex.y = RowToArrayIndex(m_temp_rowcol_toIndex.y);
			return m_sortedMapUnits[m_temp_rowcol_toIndex.x,m_temp_rowcol_toIndex.y];
		}
		public int GetNodeWeight(IntVector2 rowCol, System.Object userdataForPathFinding, ref bool rejectedNode)
        {
			return GetNodeWeight (rowCol.x, rowCol.y,userdataForPathFinding,ref rejectedNode);
		}
		/// <summary>
		/// Returns the step cost for a cell. userdataForPathFinding may be a boxed int; null or any
		/// non-int counts as 0. Mode 0 rejects off-grid cells (99999) and inaccessible cells
		/// (10000). Mode 1 accepts off-grid cells at cost 1 and skips the access check. For an
		/// accessible cell inside the grid, the cost is 500 if it holds a primary occupant and 1
		/// otherwise; the 500 case is not rejected. Other int values skip both checks, so the
		/// coordinates must then lie on the grid.
		/// </summary>
		public int GetNodeWeight(int x,int y, System.Object userdataForPathFinding, ref bool rejectedNode)
		{
			rejectedNode = false;
			m_temp_rowcol_toIndex.x = x;
			m_temp_rowcol_toIndex.y = y;

			int animalCanCrossFences = 0;
			if (userdataForPathFinding != null && userdataForPathFinding is int)
			{
				animalCanCrossFences = (int)userdataForPathFinding;
			}
			if (animalCanCrossFences == 0)
			{
				if (!IsRowColValid(m_temp_rowcol_toIndex.x, m_temp_rowcol_toIndex.y))
				{
					rejectedNode = true;
					return 99999;
				}
			}
			else if (animalCanCrossFences == 1)
			{
                //animals treats across world as same
				if (!IsRowColValid(m_temp_rowcol_toIndex.x, m_temp_rowcol_toIndex.y))
				{
					rejectedNode = false;
					return 1;
				}
			}

			// The bounds checks above have passed (or were skipped), so the coordinates are
			// converted here.
			m_temp_rowcol_toIndex.x = ColToArrayIndex(m_temp_rowcol_toIndex.x);
			m_temp_rowcol_toIndex.y = RowToArrayIndex(m_temp_rowcol_toIndex.y);
			if (animalCanCrossFences == 0)
			{
				if (!m_sortedMapUnits [m_temp_rowcol_toIndex.x, m_temp_rowcol_toIndex.y].IsAccessible)
				{
					rejectedNode = true;
					return 10000;
				}
			}
			return (m_sortedMapUnits [m_temp_rowcol_toIndex.x, m_temp_rowcol_toIndex.y].UnitOnMap_ObjectFormat != null ? 500 : 1);
        }
        /// <summary>
        /// Picks random cells that animals can enter and that have no primary occupant, giving up
        /// after 1001 failed samples. The region-1 mode samples that region's authored cells
        /// through the grid and needs region ID 1 to exist. It does not check IsAccessible.
        /// Otherwise it samples the walkable array, so AdjustMapRegionsAccordingToUserData must
        /// have run. The array sampled must have at least one entry.
        /// </summary>
        public IntVector2 GetRandomEmptyPosition(bool inRegion1Only)
        {
			int maxAttempt = 1000;
			int index = 0;
			int col = 0;
			int row = 0;
            if (inRegion1Only)
            {
                FVMapRegion region = m_mapRegionsSorted[1];
                while (true)
                {
                    index = UnityEngine.Random.Range(0, region.mapUnits.Length);
                    FVGridUnit gridUnit = region.mapUnits[index];
                    if (gridUnit != null)
                    {
                        if (IsRowColValid(gridUnit.m_gridPosition.x, gridUnit.m_gridPosition.y))
                        {
                            row = RowToArrayIndex(gridUnit.m_gridPosition.y);
                            col = ColToArrayIndex(gridUnit.m_gridPosition.x);
                            FVGridUnit mapUnit = m_sortedMapUnits[col, row];
                            if (mapUnit != null)
                            {
                                if (mapUnit.IsAccessibleForAnimals && mapUnit.UnitOnMap_ObjectFormat == null)
                                {
                                    return mapUnit.m_gridPosition;
                                }
                            }
                        }
                    }
                    // maxAttempt reaches -1 after 1001 misses, which ends the loop.
                    maxAttempt--;
                    if (maxAttempt < 0)
                        break;
                }
                // On failure this mode returns the first authored cell's position, even if that
                // cell is occupied.
                QDebug.Assert(false, string.Empty);
                return region.mapUnits[0].m_gridPosition;
            }
            else
            {
                while (true)
                {
                    index = UnityEngine.Random.Range(0, m_allGridUnitsWhichAreWalkable.Length);
                    if (m_allGridUnitsWhichAreWalkable[index] != null)
                    {
                        if (m_allGridUnitsWhichAreWalkable[index].UnitOnMap_ObjectFormat == null && m_allGridUnitsWhichAreWalkable[index].IsAccessibleForAnimals)
                        {
                            return m_allGridUnitsWhichAreWalkable[index].m_gridPosition;
                        }
                    }
                    maxAttempt--;
                    if (maxAttempt < 0)
                        break;
                }
                // On failure this mode returns (0,0), the centre cell.
                return IntVector2.zero;
            }
        }
		public FVGridUnit GetGridUnit(int col,int row)
		{
			return GetGridUnit (new IntVector2 (col, row));
		}
		/// <summary>
		/// Returns (-9999,-9999,-9999) off the grid. Otherwise it returns the cell's stored world
		/// position, which stays zero until SetGlobalPosition is called.
		/// </summary>
		public Vector3 GetPosition(IntVector2 rowCol)
		{
			if (!IsRowColValid(rowCol.x,rowCol.y))
			{
				QDebug.Assert(false, " invalid row and col. Col :" + rowCol.ToString());
				return new Vector3(-9999, -9999, -9999);
			}
            return GetGridUnit(rowCol).globalPosition;
			
		}
		public FVMapRegion GetRegion(int regionID)
		{
			QDebug.Assert (m_mapRegionsSorted.ContainsKey (regionID),string.Empty);
			return m_mapRegionsSorted [regionID];
		}
    }
    /// <summary>
    /// One grid cell. The same type serves for the authored entries in a region and for the runtime
    /// cells. Only its public fields without NonSerialized are saved, so the position and the
    /// animal flag are saved, but the access, region and occupant state are not.
    /// </summary>
    [Serializable]
    public class FVGridUnit
    {
		private int m_zOrder;
		public IntVector2 m_gridPosition;
		public bool IsAccessibleForAnimals;
		[NonSerialized]
        private Vector3 m_globalPosition;
        [NonSerialized]
        private Vector3 m_localPosition;
        [NonSerialized]
        public Vector3 m_debug_northWestPos;
        [NonSerialized]
        public Vector3 m_debug_northEastPos;
        [NonSerialized]
        public Vector3 m_debug_southWestPos;
        [NonSerialized]
        public Vector3 m_debug_southeastPos;
        /// <summary>
        /// The constructor overrides this to false, so new cells start inaccessible.
        /// </summary>
        private bool m_accessible = true;
        private int m_regionID = -1;
		private bool m_Debug_isUsed;
		/// <summary>
		/// Primary occupant, read by pathfinding, the empty-cell search and Clear.
		/// </summary>
		private object m_unitOnMap;
		private object m_shadowOfUnitOnMap;
		/// <summary>
		/// Filled for the 3x3 block by SetSecondaryObjectAround.
		/// </summary>
		private object m_secondaryAllocatedUnitOnMap;
        public FVGridUnit()
        {
            m_accessible = false;


			// Stays nil until OnEnable or AdjustMapRegionsAccordingToUserData writes a signed
			// position.
			m_gridPosition = IntVector2.nil;

        }
		/// <summary>
		/// Set by the diagonal pass in OnEnable; values run from -10000 upward.
		/// </summary>
		public int ZOrder
		{
			get
			{
				return m_zOrder;
			}
		}
		public void SetZOrder(int z)
		{
			m_zOrder = z;
		}
        public bool IsAccessible
        {
            get
            {
                return m_accessible;
            }
        }
        public void SetAsAccessable(bool accessable)
        {
            m_accessible = accessable;
        }
        public void SetRegion(int regionID)
        {
            m_regionID = regionID;

        }
        public int GetRegionID()
        {
            return m_regionID;
        }
        public Vector3 globalPosition
        {
            get
            {
                return m_globalPosition;
            }
        }
        public Vector3 localPosition
        {
            get
            {
                return m_localPosition;
            }
        }
        /// <summary>
        /// AdjustMapRegionsAccordingToUserData relies on this flag to find a cell claimed by two
        /// regions, so it is more than a debug aid.
        /// </summary>
        public bool Debug_IsAlreadyUsed()
        {
            return m_Debug_isUsed;
        }
        public void Debug_SetAsUsed(bool set)
        {
            m_Debug_isUsed = set;
        }
        public void SetGlobalPosition(Vector3 position)
        {
            m_globalPosition = position;
        }
        public void SetLocalPosition(Vector3 position)
        {
            m_localPosition = position;
        }

		public object UnitOnMap_ObjectFormat
		{
			get
			{
				return m_unitOnMap;
			}
		}
		public void SetUnitOnMap(object unitOnMap)
		{
			m_unitOnMap = unitOnMap;
		}
		public object ShadowOfUnitOnMap_ObjectFormat
		{
			get
			{
				return m_shadowOfUnitOnMap;
			}
		}
		public void SetShadowOfUnitOnMap(object shadowOfUnitOnMap)
		{
			m_shadowOfUnitOnMap = shadowOfUnitOnMap;
		}
		public object SecondaryAllocatedUnitOnMap_ObjectFormat
		{
			get
			{
				return m_secondaryAllocatedUnitOnMap;
			}
		}
		public void SetSecondaryAllocatedUnitOnMap(object temperaryAllocatedUnitOnMap)
		{
			m_secondaryAllocatedUnitOnMap = temperaryAllocatedUnitOnMap;
		}


    }

    /// <summary>
    /// Region asset: an ID, paths to its scene overlay objects and its authored cells. The cost,
    /// unlocked and accessible fields are private and not serialized; they are filled at runtime by
    /// FVGridSettings.
    /// </summary>
    [CreateAssetMenu(fileName = "FVMapRegion", menuName = "ScriptableObjects/FVMapRegion")]
    public class FVMapRegion : ScriptableObject
    {
        [SerializeField]
        private int m_ID;
		[SerializeField]
		private string m_lockedAreaObjectPath;
		[SerializeField]
		private string m_lockedAreaHighlightObjectPath;
		[HideInInspector]
		public GameObject lockedRegionObject;
		[HideInInspector]
		public GameObject lockedRegionHighlightObject;
        /// <summary>
        /// Copied from the region data in PostInit.
        /// </summary>
        private FVCost m_cost;
		public string m_particleEffectToPlay;

        private bool m_unlocked;
        private bool m_accessableToUser;

		/// <summary>
		/// Authored cells in signed coordinates. FVGridSettings reads only each entry's position
		/// and animal flag.
		/// </summary>
		[SerializeField]
        private FVGridUnit[] m_mapUnits;

		public int ID
		{
			get
			{
				return m_ID;
			}
		}
		public string lockedAreaObjectPath
		{
            get
            {
                return m_lockedAreaObjectPath;
			}
		}
		public string lockedAreaHighlightObjectPath
		{
            get
            {
                return m_lockedAreaHighlightObjectPath;
			}
		}
        public FVCost cost
        {
            get
            {
                return m_cost;
            }
            set
            {
                m_cost = value;
            }
        }
        public bool unlocked
        {
            get
            {
                return m_unlocked;
            }
            set
            {
                m_unlocked = value;
            }
        }
        public bool accessableToUser
        {
            get
            {
                return m_accessableToUser;
            }
            set
            {
                m_accessableToUser = value;
            }
        }
		public FVGridUnit[] mapUnits
		{
			get
			{
				return m_mapUnits;
			}
			set
			{
				m_mapUnits = value;
			}
		}
        /// <summary>
        /// Does nothing until PostInit or the inspector has assigned the highlight object.
        /// </summary>
        public void ShowHighlight(bool show)
        {
            if(lockedRegionHighlightObject!=null)
                lockedRegionHighlightObject.SetActive(show);
        }
	}
	/// <summary>
	/// Serialized truck route. Init turns the path list, ordered from the centre outward, into
	/// transforms and world positions in both directions. With paths A, B, C, the forward arrays
	/// hold A, B, C and the reverse arrays hold C, B, A.
	/// </summary>
	[Serializable]
	public class FVTruckSettings
	{

		[SerializeField]
        private string[] m_truckPointsFromCenterToOutside;
        [SerializeField]
        private float m_truckMovementTime;
		[SerializeField]
        private GameObject m_truck;

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        private Transform[] m_truckTransformPointsFromCenterToOuside;
        private Transform[] m_truckTransformPointsFromOutsideToCenter;
        private Vector3[] m_truckVectorPointsFromCenterToOuside;
        private Vector3[] m_truckVectorPointsFromOusideToCenter;
		[SerializeField]
		private string m_truckPrefabPathToShipmentGO;
		[SerializeField]
		private string m_truckPrefabPathToRewardsGO;

		public float truckMovementTime
		{
			get
			{
				return m_truckMovementTime;
			}
		}
		public GameObject truck
		{
			get
			{
				return m_truck;
			}
		}
		public string truckPrefabPathToShipmentGO
		{
			get
			{
				return m_truckPrefabPathToShipmentGO;
			}
		}
		public string truckPrefabPathToRewardsGO
		{
			get
			{
				return m_truckPrefabPathToRewardsGO;
			}
		}
		public Transform[] truckTransformPointsFromCenterToOuside
		{
			get
			{
				return m_truckTransformPointsFromCenterToOuside;
			}
		}
		public Transform[] truckTransformPointsFromOutsideToCenter
		{
			get
			{
				return m_truckTransformPointsFromOutsideToCenter;
			}
		}
		public Vector3[] truckVectorPointsFromCenterToOuside
		{
			get
			{
				return m_truckVectorPointsFromCenterToOuside;
			}
		}
		public Vector3[] truckVectorPointsFromOusideToCenter
		{
			get
			{
				return m_truckVectorPointsFromOusideToCenter;
			}
		}
		public void Init(GameObject mapRoot)
		{
			m_truckTransformPointsFromCenterToOuside = new Transform[m_truckPointsFromCenterToOutside.Length];
			m_truckTransformPointsFromOutsideToCenter= new Transform[m_truckPointsFromCenterToOutside.Length];
			m_truckVectorPointsFromCenterToOuside = new Vector3[m_truckPointsFromCenterToOutside.Length];
			m_truckVectorPointsFromOusideToCenter= new Vector3[m_truckPointsFromCenterToOutside.Length];
			for(int i=0;i<m_truckPointsFromCenterToOutside.Length;i++)
			{
                // Each path is relative to mapRoot; a path that Find cannot resolve leaves child
                // null and trips the assert.
                Transform child = mapRoot.transform.Find(m_truckPointsFromCenterToOutside[i]);
                QDebug.Assert(child != null, string.Empty);
                m_truckTransformPointsFromCenterToOuside[i] = child;
                // Vector3 is a value type, so these positions are snapshots taken at Init time,
                // while the Transform arrays follow later movement.
                m_truckVectorPointsFromCenterToOuside[i] = child.position;
                // Entry i goes to slot Length-1-i; with 3 paths, i=0 fills slot 2.
                m_truckTransformPointsFromOutsideToCenter[m_truckPointsFromCenterToOutside.Length - (i + 1)] = child;
				m_truckVectorPointsFromOusideToCenter[m_truckPointsFromCenterToOutside.Length-(i+1)] = child.position;
			
			}
		}
	}

	/// <summary>
	/// Same route handling as FVTruckSettings, without the prefab path fields.
	/// </summary>
	[Serializable]
	public class FVGreedyAdTruckSettings
	{

		[SerializeField]
        private string[] m_truckPointsFromCenterToOutside;
        [SerializeField]
        private float m_truckMovementTime;
		[SerializeField]
        private GameObject m_truck;

        private Transform[] m_truckTransformPointsFromCenterToOuside;
        private Transform[] m_truckTransformPointsFromOutsideToCenter;
        private Vector3[] m_truckVectorPointsFromCenterToOuside;
        private Vector3[] m_truckVectorPointsFromOusideToCenter;

		public float truckMovementTime
		{
			get
			{
				return m_truckMovementTime;
			}
		}
		public GameObject truck
		{
			get
			{
				return m_truck;
			}
		}

		public Transform[] truckTransformPointsFromCenterToOuside
		{
			get
			{
				return m_truckTransformPointsFromCenterToOuside;
			}
		}
		public Transform[] truckTransformPointsFromOutsideToCenter
		{
			get
			{
				return m_truckTransformPointsFromOutsideToCenter;
			}
		}
		public Vector3[] truckVectorPointsFromCenterToOuside
		{
			get
			{
				return m_truckVectorPointsFromCenterToOuside;
			}
		}
		public Vector3[] truckVectorPointsFromOusideToCenter
		{
			get
			{
				return m_truckVectorPointsFromOusideToCenter;
			}
		}
		/// <summary>
		/// Builds the four arrays exactly as FVTruckSettings.Init does.
		/// </summary>
		public void Init(GameObject mapRoot)
		{
			m_truckTransformPointsFromCenterToOuside = new Transform[m_truckPointsFromCenterToOutside.Length];
			m_truckTransformPointsFromOutsideToCenter= new Transform[m_truckPointsFromCenterToOutside.Length];
			m_truckVectorPointsFromCenterToOuside = new Vector3[m_truckPointsFromCenterToOutside.Length];
			m_truckVectorPointsFromOusideToCenter= new Vector3[m_truckPointsFromCenterToOutside.Length];
			for(int i=0;i<m_truckPointsFromCenterToOutside.Length;i++)
			{
                Transform child = mapRoot.transform.Find(m_truckPointsFromCenterToOutside[i]);
                QDebug.Assert(child != null,string.Empty);
                m_truckTransformPointsFromCenterToOuside[i] = child;
                m_truckVectorPointsFromCenterToOuside[i] = child.position;
                m_truckTransformPointsFromOutsideToCenter[m_truckPointsFromCenterToOutside.Length - (i + 1)] = child;
				m_truckVectorPointsFromOusideToCenter[m_truckPointsFromCenterToOutside.Length-(i+1)] = child.position;
			
			}
		}
	}

	/// <summary>
	/// Asset that holds both truck routes; Init must run with the map root before their point
	/// arrays are read.
	/// </summary>
	[CreateAssetMenu(fileName = "FVOrdersSettings", menuName = "ScriptableObjects/FVOrdersSettings")]
    public class FVOrdersSettings : ScriptableObject
    {


		[SerializeField]
        private FVTruckSettings m_truckSettings;

		[SerializeField]
		private FVGreedyAdTruckSettings m_GreedyAdTruckSettings;

        [SerializeField]
        private string[] m_villagerPointersFromCenterToOutside;
		public FVTruckSettings truckSettings
		{
			get
			{
				return m_truckSettings;
			}
		}
		public FVGreedyAdTruckSettings greedyAdTruckSettings
		{
			get
			{
				return m_GreedyAdTruckSettings;
			}
		}
        public void OnEnable()
        {
        }

		/// <summary>
		/// Resolves both routes against the same map root.
		/// </summary>
		public void Init(GameObject mapRoot)
		{
			m_truckSettings.Init (mapRoot);
			m_GreedyAdTruckSettings.Init (mapRoot);
		}
    }
}

/*
 * Keeps track of units placed on a tile grid and keeps the grid's cell array (m_sortedMapUnits in
 * the grid settings) in step with them. It creates each unit's object according to its behavior
 * classification and records which cells the unit occupies or shadows. It also checks whether a
 * unit fits at a grid position and snaps the unit's scene object to that cell. A unit being placed
 * or moved follows the pointer cell given to OnMousePositionOnGridChanged and is re-checked every
 * Update, until PlaceNewlyCreatedUnit or PlaceUnitToBeMoved commits it. Committed units live in
 * m_mapUnits, and Update recomputes accessibility and sorting priority and redraws the ones that
 * carry refresh or redraw flags. PostInit supplies the transform that CreateNewUnit parents new
 * objects to, and LoadPlayerMap rebuilds units from saved player data in a fixed classification
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils = Q.Utils;

public class FVPlacedUnitManager
{
    //Data
    FVUnitOnMap m_unitToBePlaced;
    /// <summary>
    /// Already placed unit picked up by StartMovingUnit; only one can be held at a time, and
    /// PlaceUnitToBeMoved clears it.
    /// </summary>
    FVUnitOnMap m_unitToBeMoved;
    /// <summary>
    /// Unit that was just placed or dropped; the next Update gives it one Refresh(true) and then
    /// clears it.
    /// </summary>
    FVUnitOnMap m_unitDropped;

    private Model.FVPlacableUnitDataList m_placableUnitDataList;
    private FVPlayerDataAdapter m_playerData;
    private Delegates.GetProductData m_getProductDataDelegate;
    private Delegates.CollectItem m_collectCompletedProductDelegate;
    /// <summary>
    /// Passed unchanged to every unit constructor in CreateNewUnit, together with the two delegates
    /// above.
    /// </summary>
    private System.Action<FVUnitOnMap, Model.eProductType, System.Action<bool>> m_addItemToQueueDelegate;
    private Model.FVGridSettings m_gridSettings;
    /// <summary>
    /// Stored as an absolute value so that FindNearestUnitOnMap can compare it against Mathf.Abs
    /// distances even if the caller passed negative components.
    /// </summary>
    private Vector3 m_gridDimentionGlobally;

    //State
    private bool m_isMapLoaded;
    /// <summary>
    /// True only while LoadPlayerMap is running.
    /// </summary>
    private bool m_isCurrentlyLoadingMap;
    /// <summary>
    /// Parent transform for every GameObject made by CreateNewUnit; set in PostInit.
    /// </summary>
    private Transform m_mapUnitRoot;

    //List
    private List<FVUnitOnMap> m_mapUnits = new List<FVUnitOnMap>();
    /// <summary>
    /// Subset of m_mapUnits whose placable data reports an animal classification; AddMapUnit,
    /// OnUnitExpired and Clear keep it in step with m_mapUnits.
    /// </summary>
    private List<FVUnitOnMap> m_animalMapUnits = new List<FVUnitOnMap>();

    //To be moved to grid settings if valid point or not
    private IntVector2 m_currentGridPosition;

    //Temp variables
    private Vector3 m_temp_relativeAdjustmentVector;
    /// <summary>
    /// Scratch values below are overwritten on each use by the methods that touch them and carry no
    /// meaning between calls.
    /// </summary>
    private bool m_temp_Accessible;
    private IntVector2 m_temp_AccesibilityOffsetVector = new IntVector2();
    private IntVector2 m_temp_gridPosition;
    private IntVector2 m_temp_for_conversion;
    private FVUnitOnMap m_temp_parentUnitOnMap;
    /// <summary>
    /// Caches filled lazily by GetBarn and GetMarket; Clear resets them so the next call searches
    /// again.
    /// </summary>
    private FVUnitOnMap m_barn;
    private FVUnitOnMap m_market;

    //Initializaton Functions
    public FVPlacedUnitManager(Model.FVGridSettings mapSetting, Model.FVPlacableUnitDataList placableUnitdataList, FVPlayerDataAdapter playerData,
                                Delegates.GetProductData getProductDataDelegate, Delegates.CollectItem collectcompletedProduct,
                                        System.Action<FVUnitOnMap, Model.eProductType, System.Action<bool>> addItemToQueueDelegate)
    {
        // Only stores the collaborators; the object root and grid cell size arrive later through
        // PostInit.
        m_gridSettings = mapSetting;
        m_placableUnitDataList = placableUnitdataList;
        m_playerData = playerData;
        m_getProductDataDelegate = getProductDataDelegate;
        m_collectCompletedProductDelegate = collectcompletedProduct;
        m_addItemToQueueDelegate = addItemToQueueDelegate;
    }

    /////////////////////////////////////////////////////////////////////////////////////////
    //Public Functions
    /////////////////////////////////////////////////////////////////////////////////////////

    #region _____________________________________________________Getters_____________________________________________________
    public FVUnitOnMap UnitToBePlaced { get { return m_unitToBePlaced; } }
    public FVUnitOnMap UnitToBeMoved { get { return m_unitToBeMoved; } }
    /// <summary>
    /// Update consumes this on its next run and clears it.
    /// </summary>
    public void SetRecentlyDroppedUnit(FVUnitOnMap placedUnit) { m_unitDropped = placedUnit; }
    public FVUnitOnMap RecentlyDroppedUnit { get { return m_unitDropped; } }
    /// <summary>
    /// Set by LoadPlayerMap; Clear does not reset it.
    /// </summary>
    public bool IsMapLoaded { get { return m_isMapLoaded; } set { m_isMapLoaded = value; } }
    public bool IsCurrentyLoadingMap { get { return m_isCurrentlyLoadingMap; } }
    /// <summary>
    /// Last cell reported through OnMousePositionOnGridChanged; pending and moving units are
    /// checked and drawn against it.
    /// </summary>
    public IntVector2 GetCurrentGridPosition() { return m_currentGridPosition; }
    #endregion

    #region _____________________________________________________Public functions_____________________________________________________
    public void PostInit(Transform rootForMapUnits, Vector3 gridDimentionsGlobally)
    {
        m_mapUnitRoot = rootForMapUnits;
        m_gridDimentionGlobally = Q.Utils.VectorUtils.Abs(gridDimentionsGlobally);


    }
    public void Update()
    {
        // m_mapUnits must not be added to or removed from while this loop runs, because foreach
        // would throw on a changed list.
        foreach (FVUnitOnMap unit in m_mapUnits)
        {
            // Every registered unit ticks here, including the unit being moved, which is why the
            // moving-unit block below does not call Update again.
            unit.Update();

            // Pending and moving units are evaluated each frame in the blocks after the loop,
            // against the pointer cell rather than their stored cell.
            if (unit == UnitToBePlaced || unit == UnitToBeMoved)
            {
                //Commenting this as we need to repeat the calculation a lot more times in this case. Sorting priority is important
                //so we ignore rapeated calculation
                continue;
            }

            // Refresh recomputes the valid-grid flag at the unit's stored cell, then its sort
            // priority, and then clears the flag so that the work runs once per request.
            if (unit.ShouldRefresh)
            {
                UpdateUnitAccessibilityBasedOnLocation(unit, unit.GetGridPosition());
                unit.SetZPriority(GetSortingPriorityFor(unit));
                unit.Refresh(false);
                unit.MarkAsRefresh(false);
            }

            if (unit.ShouldReDraw)
            {
                // Units with secondary positioning are not snapped here; only the others are moved
                // to their stored cell.
                if (unit.m_placableUnitData.UseSecondaryGridPositioning())
                {
                    QDebug.Assert(false, string.Empty);
                }
                else
                {
                    MoveUnitPhysicallyToNewPosition(unit, unit.GetGridPosition());
                }

                unit.MarkAsReDraw(false);
            }

            // The old secondary cell is released before the current one is claimed, so when both
            // positions are equal the cell ends up holding the unit instead of null.
            if (unit.m_placableUnitData != null && unit.m_placableUnitData.UseSecondaryGridPositioning())
            {
                m_gridSettings.SetSecondaryObjectAround(unit.GetPreviousSecondaryPosition(),null);
                m_gridSettings.SetSecondaryObjectAround(unit.GetSecondaryGridPosition(), unit);
            }
        }

        // The pending unit is not in m_mapUnits, so it is updated, re-checked against the pointer
        // cell, re-sorted and snapped here on every frame.
        if (UnitToBePlaced != null)
        {
            UnitToBePlaced.Update();
            this.UpdateUnitAccessibilityBasedOnLocation(UnitToBePlaced, m_currentGridPosition);
            UnitToBePlaced.SetZPriority(GetSortingPriorityFor(UnitToBePlaced));
            UnitToBePlaced.Refresh(true);
            MoveUnitPhysicallyToNewPosition(UnitToBePlaced, m_currentGridPosition);
        }

        if (UnitToBeMoved != null)
        {
            this.UpdateUnitAccessibilityBasedOnLocation(UnitToBeMoved, m_currentGridPosition);
            UnitToBeMoved.SetZPriority(GetSortingPriorityFor(UnitToBeMoved));
            UnitToBeMoved.Refresh(true);
            MoveUnitPhysicallyToNewPosition(UnitToBeMoved, m_currentGridPosition);
        }

        // This gives a one-shot refresh to the unit that was just dropped;
        // SetRecentlyDroppedUnit(null) stops it from repeating.
        if (RecentlyDroppedUnit != null)
        {
            RecentlyDroppedUnit.Refresh(true);
            SetRecentlyDroppedUnit(null);
        }
    }
    /// <summary>
    /// Returns true when currentUnit already sits at least heightDifferenceNeeded above staticUnit,
    /// with 0.01 of tolerance; otherwise it lifts currentUnit's local y to exactly staticUnit's y
    /// plus the difference and returns false. With static y 0, current y 0.5 and needed 1, the
    /// first call sets y to 1 and returns false, and a second call sees 1 + 0.01 &gt;= 1 and
    /// returns true.
    /// </summary>
    bool RelativelyIncreaseFarmHeight(FVUnitOnMap staticUnit, FVUnitOnMap currentUnit,float heightDifferenceNeeded)
    {
        QDebug.Assert(staticUnit != null && currentUnit != null && currentUnit is FVFarmUnitOnMap && staticUnit is FVFarmUnitOnMap, string.Empty);
        if(currentUnit.m_root.transform.localPosition.y - staticUnit.m_root.transform.localPosition.y + 0.01f >= heightDifferenceNeeded)
        {
            return true;
        }

        m_temp_relativeAdjustmentVector = currentUnit.m_root.transform.localPosition;
        m_temp_relativeAdjustmentVector.y = staticUnit.m_root.transform.localPosition.y;
        m_temp_relativeAdjustmentVector.y += heightDifferenceNeeded;
        Utils.GameObjectUtils.SetLocalPosition(currentUnit.m_root, m_temp_relativeAdjustmentVector);

        return false;
    }
    /// <summary>
    /// Moves a unit's recorded cells: ground units have their old footprint and shadow cleared, the
    /// new ones marked, and their children shifted; other units only get their stored position
    /// changed.
    /// </summary>
    void SetNewGridPositionToUnit(FVUnitOnMap unitOnMap,IntVector2 newGridPosition, bool isUnitBeingCreated = false, bool IgnoreChecks = true)
    {
        // Read before SetGridPosition overwrites it, because both the clearing step and the child
        // offset need the old cell.
        IntVector2 oldGridPosition = unitOnMap.GetGridPosition();

        // Returns without doing anything when IgnoreChecks is false; every call shown here leaves
        // it at the default true.
        if (!IgnoreChecks)
            return;

        if(unitOnMap.m_placableUnitData.CanBePlacedOnGroundDirectly())
        {
            // if its not being created, we need to 1st remove the map units from the old area and then again add them at the new area
            // create is being planned for the first time, then no need to clear its propery
            if (oldGridPosition != IntVector2.nil && !isUnitBeingCreated)
            {
                IntVector2 m_row_col_converted;
                // The footprint covers rows x to x+Dimentions.x-1 and columns y to
                // y+Dimentions.y-1; for a 2x3 unit at (4,5) that is rows 4-5 and columns 5-7, six
                // cells, and cells outside the grid are skipped.
                for (int row = oldGridPosition.x; row < (oldGridPosition.x + unitOnMap.m_placableUnitData.Dimentions.x); row++)
                {
                    for (int column = oldGridPosition.y; column < (oldGridPosition.y + unitOnMap.m_placableUnitData.Dimentions.y); column++)
                    {
                        if (m_gridSettings.IsRowColValid(row, column))
                        {
                            m_row_col_converted = m_gridSettings.RowColToArrayIndex(row, column);
                            m_gridSettings.m_sortedMapUnits[m_row_col_converted.x, m_row_col_converted.y].SetUnitOnMap(null);
                        }
                    }
                }

                // Shadow entries are offsets from the unit's bottom-left cell and are stored
                // separately from occupancy through SetShadowOfUnitOnMap.
                IntVector2[] shadowArea = unitOnMap.m_placableUnitData.GetShadowArea();
                if(shadowArea != null)
                {
                    for (int ctr = 0; ctr < shadowArea.Length; ctr++)
                    {
                        if (m_gridSettings.IsRowColValid(oldGridPosition.x + shadowArea[ctr].x, oldGridPosition.y + shadowArea[ctr].y))
                        {
                            m_row_col_converted = m_gridSettings.RowColToArrayIndex(oldGridPosition.x+shadowArea[ctr].x, oldGridPosition.y + shadowArea[ctr].y);
                            m_gridSettings.m_sortedMapUnits[m_row_col_converted.x, m_row_col_converted.y].SetShadowOfUnitOnMap(null);
                        }
                    }
                }
            }

            // Clearing comes before marking, so cells shared by the old and new footprints end up
            // pointing at this unit.
            unitOnMap.SetGridPosition(newGridPosition);

            IntVector2 m_row_col_converted_opp;
            for (int row = newGridPosition.x; row < (newGridPosition.x + unitOnMap.m_placableUnitData.Dimentions.x); row++)
            {
                for (int column = newGridPosition.y; column < (newGridPosition.y + unitOnMap.m_placableUnitData.Dimentions.y); column++)
                {
                    if (m_gridSettings.IsRowColValid(row, column))
                    {
                        m_row_col_converted_opp = m_gridSettings.RowColToArrayIndex(row, column);
                        m_gridSettings.m_sortedMapUnits[m_row_col_converted_opp.x, m_row_col_converted_opp.y].SetUnitOnMap(unitOnMap);
                    }
                }
            }

            IntVector2[] shadowArea_ = unitOnMap.m_placableUnitData.GetShadowArea();
            if (shadowArea_ != null)
            {
                for (int ctr = 0; ctr < shadowArea_.Length; ctr++)
                {
                    if (m_gridSettings.IsRowColValid(newGridPosition.x + shadowArea_[ctr].x, newGridPosition.y + shadowArea_[ctr].y))
                    {
                        m_row_col_converted_opp = m_gridSettings.RowColToArrayIndex(newGridPosition.x+ shadowArea_[ctr].x, newGridPosition.y + shadowArea_[ctr].y);
                        m_gridSettings.m_sortedMapUnits[m_row_col_converted_opp.x, m_row_col_converted_opp.y].SetShadowOfUnitOnMap(unitOnMap);
                    }
                }
            }

            // Children keep their offset from the parent: a parent moving from (2,2) to (5,3)
            // shifts a child at (3,4) to (6,5); only the child's stored position changes, and its
            // cells are not re-marked here.
            List<FVUnitOnMap> children = unitOnMap.GetChildren();
            if (children != null && children.Count > 0)
            {
                for (int child = 0; child < children.Count; child++)
                {
                    children[child].SetGridPosition((children[child].GetGridPosition() + (newGridPosition - oldGridPosition)));
                }
            }
        }
        else
        {
            unitOnMap.SetGridPosition(newGridPosition);
        }
    }
    public void UpdateUnitAccessibilityBasedOnLocation(FVUnitOnMap unit, IntVector2 gridpos)
    {
        // The unit counts as valid only when every footprint cell passes
        // CanBeMovedTo_CheckCoreGridOnly; shadow cells are not checked.
        unit.MarkAsUnderValidGrid(CanBeMovedTo_CheckAllGrids(unit, gridpos));
    }
    public void OnMousePositionOnGridChanged(IntVector2 gridPosition)
    {
        // Only records the cell; Update applies it to the pending or moving unit on its next run.
        m_currentGridPosition = gridPosition;
    }
    void MoveUnitPhysicallyToNewPosition(FVUnitOnMap unitOnMap, IntVector2 gridpos)
    {
        // Off-grid positions leave the object where it was.
        if (!m_gridSettings.IsRowColValid(gridpos.x, gridpos.y))
            return;

        m_temp_gridPosition = gridpos;
        m_temp_gridPosition = m_gridSettings.RowColToArrayIndex(m_temp_gridPosition);
        // Snaps to the cell's world position, then raises the object 0.01 in local space above
        // that point.
        Utils.GameObjectUtils.SetGlobalPosition(unitOnMap.m_root, m_gridSettings.m_sortedMapUnits[m_temp_gridPosition.x, m_temp_gridPosition.y].globalPosition);
        Utils.GameObjectUtils.SetLocalPosition(unitOnMap.m_root, unitOnMap.m_root.transform.localPosition + (Vector3.up * 0.01f));

        // Units being moved are lifted another 15 local units, so they sit 15.01 above the cell
        // while they are dragged.
        if (unitOnMap.IsMoving)
        {
            Utils.GameObjectUtils.SetLocalPosition(unitOnMap.m_root, unitOnMap.m_root.transform.localPosition + (Vector3.up * 15f));
        }
    }

    /// <summary>
    /// Links parent and child both ways and reparents the child's transform so that it follows the
    /// parent. It also writes the parent's objectId into the child's saved data, which PlaceUnit
    /// later reads through GetPlacedUnitWithID to recover the parent.
    /// </summary>
    void SetParentChildRelationship(FVUnitOnMap parent, FVUnitOnMap child)
    {
        if (parent != null && child != null)
        {
            parent.AddThisAsChild(child);
            child.SetThisAsParent(parent);

            // The Transform.parent setter keeps the world position, so the 0.01 lift that follows
            // is applied in the new parent's local space.
            child.m_root.transform.parent = parent.m_root.transform;
            Utils.GameObjectUtils.SetLocalPosition(child.m_root, child.m_root.transform.localPosition + (Vector3.up * 0.01f));

            child.m_placedUnitPlayerData.parentObjectID = parent.m_placedUnitPlayerData.objectId;
        }
        else
        {
            QDebug.Assert(false, string.Empty);
        }
    }

    /// <summary>
    /// Walks every footprint cell from the given bottom-left cell and stops at the first one that
    /// fails; a 2x2 unit at (3,3) tests (3,3), (3,4), (4,3) and (4,4).
    /// </summary>
    bool CanBeMovedTo_CheckAllGrids(FVUnitOnMap unit, IntVector2 gridpos)
    {
        m_temp_gridPosition = gridpos;
        m_temp_Accessible = true;
        for (int row = 0; row < unit.m_placableUnitData.Dimentions.x; row++)
        {
            for (int column = 0; column < unit.m_placableUnitData.Dimentions.y; column++)
            {
                m_temp_AccesibilityOffsetVector.x = row;
                m_temp_AccesibilityOffsetVector.y = column;

                if (!CanBeMovedTo_CheckCoreGridOnly(unit, gridpos + m_temp_AccesibilityOffsetVector))
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Checks one cell for one unit: off-grid or inaccessible cells fail for any unit. Ground units
    /// need the cell free of other units, while units placed inside others need a willing parent
    /// occupying it.
    /// </summary>
    bool CanBeMovedTo_CheckCoreGridOnly(FVUnitOnMap unitOnMap, IntVector2 rowCol)
    {
        if (!m_gridSettings.IsRowColValid(rowCol.x, rowCol.y))
            return false;

        // Converts the row/column pair into indices of m_sortedMapUnits.
        m_temp_for_conversion = rowCol;
        m_temp_for_conversion.x = m_gridSettings.ColToArrayIndex(m_temp_for_conversion.x);
        m_temp_for_conversion.y = m_gridSettings.RowToArrayIndex(m_temp_for_conversion.y);

        if (!m_gridSettings.m_sortedMapUnits[m_temp_for_conversion.x, m_temp_for_conversion.y].IsAccessible)
        {
            return false;
        }

        if (unitOnMap.m_placableUnitData.CanBePlacedOnGroundDirectly())
        {
            // A cell already held by this same unit passes, so a moved unit is not blocked by its
            // own current footprint.
            if (FVUtilities.UnitOnMap(m_gridSettings.m_sortedMapUnits[m_temp_for_conversion.x, m_temp_for_conversion.y]) != null &&
                FVUtilities.UnitOnMap(m_gridSettings.m_sortedMapUnits[m_temp_for_conversion.x, m_temp_for_conversion.y]) != unitOnMap)
            {
                return false;
            }

            // A secondary allocation from another unit, written by Update for secondary-positioned
            // units, also blocks the cell.
            if (m_gridSettings.m_sortedMapUnits[m_temp_for_conversion.x, m_temp_for_conversion.y].
                    SecondaryAllocatedUnitOnMap_ObjectFormat != null &&
                        m_gridSettings.m_sortedMapUnits[m_temp_for_conversion.x, m_temp_for_conversion.y].
                                SecondaryAllocatedUnitOnMap_ObjectFormat != unitOnMap)
            {
                return false;
            }

        }
        else
        {
            // Non-ground units can only go inside a unit that already occupies the cell; the five
            // checks below all have to pass for it.
            if (FVUtilities.UnitOnMap(m_gridSettings.m_sortedMapUnits[m_temp_for_conversion.x, m_temp_for_conversion.y]) == null)
            {
                return false;
            }

            m_temp_parentUnitOnMap = FVUtilities.UnitOnMap(m_gridSettings.m_sortedMapUnits[m_temp_for_conversion.x, m_temp_for_conversion.y]);

            if (!unitOnMap.m_placableUnitData.CanBePlacedInsideThisType(m_temp_parentUnitOnMap.m_placableUnitData.type))
            {
                return false;
            }

            if(!m_temp_parentUnitOnMap.CanThisBeAddedAsChild(unitOnMap))
            {
                return false;
            }

            if(!unitOnMap.CanThisBeAddedAsParent(m_temp_parentUnitOnMap))
            {
                return false;
            }

            if(!m_temp_parentUnitOnMap.CanChildBeAddedToThisPosition(rowCol))
            {
                return false;
            }

            // The offset is taken from the parent's bottom-left cell: with the parent at (10,4)
            // and this cell at (11,5), the parent's data is asked about (1,1).
            IntVector2 relativeDistance = rowCol - m_temp_parentUnitOnMap.GetGridPosition();
            if(!m_temp_parentUnitOnMap.m_placableUnitData.IsThisPositionAccessibleByChildren(relativeDistance.x, relativeDistance.y))
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Recreates the saved map: the outer loop walks the classifications in order and the inner
    /// loop scans every saved unit for each one, so a unit is built during the pass that matches
    /// its classification. Units whose classification is not in the array are never built.
    /// </summary>
    public void LoadPlayerMap()
    {
        Model.ePlacableUnitBehaviorClassication[] classifications = new Model.ePlacableUnitBehaviorClassication[]
        {
            Model.ePlacableUnitBehaviorClassication.STATIC_BUILDINGS,
            Model.ePlacableUnitBehaviorClassication.BUILDING,
            Model.ePlacableUnitBehaviorClassication.FARM,
            Model.ePlacableUnitBehaviorClassication.TREES,
            Model.ePlacableUnitBehaviorClassication.ANIMAL,
            Model.ePlacableUnitBehaviorClassication.MOVING_ANIMALS,

        };

        // Exposed through IsCurrentyLoadingMap for the duration of the load.
        m_isCurrentlyLoadingMap = true;

        // always make sure to load the static building and the building first

        for (int ctrOfClassification = 0; ctrOfClassification < classifications.Length; ctrOfClassification++)
        {
            // Earlier classifications are on the grid before later ones are placed, which matters
            // when PlaceUnit needs an occupying parent in the cell of a later unit.
            foreach (Model.FVPlacedUnitData placedUnitData in m_playerData.m_playerData.m_allPlacedUnits)
            {
                if (placedUnitData.type == Model.ePlacableUnitType.NONE)
                {
                    continue;
                }
                
                Model.FVPlacableUnitData pd = m_placableUnitDataList.GetPlacableUnitData(placedUnitData.type);
                QDebug.Assert(pd != null, string.Empty);
                if (pd.GetBehaviorClassification() == classifications[ctrOfClassification])
                {
                    FVUnitOnMap unitOnMap = CreateNewUnit(placedUnitData.type);
                    // Saved data is attached before placement so that PlaceUnit reuses it instead
                    // of asking AddInstalledUnit for a new record.
                    unitOnMap.m_placedUnitPlayerData = placedUnitData;
                    unitOnMap.MarkAsBeingPlanted(false);
                    unitOnMap.MarkAsReDraw(true);

                    // For secondary-positioned units the saved secondary position is passed in,
                    // and PlaceUnitAndDoAdjustmentsAsPerItsType stores it as the secondary cell.
                    if (unitOnMap.m_placableUnitData.UseSecondaryGridPositioning())
                    {
                        // newlyCreatedBuilding is false, so neither the first-placement callback
                        // nor the new-building event fires for loaded units.
                        PlaceUnitAndDoAdjustmentsAsPerItsType(unitOnMap, unitOnMap.GetSecondaryGridPosition(), false, false);
                    }
                    else
                    {
                        PlaceUnitAndDoAdjustmentsAsPerItsType(unitOnMap, unitOnMap.GetGridPosition(), false, false);
                    }
                }
            }
        }

        m_isCurrentlyLoadingMap = false;
        m_isMapLoaded = true;
    }
    /// <summary>
    /// Empties all three cell references in every cell, destroys each registered unit and drops the
    /// caches; the pending and moving units and IsMapLoaded are left as they were.
    /// </summary>
    public void Clear()
    {
        for (int column = 0; column < m_gridSettings.MaxColumns; column++)
        {
            for (int row = 0; row < m_gridSettings.MaxRows; row++)
            {
                // This loop indexes the cell array as [column, row].
                m_gridSettings.m_sortedMapUnits[column, row].SetUnitOnMap(null);
                m_gridSettings.m_sortedMapUnits[column, row].SetShadowOfUnitOnMap(null);
                m_gridSettings.m_sortedMapUnits[column, row].SetSecondaryAllocatedUnitOnMap(null);
            }
        }

        for (int ctr = 0; ctr < m_mapUnits.Count; ctr++)
        {
            m_mapUnits[ctr].DestroySelf();
        }

        m_mapUnits.Clear();
        m_animalMapUnits.Clear();
        m_barn = null;
        m_market = null;
    }
    /// <summary>
    /// Destroys any earlier pending unit's object first, so at most one pending unit exists at a
    /// time.
    /// </summary>
    public FVUnitOnMap CreateNewUnitToBePlaced(Model.ePlacableUnitType type)
    {
        if (m_unitToBePlaced != null)
        {
            Utils.GameObjectUtils.SafeDestroySelf(m_unitToBePlaced.m_root);
            m_unitToBePlaced = null;
        }

        m_unitToBePlaced = CreateNewUnit(type);
        return m_unitToBePlaced;
    }
    /// <summary>
    /// Builds the unit subclass chosen by the first behavior predicate that matches, then gives it
    /// a fresh GameObject under the map root. Static buildings also receive OnUnitExpired, and
    /// moving animals receive the grid's position lookup and its random empty-cell lookup.
    /// </summary>
    FVUnitOnMap CreateNewUnit(Model.ePlacableUnitType type)
    {
        Model.FVPlacableUnitData placableUnitData = m_placableUnitDataList.GetPlacableUnitData(type);

        FVUnitOnMap unitOnMap = null;
        if (placableUnitData.isThisFarmTypeBehavior())
        {
            unitOnMap = new FVFarmUnitOnMap(m_getProductDataDelegate, m_collectCompletedProductDelegate, m_addItemToQueueDelegate);
        }
        else if (placableUnitData.isThisBuildingTypeBehavior())
        {
            unitOnMap = new FVBuildingUnitOnMap(m_getProductDataDelegate, m_collectCompletedProductDelegate, m_addItemToQueueDelegate);
        }
        else if (placableUnitData.isThisAnimalTypeBehavior())
        {
            unitOnMap = new FVAnimalUnitOnMap(m_getProductDataDelegate, m_collectCompletedProductDelegate, m_addItemToQueueDelegate);
        }
        else if (placableUnitData.isThisStaticBuildingTypeBehavior())
        {
            unitOnMap = new FVStaticBuildingsUnitOnMap(m_getProductDataDelegate, m_collectCompletedProductDelegate, m_addItemToQueueDelegate, OnUnitExpired);
        }
        else if (placableUnitData.isThisTreeTypeBehavior())
        {
            unitOnMap = new FVTreeUnitOnMap(m_getProductDataDelegate, m_collectCompletedProductDelegate, m_addItemToQueueDelegate);
        }
        else if(placableUnitData.IsThisMovingAnimalTypeBehavior())
        {
            unitOnMap = new FVMovingAnimalUnitOnMap(m_getProductDataDelegate, m_collectCompletedProductDelegate,
                                        m_addItemToQueueDelegate,m_gridSettings.GetPosition,m_gridSettings.GetRandomEmptyPosition);
        }        
        else
        {
            QDebug.Assert(false, string.Empty);
        }

        // Marked as being planted until PlaceUnit, or LoadPlayerMap, clears the mark.
        unitOnMap.m_placableUnitData = placableUnitData;
        unitOnMap.MarkAsBeingPlanted(true);

        GameObject objectInstance = new GameObject("PlacedUnit");
        // The new object is reset and then parented to the map root, which is null when PostInit
        // has not run yet.
        Utils.GameObjectUtils.Reset(objectInstance);
        objectInstance.transform.SetParent(m_mapUnitRoot);
       
        unitOnMap.m_root = objectInstance;
        // Init runs only after the placable data and m_root have been assigned.
        unitOnMap.Init();
        return unitOnMap;
    }

    /// <summary>
    /// Commits the pending unit at the pointer cell; the pending reference is cleared whether or
    /// not PlaceUnit kept the unit.
    /// </summary>
    public void PlaceNewlyCreatedUnit(bool ignoreChanges)
    {
        PlaceUnitAndDoAdjustmentsAsPerItsType(m_unitToBePlaced, m_currentGridPosition, true, ignoreChanges);
        m_unitToBePlaced = null;
    }
    /// <summary>
    /// Secondary-positioned units take the grid's NorthEast cell as their grid position and store
    /// the given position as their secondary cell, with checks off; other units use the given cell
    /// with checks on.
    /// </summary>
    void PlaceUnitAndDoAdjustmentsAsPerItsType(FVUnitOnMap unit,IntVector2 realGridPosition, bool newlyCreatedBuilding, bool ignoreChanges)
    {
        if(unit.m_placableUnitData.UseSecondaryGridPositioning())
        {
            PlaceUnit(unit, m_gridSettings.NorthEast, realGridPosition, true, newlyCreatedBuilding, ignoreChanges, false);
        }
        else
        {
            PlaceUnit(unit, realGridPosition, IntVector2.nil, false, newlyCreatedBuilding, ignoreChanges, true);
        }
    }
    void PlaceUnit(FVUnitOnMap unit, IntVector2 realGridPosition, IntVector2 secondaryGridPosition, bool setSecondaryGridPosition, bool newlyCreatedBuilding, bool ignoreChanges, bool doChecks)
    {
        // An invalid position or a cancelled placement destroys the unit's object instead of
        // registering it; setting the parameter to null only affects this local copy.
        if (!unit.IsUnderValidGrid || ignoreChanges)
        {
            Utils.GameObjectUtils.SafeDestroySelf(unit.m_root);
            unit = null;

            return;
        }

        Model.FVGridUnit bottomLeftGridPosition = null;

        if (unit.m_placableUnitData.CanBePlacedOnGroundDirectly())
        {
            // For ground units these are assertions only and do not stop the placement.
            if (doChecks)
            {
                Model.FVGridUnit gridUnit_ = m_gridSettings.GetGridUnit(realGridPosition);
                QDebug.Assert(gridUnit_ != null, string.Empty);
                QDebug.Assert(FVUtilities.UnitOnMap(gridUnit_) == null || FVUtilities.UnitOnMap(gridUnit_) == unit, string.Empty);
            }
        }
        else
        {
            // A unit placed inside another needs the cell's occupant to accept a child at this
            // exact cell.
            bottomLeftGridPosition = m_gridSettings.GetGridUnit(realGridPosition);

            if (bottomLeftGridPosition == null || FVUtilities.UnitOnMap(bottomLeftGridPosition) == null ||
                        !FVUtilities.UnitOnMap(bottomLeftGridPosition).CanChildBeAddedToThisPosition(realGridPosition))
            {
                //this case should only happen when we are trying to place unit that belongs to a parent but made player data erase before it is placed properly
                bool continueRegularFlow = true;
                // Fallback for saved children: the parent is found by its saved objectId, and the
                // unit goes to that parent's first vacant child position.
                if(unit.m_placedUnitPlayerData != null)
                {
                    FVUnitOnMap parent = GetPlacedUnitWithID(unit.m_placedUnitPlayerData.parentObjectID);
                    IntVector2 vacantPositionRealGrid;
                    if(parent != null && GetChildPositionAccessable(parent, out vacantPositionRealGrid))                   
                    {
                        continueRegularFlow = false;
                        realGridPosition = vacantPositionRealGrid;
                        bottomLeftGridPosition = m_gridSettings.GetGridUnit(realGridPosition);
                    }
                }

                // When neither route yields a parent cell, the unit is not registered.
                if(continueRegularFlow)
                {
                    QDebug.Assert(false, "Location mismatch error. Look into this. Happens when data saving was only half complete last time");
                    return;
                }
            }

            QDebug.Assert(bottomLeftGridPosition != null, string.Empty);
            QDebug.Assert(FVUtilities.UnitOnMap(bottomLeftGridPosition) != null, string.Empty);
            QDebug.Assert(FVUtilities.UnitOnMap(bottomLeftGridPosition).CanThisBeAddedAsChild(unit), string.Empty);
        }
        // Newly bought units get their saved record here; loaded units already carry one.
        if (unit.m_placedUnitPlayerData == null)
        {
            unit.m_placedUnitPlayerData = m_playerData.AddInstalledUnit(unit.m_placableUnitData.type);
        }
        // isUnitBeingCreated is true, so no old cells are cleared and only the new footprint and
        // shadow are marked.
        SetNewGridPositionToUnit(unit,realGridPosition, true);
        if(setSecondaryGridPosition)
        {
            unit.SetSecondaryGridPosition(secondaryGridPosition);
        }
        AddMapUnit(unit);
        unit.MarkAsBeingPlanted(false);
        unit.OnBuildingPlaced();

        // The occupant of the cell becomes the parent, which also reparents the child's transform
        // and records parentObjectID.
        if (bottomLeftGridPosition != null && FVUtilities.UnitOnMap(bottomLeftGridPosition) != null)
        {
            SetParentChildRelationship(FVUtilities.UnitOnMap(bottomLeftGridPosition), unit);
        }

        if (newlyCreatedBuilding)
        {
            unit.OnBuildingPlacedForTheFirstTime();
            Delegates.FVDelegatesAndEvents.OnNewBuildingPlacedOnMap(unit);
        }

        // These flags make the next Update recompute accessibility and priority and snap the
        // object to its stored cell; the dropped reference gives it one Refresh(true).
        unit.MarkAsRefresh(true);
        unit.MarkAsReDraw(true);
        SetRecentlyDroppedUnit(unit);
    }

    /// <summary>
    /// Expiry callback from static buildings; it removes the unit from both lists and asserts that
    /// it was registered.
    /// </summary>
    void OnUnitExpired(FVUnitOnMap unit)
    {
        bool removedFromList = m_mapUnits.Remove(unit);
        m_animalMapUnits.Remove(unit);
        QDebug.Assert(removedFromList, string.Empty);
    }

    /// <summary>
    /// Ignores null units and units that cannot be moved by the user; a second call while another
    /// unit is held asserts and leaves the first unit in place.
    /// </summary>
    public void StartMovingUnit(FVUnitOnMap unit)
    {
        if (m_unitToBeMoved != null)
        {
            QDebug.Assert(false, "ERROR. Developer bug. Shouldnt be here. We are already moving someother unit of type :" + m_unitToBeMoved.m_placableUnitData.type.ToString());
            return;
        }

        if (unit == null)
            return;

        if (!unit.m_placableUnitData.CanBeMovedByUser)
            return;

        m_unitToBeMoved = unit;
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_BUILDING_PLACED, null, FVApplication.eSessionTypes.Main);
        m_unitToBeMoved.MarkAsIsBeingMoved(true);
    }

    /// <summary>
    /// Requires StartMovingUnit to have set m_unitToBeMoved, because it is dereferenced straight
    /// away; only ground units are expected here.
    /// </summary>
    public void PlaceUnitToBeMoved(bool ignoreChanges)
    {
        if (m_unitToBeMoved.m_placedUnitPlayerData == null)
        {
            QDebug.Assert(false, "ERROR. Developer bug. Why doesnt this unit have player data. We are just moving this unit. this unit should have been already created.");
            return;
        }

        if (m_unitToBeMoved.m_placableUnitData.CanBePlacedOnGroundDirectly())
        {
        }
        else
        {
            //Remove parent child relationship
            QDebug.Assert(false, string.Empty);
        }

        // A valid and accepted drop moves the unit to the pointer cell; otherwise its own cell is
        // re-applied, which clears and re-marks the same cells.
        if (m_unitToBeMoved.IsUnderValidGrid && !ignoreChanges)
        {
            SetNewGridPositionToUnit(m_unitToBeMoved, m_currentGridPosition);
        }
        else
        {
            SetNewGridPositionToUnit(m_unitToBeMoved, m_unitToBeMoved.GetGridPosition());
        }

        MoveUnitPhysicallyToNewPosition(m_unitToBeMoved, m_unitToBeMoved.GetGridPosition());

        m_unitToBeMoved.MarkAsIsBeingMoved(false);
        // Marked valid in both branches, because the unit now sits either where the check passed
        // or back at its earlier cell.
        m_unitToBeMoved.MarkAsUnderValidGrid(true);
        
        m_unitToBeMoved.OnBuildingPlaced();
        
        m_unitToBeMoved.MarkAsRefresh(true);
        m_unitToBeMoved.MarkAsReDraw(true);
        SetRecentlyDroppedUnit(m_unitToBeMoved);

        Delegates.FVDelegatesAndEvents.OnBuildingMovedOnMap(m_unitToBeMoved);

        // Releasing the reference lets Update treat the unit like any other placed unit again.
        m_unitToBeMoved = null;
    }
    /// <summary>
    /// Every placed unit is registered here once; animal-classified units also go into
    /// m_animalMapUnits.
    /// </summary>
    public void AddMapUnit(FVUnitOnMap unit)
    {
        QDebug.Assert(!m_mapUnits.Contains(unit), string.Empty);
        m_mapUnits.Add(unit);

        if(unit.m_placableUnitData.isThisAnimalTypeClassification())
        {
            m_animalMapUnits.Add(unit);
        }
    }
    /// <summary>
    /// Moving units return short.MaxValue. Otherwise the priority is the integer average of the
    /// ZOrder of two central footprint cells, found from the saved grid position.
    /// </summary>
    int GetSortingPriorityFor(FVUnitOnMap unit)
    {
        if (unit.IsMoving)
        {
            return short.MaxValue;
        }

        QDebug.Assert(unit.m_placedUnitPlayerData != null, string.Empty);


        IntVector2 startPositionArrayIndex = m_gridSettings.RowColToArrayIndex(unit.m_placedUnitPlayerData.gridPosition);
        // With Dimentions (3,2) at array index (10,20), the start is (10+1, 20+0) = (11,20) and
        // the end is (10+1, 20+1) = (11,21); for odd sizes both cells are the same.
        IntVector2 adjustmentStart = startPositionArrayIndex + new IntVector2(Mathf.FloorToInt((unit.m_placableUnitData.Dimentions.x - 1) / 2.0f),
                                                                Mathf.FloorToInt((unit.m_placableUnitData.Dimentions.y - 1) / 2.0f));
        IntVector2 adjustmentEnd = startPositionArrayIndex + new IntVector2(Mathf.CeilToInt((unit.m_placableUnitData.Dimentions.x - 1) / 2.0f),
                                                                Mathf.CeilToInt((unit.m_placableUnitData.Dimentions.y - 1) / 2.0f));
        return (m_gridSettings.m_sortedMapUnits[adjustmentStart.x, adjustmentStart.y].ZOrder + m_gridSettings.m_sortedMapUnits[adjustmentEnd.x, adjustmentEnd.y].ZOrder) / 2;
    }
    /// <summary>
    /// Returns the unit whose root is closest to the point; a NONE classification accepts every
    /// unit. Null comes back when nothing lies within the box filter or within a distance of 10000.
    /// </summary>
    public FVUnitOnMap FindNearestUnitOnMap(Vector3 globalPosition, Model.ePlacableUnitClassificationInStore classification, float maxDimentionOfUnit)
    {
        FVUnitOnMap nearestUnit = null;
        float nearestDistance = 10000;
        float distance = 0;
        Transform tr = null;

        for (int ctr = 0; ctr < m_mapUnits.Count; ctr++)
        {
            if (classification != Model.ePlacableUnitClassificationInStore.NONE && classification != m_mapUnits[ctr].m_placableUnitData.GetClassification())
                continue;

            tr = m_mapUnits[ctr].m_root.transform;

            //OPTIMIZATION -> THESE 2 CHECKS ARE USED
            if (Mathf.Abs(globalPosition.z - tr.position.z) < m_gridDimentionGlobally.z * maxDimentionOfUnit)
            {
                if (Mathf.Abs(globalPosition.x - tr.position.x) < m_gridDimentionGlobally.x * maxDimentionOfUnit)
                {
                    distance = Vector3.Distance(globalPosition, tr.position);
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestUnit = m_mapUnits[ctr];
                    }
                }
            }
        }

        return nearestUnit;
    }
    /// <summary>
    /// Unlike FindNearestUnitOnMap, the radius here is maxDimentionOfUnit itself, not scaled by the
    /// cell size.
    /// </summary>
    public bool IsThisUnitAround(FVUnitOnMap unit, Vector3 globalPosition, float maxDimentionOfUnit)
    {
        return (Vector3.Distance(globalPosition, unit.GetGlobalPosition()) < maxDimentionOfUnit);
    }

    /// <summary>
    /// Tells whether the given cell falls under the unit being moved, which takes precedence, or
    /// else under the pending unit at the pointer cell, counting its shadow too.
    /// </summary>
    public bool IsUnitBeingDisplacedHere(IntVector2 gridPos)
    {
        FVUnitOnMap unitBeingPlaced = UnitToBeMoved != null ? UnitToBeMoved : UnitToBePlaced;
        if (unitBeingPlaced == null)
            return false;

        IntVector2 currentPos = GetCurrentGridPosition();
        // Both bounds are inclusive: for width 2 at x=5, x values 5, 6 and 7 match.
        if (gridPos.x >= currentPos.x && gridPos.x <= (currentPos.x + unitBeingPlaced.m_placableUnitData.Dimentions.x)  && gridPos.y >= currentPos.y && gridPos.y <= (currentPos.y + unitBeingPlaced.m_placableUnitData.Dimentions.y) )
        {
            return true;
        }

        IntVector2[] shadowArea_ = unitBeingPlaced.m_placableUnitData.GetShadowArea();
        if (shadowArea_ == null)
            return false;
        
        for (int ctr = 0; ctr < shadowArea_.Length; ctr++)
        {
            // Shadow offsets are added to the pointer cell and must match exactly.
            if(gridPos.x == shadowArea_[ctr].x + currentPos.x && gridPos.y == shadowArea_[ctr].y + currentPos.y)
            {
                return true;
            }
        }

        return false;
    }
    public FVUnitOnMap GetBarn()
    {
        // Searched again only while the cache is null, so a missing barn is looked up on every
        // call.
        if (m_barn == null)
            m_barn = FindUnit(Model.ePlacableUnitClassificationInStore.BUILDING, Model.ePlacableUnitType.BARN);
        return m_barn;
    }
    public FVUnitOnMap GetMarket()
    {
        // FindUnit compares classifications for equality, so NONE matches only a market whose own
        // classification is NONE.
        if (m_market == null)
            m_market = FindUnit(Model.ePlacableUnitClassificationInStore.NONE, Model.ePlacableUnitType.MARKET_STALL);
        return m_market;
    }
    public FVUnitOnMap GetScareCrow()
    {
        // Tries the first scarecrow type, then the second; the result is not cached.
        FVUnitOnMap unit = null;
        unit = FindUnit(Model.ePlacableUnitClassificationInStore.DEFENCE, Model.ePlacableUnitType.SCARE_CROW);
        if(unit == null)
        {
            unit = FindUnit(Model.ePlacableUnitClassificationInStore.DEFENCE, Model.ePlacableUnitType.SCARE_CROW_);
        }
        return unit;
    }
    /// <summary>
    /// Returns the first match in registration order, or null.
    /// </summary>
    public FVUnitOnMap FindUnit(Model.ePlacableUnitClassificationInStore classification, Model.ePlacableUnitType type)
    {
        FVUnitOnMap unitFound = null;
        for (int ctr = 0; ctr < m_mapUnits.Count; ctr++)
        {
            if ((classification == m_mapUnits[ctr].m_placableUnitData.GetClassification()) &&
                (type == m_mapUnits[ctr].m_placableUnitData.type))
            {
                unitFound = m_mapUnits[ctr];
                break;
            }
        }

        return unitFound;
    }
    /// <summary>
    /// Builds a new list on every call; it is empty when nothing matches.
    /// </summary>
    public List<FVUnitOnMap> FindUnits(Model.ePlacableUnitClassificationInStore classification, Model.ePlacableUnitType type)
    {
        List<FVUnitOnMap> list = new List<FVUnitOnMap>();
        for (int ctr = 0; ctr < m_mapUnits.Count; ctr++)
        {
            if ((classification == m_mapUnits[ctr].m_placableUnitData.GetClassification()) &&
                (type == m_mapUnits[ctr].m_placableUnitData.type))
            {
                list.Add(m_mapUnits[ctr]);
            }
        }

        return list;
    }
    public int GetUnitsPlacedCount(Model.ePlacableUnitClassificationInStore classification, Model.ePlacableUnitType type)
    {
        int count = 0;
        for (int ctr = 0; ctr < m_mapUnits.Count; ctr++)
        {
            if ((classification == m_mapUnits[ctr].m_placableUnitData.GetClassification()) &&
                (type == m_mapUnits[ctr].m_placableUnitData.type))
            {
                count++;
            }
        }

        return count;
    }
    #endregion

    #region ______________________________________________Private function__________________________________________________________

    /// <summary>
    /// Linear search by saved objectId; returns the first match or null.
    /// </summary>
    FVUnitOnMap GetPlacedUnitWithID(int objectID)
    {
        for(int ctr =0;ctr<m_mapUnits.Count;ctr++)
        {
            if(m_mapUnits[ctr].m_placedUnitPlayerData.objectId == objectID)
            {
                return m_mapUnits[ctr];
            }
        }

        return null;
    }
    /// <summary>
    /// Walks the parent's accessible child offsets, each relative to the parent's grid position,
    /// and returns the first cell where the parent accepts a child; the out value is (-1,-1) when
    /// none qualifies.
    /// </summary>
    bool GetChildPositionAccessable(FVUnitOnMap parentUnit,out IntVector2 vacantGridPosition)
    {
        vacantGridPosition.x = vacantGridPosition.y = -1;

        QDebug.Assert(parentUnit != null, string.Empty);
        IntVector2[] allChildPositions = parentUnit.GetAllChildPositionsAccessable();
        if(allChildPositions != null && allChildPositions.Length > 0)
        {
            for (int ctr = 0; ctr < allChildPositions.Length; ctr++)
            {
                Model.FVGridUnit gridUnit = m_gridSettings.GetGridUnit(parentUnit.GetGridPosition() + allChildPositions[ctr]);
                if (parentUnit.CanChildBeAddedToThisPosition(gridUnit.m_gridPosition))
                {
                    vacantGridPosition = gridUnit.m_gridPosition;
                    return true;
                }
            }
        }

        return false;
    }
    #endregion
}

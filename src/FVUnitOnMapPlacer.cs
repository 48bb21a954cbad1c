/*
 * Turns touch input into picking up, dragging and placing units on the map grid, working through
 * the placed-unit manager that holds the unit being placed or moved. A press records where and
 * when it began. Holding still on an occupied cell for over half a second picks that unit up, and
 * drags then send the finger's cell plus a grip offset to the manager. Releasing opens a
 * confirmation popup whose answer commits or cancels the placement, after which a one-second wait
 * timer still reports placement in progress. The constructor registers for touch events and DeInit
 * unregisters.
 */
using System;
using UnityEngine;
using Model;
using Q.Utils;

public class FVUnitOnMapPlacer : ITouchReciever
{
    /// <summary>
    /// Grid offset from the touched cell to the unit's own position, so the unit keeps its position
    /// relative to the finger instead of snapping to it.
    /// </summary>
    IntVector2 m_touchOffSet = new IntVector2(0, 0);
    FVPlacedUnitManager m_placedUnitManager;
    View.FVMap m_map;

    FVUnitOnMap m_currentlyMovingUnit;

    /// <summary>
    /// Counts down for a second after the popup is answered; while positive,
    /// IsCurrencyInBuildingPlacement still returns true.
    /// </summary>
    float m_waitTimer = 0;

    Model.FVGridUnit m_mousePressLocation;
    DateTime m_mousePressTime;

    bool m_isMouseMoved = false;
    Vector3 m_mousePress_screenPosition;

    /// <summary>
    /// While positive, Update only counts this down, moved touches are claimed and dropped, and
    /// released touches are ignored.
    /// </summary>
    float m_spawnTimer;

    int m_gui_temp_offset;


    public FVUnitOnMapPlacer(View.FVMap map, FVPlacedUnitManager placedUnitManager)
    {
        m_map = map;
        m_placedUnitManager = placedUnitManager;
        FVApplication.instance.touchEventSender.Register(this, 10);
    }

    public void Init()
    {

    }

    public void DeInit()
    {
        FVApplication.instance.touchEventSender.UnRegister(this);
    }

    public void Update()
    {
        // The spawn timer takes precedence, so the wait timer does not count down in a frame where
        // the spawn timer is still running.
        if (m_spawnTimer > 0 )
        {
            m_spawnTimer -= Time.deltaTime;
            return;
        }
        if (m_waitTimer > 0)
        {
            m_waitTimer -= Time.deltaTime;
        }
    }

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
        if (touchData.IsMultiTouch)
            return;

        if (FVApplication.instance.m_session.AreAllBuildingsLocked())
            return;

        m_mousePressTime = QServerTime.GetUTC;
        m_mousePressLocation = m_map.CurrentGridUnit;
        m_isMouseMoved = false;
        m_mousePress_screenPosition = Input.mousePosition;

        m_touchOffSet.Set(0, 0);
        m_currentlyMovingUnit = null;

        // Pressing on the unit already being placed or moved grabs it at once with its grip
        // offset, so it can be dragged without a long-press.
        if (GetUnitBeingDisplaced() != null)
        {
            if (m_map.CurrentGridUnit != null)
            {
                if (m_placedUnitManager.IsUnitBeingDisplacedHere(m_mousePressLocation.m_gridPosition))
                {
                    FVUnitOnMap unit = GetUnitBeingDisplaced();

                    m_touchOffSet = m_placedUnitManager.GetCurrentGridPosition() - m_mousePressLocation.m_gridPosition;
                    m_currentlyMovingUnit = unit;
                }
            }
        }
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
        if (m_map.CurrentGridUnit == null )
            return;
        if (touchData.IsMultiTouch)
            return;
        if (touchData.touchCount < 1)
            return;

        if (FVApplication.instance.m_session.AreAllBuildingsLocked())
            return;

        if (m_spawnTimer > 0)
        {
            touchData.SetAsUsed();
            return;
        }
        
       
        if (Input.GetMouseButton(0))
        {
            if (m_mousePressLocation != null)
            {
                // It counts as a drag once the cell is more than 2 cells from the press cell or
                // the pointer has moved more than a tenth of the screen width, e.g. 108 pixels on
                // a 1080-wide screen; after that a long-press can no longer pick up a unit during
                // this press.
                if (m_map.CurrentGridUnit.m_gridPosition.GetDistanceFrom(m_mousePressLocation.m_gridPosition) > 2 || Vector3.Distance(m_mousePress_screenPosition, Input.mousePosition) > Screen.width/10)
                {
                    m_isMouseMoved = true;
                }
            }
            else
            {
                QDebug.LogWarning("Warning. Developer bug. mouse press location is null in mapcreator");
            }
        }



        // Long-press pickup is tested only as moved events arrive: nothing may be placed or moved,
        // the press cell must hold a unit or its shadow, and more than 0.5 seconds of server time
        // must have passed since the press.
        if (Input.GetMouseButton(0) && m_isMouseMoved == false && m_currentlyMovingUnit == null)
        {
            if (m_placedUnitManager.UnitToBePlaced == null && m_placedUnitManager.UnitToBeMoved == null && m_mousePressLocation != null)
            {

                if (FVUtilities.UnitOnMap(m_mousePressLocation) != null || FVUtilities.ShadowOfUnitOnMap(m_mousePressLocation) != null)
                {
                    if ((QServerTime.GetUTC - m_mousePressTime).TotalSeconds > 0.5)
                    {
                        // The unit standing on the cell is preferred over one whose shadow covers
                        // it.
                        FVUnitOnMap unit = FVUtilities.UnitOnMap(m_mousePressLocation) != null ? FVUtilities.UnitOnMap(m_mousePressLocation) : FVUtilities.ShadowOfUnitOnMap(m_mousePressLocation);
                        m_touchOffSet = unit.GetGridPosition() - m_mousePressLocation.m_gridPosition;
                        m_placedUnitManager.StartMovingUnit(unit);
                        // Read back from the manager, so the tracked unit is whatever the manager
                        // now treats as being moved.
                        m_currentlyMovingUnit = GetUnitBeingDisplaced();
                    }
                }
            }
        }

        if (GetUnitBeingDisplaced() != null) 
        {
            if (m_currentlyMovingUnit != null )
            {

                {
                    // Keeps the unit's grid position at the recorded offset from the finger's
                    // current cell.
                    m_placedUnitManager.OnMousePositionOnGridChanged(m_map.CurrentGridUnit.m_gridPosition + m_touchOffSet);
                }
            }
        }

        // Claims the touch for as long as a unit is being dragged.
        if (m_currentlyMovingUnit != null)
        {
            touchData.SetAsUsed();
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;

        if (m_spawnTimer > 0)
        {
            return;
        }

        if (touchData.IsMultiTouch)
            return;

        if (GetUnitBeingDisplaced() != null)
        {
            // Every release while a unit is displaced asks for confirmation at that unit's
            // transform; the Yes and No handlers then commit or cancel it.
            FVApplication.instance.m_references.m_popUpManager.ShowUnitPlacementConfirmationPopup(GetUnitBeingDisplaced().GetGameObject().transform, OnPlaceBuildingYes, OnPlaceBuildingNo);
        }

        m_currentlyMovingUnit = null;
	
	}

	/// <summary>
	/// An unanswered placement or move is cancelled first, so only one unit is ever displaced at a
	/// time.
	/// </summary>
	public void CreateAndPlaceANewUnit(ePlacableUnitType type )
	{
        if (GetUnitBeingDisplaced() != null)
        {
            OnPlaceBuildingNo();
        }
        QDebug.Assert(GetUnitBeingDisplaced() == null );


        m_currentlyMovingUnit =  m_placedUnitManager.CreateNewUnitToBePlaced(type);
	}
  
   /// <summary>
   /// A move in progress takes precedence over a newly created unit waiting to be placed.
   /// </summary>
   public FVUnitOnMap GetUnitBeingDisplaced()
    {
	    if (m_placedUnitManager.UnitToBeMoved != null)
			return m_placedUnitManager.UnitToBeMoved;
		else if (m_placedUnitManager.UnitToBePlaced != null)
			return m_placedUnitManager.UnitToBePlaced;

		return null;
    }

    public bool ShouldGridBeLocked()
    {
       return GetUnitBeingDisplaced() != null;

    }

    void OnPlaceBuildingYes()
    {
        // The Yes path passes false to the same manager calls that the No path makes with true.
        if (m_placedUnitManager.UnitToBePlaced != null)
            m_placedUnitManager.PlaceNewlyCreatedUnit(false);
		if (m_placedUnitManager.UnitToBeMoved != null)
			m_placedUnitManager.PlaceUnitToBeMoved(false);
        m_waitTimer = 1;
    }

    void OnPlaceBuildingNo()
    {
        if (m_placedUnitManager.UnitToBePlaced != null)
            m_placedUnitManager.PlaceNewlyCreatedUnit(true);
		if (m_placedUnitManager.UnitToBeMoved != null)
			m_placedUnitManager.PlaceUnitToBeMoved(true);
        m_waitTimer = 1;
    }

    /// <summary>
    /// True while a unit is being placed or moved, and for about a second after the confirmation
    /// popup is answered.
    /// </summary>
    public bool IsCurrencyInBuildingPlacement()
    {
        if (m_placedUnitManager.UnitToBePlaced != null)
            return true;
		if (m_placedUnitManager.UnitToBeMoved != null)
			return true;
        if (m_waitTimer > 0)
            return true;
        return false;
    }
}

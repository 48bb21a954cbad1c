/*
 * Receives map touches and turns them into hovered and selected units. Init stores the map and
 * unit manager and registers with the touch sender at LEVEL_2 priority, and DeInit unregisters. A
 * press records its grid cell, time and screen position. Moves update the hovered unit and flag a
 * drag once the pointer travels far enough. A release that is neither a drag nor a long press
 * selects a unit. The selection then passes through the optional type restriction and is announced
 * through OnPlacedUnitClicked.
 */
using System;
using UnityEngine;
using View;
using Model;

/// <summary>
/// This classes changes the placedUnitAdapter into a view however need to differenciate between
/// what is ViewAdapter and MapAdapter because currently the map is a unit and also placable on the map
/// </summary>
public class FVPlacedUnitAndMapAdapter : ITouchReciever
{
    #region globals and methods

    #region data properties

    FVMap m_map;

    FVPlacedUnitManager m_placedUnitManager;

    FVUnitOnMap m_selectedUnitOnMap;
    /// <summary>
    /// A hovered unit is refreshed on each move, while a selected unit is only set on release.
    /// </summary>
    FVUnitOnMap m_currentlyHoveringOverUnitOnMap;

    /// <summary>
    /// Set at press and checked on release to tell a tap from a drag.
    /// </summary>
    bool m_isMouseMoved;
    Model.FVGridUnit m_mousePressLocation;

    DateTime m_mousePressTime;
    Vector3 m_mousePress_screenPosition;

    /// <summary>
    /// The flag and the allowed type are set separately by EnableRestriction and AllowClickOnlyFor.
    /// </summary>
    bool m_enableResistrictions;
    ePlacableUnitType m_restriction_enabledFor;
    #endregion

    public FVPlacedUnitAndMapAdapter()
    {
    }

    public void Init(FVMap map, FVPlacedUnitManager placedUnitManager)
    {
        m_map = map;
        m_placedUnitManager = placedUnitManager;

        FVApplication.instance.touchEventSender.Register(this, TouchBlockResolver.TOUCH_PRIORITY.LEVEL_2);
    }

    public void DeInit()
    {
        FVApplication.instance.touchEventSender.UnRegister(this);
    }

    public void Update()
    {

    }
    #endregion

    #region public methods

    public FVMap map
    {
        get
        {
            return m_map;
        }
    }

    public FVUnitOnMap selectedUnitOnMap
    {
        get
        {
            return m_selectedUnitOnMap;
        }
    }

    public FVUnitOnMap currentlyHoveringOver
    {
        get
        {
            return m_currentlyHoveringOverUnitOnMap;
        }
    }

    public FVGridUnit currentGridUnit
    {
        get
        {
            return m_map.CurrentGridUnit;
        }
    }

    public void ClearSelection()
    {
        m_selectedUnitOnMap = null;
    }

    #endregion

    #region ITouchReciever implementation

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        // Multi-touch presses are ignored, so the previous press data stays in place.
        if (touchData.IsMultiTouch)
        {
            return;
        }
        m_mousePressTime = QServerTime.GetUTC;
        m_mousePressLocation = m_map.CurrentGridUnit;
        m_isMouseMoved = false;
        // This is the mouse position, not touchPosition, and it is compared against the same
        // source in OnMouseMoved.
        m_mousePress_screenPosition = Input.mousePosition;
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (m_map.CurrentGridUnit == null)
        {
            return;
        }

        if (touchData.IsMultiTouch)
        {
            return;
        }

        // An animal within 0.5 of the pointer takes priority. Only when there is none is the unit
        // occupying the current grid cell used.
        m_currentlyHoveringOverUnitOnMap = m_placedUnitManager.FindNearestUnitOnMap(m_map.CurrentGlobalPosition, Model.ePlacableUnitClassificationInStore.ANIMAL, 0.5f);


        Model.FVGridUnit gridUnit = null;
        if (m_currentlyHoveringOverUnitOnMap == null)
        {
            gridUnit = m_map.CurrentGridUnit;
            if (gridUnit != null && FVUtilities.UnitOnMap(gridUnit) != null)
            {
                m_currentlyHoveringOverUnitOnMap = FVUtilities.UnitOnMap(gridUnit);
            }
            else
            {
                m_currentlyHoveringOverUnitOnMap = null;
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (m_mousePressLocation != null)
            {
                // A drag means more than 2 grid cells from the press cell, or more than a tenth of
                // the screen width in pixels. For example, a 1080-wide screen gives 108.
                if (m_map.CurrentGridUnit.m_gridPosition.GetDistanceFrom(m_mousePressLocation.m_gridPosition) > 2 || Vector3.Distance(m_mousePress_screenPosition, Input.mousePosition) > Screen.width / 10)
                {
                    m_isMouseMoved = true;
                }
            }
            else
            {
                QDebug.LogWarning("Warning. Developer bug. mouse press location is null in mapcreator");
            }
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
        if (touchData.IsMultiTouch)
        {
            return;
        }
        // The selection is cleared on every valid single-touch release, so a drag or a slow press
        // ends with nothing selected.
        m_selectedUnitOnMap = null;
        if (!m_isMouseMoved)
        {

            //date time check because sometimes clicked without proper release is being found as proper press and release
            if ((QServerTime.GetUTC - m_mousePressTime).TotalSeconds < 0.3)
            {
                // This runs only for releases within 0.3 seconds of the press. It first looks for
                // an animal within 0.5 world units.
                m_selectedUnitOnMap = m_placedUnitManager.FindNearestUnitOnMap(m_map.CurrentGlobalPosition, Model.ePlacableUnitClassificationInStore.ANIMAL, 0.5f);

                Model.FVGridUnit gridUnit = null;

                if (m_selectedUnitOnMap == null)
                {
                    gridUnit = m_map.CurrentGridUnit;

                    // A shadow on the cell is checked before the unit itself. Only these grid-cell
                    // matches mark the touch as used, and an animal match does not.
                    if (gridUnit != null && FVUtilities.ShadowOfUnitOnMap(gridUnit) != null)
                    {
                        m_selectedUnitOnMap = FVUtilities.ShadowOfUnitOnMap(gridUnit);
                        touchData.SetAsUsed();
                    }
                    else if (gridUnit != null && FVUtilities.UnitOnMap(gridUnit) != null)
                    {
                        m_selectedUnitOnMap = FVUtilities.UnitOnMap(gridUnit);
                        touchData.SetAsUsed();
                    }
                    else
                    {
                        m_selectedUnitOnMap = null;
                    }
                }
            }
        }

        if (m_enableResistrictions)
        {
            // With the restriction on, a selected unit that fails this type comparison is dropped
            // to null before the event fires.
            if (m_selectedUnitOnMap != null && m_selectedUnitOnMap.GetType() != m_restriction_enabledFor)
            {
                m_selectedUnitOnMap = null;
            }
        }

        if (!m_isMouseMoved)
        {
            // The event fires for every non-drag release, with null when nothing was hit or the
            // press lasted 0.3 seconds or more.
            Delegates.FVDelegatesAndEvents.OnPlacedUnitClicked(m_selectedUnitOnMap);
        }
    }

    public void EnableRestriction(bool enable)
    {
        m_enableResistrictions = enable;
    }

    public void AllowClickOnlyFor(ePlacableUnitType type)
    {
        m_restriction_enabledFor = type;
    }

    #endregion
}

/*
 * Builds the game map from grid settings and turns pointer positions into grid cells. LoadUpdate
 * is polled during loading. Its first call instantiates the map prefab, finds the centre, root and
 * axis marker objects, gives each grid unit a local and a global position, and builds a ground
 * plane through the grid centre; the next call marks loading complete. After that, mouse press and
 * move events from the touch sender cast a ray from the camera onto the ground plane, convert the
 * hit into the grid centre's local space, pick the nearest grid unit and show its details on the
 * HUD. Touches are ignored until PostInit supplies the camera.
 */
using UnityEngine;
using Model;
using Q.Utils;

namespace View
{
    public class FVMap : ITouchReciever
    {
        protected Camera m_mainCameraForTouchCalculations;
        private FVGridSettings m_gridSettings;
        private FVCameraSettings m_cameraSettings;
        private GameObject m_rootObjectOfMap;
        private GameObject m_mapRootObject;
        protected GameObject m_gridCenter;
        private GameObject m_mapCenterRoot;
        private Transform m_XAxisTransform;
        private Transform m_YAxisTransform;
        private Vector3 m_XAxisGlobalVector;
        private Vector3 m_YAxisGlobalVector;
        
        private Plane m_groundPlane;


        /// <summary>
        /// Guards Update and the touch handlers, and is set only in LoadUpdate once the root object
        /// exists.
        /// </summary>
        private bool isLoadingCompleted;
        #region Class impl

        /// <summary>
        /// Only stores the settings; nothing is instantiated until LoadUpdate runs CreateMap.
        /// </summary>
        public FVMap(FVGridSettings gridSettings,FVCameraSettings cameraSettings)
        {
            m_gridSettings = gridSettings;
            m_cameraSettings = cameraSettings;
            QDebug.Assert(m_gridSettings != null,"ERROR. Map viewer did not recieve mapsettings");
            QDebug.Assert(m_gridSettings.MapObject != null, "ERRROR, map settins does not have the map object");
        }

        public void PostInit(Camera mainCameraForTouchCalculations)
        {
            m_mainCameraForTouchCalculations = mainCameraForTouchCalculations;
            QDebug.Assert(m_mainCameraForTouchCalculations != null, string.Empty);
        }

        public void Init()
        {
            // Registers this object with the application's touch event sender so the OnMouse
            // handlers receive input.
            FVApplication.instance.touchEventSender.Register(this,TouchManager.EventTypeCallback);
        }

        

        public virtual void Update()
        {
            if (!isLoadingCompleted)
                return;

        }

        public bool LoadUpdate()
        {
            // Loading takes two calls: the first creates the map and reports not done, and the
            // next finds the root and reports done. Completion rests only on the root existing, so
            // it is reported even when CreateMap logged an error.
            if(m_rootObjectOfMap==null)
            {
                CreateMap();
                return false;
            }
            isLoadingCompleted = true;
            return isLoadingCompleted;
        }
        #endregion




        #region Map creation
        private Vector3 m_dimentionsOfAUnitLocally = Vector3.zero;
        private Vector3 m_dimentionsOfAUnitGlobally = Vector3.zero;
        private void CreateMap()
        {
            m_rootObjectOfMap = new GameObject("Root");
            Q.Utils.GameObjectUtils.Reset(m_rootObjectOfMap);
            m_mapRootObject = Q.Utils.GameObjectUtils.Instantiate(m_gridSettings.MapObject, m_gridSettings.MapObject.name, m_rootObjectOfMap, false, true);
            Q.Utils.GameObjectUtils.Reset(m_mapRootObject);
            // Any exception below is caught and only logged, leaving the later fields unset. One
            // example is a settings path that Find does not match, which yields null before
            // .gameObject.
            try
            {
                m_mapCenterRoot = m_mapRootObject.transform.Find(m_gridSettings.m_pathToMapRoot).gameObject;
                m_gridCenter = m_mapRootObject.transform.Find(m_gridSettings.m_pathToMapCenter).gameObject;

                m_cameraSettings.Init(m_mapRootObject.transform);

                m_XAxisTransform = m_gridCenter.transform;
                m_YAxisTransform = m_mapRootObject.transform.Find(m_gridSettings.m_YAxisDirectionMarker);
                // The axis markers must be unscaled and the Y marker must be a direct child of the
                // X marker, because the grid math treats the Y marker's local transform as a
                // rotation relative to the grid centre.
                QDebug.Assert(m_YAxisTransform.localScale == Vector3.one && m_XAxisTransform.localScale == Vector3.one, string.Empty);
                QDebug.Assert(m_YAxisTransform.parent == m_XAxisTransform, string.Empty);

                // World directions of the grid axes: the X marker's right and the Y marker's up.
                m_XAxisGlobalVector = m_XAxisTransform.right;
                m_YAxisGlobalVector = m_YAxisTransform.up;
                CalculateGridPositionsAndInitializeGridUnits(m_gridCenter.transform, m_XAxisTransform, m_YAxisTransform,
                    m_gridSettings.NorthUnitCount, m_gridSettings.SouthUnitCount,
                    m_gridSettings.EastUnitCount, m_gridSettings.WestUnitCount,
                    m_gridSettings.WidthOfGridTile, m_gridSettings.HeightOfGridTile
                    );

                // Its normal is the grid centre's up and it passes through the centre's world
                // position; touch rays are cast against it.
                m_groundPlane = new Plane(m_gridCenter.transform.up, m_gridCenter.transform.position);

                CreateMapChildObjects();
            }
            catch (System.Exception)
            {
                Debug.LogError("ERROR. Map creation failed !!!");
            }
        }

        private void CreateMapChildObjects()
        {
            for (int i =0;i< m_gridSettings.mapChildObjects.Length;++i) 
            { 
                // Each child prefab is placed under the map centre root, not under the map root.
                Q.Utils.GameObjectUtils.Instantiate(m_gridSettings.mapChildObjects[i], m_gridSettings.mapChildObjects[i].name, m_mapCenterRoot, true, true);

            }
        }

        /// <summary>
        /// Computes positions for MaxColumns by MaxRows units and stores them on the units in the
        /// settings, along with four corner points for debugging. Column westCount and row
        /// southCount land on the grid centre's local position.
        /// </summary>
        private void CalculateGridPositionsAndInitializeGridUnits(Transform gridCenter,Transform xAxis, Transform yAxis,int northCount,int southCount, int eastCount, int westCount,float localGridUnitWidth,float localGridUnitHeight )
        {
            // Tile width goes on x and tile height on z, so the grid lies in the x-z plane with y
            // fixed at zero.
            Vector3 dimentionsOfAUnitLocally = new Vector3(localGridUnitWidth, 0, localGridUnitHeight);
            // Applied below only to vectors that widen to w = 0, so only the Y marker's local
            // rotation and scale take effect and they turn the north-south axis.
            Matrix4x4 localMatrix = Matrix4x4.TRS(yAxis.localPosition, yAxis.localRotation, yAxis.localScale);
            dimentionsOfAUnitLocally = Q.Utils.VectorUtils.Abs(dimentionsOfAUnitLocally);

            
            m_dimentionsOfAUnitLocally = dimentionsOfAUnitLocally;
            // With w = 0, localToWorldMatrix rotates and scales the unit size without translating
            // it. x is then set to the resulting z component.
            m_dimentionsOfAUnitGlobally = m_gridCenter.transform.localToWorldMatrix * m_dimentionsOfAUnitLocally;
            m_dimentionsOfAUnitGlobally.x = m_dimentionsOfAUnitGlobally.z;
            

            Vector3 temp_currentGlobalPosition = Vector3.zero;
            Vector3 temp_currentLocalPosition = Vector3.zero;
            {
                Vector3 northWorldOffset = new Vector3(0, 0, dimentionsOfAUnitLocally.z / 2.0f);
                Vector3 southWorldOffset = new Vector3(0, 0, -dimentionsOfAUnitLocally.z / 2.0f);
                northWorldOffset = localMatrix * northWorldOffset;
                southWorldOffset = localMatrix * southWorldOffset;
            
            
                for (int row = 0; row < m_gridSettings.MaxRows; ++row)
                {
                    Vector3 rowOrigin = Vector3.zero;
                    // Rows count northward from the south edge. With the centre at z 0, southCount
                    // 3 and tile height 2, row 0 sits at z -6 and row 3 at z 0.
                    rowOrigin.z = m_gridCenter.transform.localPosition.z - (southCount * dimentionsOfAUnitLocally.z) - (0.0f * dimentionsOfAUnitLocally.z) + (0.0f * dimentionsOfAUnitLocally.z) + (row * dimentionsOfAUnitLocally.z);
                
                    // Rotating the row origin by the Y marker can shift it sideways too, and that
                    // x shift is added to every column in the row.
                    rowOrigin = localMatrix * rowOrigin;

                    for (int column = 0; column < m_gridSettings.MaxColumns; ++column)
                    {
                        // Columns step east from the west edge in the same way: with centre x 0,
                        // westCount 2 and width 1.5, column 0 is at x -3 and column 2 at x 0.
                        temp_currentLocalPosition.x = m_gridCenter.transform.localPosition.x - (westCount * dimentionsOfAUnitLocally.x) - (0.0f * dimentionsOfAUnitLocally.x) + (0.0f * dimentionsOfAUnitLocally.x) + (column * dimentionsOfAUnitLocally.x) + (rowOrigin.x);
                        temp_currentLocalPosition.z = rowOrigin.z;
                        temp_currentLocalPosition.y = 0.0f;

                        // The same w = 0 multiplication gives the unit's global position, so the
                        // grid centre's world translation is not added.
                        temp_currentGlobalPosition = m_gridCenter.transform.localToWorldMatrix * temp_currentLocalPosition;

                        // Debug corners start half a tile left or right of the unit centre, and
                        // the north or south half-tile offset is added just below.
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_northWestPos = temp_currentLocalPosition + new Vector3(-dimentionsOfAUnitLocally.x / 2, 0, 0);
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_northEastPos = temp_currentLocalPosition + new Vector3(dimentionsOfAUnitLocally.x / 2, 0, 0);
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_southeastPos = temp_currentLocalPosition + new Vector3(dimentionsOfAUnitLocally.x / 2, 0, 0);
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_southWestPos = temp_currentLocalPosition + new Vector3(-dimentionsOfAUnitLocally.x / 2, 0, 0);
                    
                    
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_northWestPos += northWorldOffset;
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_northEastPos += northWorldOffset;
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_southeastPos += southWorldOffset;
                        m_gridSettings.m_sortedMapUnits[column,row].m_debug_southWestPos += southWorldOffset;

                        // Each unit keeps both positions, and FindNearestGridUnit compares against
                        // the local one.
                        m_gridSettings.m_sortedMapUnits[column,row].SetGlobalPosition(temp_currentGlobalPosition);
                        m_gridSettings.m_sortedMapUnits[column,row].SetLocalPosition(temp_currentLocalPosition);

                    }
                }
            }
        }

        public Transform GroundTransform
        {
            get
            {
                return m_gridCenter.transform;
            }
        }

        public GameObject mapCenterRoot
        {
            get
            {
                return m_mapCenterRoot;
            }
        }

        public Plane GroundPlane
        {
            get
            {
                return m_groundPlane;
            }
        }

        public Vector3 DimentionsOfUnitGlobally
        {
            get
            {
                return m_dimentionsOfAUnitGlobally;
            }
        }
        #endregion


        #region Events
        public void EnableRoot(bool enable)
        {
            // Before the map is created the root is null and this does nothing.
            if (m_rootObjectOfMap)
            {
                m_rootObjectOfMap.SetActive(enable);
            }
        }
        private void RenderGrid()
        {
        }
        #endregion

        #region Touch input
        protected Vector3 m_temp_localPosition;
        protected Vector3 m_currentGlobalPosition;
        private Vector3 m_mousePositionTracking_mousePositionLocal;
        private FVGridUnit m_mousePositionTracking_GridUnit;

        public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
        {
            // Multi-touch is ignored, and nothing is tracked until a camera is set and loading is
            // complete.
            if (touchData.IsMultiTouch)
                return;
            if (m_mainCameraForTouchCalculations == null || !isLoadingCompleted)
                return;
            // The ray uses Input.mousePosition, not the touchPosition argument, and the global hit
            // point is written into m_currentGlobalPosition.
            m_temp_localPosition = GetLocalPointOnGround(m_mainCameraForTouchCalculations,ref m_currentGlobalPosition);
            m_mousePositionTracking_mousePositionLocal = m_temp_localPosition;

            FVGridUnit gridUnit = FindNearestGridUnit(m_temp_localPosition);
            // A miss keeps the previously tracked unit, so the HUD and CurrentGridUnit keep
            // showing the last cell found.
            if(gridUnit!=null)
            {
                m_mousePositionTracking_GridUnit = gridUnit;
            }

            if (m_mousePositionTracking_GridUnit != null)
            {
                // The HUD line shows grid coordinates, the unit's Z order, the matching array
                // indices from the settings, and the type of any placed unit or NONE.
                QUtilHUDGUI.m_instance.Set(QUtilHUDGUI.eLineID.LINE_1, "Grid Pos:("
                    + m_mousePositionTracking_GridUnit.m_gridPosition.x.ToString() + ","
                    + m_mousePositionTracking_GridUnit.m_gridPosition.y.ToString() + ")"
                    +" with Z:"+m_mousePositionTracking_GridUnit.ZOrder.ToString()+" "
                    +"\nIndex Pos:("+
                    m_gridSettings.ColToArrayIndex(m_mousePositionTracking_GridUnit.m_gridPosition.x).ToString()+","+
                    m_gridSettings.RowToArrayIndex(m_mousePositionTracking_GridUnit.m_gridPosition.y).ToString()+
                    ")"+
                    " & has "+(FVUtilities.UnitOnMap(m_mousePositionTracking_GridUnit)!=null?FVUtilities.UnitOnMap(m_mousePositionTracking_GridUnit).m_placableUnitData.type: ePlacableUnitType.NONE).ToString());
            }
        }

        public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
        {
            if (m_mainCameraForTouchCalculations == null || !isLoadingCompleted)
                return;
            if (touchData.IsMultiTouch)
                return;
            m_temp_localPosition = GetLocalPointOnGround(m_mainCameraForTouchCalculations,ref m_currentGlobalPosition);

            m_mousePositionTracking_mousePositionLocal = m_temp_localPosition;

            // Same lookup as on press, and the last unit found is kept when no unit passes the
            // filters.
            FVGridUnit gridUnit = FindNearestGridUnit(m_temp_localPosition);
            if (gridUnit != null)
            {
                m_mousePositionTracking_GridUnit = gridUnit;
            }


            if (m_mousePositionTracking_GridUnit != null)
            {
                QUtilHUDGUI.m_instance.Set(QUtilHUDGUI.eLineID.LINE_1, "Grid Pos:("
                    + m_mousePositionTracking_GridUnit.m_gridPosition.x.ToString() + ","
                    + m_mousePositionTracking_GridUnit.m_gridPosition.y.ToString() + ")"
                    + " with Z:" + m_mousePositionTracking_GridUnit.ZOrder.ToString() + " "
                    + "\nIndex Pos:(" +
                   m_gridSettings.ColToArrayIndex(m_mousePositionTracking_GridUnit.m_gridPosition.x).ToString() + "," +
                   m_gridSettings.RowToArrayIndex(m_mousePositionTracking_GridUnit.m_gridPosition.y).ToString() +
                    ")" +
                    " & has " + (FVUtilities.UnitOnMap(m_mousePositionTracking_GridUnit) != null ? FVUtilities.UnitOnMap(m_mousePositionTracking_GridUnit).m_placableUnitData.type : ePlacableUnitType.NONE).ToString());
            }
        }

        public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
        {
            if (touchData.IsMultiTouch)
                return;
        }

        /// <summary>
        /// Finds the grid unit nearest to the given local position
        /// </summary>
        /// <returns></returns>
        public FVGridUnit FindNearestGridUnit(Vector3 localPosition)
        {
            // Starts at 10000, so a unit is chosen only if it is closer than that; null comes back
            // when no unit passes the filters.
            FVGridUnit nearestGridUnit = null;
            float distance = 10000;
            float tempDistance = 0;
            for (int row = 0; row < m_gridSettings.MaxRows; ++row)
            {
                // A row is scanned only if the point's y lies within two tile heights of the y of
                // that row's first unit.
                if (Mathf.Abs(localPosition.y - m_gridSettings.m_sortedMapUnits[0, row].localPosition.y) < (m_gridSettings.HeightOfGridTile) * 2.0f)
                {
                    for (int column = 0; column < m_gridSettings.MaxColumns; ++column)
                    {
                        // Within a row, only units within two tile widths in x are measured; for
                        // width 1.5 that is a 3-unit window either side. The closest by full 3D
                        // distance wins, and on a tie the first one found stays.
                        if (Mathf.Abs(localPosition.x - m_gridSettings.m_sortedMapUnits[column, row].localPosition.x) < (m_gridSettings.WidthOfGridTile) * 2.0f)
                        {
                            tempDistance = Vector3.Distance(localPosition, m_gridSettings.m_sortedMapUnits[column, row].localPosition);
                            if (tempDistance < distance)
                            {
                                distance = tempDistance;
                                nearestGridUnit = m_gridSettings.m_sortedMapUnits[column, row];
                            }
                        }
                    }
                }
            }
            return nearestGridUnit;
        }

        /// <summary>
        /// Last unit found by the touch handlers; null until a press or move lands near the grid.
        /// </summary>
        public FVGridUnit CurrentGridUnit
        {
            get
            {
                return m_mousePositionTracking_GridUnit;
            }
        }

        /// <summary>
        /// Updated only when the ground raycast hits.
        /// </summary>
        public Vector3 CurrentGlobalPosition
        {
            get
            {
                return m_currentGlobalPosition;
            }
        }
        #endregion

        #region MapUtilities
        private float m_GroundPositionTracking_CameraToGroundDistance;
        private Vector3 m_GroundPositionTracking_endpoint;
        private Ray m_groundRay = default(Ray);

        /// <summary>
        /// Returns the local point on ground. And also calculates the @param globalPosition
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="globalPosition"></param>
        /// <returns></returns>
        protected Vector3 GetLocalPointOnGround(Camera camera, ref Vector3 globalPosition)
        {
            // The ray passes through the world points under the cursor at depths 1 and 2 in front
            // of the camera, which give its origin and direction.
            m_groundRay.origin = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
            m_groundRay.direction = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 2)) - camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
            
            m_GroundPositionTracking_CameraToGroundDistance = 0;
            // Plane.Raycast returns false when the ray is parallel to the plane or points away
            // from it. In that case Vector3.zero is returned and globalPosition keeps its old
            // value.
            if(m_groundPlane.Raycast(m_groundRay,out m_GroundPositionTracking_CameraToGroundDistance))
            {
                // The distance is made absolute before stepping along the ray to the hit point.
                m_GroundPositionTracking_CameraToGroundDistance = Mathf.Abs(m_GroundPositionTracking_CameraToGroundDistance);
                m_GroundPositionTracking_endpoint = m_groundRay.origin + m_groundRay.direction * m_GroundPositionTracking_CameraToGroundDistance;

                globalPosition = m_GroundPositionTracking_endpoint;
                // The Vector3 widens to a Vector4 with w = 0, so only rotation and scale apply, not
                // translation. That matches the grid's local positions, which are mapped to global
                // the same way and already include the centre's localPosition.
                m_GroundPositionTracking_endpoint = GroundTransform.worldToLocalMatrix * m_GroundPositionTracking_endpoint;
                return m_GroundPositionTracking_endpoint;
            }
            return Vector3.zero;
        }
        #endregion

        #region Debug

        private Vector3 m_DebugRenderGrid_globalPosition;
        private Vector3 m_DebugRenderGrid_startPosition;
        private Vector3 m_DebugRenderGrid_endPosition;
        #endregion
    }

}

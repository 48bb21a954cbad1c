/*
 * Controls a free-roaming map camera by moving a parent transform toward a target local position
 * each frame, with one-finger panning, two-finger pinch zoom and centring on a given point. Touch
 * moves arrive through the ITouchReciever callbacks. OnMouseMoved drives panning and marks the
 * frame as having valid movement, and Update zooms only on marked frames before easing the
 * transform toward the target and clearing the mark. Every target change passes through
 * SetCameraFinalTransform, which keeps it within axis limits and four planes from the camera
 * settings via CameraBoundaries. A reference camera copied from the main camera is the source of
 * screen-to-ground rays, so those rays use a pose that stays fixed between syncs.
 */
#region Using Directives

using UnityEngine;
using System;
using Model;

#endregion

public class FreeFlowCamera : ITouchReciever
{

    #region Enums
    public enum eMovementType
    {
        HORIZONTAL,
        VERTICAL,
        BOTH
    }
    #endregion

    //********************************************
    //                  BEGIN
    //********************************************
    #region Members

    private Vector3 m_CameraAdjustmentToCenterAPoint_currentCenterOnGround = Vector3.zero;
    /// <summary>
    /// Local-space target computed by PanToThisPoint before it is handed to SetSmoothPosition.
    /// </summary>
    private Vector3 m_CameraAdjustmentToCenterAPoint_final = Vector3.zero;

    /// <summary>
    /// Read only in the constructor, so changing it afterwards does not affect the easing speed.
    /// </summary>
    public float overAllSensitivity = 0.125f;

    /// <summary>
    /// Local y limits for zoom, taken from the world y of the settings' top and bottom transforms;
    /// they are also the vertical bounds of CameraBoundaries.
    /// </summary>
    private float m_maxZoom;
    private float m_minZoom;
    private Camera m_mainCamera;
    private Camera m_referenceCamera;
    private Transform m_positionTransform;
    private Plane m_cameraPlane;
    /// <summary>
    /// World-to-local matrix of the position transform, captured once at construction and used to
    /// bring ground hits into the space of the target position.
    /// </summary>
    private Matrix4x4 m_parentOfCameraMatrix;
    private Plane m_groundPlane;
    /// <summary>
    /// Easing rate: 1 / 0.125 = 8, used as 8 * deltaTime in UpdateSmoothMovement.
    /// </summary>
    private float m_overAllSensitivityTime;
    private CameraBoundaries m_cameraBoundaries;
    /// <summary>
    /// Target local position that UpdateSmoothMovement eases toward; written only through
    /// SetCameraFinalTransform, so it always passes the boundary check.
    /// </summary>
    private Vector3 m_cameraFinalTransformInternal;

    private Vector3 m_Zoom_tempLocalPosition;

    private Vector3 m_tempVector3WOD;

    /// <summary>
    /// Ground point under the finger when a pan began, in the matrix's space; ContinuePanning
    /// measures finger travel from it.
    /// </summary>
    private Vector3 m_panning_worldPositionOnTouchStart = Vector3.zero;
    /// <summary>
    /// Target position when the pan began; each pan frame offsets from this rather than from the
    /// last frame, so errors do not build up.
    /// </summary>
    private Vector3 m_panning_cameraLocalPositionStart = Vector3.zero;
    private Vector3 m_panning_cameraLocalPositionFinal = Vector3.zero;

    private bool m_isCurrentlyPanning;
    private Vector3 m_Panning_currentTouchPosition;
    private Vector3 m_Panning_currentTouchDifference;

    private Ray m_panning_ray;
    private float m_panning_distanceToGroundPlane;

    private Vector3 m_previousTouchPoint = Vector3.zero;
    /// <summary>
    /// Set by OnMouseMoved for a valid touch and cleared at the end of Update, so pinch zoom only
    /// runs on frames that received a valid move event.
    /// </summary>
    private bool isMouseMovementValid;

    #endregion

    #region Class Definitions
    /// <summary>
    /// Keeps a camera position inside the area set by the camera settings: axis limits from four
    /// edge transforms and the zoom heights, plus four planes that can cut the area diagonally.
    /// </summary>
    public class CameraBoundaries
    {
        private float m_east;
        private float m_west;
        private float m_north;
        private float m_south;
        private float m_tempFloat;
        private FVCameraSettings m_cameraSettings;
        private float m_top;
        private float m_bottom;
        private Ray m_tempRay = new Ray();
        public CameraBoundaries(FVCameraSettings cameraSettings, float maxTop, float maxBottom, Transform localSpace)
        {
            m_cameraSettings = cameraSettings;
            m_east = m_cameraSettings.m_EastTransform.position.x;
            m_west = m_cameraSettings.m_westTransform.position.x;
            m_north = m_cameraSettings.m_northTransform.position.z;
            // The south z limit sits 1000 units below the south transform, so on that side it sits
            // farther out than the transform itself.
            m_south = m_cameraSettings.m_southTransform.position.z - 1000f;
            m_top = maxTop;
            m_bottom = maxBottom;
        }

        /// <summary>
        /// A point is inside only if it passes all three axis ranges and lies on the positive side
        /// of each of the four planes.
        /// </summary>
        public bool IsThisPointInside(Vector3 position)
        {
            if (position.z > m_north || position.z < m_south)
            {
                return false;
            }
            if (position.x > m_east || position.x < m_west)
            {
                return false;
            }
            if (position.y > m_top || position.y < m_bottom)
            {
                return false;
            }
            

            if (!m_cameraSettings.m_northPlane.GetSide(position))
            {
                return false;
            }
            if (!m_cameraSettings.m_southPlane.GetSide(position))
            {
                return false;
            }
            if (!m_cameraSettings.m_eastPlane.GetSide(position))
            {
                return false;
            }
            if (!m_cameraSettings.m_westPlane.GetSide(position))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// First clamps each axis into range, then for each plane the point is on the wrong side
        /// of, casts a ray along a fixed axis direction and moves the point onto that plane.
        /// Example: a point behind the north plane is moved along -z until it meets the plane. Only
        /// HORIZONTAL has directions; other types assert and the ray keeps its previous direction.
        /// If the ray misses the plane, the point is left as it is.
        /// </summary>
        public void AdjustPoint(ref Vector3 position, eMovementType type)
        {
            if (position.z > m_north)
            {
                position.z = m_north;
            }
            if (position.z < m_south)
            {
                position.z = m_south;
            }
            if (position.x > m_east)
            {
                position.x = m_east;
            }
            if (position.x < m_west)
            {
                position.x = m_west;
            }

            if (position.y < m_bottom)
            {
                position.y = m_bottom;
            }
            if (position.y > m_top)
            {
                position.y = m_top;
            }

            if (!m_cameraSettings.m_northPlane.GetSide(position))
            {
                // Project on north plane
                m_tempRay.origin = position;
                if (type == eMovementType.HORIZONTAL)
                {
                    m_tempRay.direction = Vector3.back;
                }
                else
                {
                    QDebug.Assert(false, string.Empty);
                }
                // Plane.Raycast returns the distance along the ray to the plane, so origin plus
                // direction times that distance lands on the plane.
                if (m_cameraSettings.m_northPlane.Raycast(m_tempRay, out m_tempFloat))
                {
                    position = position + m_tempRay.direction * m_tempFloat;
                }
            }

            if (!m_cameraSettings.m_southPlane.GetSide(position))
            {
                // Project on south plane
                m_tempRay.origin = position;
                if (type == eMovementType.HORIZONTAL)
                {
                    m_tempRay.direction = Vector3.forward;
                }
                else
                {
                    QDebug.Assert(false, string.Empty);
                }
                if (m_cameraSettings.m_southPlane.Raycast(m_tempRay, out m_tempFloat))
                {
                    position = position + m_tempRay.direction * m_tempFloat;
                }
            }

            if (!m_cameraSettings.m_eastPlane.GetSide(position))
            {
                // Project on east plane
                m_tempRay.origin = position;
                if (type == eMovementType.HORIZONTAL)
                {
                    m_tempRay.direction = Vector3.left;
                }
                else
                {
                    QDebug.Assert(false, string.Empty);
                }
                if (m_cameraSettings.m_eastPlane.Raycast(m_tempRay, out m_tempFloat))
                {
                    position = position + m_tempRay.direction * m_tempFloat;
                }
            }

            if (!m_cameraSettings.m_westPlane.GetSide(position))
            {
                // Project on west plane
                m_tempRay.origin = position;
                if (type == eMovementType.HORIZONTAL)
                {
                    m_tempRay.direction = Vector3.right;
                }
                else
                {
                    QDebug.Assert(false, string.Empty);
                }
                if (m_cameraSettings.m_westPlane.Raycast(m_tempRay, out m_tempFloat))
                {
                    position = position + m_tempRay.direction * m_tempFloat;
                }
            }
        }
    }
    #endregion

    //********************************************
    //                  CONSTRUCTOR
    //********************************************
    public FreeFlowCamera(Camera camera,
                        Camera referenceCamera,
                        Plane groundPlane,
                        Transform positionTransform,
                        FVCameraSettings cameraSettings)
    {
        m_maxZoom = cameraSettings.m_topTransform.position.y;
        m_minZoom = cameraSettings.m_bottomTransform.position.y;

        // The zoom limits double as the vertical bounds of the boundary box.
        m_cameraBoundaries = new CameraBoundaries(cameraSettings, m_maxZoom, m_minZoom, null);

        m_positionTransform = positionTransform;
        m_groundPlane = groundPlane;

        m_mainCamera = camera;
        m_referenceCamera = referenceCamera;
        m_parentOfCameraMatrix = positionTransform.worldToLocalMatrix;
        // 1 / 0.125 gives 8.
        m_overAllSensitivityTime = 1 / overAllSensitivity;

        // The plane through the transform, facing its forward direction, is stored in
        // m_cameraPlane.
        m_cameraPlane = new Plane(m_positionTransform.forward,
            m_positionTransform.position);

		// Registers this instance so the touch sender delivers the OnMouse* callbacks.
		FVApplication.instance.touchEventSender.Register(this, 15);
    }

    private Vector3 m_cameraFinalTransform
    {
        get
        {
            return m_cameraFinalTransformInternal;
        }
    }

    public Camera mainCamera
    {
        get
        {
            return m_mainCamera;
        }
    }

    /// <summary>
    /// Gate for every change to the target: points outside the bounds are pulled back by
    /// AdjustPoint before being stored.
    /// </summary>
    public void SetCameraFinalTransform(Vector3 value, eMovementType type)
    {
        if (m_cameraBoundaries.IsThisPointInside(value))
        {
            m_cameraFinalTransformInternal = value;
        }
        else
        {
            m_cameraBoundaries.AdjustPoint(ref value, type);
            m_cameraFinalTransformInternal = value;
        }
    }

    /// <summary>
    /// Snaps the camera to the first position, then targets the second, so the camera eases from
    /// height 45 down to 20 instead of jumping.
    /// </summary>
    public void ResetPosition()
    {
        SetForcePosition(new Vector3(23.86645f, 45f, -45.37774f), true);
        SetSmoothPosition(new Vector3(23.86645f, 20f, -9.674033f), true);
    }

    public void EnableCamera(bool enable)
    {
        m_mainCamera.enabled = enable;
    }

    //********************************************
    //                  METHODS
    //********************************************
    #region General
    
    public void PanToThisPoint(Vector3 position)
    {
        // The reference camera must match the main camera before its pose is used for the ray.
        SyncCameras();
        m_panning_ray.origin = m_referenceCamera.transform.position;
        m_panning_ray.direction = m_referenceCamera.transform.forward;
        m_panning_ray.direction.Normalize();

        // Casts the view-centre ray onto the ground; the hit is the ground point currently at the
        // centre of the screen.
        if (!m_groundPlane.Raycast(m_panning_ray, out m_panning_distanceToGroundPlane))
        {
            QDebug.Assert(false, "Error. Developer bug. Why are we here, we should never be here");
            return;
        }

        m_CameraAdjustmentToCenterAPoint_currentCenterOnGround = m_panning_ray.origin + m_panning_ray.direction * m_panning_distanceToGroundPlane;
        // Matching the heights makes the offset on the next line purely horizontal.
        position.y = m_CameraAdjustmentToCenterAPoint_currentCenterOnGround.y;
        // Shifting the camera by the offset from the current centre point to the target brings the
        // target to the screen centre.
        m_CameraAdjustmentToCenterAPoint_final = m_positionTransform.position + (position - m_CameraAdjustmentToCenterAPoint_currentCenterOnGround);
        m_CameraAdjustmentToCenterAPoint_final = m_parentOfCameraMatrix * m_CameraAdjustmentToCenterAPoint_final;
        // The camera keeps its current height.
        m_CameraAdjustmentToCenterAPoint_final.y = m_positionTransform.position.y;
        // Only x and z are applied, and the camera eases there rather than jumping.
        SetSmoothPosition(m_CameraAdjustmentToCenterAPoint_final, false);
    }

    /// <summary>
    /// Zoom runs before easing so a pinch's new target is followed in the same frame. Releasing the
    /// button ends any pan, including one whose release event never reached OnMouseMoved.
    /// </summary>
    public void Update()
    {
        if (isMouseMovementValid)
        {
            UpdateZooming();

        }

        UpdateSmoothMovement();
        if (Input.GetMouseButton(0))
        {
            
        }
        else if (IsCurrentlyPanning)
        {
            StopPanning();
        }
        // Reset each frame so zoom waits for the next valid move event.
        isMouseMovementValid = false;
    }

    void UpdateSmoothMovement()
    {
        // Moves a fixed fraction of the remaining distance each frame: 8 * deltaTime, about 13% at
        // 60 frames per second, so the camera slows as it nears the target. Lerp clamps the
        // fraction, so at deltaTime of 0.125 or more it arrives in one frame.
        m_positionTransform.localPosition = Vector3.Lerp(m_positionTransform.localPosition,
                                                        m_cameraFinalTransform,
                                                        m_overAllSensitivityTime * Time.deltaTime);

    }

    /// <summary>
    /// Pinch zoom: compares the finger spacing this frame with last frame. Example: 200 pixels
    /// before and 220 now gives a difference of -20, so the fingers are spreading and the call
    /// zooms in.
    /// </summary>
    void UpdateZooming()
    {
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            TrySmoothZoom(deltaMagnitudeDiff * Time.deltaTime, deltaMagnitudeDiff < 0);
        }
    }

    /// <summary>
    /// The step size is |sensitivity| clamped to 0..1 and scaled by 16, so at most 16 units along
    /// the camera's forward per call. Example: 20 * 0.0167 is about 0.33, giving a step of about
    /// 5.3 units. A step whose clamped height would change by 0.1 or less is dropped, so pinching
    /// at a zoom limit does nothing.
    /// </summary>
    public void TrySmoothZoom(float sensitivity, bool zoomIn)
    {
        sensitivity = Mathf.Clamp01(Mathf.Abs(sensitivity)) * 16;
        float actualSensitivity = (zoomIn ? sensitivity : -sensitivity);
        m_Zoom_tempLocalPosition = m_cameraFinalTransform + m_mainCamera.transform.forward.normalized * actualSensitivity;
        m_Zoom_tempLocalPosition.y = GetClampedZoom(m_Zoom_tempLocalPosition.y);
        float current = m_cameraFinalTransform.y;
        if (Mathf.Abs(m_Zoom_tempLocalPosition.y - current) > 0.1f)
        {
            SetSmoothPositionAndZoom(m_mainCamera.transform.forward.normalized * actualSensitivity);
        }
        SyncCameras();
    }

    /// <summary>
    /// Scales the whole step so its height lands on the zoom limit, keeping x and z in proportion.
    /// Example: target y 22, minimum 20 and step y of -5 give (20 - 22) / -5 = 0.4, so 40% of the
    /// step is taken and y ends at 20. The caller's 0.1 height check keeps deltaValue.y away from
    /// zero.
    /// </summary>
    void SetSmoothPositionAndZoom(Vector3 deltaValue)
    {

        float current = this.m_cameraFinalTransform.y;
        float actual = (GetClampedZoom(current + deltaValue.y) - current) / deltaValue.y;
        deltaValue *= actual;
        SetCameraFinalTransform(this.m_cameraFinalTransform + deltaValue, eMovementType.HORIZONTAL);
    }

    void SetSmoothZoom(Vector3 localPosition)
    {
                
        m_tempVector3WOD = m_cameraFinalTransform;
        m_tempVector3WOD.y = GetClampedZoom(localPosition.y);
        SetCameraFinalTransform(m_tempVector3WOD, eMovementType.HORIZONTAL);
    }

    float GetCurrentZoom()
    {
        return m_positionTransform.localPosition.y;
    }

    float GetClampedZoom(float value)
    {
        return Mathf.Clamp(value, m_minZoom, m_maxZoom);
    }

    /// <summary>
    /// Copies position, rotation and field of view so the reference camera's rays match what the
    /// main camera shows.
    /// </summary>
    void SyncCameras()
    {
        m_referenceCamera.transform.position = m_mainCamera.transform.position;
        m_referenceCamera.transform.rotation = m_mainCamera.transform.rotation;
        m_referenceCamera.fieldOfView = m_mainCamera.fieldOfView;
    }

    #endregion

    #region Panning
    bool IsCurrentlyPanning
    {
        get
        {
            return m_isCurrentlyPanning;
        }
    }
    bool CanStartPanning()
    {
        if (IsPanningAllowed() && IsCurrentlyPanning == false)
        {
            return true;
        }
        return false;
    }

    bool IsPanningAllowed()
    {
        return true;
    }

    /// <summary>
    /// Starts a pan only with exactly one touch. It records the ground point under the finger and
    /// the current target so ContinuePanning can work out offsets.
    /// </summary>
    private void StartPanning()
    {
        if (Input.touchCount != 1)
        {
            m_isCurrentlyPanning = false;
            return;
        }
        SyncCameras();
        m_previousTouchPoint = Input.mousePosition;

        // The ray runs from the screen point at depth 1 through the same point at depth 2, which
        // is the view ray under the finger.
        m_panning_ray.origin = m_referenceCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
        m_panning_ray.direction = m_referenceCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 2)) - m_referenceCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
        m_panning_ray.direction.Normalize();

        if (!m_groundPlane.Raycast(m_panning_ray, out m_panning_distanceToGroundPlane))
        {
            QDebug.Assert(false, "Error. Developer bug. Why are we here, we should never be here");
            m_isCurrentlyPanning = false;
            return;
        }

        m_isCurrentlyPanning = true;
        m_panning_worldPositionOnTouchStart = m_panning_ray.origin + m_panning_ray.direction * m_panning_distanceToGroundPlane;
        // Converted with the same matrix as in ContinuePanning so that both points are in the same
        // space.
        m_panning_worldPositionOnTouchStart = m_parentOfCameraMatrix * m_panning_worldPositionOnTouchStart;
        // Starts from the transform's actual position, not the eased target, so the pan begins
        // where the camera is now.
        m_panning_cameraLocalPositionStart = m_positionTransform.localPosition;
        m_panning_cameraLocalPositionFinal = m_panning_cameraLocalPositionStart;
    }

    /// <summary>
    /// Keeps the grabbed ground point under the finger. The reference camera is synced only when a
    /// pan starts, so every ray uses the start pose and the difference measures finger travel
    /// alone. Example: if the finger's ground point moves 3 units along +x, the target moves 3
    /// units along -x from where the pan began. Any touch count other than one ends the pan.
    /// </summary>
    void ContinuePanning()
    {
        if (Input.touchCount != 1)
        {
            m_isCurrentlyPanning = false;
            return;
        }

        m_panning_ray.origin = m_referenceCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
        m_panning_ray.direction = m_referenceCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 2)) - m_referenceCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
        m_panning_ray.direction.Normalize();

        if (!m_groundPlane.Raycast(m_panning_ray, out m_panning_distanceToGroundPlane))
        {
            QDebug.Assert(false, "Error. Developer bug. Why are we here, we should never be here");
            m_isCurrentlyPanning = false;
            return;
        }

        m_Panning_currentTouchPosition = m_panning_ray.origin + m_panning_ray.direction.normalized * m_panning_distanceToGroundPlane;
        m_Panning_currentTouchPosition = m_parentOfCameraMatrix * m_Panning_currentTouchPosition;
        m_Panning_currentTouchDifference = m_Panning_currentTouchPosition - m_panning_worldPositionOnTouchStart;
        m_panning_cameraLocalPositionFinal = m_panning_cameraLocalPositionStart - m_Panning_currentTouchDifference;
        SetSmoothPosition(m_panning_cameraLocalPositionFinal);
    }

    /// <summary>
    /// Clears the pan state and syncs the reference camera so the next pan's rays start from the
    /// camera's current pose.
    /// </summary>
    void StopPanning()
    {
        m_isCurrentlyPanning = false;
        m_panning_worldPositionOnTouchStart = Vector3.zero;
        m_panning_cameraLocalPositionStart = Vector3.zero;
        m_panning_cameraLocalPositionFinal = Vector3.zero;
        SyncCameras();
    }

    /// <summary>
    /// Replaces x and z of the target and keeps its height unless considerY is set, so panning
    /// never changes zoom.
    /// </summary>
    void SetSmoothPosition(Vector3 localPosition, bool considerY = false)
    {
        m_tempVector3WOD = m_cameraFinalTransform;
        m_tempVector3WOD.x = localPosition.x;
        m_tempVector3WOD.z = localPosition.z;

        if (considerY)
        {
            m_tempVector3WOD.y = localPosition.y;
        }

        SetCameraFinalTransform(m_tempVector3WOD, eMovementType.HORIZONTAL);
    }

    /// <summary>
    /// Same as SetSmoothPosition, then places the transform on the clamped target at once, skipping
    /// the easing.
    /// </summary>
    void SetForcePosition(Vector3 localPosition, bool considerY = false)
    {
        SetSmoothPosition(localPosition, considerY);
        m_positionTransform.localPosition = m_cameraFinalTransform;
    }

    #endregion
    /// <summary>
    /// Called from OnMouseMoved: the first move with the button held starts a pan and later ones
    /// continue it.
    /// </summary>
    void CameraPanningUpdateMethod()
    {
        if (!IsPanningAllowed())
        {
            return;
        }
        if (Input.GetMouseButton(0))
        {
            if (IsCurrentlyPanning == false && CanStartPanning())
            {
                StartPanning();
            }
            else if (IsCurrentlyPanning)
            {
                ContinuePanning();
            }
        }
        else if (IsCurrentlyPanning)
        {
            StopPanning();
        }
    }
    #region INPUTS
    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
    }

    /// <summary>
    /// Invalid touches are ignored entirely, so they neither pan nor enable zoom for this frame.
    /// </summary>
    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (!touchData.isInValid)
        {
            isMouseMovementValid = true;
            CameraPanningUpdateMethod();
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
    }
    #endregion
}

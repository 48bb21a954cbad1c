/*
 * Turns mouse presses and releases into ray hits against objects on the SelectableObject layer and
 * reports the hit collider through the FVDelegatesAndEvents events. The constructor registers the
 * instance with the application's touch sender, and DeInit unregisters it. Each handler ignores
 * touches flagged invalid, casts a ray from the camera through the mouse position, and marks the
 * touch as used only when something was hit.
 */
using UnityEngine;
using Q.Utils;
using UnityEngine.EventSystems;

public class FVClickableObjectListener : ITouchReciever
{
    // - MEMBERS------------------------------------------
    //
    private Camera m_camera;
    int m_layermask;
    Ray m_groundRay = new Ray();
    RaycastHit m_hit = new RaycastHit();

    // - PUBLIC FUNCS -------------------------------------
    //
    public FVClickableObjectListener(Camera camera)
    {

        m_camera = camera;
        // Bit mask with only the SelectableObject layer bit set, so the raycasts ignore every
        // other layer.
        m_layermask = 1 << LayerMask.NameToLayer("SelectableObject");

        FVApplication.instance.touchEventSender.Register(this, 9);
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
    }

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;

        // The ray starts at the point one unit in front of the camera under the mouse and points
        // toward the point two units in front, so it follows the view ray through that pixel;
        // touchPosition is not used.
        m_groundRay.origin = m_camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
        m_groundRay.direction = m_camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 2)) - m_camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));

        if (Physics.Raycast(m_groundRay, out m_hit, 10000, m_layermask))
        {
            Delegates.FVDelegatesAndEvents.OnUserPressed(m_hit.collider);
            touchData.SetAsUsed();
        }
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;

        m_groundRay.origin = m_camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
        m_groundRay.direction = m_camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 2)) - m_camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));

        if (Physics.Raycast(m_groundRay, out m_hit, 10000, m_layermask))
        {
            Delegates.FVDelegatesAndEvents.OnUserTapped(m_hit.collider);
            touchData.SetAsUsed();
        }
        else
        {
            // A release over nothing selectable still fires the tap event, with a null collider,
            // but leaves the touch unused.
            Delegates.FVDelegatesAndEvents.OnUserTapped(null);
        }
    }
};

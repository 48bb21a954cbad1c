using UnityEngine;

/// <summary>
/// The tutorial's arrow. It sits on the canvas and keeps itself over a point of the farm, so it
/// follows the target while the camera pans and zooms.
/// </summary>
public class TutorialPointer : MonoBehaviour {

  private Transform m_target;
  private Camera m_camera;

  /// <summary>
  /// Without a camera, the farm's camera is used.
  /// </summary>
  public void Init (Transform target, Camera cam)
  {
    m_target = target;
    m_camera = cam != null ? cam : FVApplication.instance.m_session.camera.mainCamera;
    FollowTarget ();
  }

  void LateUpdate ()
  {
    FollowTarget ();
  }

  private void FollowTarget ()
  {
    if (m_target == null || m_camera == null)
    {
      return;
    }

    transform.position = m_camera.WorldToScreenPoint (m_target.position);
  }
}

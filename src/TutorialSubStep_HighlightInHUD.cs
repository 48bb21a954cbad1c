/*
 * Tutorial sub-step that finds a HUD element by path and tweens the hand object to it at start,
 * then completes on update.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_HighlightInHUD : TutorialSubStepBase {

  [SerializeField]
  private string path;

  [SerializeField]
  private GameObject hand;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    UiUserHUDOptions.UIGroup[] groups = m_manager.UiManager.m_userHUDOptionsController.m_uiGroups;
    Transform finalTransform = null;

    // Groups are searched in array order, and the first one whose transform has a descendant at
    // path wins. Transform.Find accepts slash-separated paths such as "Panel/Button".
    foreach(UiUserHUDOptions.UIGroup group in groups)
    {
      finalTransform = group.groupObject.transform.Find (path);
      if (finalTransform != null)
      {
        break;
      }
    }

    QDebug.Assert (finalTransform != null, string.Empty);

    // The tween duration comes from CalculateHandTravelTime, given the hand and the found
    // transform.
    float travelTime = CalculateHandTravelTime(hand, finalTransform);
    LeanTween.move (hand, finalTransform.position, travelTime);
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();
    
    MarkAsComplete ();
  }
}

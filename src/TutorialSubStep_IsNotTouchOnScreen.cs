/*
 * Tutorial sub-step that completes on the first update with no touches on screen, that is, when
 * Input.touchCount is 0.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsNotTouchOnScreen : TutorialSubStepBase {

  public override void SubStepStart ()
  {
    base.SubStepStart ();
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();
    
    if (Input.touchCount == 0)
    {
      MarkAsComplete ();
    }
  }
}

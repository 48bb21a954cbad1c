/*
 * Tutorial sub-step that, while waitForLevelUpPopup is set, completes on the first update where
 * the UI manager returns no level-up popup.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsUiDisabledOrClosed : TutorialSubStepBase {

  public bool waitForLevelUpPopup = true;

  public override void SubStepStart ()
  {
    base.SubStepStart ();
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    if(waitForLevelUpPopup && m_manager.UiManager.GetLevelUpPopUp() == null)
    {
      MarkAsComplete ();
    }
  }
}

/*
 * Tutorial sub-step that sets blocksRaycasts on the HUD options CanvasGroup to enable at start, so
 * false stops that HUD from taking clicks. It then completes on update.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_EnableHUD : TutorialSubStepBase {

  public bool enable = true;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    m_stepBase.m_manager.UiManager.m_userHUDOptionsController.gameObject.GetComponent<CanvasGroup> ().blocksRaycasts = enable;
  }
  
  public override void SubStepUpdate ()
  {
    MarkAsComplete ();
  }
}

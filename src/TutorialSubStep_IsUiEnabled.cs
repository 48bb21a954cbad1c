/*
 * Tutorial sub-step that waits for the panel named by m_popUpToWaitFor. NONE completes at once,
 * SHOP_PANEL completes once the shop controller's own object is active, and any other value never
 * completes.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsUiEnabled : TutorialSubStepBase {

  public FVUiManager.ePanelsType m_popUpToWaitFor;

  public override void SubStepStart ()
  {
    base.SubStepStart ();
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    switch(m_popUpToWaitFor)
    {
    case FVUiManager.ePanelsType.NONE:
      MarkAsComplete ();
      break;
    case FVUiManager.ePanelsType.SHOP_PANEL:
      if(m_manager.UiManager.m_shopController.gameObject.activeSelf)
      {
        MarkAsComplete ();
      }
      break;
    }
  }
}

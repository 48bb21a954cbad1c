/*
 * Tutorial sub-step that, on update, passes m_enableFreeSapphires to the tutorial properties and
 * then calls MarkAsComplete.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_EnableFreeSapphires : TutorialSubStepBase {

  public bool m_enableFreeSapphires = false;

  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    m_manager.m_tutProps.EnableFreeSapphires (m_enableFreeSapphires);

    MarkAsComplete ();
  }
}

/*
 * Tutorial sub-step that clears the map selection when it starts and calls MarkAsComplete on its
 * update.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_DeSelectCurrentMapGrid : TutorialSubStepBase {

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    m_stepBase.m_PlacedUnitAndMapAdapter.ClearSelection ();
  }

  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    MarkAsComplete ();
  }
}

/*
 * Tutorial sub-step that opens the name panel at start. It completes only through the panel's
 * callback, never from SubStepUpdate.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_NameStep : TutorialSubStepBase {

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    m_manager.UiManager.ShowNamePanel (OnTutorialNameEntered);
  }

  public override void SubStepEnd ()
  {
    base.SubStepEnd ();
  }

  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();
  }

  private void OnTutorialNameEntered()
  {
    MarkAsComplete ();
  }
}

/*
 * Tutorial step that reports itself active unconditionally and starts exactly as its base step
 * does.
 */
using UnityEngine;
using Model;

public class LevelTutorialStep1 : UiTutorialStepBase {

  public override void StartStep ()
  {
    base.StartStep ();
  }

  public override bool isStepActive ()
  {
    return true;
  }
}

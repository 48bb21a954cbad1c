/*
 * Tutorial sub-step that re-enables farm harvesting at start when enableHarvesting is set, and
 * completes on update. When the flag is unset it changes nothing.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsSoilCropEnableHarvesting : TutorialSubStepBase {

  public bool enableHarvesting;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    if(enableHarvesting)
    {
      m_manager.m_tutProps.SetFarmHarvestingDisable (false);
    }
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();
    
    MarkAsComplete ();
  }
}

/*
 * Tutorial sub-step that collects every unit of a classification and type at start, optionally
 * re-enabling harvesting. It completes once all of those units are IDLE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsSoilCropHarvested : TutorialSubStepBase {

  public bool enableHarvesting;
  [SerializeField]
  private ePlacableUnitClassificationInStore m_classification;
  [SerializeField]
  private ePlacableUnitType m_type;

  private List<FVUnitOnMap> m_soilUnits;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    if(enableHarvesting)
    {
      m_manager.m_tutProps.SetFarmHarvestingDisable (false);
    }

    m_soilUnits = m_stepBase.GetAllUnits (m_classification, m_type);
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    // A null list only asserts and keeps waiting.
    if (m_soilUnits == null)
    {
      QDebug.Assert (false, string.Empty);
      return;
    }

    // Any unit that is not IDLE ends this update early. An empty list skips the loop and completes
    // at once.
    for (int i=0; i <m_soilUnits.Count; ++i)
    {
      QDebug.Assert (m_soilUnits [i].GetType () == m_type, string.Empty);
      if (m_soilUnits [i].MyCurrentState != ePlacableUnitState.IDLE)
      {
        return;
      }
    }

    MarkAsComplete ();
  }
}

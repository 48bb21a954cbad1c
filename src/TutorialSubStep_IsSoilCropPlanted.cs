/*
 * Tutorial sub-step that gathers all units of a classification and type at start, optionally
 * disabling harvesting. It completes once enough of those units are planted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsSoilCropPlanted : TutorialSubStepBase {

  public bool disableHarvesting;

  [SerializeField]
  private ePlacableUnitClassificationInStore m_classification;
  [SerializeField]
  private ePlacableUnitType m_type;

  [SerializeField]
  private int m_plantedCountRequired;

  private List<FVUnitOnMap> m_soilUnits;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    if(disableHarvesting)
    {
      m_manager.m_tutProps.SetFarmHarvestingDisable (true);
    }

    m_soilUnits = m_stepBase.GetAllUnits (m_classification, m_type);
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    // A required count of zero or less completes without looking at the units.
    if(m_plantedCountRequired <= 0)
    {
      MarkAsComplete ();
      return;
    }

    // Fewer units than required can never reach the count, so it asserts and waits.
    if (m_soilUnits == null || m_soilUnits.Count < m_plantedCountRequired)
    {
      QDebug.Assert (false, string.Empty);
      return;
    }

    int plantedCount = 0;

    for (int i=0; i <m_soilUnits.Count; ++i)
    {
      QDebug.Assert (m_soilUnits [i].GetType () == m_type, string.Empty);
      // BUSY and READY_TO_COLLECT both count as planted. With 2 required and units that are BUSY,
      // READY_TO_COLLECT and IDLE, the count reaches 2 and the step completes.
      if (m_soilUnits [i].MyCurrentState == ePlacableUnitState.BUSY || m_soilUnits [i].MyCurrentState == ePlacableUnitState.READY_TO_COLLECT)
      {
        ++plantedCount;
      }
    }

    if(plantedCount >= m_plantedCountRequired)
    {
      MarkAsComplete ();
    }
  }
}

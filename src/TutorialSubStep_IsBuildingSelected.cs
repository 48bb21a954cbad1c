/*
 * Tutorial sub-step that completes on an update where a unit is selected on the map and that
 * unit's GetType() equals m_type.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsBuildingSelected : TutorialSubStepBase {

  [SerializeField]
  private ePlacableUnitType m_type;

  public override void SubStepStart ()
  {
    base.SubStepStart ();
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();
    
    if(m_stepBase.m_PlacedUnitAndMapAdapter.selectedUnitOnMap != null && m_stepBase.m_PlacedUnitAndMapAdapter.selectedUnitOnMap.GetType() == m_type )
    {
      MarkAsComplete ();
    }
  }
}

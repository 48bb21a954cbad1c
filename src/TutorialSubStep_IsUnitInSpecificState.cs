/*
 * Tutorial sub-step that looks up one unit by classification and type at start, and completes when
 * that unit's MyCurrentState equals m_specificState.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_IsUnitInSpecificState : TutorialSubStepBase {

  [SerializeField]
  private ePlacableUnitClassificationInStore m_classification;
  [SerializeField]
  private ePlacableUnitType m_type;
  [SerializeField]
  private ePlacableUnitState m_specificState;

  private FVUnitOnMap m_unit = null;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    m_unit = m_stepBase.GetUnit (m_classification, m_type);
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();
   
    // The unit is fetched only once at start, so a unit that was absent then keeps this sub-step
    // waiting.
    if (m_unit == null)
    {
      return;
    }

    if (m_unit.MyCurrentState == m_specificState)
    {
      MarkAsComplete ();
      return;
    }
  }
}

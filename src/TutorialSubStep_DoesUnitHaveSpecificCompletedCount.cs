/*
 * Tutorial sub-step that finds one unit by classification and type at start. It completes when
 * that unit's completed items count matches m_specificCompletedCount.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_DoesUnitHaveSpecificCompletedCount : TutorialSubStepBase {

  [SerializeField]
  private ePlacableUnitClassificationInStore m_classification;
  [SerializeField]
  private ePlacableUnitType m_type;

  [SerializeField]
  private int m_specificCompletedCount;

  private FVUnitOnMap m_unit = null;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    m_unit = m_stepBase.GetUnit (m_classification, m_type);
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();
   
    if (m_unit == null)
    {
      return;
    }

    // The match must be exact: with a target of 3, counts of 2 and 4 both keep waiting, and a unit
    // not found at start never completes.
    if (m_unit.m_placedUnitPlayerData.completedItems.Count == m_specificCompletedCount)
    {
      MarkAsComplete ();
      return;
    }
  }
}

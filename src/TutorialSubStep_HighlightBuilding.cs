/*
 * Tutorial sub-step that, at start, points the indicator arrow at a unit's collected item root and
 * pans the camera there. It then calls MarkAsComplete on update.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_HighlightBuilding : TutorialSubStepBase {

  [SerializeField]
  private GameObject m_indicatorArrow;

  [SerializeField]
  private ePlacableUnitClassificationInStore m_classification;
  [SerializeField]
  private ePlacableUnitType m_type;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    // GetUnit picks the unit by both classification and type. The arrow and the camera both use
    // that unit's collected item root.
    FVUnitOnMap unit = m_stepBase.GetUnit (m_classification, m_type);
    QDebug.Assert (unit != null, "tutorial object not found");

    m_indicatorArrow.GetComponent<TutorialPointer> ().Init (unit.m_collectedItemRoot, null);
    m_indicatorArrow.SetActive (true);

    m_stepBase.m_cam.PanToThisPoint(unit.m_collectedItemRoot.position);
  }

  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    MarkAsComplete ();
  }
}

/*
 * Tutorial sub-step that at start sets the map adapter's restriction from m_lock and allows clicks
 * only for m_lockToType, then completes on update. The type is set whether or not m_lock is on.
 */
using System;
using UnityEngine;
using Model;

[Serializable]
public class TutorialSubStep_LockBuildingSelection : TutorialSubStepBase {

  [SerializeField]
  private bool m_lock;
  [SerializeField]
  private ePlacableUnitType m_lockToType;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    m_stepBase.m_PlacedUnitAndMapAdapter.EnableRestriction (m_lock);
    m_stepBase.m_PlacedUnitAndMapAdapter.AllowClickOnlyFor (m_lockToType);
  }
  
  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    MarkAsComplete ();
  }
}

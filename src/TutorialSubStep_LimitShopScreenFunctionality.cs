/*
 * Tutorial sub-step that passes the limit flag, classification and type to the tutorial properties
 * at start, and completes on update.
 */
using System;
using Model;

[Serializable]
public class TutorialSubStep_LimitShopScreenFunctionality : TutorialSubStepBase {

  public bool forceReInit;

  public bool limit;
  public ePlacableUnitClassificationInStore m_classificiation;
  public ePlacableUnitType m_type;

  public override void SubStepStart ()
  {
    base.SubStepStart ();

    m_manager.m_tutProps.SetShopScreenFunctionalityAsLimited (limit, m_classificiation, m_type);

    // When forceReInit is set, the shop is re-initialised, but only if a shop controller exists.
    if (forceReInit && m_manager.UiManager.m_shopController != null)
    {
      m_manager.UiManager.m_shopController.ForceReInit ();
    }
  }

  public override void SubStepUpdate ()
  {
    base.SubStepUpdate ();

    MarkAsComplete ();
  }
}

using System.Collections.Generic;
using UnityEngine;
using Model;

/// <summary>
/// One step of a level's tutorial. It runs its sub steps in order and counts as completed once the
/// last one is. The manager creates the step from the tutorial data file and hands it the map
/// adapter and camera that the sub steps work with.
/// </summary>
public abstract class UiTutorialStepBase : MonoBehaviour {

  [HideInInspector]
  public UiTutorialManager m_manager;
  [HideInInspector]
  public FVPlacedUnitAndMapAdapter m_PlacedUnitAndMapAdapter;
  [HideInInspector]
  public FreeFlowCamera m_cam;

  [SerializeField]
  protected string m_stepName;
  [SerializeField]
  protected List<TutorialSubStepBase> m_subSteps = new List<TutorialSubStepBase> ();

  private int m_currentSubStepIndex = -1;
  private bool m_isCompleted = false;

  public bool IsCompleted
  {
    get { return m_isCompleted; }
  }

  public void Init (UiTutorialManager manager, string stepName, List<TutorialSubStepBase> subSteps, FVPlacedUnitAndMapAdapter placedUnitAndMapAdapter, FreeFlowCamera cam)
  {
    m_manager = manager;
    m_stepName = stepName;
    m_subSteps = subSteps;
    m_PlacedUnitAndMapAdapter = placedUnitAndMapAdapter;
    m_cam = cam;
    m_currentSubStepIndex = -1;
    m_isCompleted = false;
  }

  public virtual void StartStep ()
  {
    FVApplication.instance.analyticsController.OnTutorialStepStarted (m_stepName);

    m_currentSubStepIndex = -1;
    m_isCompleted = false;
    StartNextSubStep ();
  }

  /// <summary>
  /// A step that is not active is skipped by the manager.
  /// </summary>
  public abstract bool isStepActive ();

  /// <summary>
  /// Updates the current sub step. A completed sub step is ended and the next one started in the
  /// same frame; the next one gets its first update a frame later.
  /// </summary>
  public virtual void UpdateStep ()
  {
    if (m_isCompleted)
    {
      return;
    }

    TutorialSubStepBase subStep = m_subSteps [m_currentSubStepIndex];
    subStep.SubStepUpdate ();

    if (subStep.IsCompleted)
    {
      subStep.SubStepEnd ();
      StartNextSubStep ();
    }
  }

  public virtual void EndStep ()
  {
    FVApplication.instance.analyticsController.OnTutorialStepCompleted (m_stepName);
  }

  private void StartNextSubStep ()
  {
    ++m_currentSubStepIndex;
    if (m_currentSubStepIndex >= m_subSteps.Count)
    {
      m_isCompleted = true;
      return;
    }

    m_subSteps [m_currentSubStepIndex].Init (this);
    m_subSteps [m_currentSubStepIndex].SubStepStart ();
  }

  /// <summary>
  /// The first unit of that type on the player's farm, or null.
  /// </summary>
  public FVUnitOnMap GetUnit (ePlacableUnitClassificationInStore classification, ePlacableUnitType type)
  {
    return FVApplication.instance.m_session.userSession.PlacedUnitManager.FindUnit (classification, type);
  }

  public List<FVUnitOnMap> GetAllUnits (ePlacableUnitClassificationInStore classification, ePlacableUnitType type)
  {
    return FVApplication.instance.m_session.userSession.PlacedUnitManager.FindUnits (classification, type);
  }
}

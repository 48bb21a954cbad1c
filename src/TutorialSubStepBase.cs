using System;
using UnityEngine;
using Model;

/// <summary>
/// One small piece of a tutorial step. The step starts its sub steps one after the other: a sub
/// step gets SubStepStart once, then SubStepUpdate every frame until it calls MarkAsComplete, then
/// SubStepEnd. The sub step's own fields come from the tutorial data file.
/// </summary>
[Serializable]
public class TutorialSubStepBase {

  /// <summary>
  /// Speed of the pointing hand, in canvas units per second, and the shortest time it travels.
  /// </summary>
  protected const float HAND_TRAVEL_SPEED = 1000f;
  protected const float HAND_MIN_TRAVEL_TIME = 0.25f;

  [NonSerialized]
  public UiTutorialManager m_manager;
  [NonSerialized]
  public UiTutorialStepBase m_stepBase;

  private bool m_isCompleted = false;

  public bool IsCompleted
  {
    get { return m_isCompleted; }
  }

  public void Init (UiTutorialStepBase stepBase)
  {
    m_stepBase = stepBase;
    m_manager = stepBase.m_manager;
    m_isCompleted = false;
  }

  public virtual void SubStepStart ()
  {
  }

  public virtual void SubStepUpdate ()
  {
  }

  public virtual void SubStepEnd ()
  {
  }

  protected void MarkAsComplete ()
  {
    m_isCompleted = true;
  }

  /// <summary>
  /// The hand moves at a constant speed, so a far target takes longer: 500 units give 0.5 s. A
  /// near target still takes the minimum time.
  /// </summary>
  protected float CalculateHandTravelTime (GameObject hand, Transform destination)
  {
    float distance = Vector3.Distance (hand.transform.position, destination.position);
    return Mathf.Max (distance / HAND_TRAVEL_SPEED, HAND_MIN_TRAVEL_TIME);
  }
}

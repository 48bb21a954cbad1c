using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Model;
using Delegates;

/// <summary>
/// Runs the tutorial of the player's current level. The steps of every level are listed in a data
/// file (a TextAsset in Resources): for each level, the steps with their class and name, and for
/// each step its sub steps, each with its TutorialSubStep_* class and the values of its fields. A
/// field that holds a GameObject is given as the path of that object under the tutorial manager
/// (the arrow, the hand). A level's tutorial runs once: when its last step is completed, this is
/// saved in the player's prefs on the server.
/// </summary>
public class UiTutorialManager : MonoBehaviour {

  public const string TUTORIAL_DATA_PATH = "Data/Tutorial/TutorialSteps";
  private const string TUTORIAL_COMPLETED_KEY = "TutorialCompletedForLevel_";

  [HideInInspector]
  public TutorialProperties m_tutProps;

  private FVGPSession m_session;
  private JArray m_levelsData;

  private FVPlacedUnitAndMapAdapter m_placedUnitAndMapAdapter;
  private FreeFlowCamera m_cam;

  private List<UiTutorialStepBase> m_steps = new List<UiTutorialStepBase> ();
  private int m_currentStepIndex = -1;
  private int m_tutorialLevel = -1;

  public FVUiManager UiManager
  {
    get { return m_session.Uimanager; }
  }

  public bool IsTutorialRunning
  {
    get { return m_tutorialLevel != -1; }
  }

  /// <summary>
  /// Reads the tutorial data. Nothing runs before CheckForAnyTutorials.
  /// </summary>
  public void Init (FVGPSession session, TutorialProperties tutProps)
  {
    m_session = session;
    m_tutProps = tutProps;

    TextAsset data = Resources.Load<TextAsset> (TUTORIAL_DATA_PATH);
    QDebug.Assert (data != null, "Tutorial data not found at " + TUTORIAL_DATA_PATH);
    m_levelsData = data != null ? (JArray)JObject.Parse (data.text) ["levels"] : new JArray ();

    FVDelegatesAndEvents.OnNewLevelReached_Event += OnNewLevelReached;

    gameObject.SetActive (false);
  }

  void OnDestroy ()
  {
    FVDelegatesAndEvents.OnNewLevelReached_Event -= OnNewLevelReached;
  }

  /// <summary>
  /// Runs after every load of a farm; the map adapter and the camera of the loaded farm are the
  /// ones the steps work with.
  /// </summary>
  public void PostInit ()
  {
    m_placedUnitAndMapAdapter = m_session.userSession.placedUnitAndMapAdapter;
    m_cam = m_session.camera;
  }

  /// <summary>
  /// Starts the tutorial of the current level if it has one that is not completed yet. A tutorial
  /// that was running when the farm was reloaded starts again from its first step. On a friend's
  /// farm no tutorial runs.
  /// </summary>
  public void CheckForAnyTutorials ()
  {
    StopTutorial ();

    if (!m_session.userSession.IsThisMe)
    {
      return;
    }

    StartTutorialIfNeeded (CurrentLevel);
  }

  public bool IsTutorialCompletedforCurrentLevel ()
  {
    int level = CurrentLevel;
    if (GetLevelData (level) == null)
    {
      return true;
    }
    return IsTutorialCompleted (level);
  }

  void Update ()
  {
    if (m_currentStepIndex < 0 || m_currentStepIndex >= m_steps.Count)
    {
      return;
    }

    UiTutorialStepBase step = m_steps [m_currentStepIndex];
    step.UpdateStep ();

    if (step.IsCompleted)
    {
      step.EndStep ();
      StartNextStep ();
    }
  }

  private int CurrentLevel
  {
    get { return m_session.m_myPlayerDataAdapter.GetCurrentLevel.LevelNumber; }
  }

  private void OnNewLevelReached (int levelNumber)
  {
    if (IsTutorialRunning || m_session.userSession == null || !m_session.userSession.IsThisMe)
    {
      return;
    }

    StartTutorialIfNeeded (levelNumber);
  }

  private void StartTutorialIfNeeded (int level)
  {
    JObject levelData = GetLevelData (level);
    if (levelData == null || IsTutorialCompleted (level))
    {
      return;
    }

    CreateSteps (levelData);
    m_tutorialLevel = level;
    m_tutProps.EnableTutorial (true);
    gameObject.SetActive (true);

    m_currentStepIndex = -1;
    StartNextStep ();
  }

  /// <summary>
  /// Steps that are not active are skipped. After the last step the level's tutorial is completed.
  /// </summary>
  private void StartNextStep ()
  {
    ++m_currentStepIndex;
    while (m_currentStepIndex < m_steps.Count && !m_steps [m_currentStepIndex].isStepActive ())
    {
      ++m_currentStepIndex;
    }

    if (m_currentStepIndex < m_steps.Count)
    {
      m_steps [m_currentStepIndex].StartStep ();
    }
    else
    {
      OnTutorialCompleted ();
    }
  }

  private void OnTutorialCompleted ()
  {
    m_session.m_myPlayerDataAdapter.GetPlayerPrefs ().SetInt (TUTORIAL_COMPLETED_KEY + m_tutorialLevel, 1);
    m_session.m_myPlayerDataAdapter.SavePlayerPrefs ();

    StopTutorial ();
  }

  private void StopTutorial ()
  {
    for (int i = 0; i < m_steps.Count; ++i)
    {
      Destroy (m_steps [i].gameObject);
    }
    m_steps.Clear ();
    m_currentStepIndex = -1;
    m_tutorialLevel = -1;

    m_tutProps.Reset ();
    gameObject.SetActive (false);
  }

  private bool IsTutorialCompleted (int level)
  {
    return m_session.m_myPlayerDataAdapter.GetPlayerPrefs ().GetInt (TUTORIAL_COMPLETED_KEY + level, 0) == 1;
  }

  private JObject GetLevelData (int level)
  {
    foreach (JObject levelData in m_levelsData)
    {
      if ((int)levelData ["level"] == level)
      {
        return levelData;
      }
    }
    return null;
  }

  /// <summary>
  /// Each step gets its own child object, with the step class as its component.
  /// </summary>
  private void CreateSteps (JObject levelData)
  {
    foreach (JObject stepData in (JArray)levelData ["steps"])
    {
      string stepName = (string)stepData ["name"];
      Type stepType = Type.GetType ((string)stepData ["class"]);
      QDebug.Assert (stepType != null, "Unknown tutorial step " + stepData ["class"]);

      List<TutorialSubStepBase> subSteps = new List<TutorialSubStepBase> ();
      foreach (JObject subStepData in (JArray)stepData ["subSteps"])
      {
        Type subStepType = Type.GetType ((string)subStepData ["class"]);
        QDebug.Assert (subStepType != null, "Unknown tutorial sub step " + subStepData ["class"]);

        TutorialSubStepBase subStep = (TutorialSubStepBase)Activator.CreateInstance (subStepType);
        SetFields (subStep, subStepData ["fields"] as JObject);
        subSteps.Add (subStep);
      }

      GameObject stepObject = new GameObject (stepName);
      stepObject.transform.SetParent (transform, false);
      UiTutorialStepBase step = (UiTutorialStepBase)stepObject.AddComponent (stepType);
      step.Init (this, stepName, subSteps, m_placedUnitAndMapAdapter, m_cam);
      m_steps.Add (step);
    }
  }

  private void SetFields (TutorialSubStepBase subStep, JObject fields)
  {
    if (fields == null)
    {
      return;
    }

    foreach (KeyValuePair<string, JToken> field in fields)
    {
      FieldInfo info = subStep.GetType ().GetField (field.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      QDebug.Assert (info != null, "Unknown field " + field.Key + " of " + subStep.GetType ().Name);

      if (info.FieldType == typeof(GameObject))
      {
        info.SetValue (subStep, transform.Find ((string)field.Value).gameObject);
      }
      else
      {
        info.SetValue (subStep, field.Value.ToObject (info.FieldType));
      }
    }
  }
}

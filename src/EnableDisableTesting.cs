using UnityEngine;

/// <summary>
/// Logs every lifecycle callback at error level, so each instantiation, enable and disable writes
/// one error entry.
/// </summary>
public class EnableDisableTesting : MonoBehaviour {

  public void Awake()
  {
    Debug.LogError ("Instantiated here");
  }

  public void OnEnable()
  {
    Debug.LogError ("Enabled here");
  }

  public void OnDisable()
  {
    Debug.LogError ("Disabled here");
  }

	// Use this for initialization
	void Start () 
  {
		
	}
	
	// Update is called once per frame
	void Update () 
  {
		
	}
}

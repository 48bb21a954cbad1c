using UnityEngine;

/// <summary>
/// Logs at error level in Awake, so each instance writes one error entry when it is created.
/// </summary>
public class InstantiationTesting : MonoBehaviour {

  public void Awake()
  {
    Debug.LogError ("Instantiated here");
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

/*
 * Draws two IMGUI buttons in the bottom-right corner that play the "Process" and "Touch" clips on
 * m_animation.
 */
using UnityEngine;

public class TestingAnimations : MonoBehaviour {

  public Animation m_animation;

	// Use this for initialization
	void Start () 
  {
	
	}
	
	// Update is called once per frame
	void Update () 
  {
	
	}

  void OnGUI()
  {
    int width = 150;
    int height = 50;

    // Rects hug the bottom-right corner. On a 1920x1080 screen "Play Process" spans x 1770–1920
    // and y 1030–1080, and "Play Touch" sits one height above it at y 980.
    if(GUI.Button(new Rect(Screen.width - width, Screen.height - height, width, height), "Play Process"))
    {
      m_animation.Play("Process");
    }

    if(GUI.Button(new Rect(Screen.width - width, Screen.height - (height * 2), width, height), "Play Touch "))
    {
      m_animation.Play("Touch");
    }
  }
}

using UnityEngine;

/// <summary>
/// Be careful when using this. Use the arrow, in the TutorialPointer, instead
/// </summary>
public class Pointer : MonoBehaviour {

  /// <summary>
  /// Must be assigned, because Start tweens it unconditionally.
  /// </summary>
  public GameObject arrow;

	// Use this for initialization
	void Start () 
  {
    // Each move reads the current x, shifts it 50 units over 0.5 seconds, and chains the opposite
    // move. The arrow therefore swings between x and x+50 indefinitely.
    LeanTween.moveLocalX (arrow, arrow.transform.localPosition.x + 50f, 0.5f).setOnComplete(MoveDown);
  }
	
  public void MoveUP()
  {
    LeanTween.moveLocalX (arrow, arrow.transform.localPosition.x + 50f, 0.5f).setOnComplete(MoveDown);
  }
  
  public void MoveDown()
  {
    LeanTween.moveLocalX (arrow, arrow.transform.localPosition.x - 50f, 0.5f).setOnComplete(MoveUP);
  }

}

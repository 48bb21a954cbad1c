/*
 * Runs a looping LeanTween animation on this UI object, chosen by `effect`. HOVER bobs the object
 * up and down around its starting local position. BREATH shrinks the object to 0.7 scale and grows
 * it back. Each tween's completion callback starts the opposite tween, so the loop continues until
 * StopEffects cancels the latest stored tween id. HighLight is shown while the effect runs and
 * hidden when it stops.
 */
using UnityEngine;

public class UiApplyEffects : MonoBehaviour
{
	public Effects effect;
	public bool AutoStart = true;
	public GameObject HighLight;

	/// <summary>
	/// Recorded in Start, so StartEffects needs Start to have run before it can restore a correct
	/// rest position.
	/// </summary>
	private Vector3 InitialPosition;
	private int hoverID;
	private int breathID;

	public enum Effects
	{
		NONE,
		HOVER,
		BREATH
	}

    void Start()
	{
		InitialPosition = transform.localPosition;
		if (AutoStart)
        {
            StartEffects();
        }
	}

    public void StartEffects()
    {
		// Cancelling a hover leaves the object wherever it stopped, so a restart first snaps it
		// back to the rest point.
		transform.localPosition = InitialPosition;
		if (HighLight != null)
        {
            HighLight.SetActive(true);
        }
		switch (effect)
		{
			case Effects.HOVER:
				MoveIn();
				break;
			case Effects.BREATH:
				GlowIn();
				break;
		}
	}

	private void MoveIn()
    {
		// The id is overwritten on every leg, so StopEffects always cancels the leg currently
		// running; the bob range is InitialPosition.y ± 10.
		hoverID = LeanTween.moveLocalY(gameObject, InitialPosition.y + 10f, 0.8f).setOnComplete(MoveOut).id;
	}

	private void MoveOut()
    {
		hoverID = LeanTween.moveLocalY(gameObject, InitialPosition.y - 10f, 0.8f).setOnComplete(MoveIn).id;
	}

	private void GlowIn()
    {
		breathID = LeanTween.scale(gameObject, new Vector3(0.7f, 0.7f, 0.7f), 0.5f).setOnComplete(GlowOut).id;
	}

	private void GlowOut()
    {
		breathID = LeanTween.scale(gameObject, Vector3.one, 0.5f).setOnComplete(GlowIn).id;
	}

	public void StopEffects()
    {
		switch (effect)
		{
			case Effects.HOVER:
				LeanTween.cancel(hoverID);
				break;
			case Effects.BREATH:
				LeanTween.cancel(breathID);
				transform.localScale = Vector3.one;
				break;
		}
        if (HighLight != null)
        {
            HighLight.SetActive(false);
        }
	}
}

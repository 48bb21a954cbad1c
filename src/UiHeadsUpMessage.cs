/*
 * Shows a text message that scales from initialScale to finalScale, holds for two seconds, and
 * then deactivates itself. Init moves the text up by an offset and records that position as the
 * start position. Show resets the timers, position and scale and activates the object. Update runs
 * the scale phase, then the hold, then hides the object, and OnDisable puts the text back at the
 * start position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiHeadsUpMessage : MonoBehaviour
{
    public Text messageTxt;
    /// <summary>
    /// Position of the text after the Init offset; Show and OnDisable both return to it.
    /// </summary>
    private Vector3 m_startPosition = Vector3.zero;
    public float movementSensitivity;
    private int yOffSet;

    [SerializeField]
    private Vector3 initialScale;
    [SerializeField]
    private Vector3 finalScale;
    [SerializeField]
    private float totalScaleTime;
    private float currenttotalScaleTime = 0;

    [SerializeField]
    private float timeMultiplierToMakeItSofter = 4;

    private float currentScaleTime;
    private float currentMoveUpTime;


    public void Init(int yOffset = 0)
    {
        yOffSet = yOffset;
        m_startPosition = messageTxt.transform.localPosition + (Vector3.up * yOffSet);
        messageTxt.transform.localPosition = m_startPosition;

        gameObject.transform.SetAsLastSibling();
    }

    public void Show(float time, bool soft = false)
    {
        if (soft)
        {
            currentScaleTime = totalScaleTime * timeMultiplierToMakeItSofter;
            currenttotalScaleTime = totalScaleTime * timeMultiplierToMakeItSofter;
        }
        else
        {
            currentScaleTime = totalScaleTime;
            currenttotalScaleTime = totalScaleTime;
        }
        // Hold time in seconds after the scale phase ends, before Update deactivates the object.
        currentMoveUpTime = 2;

        transform.localPosition = m_startPosition;
        transform.localScale = initialScale;

        gameObject.SetActive(true);
    }



    public void Start()
    {
    }



    public void OnDisable()
    {
        messageTxt.transform.localPosition = m_startPosition;
    }
    // Update is called once per frame
    public void Update()
    {
        if (currentScaleTime > 0)
        {
            currentScaleTime -= Time.deltaTime;
            // Clamped to zero so the last lerp lands exactly on finalScale and the next frame
            // moves on to the hold phase.
            if (currentScaleTime < 0)
            {
                currentScaleTime = 0;
            }

            // Fraction of elapsed scale time: with a total of 0.5 and 0.3 left, (0.5 - 0.3) / 0.5
            // = 0.4 of the way to finalScale. A total of zero never enters this branch, so it
            // cannot divide by zero.
            transform.localScale = Vector3.Lerp(initialScale, finalScale, (currenttotalScaleTime - currentScaleTime) / currenttotalScaleTime);
        }
        else if (currentMoveUpTime > 0)
        {
            currentMoveUpTime -= Time.deltaTime;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetMessage(string message)
    {
        transform.SetAsLastSibling();
        messageTxt.text = message;
    }
}

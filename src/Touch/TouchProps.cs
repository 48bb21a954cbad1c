
/// <summary>
/// What the receivers learn about the touch of this frame besides its position. The sender hands
/// the same props to every receiver in turn: a receiver that takes the touch calls SetAsUsed, and
/// the receivers after it find the touch invalid.
/// </summary>
public class TouchProps
{
    #region Data Members

    private bool m_isUsed;
    private bool m_isUIPressed;
    private bool m_isInValid;
    private int m_touchCount;

    #endregion

    #region Getters

    public bool isUsed
    {
        get
        {
            return m_isUsed;
        }
    }

    public bool isUIPressed
    {
        get
        {
            return m_isUIPressed;
        }
    }

    /// <summary>
    /// The touch is not for this receiver: a receiver before it took the touch (see
    /// TouchBlockResolver).
    /// </summary>
    public bool isInValid
    {
        get
        {
            return m_isInValid;
        }
    }

    /// <summary>
    /// Fingers on the screen; the mouse counts as one while its button is down.
    /// </summary>
    public int touchCount
    {
        get
        {
            return m_touchCount;
        }
    }

    public bool IsMultiTouch
    {
        get
        {
            return m_touchCount > 1;
        }
    }

    #endregion

    #region Methods

    public void SetAsUsed()
    {
        m_isUsed = true;
    }

    /// <summary>
    /// Marks the touch as being on the UI, or not.
    /// </summary>
    public void SetAsUIPressed(bool pressed)
    {
        m_isUIPressed = pressed;
    }

    /// <summary>
    /// Set by the sender before it hands the props to a receiver.
    /// </summary>
    public void SetAsInValid(bool inValid)
    {
        m_isInValid = inValid;
    }

    /// <summary>
    /// A fresh touch event.
    /// </summary>
    public void Reset(int touchCount)
    {
        m_isUsed = false;
        m_isUIPressed = false;
        m_isInValid = false;
        m_touchCount = touchCount;
    }

    #endregion
}

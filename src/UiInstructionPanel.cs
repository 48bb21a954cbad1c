using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Instruction panel that claims touch moves while active and reports back-button clicks to its
/// caller.
/// </summary>
public class UiInstructionPanel : MonoBehaviour, ITouchReciever
{
    private bool m_isInited;
    private Action m_onbackButtonClicked;

    //=======================================================================
    // Properties
    //=======================================================================
    /// <summary>
    /// Returns whether this panel is initialized
    /// </summary>
    public bool IsInited
    {
        get
        {
            return m_isInited;
        }
    }

    private void Start()
    {
        // High priority so this panel gets touches before receivers behind it; the matching
        // UnRegister is in OnDestroy.
        FVApplication.instance.touchEventSender.Register(this, (int)QAppContext.TouchEventsPriority.HIGH);
    }

    public void Init(Action onBackButtonClicked)
    {
        // IsInited becomes true only here.
        m_onbackButtonClicked = onBackButtonClicked;
        m_isInited = true;
    }

    void OnDestroy()
    {
        FVApplication.instance.touchEventSender.UnRegister(this);
    }

    /// <summary>
    /// Does nothing when Init was never called.
    /// </summary>
    public void OnBackButtonClicked()
    {
        if (m_onbackButtonClicked != null)
        {
            m_onbackButtonClicked.Invoke();
        }
    }

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
    }

    /// <summary>
    /// This is used to attach/mark ouselves as owner of the touch
    /// </summary>
    /// <param name="touchPosition"></param>
    /// <param name="touchData"></param>
    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        // Invalid touches are ignored; valid moves are claimed only while this object is active.
        if (touchData.isInValid)
            return;
        //remove this to stop blocking mouse events    
        if (this.gameObject.activeSelf)
            touchData.SetAsUsed();
    }

    /// <summary>
    /// This gets called when the user releases the touch
    /// </summary>
    /// <param name="touchPosition"></param>
    /// <param name="touchData"></param>
    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
    }
}

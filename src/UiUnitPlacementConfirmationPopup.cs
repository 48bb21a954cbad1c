/*
 * Shows a confirmation popup for placing a unit: Init stores the ok and cancel callbacks, passes
 * the source transform to the base class with tracking switched on, and activates the popup.
 * Either button runs its callback if one was given, then hides the popup and plays the same placed
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiUnitPlacementConfirmationPopup : UiFeedbackBase, ITouchReciever
{
    Transform source;
    Action OnOk;
    Action OnCancel;

    /// <summary>
    /// Call this before the buttons are used; either callback may be null, in which case its click
    /// only hides the popup and plays the sound.
    /// </summary>
    public void Init(Transform _source, Action _OnOk, Action _OnCancel)
    {
        this.source = _source;
        this.OnOk = _OnOk;
        this.OnCancel = _OnCancel;
        InitBase (null, this.source);
        isTrackingOn = true;
        this.Enable (true);
    }

    public void Enable(bool enable)
    {
        this.gameObject.SetActive (enable);
    }

    public void OnClickOk()
    {
        if (OnOk != null)
        {
            OnOk.Invoke ();
        }
        // Hiding comes after the callback, so the callback still runs while the popup is active.
        this.Enable (false);
        FVApplication.instance.m_audioManager.Play (AudioConstants.SoundName.SFX_BUILDING_PLACED, null, FVApplication.eSessionTypes.Main);
    }

    public void OnClickCancel()
    {
        if (OnCancel != null)
        {
            OnCancel.Invoke ();
        }
        this.Enable (false);
        FVApplication.instance.m_audioManager.Play (AudioConstants.SoundName.SFX_BUILDING_PLACED, null, FVApplication.eSessionTypes.Main);
    }

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (this.gameObject.activeSelf == true)
        {
            return;
        }

        if (touchData.isInValid == true)
        {
            return;
        }
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid == true)
        {
            return;
        }
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (this.gameObject.activeSelf == true)
        {
            return;
        }

        if (touchData.isInValid == true)
        {
            return;
        }
    }
}

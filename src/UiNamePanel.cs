/*
 * Lets the player type a name and, on OK, attaches it to the profile, logs the edit to two
 * analytics controllers, refreshes user data, then runs the completion callback and destroys the
 * panel. An empty field skips the server call and closes straight away. Init must run first to
 * store the callback and prefill the field. isUpdatingName ignores repeat taps while the requests
 * are pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiNamePanel : MonoBehaviour, ITouchReciever
{
    public InputField namefield;
    System.Action okButtonClicked;
    System.Action callbackOnCompletion;
    bool isUpdatingName;
    public void Init(System.Action callback, string existingName)
    {
        callbackOnCompletion = callback;
        namefield.text = existingName;
    }

    public void OnOkClick()
    {
		FVApplication.instance.m_audioManager.Play (AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        // isUpdatingName is cleared only in ResponseForGetUserData, so taps made while the attach
        // and refresh calls are pending do nothing.
        if (!isUpdatingName)
        {
            isUpdatingName = true;
            if (!string.IsNullOrEmpty(namefield.text))
            {
                FVApplication.instance.m_serviceCallManager.AttachUserNameToProfile(namefield.text, ResponseForAttachName);
                FVApplication.instance.analyticsController.OnEditName(namefield.text);
                FireBaseAnalyticController.GetInstance().OnEditName(namefield.text);
            }
            else
            {
                ResponseForGetUserData();
            }
        }
    }

    void ResponseForAttachName(object response)
    {
        // Completion waits for a fresh copy of user data, chaining the attach response into
        // ResponseForGetUserData.
        FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData(ResponseForGetUserData);
    }

    void ResponseForGetUserData()
    {
        isUpdatingName = false;
        if (callbackOnCompletion != null)
            callbackOnCompletion();
        Destroy(gameObject);
    }

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
        // A valid move over an active panel is marked as used.
        if (gameObject.activeSelf)
            touchData.SetAsUsed();
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid)
            return;
    }
}

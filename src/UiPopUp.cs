/*
 * Minimal message box: Show brings it to the front with a message and two callbacks, and the OK
 * button runs the optional callback and then the required close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiPopUp : MonoBehaviour {

    public Text messageTxt;

    System.Action m_callback;
    System.Action m_closeCallback;

    public void Show(string message, System.Action onCloseCallback, System.Action callback)
    {
        transform.SetAsLastSibling();
        messageTxt.text = message;
        m_callback = callback;
        m_closeCallback = onCloseCallback;
        // The close callback is required because OnOKButtonPressed calls it with no null check.
        QDebug.Assert(m_closeCallback != null);
    }

    public void OnOKButtonPressed()
    {
        if (m_callback != null)
        {
            m_callback();
        }
        m_closeCallback ();
    }
}

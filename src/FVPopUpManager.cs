/*
 * Creates and shows the game's UI popups from prefabs loaded out of Resources, each parented under
 * the object handed to Init. Init builds the heads-up message at once. The normal popup and the
 * unit placement popup are created on first request and then cached, so at most one instance of
 * each exists. Every Show call reactivates the cached instance and fills it with fresh text and
 * callbacks, so a request made while the normal popup is open overwrites it. Init must run first,
 * or ShowHeadsUpText quietly does nothing.
 */
using Q.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FVPopUpManager
{
    /// <summary>
    /// Resources-relative prefab paths, passed to Resources.Load without a file extension.
    /// </summary>
    public const string smallHeadsUpPath = "Prefabs/UI/PopUps/PfUiSmallHeadsUpMessage";
    public const string normalPopUpPath = "Prefabs/UI/PopUps/PfUiNormalPopup";
    public const string unitPlacementConfirmationPopUpPath = "Prefabs/UI/PopUps/PfUiUnitPlacementConfirmationPopup";

    UiHeadsUpMessage m_headsUpMessage;
    UiNormalPopup  m_normalPopup;
    UiUnitPlacementConfirmationPopup m_unitPlacementPopup;
    GameObject m_parent;

    /// <summary>
    /// Stores the parent used by every later popup creation and builds the heads-up message
    /// immediately, so it exists before any ShowHeadsUpText call.
    /// </summary>
    public void Init(GameObject parent)
    {
        m_parent = parent;
        GameObject go = Resources.Load(smallHeadsUpPath) as GameObject;
        QDebug.Assert(go != null);
        UiHeadsUpMessage m = GameObjectUtils.UIInstantiate(go, go.name, m_parent).GetComponent<UiHeadsUpMessage>();
        m.Init(0);
        m_headsUpMessage = m;
    }

    public void ShowNormalPopupWithOkButton(string titleTxt, string messageTxt, Action<object> callback = null, object userdata = null)
    {
        // Only one normal popup instance exists, so showing another while it is visible replaces
        // the first one's title, text and callbacks; the assert only flags that case.
        if (m_normalPopup != null && m_normalPopup.gameObject.activeSelf)
        {
            QDebug.Assert(false, "why are we having two popups");
        }
        if (m_normalPopup == null)
        {
            GameObject go = Resources.Load(normalPopUpPath) as GameObject;
            QDebug.Assert(go != null);
            UiNormalPopup m = GameObjectUtils.UIInstantiate(go, go.name, m_parent).GetComponent<UiNormalPopup>();
            // Created once and marked not to be destroyed, so the cached reference stays valid for
            // later calls.
            m.MarkAsDontDestroy();
            m_normalPopup = m;
        }
        // Turning it off and then on gives the popup's scripts a fresh OnDisable/OnEnable pass
        // even when it was already active, so each show starts from a new enable.
        m_normalPopup.gameObject.SetActive(false);
        m_normalPopup.gameObject.SetActive(true);
        m_normalPopup.InitNonChoice(titleTxt, messageTxt, callback, userdata);
    }


    public GameObject ShowNormalPopupWithYesNoButton(string titleTxt, string messageTxt, Action<object> yesCallback, Action<object> noCallback = null, object userdata = null)
    {
        if (m_normalPopup != null && m_normalPopup.gameObject.activeSelf)
        {
            QDebug.Assert(false, "why are we having two popups");
        }
        if (m_normalPopup == null)
        {
            GameObject go = Resources.Load(normalPopUpPath) as GameObject;
            QDebug.Assert(go != null);
            UiNormalPopup m = GameObjectUtils.UIInstantiate(go, go.name,m_parent).GetComponent<UiNormalPopup>();
            m.MarkAsDontDestroy();
            m_normalPopup = m;
        }
        m_normalPopup.gameObject.SetActive(false);
        m_normalPopup.gameObject.SetActive(true);
        m_normalPopup.InitChoice(titleTxt, messageTxt, yesCallback, noCallback, userdata);
        // Later Show calls hand back this same object.
        return m_normalPopup.gameObject;
    }

    public GameObject ShowNormalPopUpWithOkCancelButton(string titleTxt, string messageTxt, Action<object> yesCallback, Action<object> noCallback = null, object userdata = null)
    {
        if (m_normalPopup != null && m_normalPopup.gameObject.activeSelf)
        {
            QDebug.Assert(false, "why are we having two popups");
        }
        if (m_normalPopup == null)
        {
            GameObject go = Resources.Load(normalPopUpPath) as GameObject;
            QDebug.Assert(go != null);
            UiNormalPopup m = GameObjectUtils.UIInstantiate(go, go.name,m_parent).GetComponent<UiNormalPopup>();
            m.MarkAsDontDestroy();
            m_normalPopup = m;
        }
        m_normalPopup.gameObject.SetActive(false);
        m_normalPopup.gameObject.SetActive(true);
        m_normalPopup.InitOkCancelPopUp(titleTxt, messageTxt, yesCallback, noCallback, userdata);
        return m_normalPopup.gameObject;
    }

    void OnLoadInternetOKButtonPressed()
    {
    }

    public void ShowPopUp(string message, Action<object> callback, object userdata = null)
    {
        // An OK popup with an empty title.
        ShowNormalPopupWithOkButton(string.Empty, message, callback, userdata);
    }

    public void ShowUnitPlacementConfirmationPopup(Transform source, Action yesCallback, Action noCallback)
    {
        if (m_unitPlacementPopup == null)
        {
            GameObject go = Resources.Load(unitPlacementConfirmationPopUpPath) as GameObject;
            QDebug.Assert(go != null);
            // Unlike the normal popup, this one is not marked as don't-destroy.
            m_unitPlacementPopup = GameObjectUtils.UIInstantiate(go, go.name,m_parent).GetComponent<UiUnitPlacementConfirmationPopup>();
        }
        m_unitPlacementPopup.gameObject.SetActive(false);
        m_unitPlacementPopup.gameObject.SetActive(true);
        m_unitPlacementPopup.Init(source, yesCallback,noCallback);
    }

    public void ShowHeadsUpText(string message, float time = 2f, bool softly = false)
    {
        // Null until Init runs; before that the message is dropped without error.
        if (m_headsUpMessage != null)
        {
            m_headsUpMessage.gameObject.SetActive(true);
            m_headsUpMessage.SetMessage(message);
            m_headsUpMessage.Show(time, softly);
        }
    }

    public void Update()
    {

    }
}

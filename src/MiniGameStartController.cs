using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start popup of a mini game: the game's name with a play and an exit button. Play closes the
/// popup and starts the round; exit ends the mini game session.
/// </summary>
public class MiniGameStartController : MonoBehaviour
{
    public Text titleText;

    private Action m_playCallBack;

    /// <summary>
    /// The title is the game's name with spaces, e.g. Grab_It shows "Grab It".
    /// </summary>
    public void Init(UiMiniGamePopup.eMiniGameNames game, Action playCallBack)
    {
        m_playCallBack = playCallBack;
        titleText.text = game.ToString().Replace('_', ' ');
        gameObject.SetActive(true);
    }

    public void OnClickPlay()
    {
        Destroy(gameObject);
        if (m_playCallBack != null)
        {
            m_playCallBack();
        }
    }

    public void OnClickExit()
    {
        FVApplication.instance.m_additiveSession.OnCompleted();
    }
}

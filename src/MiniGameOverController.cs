using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End popup of a mini game with the score and the coins and XP the server awarded for it. Replay
/// closes the popup and starts another round; exit ends the mini game session.
/// </summary>
public class MiniGameOverController : MonoBehaviour
{
    public Text scoreText;
    public Text xpText;

    private Action m_rePlayCallBack;

    public void Init(int score, int coins, int xp, Action rePlayCallBack)
    {
        m_rePlayCallBack = rePlayCallBack;
        gameObject.SetActive(true);
        scoreText.text = "Score: " + score.ToString() + " Coins : " + coins.ToString();
        xpText.text = "You have been awarded with " + xp.ToString() + " xp!";
    }

    /// <summary>
    /// Without a replay callback the popup only closes.
    /// </summary>
    public void OnClickReplay()
    {
        Destroy(gameObject);
        if (m_rePlayCallBack != null)
        {
            m_rePlayCallBack();
        }
    }

    public void OnClickExit()
    {
        FVApplication.instance.m_additiveSession.OnCompleted();
    }
}

using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Popup shown before a caterpillar attack. The player either defends the farm, or watches a video
/// to skip the attack. The close callback gets true only when the video was watched to the end.
/// </summary>
public class UiCaterpillarAttackStartUi : UiPopupBase
{
    private Action<bool> m_onClose;

    public void Init(Action<bool> onClose)
    {
        m_onClose = onClose;
    }

    public void OnDefendClicked()
    {
        Close(false);
    }

    /// <summary>
    /// A video that is skipped or fails leaves the popup open, so the player can still defend.
    /// </summary>
    public void OnWatchVideoClicked()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback += HandleShowResult;
        Advertisement.Show("rewardedVideo", options);
    }

    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Close(true);
        }
        else
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Video is not available right now", 2f);
        }
    }

    void Close(bool playVideo)
    {
        if (m_onClose != null)
        {
            m_onClose(playVideo);
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mini games list. Each game shows the lives the player has left; a game without lives shows
/// when its lives come back. Playing a game switches to the mini game session with its info.
/// </summary>
public class UiMiniGamePopup : MonoBehaviour
{
    /// <summary>
    /// The value is the mini game id the server knows the game by.
    /// </summary>
    public enum eMiniGameNames
    {
        NONE = 0,
        Farming_Maths = 1,
        Grab_It = 2,
        Hatch_Hatch = 3,
    }

    /// <summary>
    /// One game of the list: the game prefab that the mini game session loads, and the list entry's
    /// lives text and play button.
    /// </summary>
    [Serializable]
    public class MiniGameInfo
    {
        public eMiniGameNames miniTypeName;
        public GameObject prefab;
        public Text livesText;
        public Button playButton;

        [NonSerialized]
        public GetMiniGameDataServiceCall.MiniGameData data;
    }

    public List<MiniGameInfo> miniGames = new List<MiniGameInfo>();
    public GameObject loadingGear;

    private bool m_isDataLoaded = false;

    public void Init()
    {
        m_isDataLoaded = false;
        loadingGear.SetActive(true);
        for (int i = 0; i < miniGames.Count; i++)
        {
            miniGames[i].playButton.interactable = false;
        }
        FVApplication.instance.m_serviceCallManager.MiniGameGetInfo(OnMiniGameInfoReceived);
    }

    private void OnMiniGameInfoReceived(object response)
    {
        if (this == null)
        {
            return;
        }
        loadingGear.SetActive(false);

        GetMiniGameDataServiceCall.Response res = response as GetMiniGameDataServiceCall.Response;
        if (res == null || res.miniGames == null)
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Mini games are not available right now", 2f);
            return;
        }

        for (int i = 0; i < miniGames.Count; i++)
        {
            miniGames[i].data = null;
            for (int n = 0; n < res.miniGames.Length; n++)
            {
                if (res.miniGames[n].miniGameID == (int)miniGames[i].miniTypeName)
                {
                    miniGames[i].data = res.miniGames[n];
                    break;
                }
            }
            miniGames[i].playButton.interactable = miniGames[i].data != null;
        }
        m_isDataLoaded = true;
        RefreshLives();
    }

    void Update()
    {
        if (m_isDataLoaded)
        {
            RefreshLives();
        }
    }

    /// <summary>
    /// Shows "lives left/max", or the time until the lives are back when none are left.
    /// </summary>
    private void RefreshLives()
    {
        for (int i = 0; i < miniGames.Count; i++)
        {
            GetMiniGameDataServiceCall.MiniGameData data = miniGames[i].data;
            if (data == null)
            {
                continue;
            }

            if (data.AreLivesExhausted())
            {
                int seconds = (int)(data.endTimeInUTC - QServerTime.GetUTC).TotalSeconds;
                miniGames[i].livesText.text = seconds > 0 ? FVUtilities.GetFullDigitalTimeString(seconds) : "0/" + data.maxLives;
            }
            else
            {
                miniGames[i].livesText.text = data.livesLeft + "/" + data.maxLives;
            }
        }
    }

    /// <summary>
    /// Called by the play button of the game at that index of the list.
    /// </summary>
    public void OnMiniGameClicked(int index)
    {
        MiniGameInfo info = miniGames[index];
        if (info.data == null)
        {
            return;
        }

        if (info.data.AreLivesExhausted())
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("No lives left. Come back later !", 2f);
            return;
        }

        FVApplication.instance.m_session.LoadMiniGame(info);
        Destroy(gameObject);
    }

    public void OnCloseClicked()
    {
        Destroy(gameObject);
    }
}

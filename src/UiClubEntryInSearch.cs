using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One club in the club search list, with a join button. Once a join request is sent, the button is
/// replaced by a "request sent" mark.
/// </summary>
public class UiClubEntryInSearch : MonoBehaviour
{
    public Text clubName;
    public Text memberCount;
    public Text minLevel;
    public Button joinButton;
    public GameObject requestSentGO;

    private GroupSearchService.GroupSearchResponse m_groupData;
    private Action<UiClubEntryInSearch, int> m_onJoinClicked;

    public GroupSearchService.GroupSearchResponse groupData
    {
        get { return m_groupData; }
    }

    /// <summary>
    /// The join button is offered only when showJoinButton is set, and can be clicked only while
    /// the server allows a join request for this club.
    /// </summary>
    public void Init(bool showJoinButton, GroupSearchService.GroupSearchResponse group, Action<UiClubEntryInSearch, int> onJoinClicked)
    {
        m_groupData = group;
        m_onJoinClicked = onJoinClicked;

        clubName.text = group.Title;
        memberCount.text = group.Members.ToString();
        // Minimum levels up to 5 are shown as open to all, as in the club info screen.
        minLevel.text = group.MinimumLevelRequired > 5 ? "Level " + group.MinimumLevelRequired : "Open to all";

        joinButton.gameObject.SetActive(showJoinButton);
        joinButton.interactable = group.CanMakeJoinRequest;
        requestSentGO.SetActive(false);
    }

    public void OnJoinClicked()
    {
        if (m_onJoinClicked != null)
        {
            m_onJoinClicked(this, m_groupData.GroupId);
        }
    }

    public void MarkRequestAsSent()
    {
        joinButton.gameObject.SetActive(false);
        requestSentGO.SetActive(true);
    }
}

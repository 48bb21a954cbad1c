using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player in the friend search list of a club, with buttons to visit the player's farm and to
/// invite the player to the club.
/// </summary>
public class UiUserEntryInSearch : MonoBehaviour
{
    public Text userName;
    public Text level;
    public Text clubName;
    public Button inviteButton;
    public GameObject levelTooLowGO;

    private FriendSearchService.UserSearchResponse m_user;
    private Action<UiUserEntryInSearch> m_onVisitClicked;
    private Action<UiUserEntryInSearch> m_onInviteClicked;

    public FriendSearchService.UserSearchResponse User
    {
        get { return m_user; }
    }

    /// <summary>
    /// An invite can be sent only to a player who meets the club's minimum level and to whom the
    /// server allows an invite.
    /// </summary>
    public void Init(FriendSearchService.UserSearchResponse user, bool hasLevelForClub, Action<UiUserEntryInSearch> onVisitClicked, Action<UiUserEntryInSearch> onInviteClicked)
    {
        m_user = user;
        m_onVisitClicked = onVisitClicked;
        m_onInviteClicked = onInviteClicked;

        userName.text = user.userName;
        level.text = user.level.ToString();
        clubName.text = string.IsNullOrEmpty(user.groupName) ? string.Empty : user.groupName;

        inviteButton.interactable = hasLevelForClub && user.canRequestBeSent;
        levelTooLowGO.SetActive(!hasLevelForClub);
    }

    public void OnVisitClicked()
    {
        if (m_onVisitClicked != null)
        {
            m_onVisitClicked(this);
        }
    }

    public void OnInviteClicked()
    {
        if (m_onInviteClicked != null)
        {
            m_onInviteClicked(this);
        }
    }
}

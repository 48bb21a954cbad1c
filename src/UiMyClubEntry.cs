/*
 * Fills the club's title, member count and role into the three texts, keeps the group, and passes
 * that same group to the Init callback when OnClick runs; without a callback a tap does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One club of the player's club list; tapping it selects the club.
/// </summary>
public class UiMyClubEntry : MonoBehaviour
{
    public Text clubName;
    public Text memberCount;
    public Text role;

    /// <summary>
    /// Kept so that OnClick hands back the group these texts were filled from.
    /// </summary>
    private GameWeekendGroup m_group;
    private Action<GameWeekendGroup> m_onSelected;

    public void Init(GameWeekendGroup group, Action<GameWeekendGroup> onSelected)
    {
        m_group = group;
        m_onSelected = onSelected;

        clubName.text = group.GroupTitle;
        memberCount.text = group.MembersCount.ToString();
        role.text = group.Role;
    }

    public void OnClick()
    {
        if (m_onSelected != null)
        {
            m_onSelected(m_group);
        }
    }
}

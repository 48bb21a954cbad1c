/*
 * Holds the JSON model for a group's details, member list and unclaimed weekend rewards. Its
 * helpers treat a null or empty reward array as having no reward.
 */
using Newtonsoft.Json;

public class GroupDetailResponse
{
    [JsonProperty("weekend_unclaimed_reward")]
    public int[] weekend_unclaimed_reward;
    GroupDetail groupDetail;
    /// <summary>
    /// This field has no attribute, so its name must match the member_list key.
    /// </summary>
    public MemberList[] member_list;

    public bool DoIHaveUnClaimedRewards()
    {
        return weekend_unclaimed_reward != null && weekend_unclaimed_reward.Length > 0;
    }

    /// <summary>
    /// Returns the first unclaimed reward ID, or -1 when there is none; for example, [7, 9] gives 7
    /// and null gives -1.
    /// </summary>
    public int UnClaimedRewardID
    {
        get
        {
            if(weekend_unclaimed_reward != null &&
                weekend_unclaimed_reward.Length > 0)
            {
                return weekend_unclaimed_reward[0];
            }

            return -1;
        }
    }

    [JsonProperty("group_detail")]
    public GroupDetail GroupDetail
    {
        get
        {
            return groupDetail;
        }

        set
        {
            groupDetail = value;
        }
    }
}

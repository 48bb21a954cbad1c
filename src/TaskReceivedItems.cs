/*
 * Fills one contributor row in the club task lists, with one Init overload for each list view. The
 * per-task overload shows the player's total count next to a single product icon. The all-tasks
 * overload hides that icon and instead instantiates one contributedItem per contribution entry
 * inside the scroll view's content. Both set a one-based rank, fall back to "Default User" for a
 * missing name, and start an avatar download. The download's callback writes the member picture
 * only if the row still exists and is active.
 */
using UnityEngine.UI;
using UnityEngine;
using static GetTaskContributionService;

public class TaskReceivedItems : MonoBehaviour {

    [SerializeField]
    public Text countTxt;
    [SerializeField]
    public Image memberDp;
    [SerializeField]
    public Text memberName;
    [SerializeField]
    public Text memberLevel;
    [SerializeField]
    public Text itemCount;
    [SerializeField]
    public Text donatedItemCount;
    [SerializeField]
    public Text itemDonated;

    [SerializeField]
    public Image itemIcon;
    [SerializeField]
    public ScrollRect itemScrollView;
    [SerializeField]
    public GameObject contributedItem;


    /// <summary>
    /// Per-task row. Example: index 0 with a total of 12 shows rank "1" and count "12" beside the
    /// task product's icon.
    /// </summary>
    public void Init(int _count, GetTaskContributionService.GWUserContributionDetailsForATask userContributionData, Sprite _itemIcon)
    {
        itemIcon.gameObject.SetActive(true);
        itemDonated.gameObject.SetActive(false);

        countTxt.text = (_count + 1).ToString();
        memberName.text = string.IsNullOrEmpty(userContributionData.UserName) ? "Default User" : userContributionData.UserName;
        itemCount.text = userContributionData.TotalContribution.ToString();

        itemIcon.sprite = _itemIcon;
        // The ScrollRect component is switched off, so the row's item area does not scroll.
        itemScrollView.enabled = false;
        memberLevel.text = userContributionData.UserLevel.ToString();

        if (!string.IsNullOrEmpty(userContributionData.AvatarURL))
        {
            FVApplication.instance.m_serviceCallManager.GetUserAvatar(userContributionData.AvatarURL, (Texture2D tex) =>
            {
                // Unity's overloaded == makes this true once the row is destroyed, for example
                // when the list is rebuilt before the download ends, so the callback then touches
                // nothing.
                if (this == null || !this.gameObject.activeInHierarchy)
                {
                    return;
                }

                if (tex != null && memberDp != null)
                {
                    // The sprite covers the whole texture with a centred pivot.
                    memberDp.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            });
        }
    }

    /// <summary>
    /// All-tasks row; it never writes itemCount.
    /// </summary>
    public void Init(int _count, GetTaskContributionService.GWUserContributionDetailsForAllTasks userContributionData, bool shouldShowItem)
    {
        itemIcon.gameObject.SetActive(false);
        itemDonated.gameObject.SetActive(true);

        countTxt.text = (_count + 1).ToString();
        memberName.text = string.IsNullOrEmpty(userContributionData.UserName) ? "Default User" : userContributionData.UserName;
        memberLevel.text = userContributionData.UserLevel.ToString();

        if (userContributionData.ContributionDetailsArr != null)
        {
            // The count is the number of contribution entries, not the sum of their counts:
            // entries of 5, 2 and 7 show 3. With a null array the text keeps its previous value
            // and no items are added.
            donatedItemCount.text = userContributionData.ContributionDetailsArr.Length.ToString();
            for (int i = 0; i < userContributionData.ContributionDetailsArr.Length; i++)
            {
                GameObject item = Instantiate(contributedItem);
                item.transform.SetParent(itemScrollView.content, false);
                // ProductID is cast to eProductType to look up the product and its icon.
                var productData = FVApplication.instance.m_session.GetProduct((Model.eProductType)userContributionData.ContributionDetailsArr[i].ProductID);
                // Takes the first Image and first Text found in the spawned item's hierarchy, so
                // the prefab's layout decides which components are set.
                item.GetComponentInChildren<Image>().sprite = productData.Icon;
                item.GetComponentInChildren<Text>().text = userContributionData.ContributionDetailsArr[i].ContributedCount.ToString();
            }
        }
        
        itemScrollView.enabled = false;

        if (!string.IsNullOrEmpty(userContributionData.AvatarURL))
        {
            FVApplication.instance.m_serviceCallManager.GetUserAvatar(userContributionData.AvatarURL, (Texture2D tex) =>
            {
                // Same guard as the per-task overload against a destroyed or inactive row.
                if (this == null || !this.gameObject.activeInHierarchy)
                {
                    return;
                }

                if (tex != null && memberDp != null)
                {
                    memberDp.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            });
        }
    }
}

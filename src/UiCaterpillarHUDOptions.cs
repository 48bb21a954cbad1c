using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD shown during a caterpillar attack: how many caterpillars of each size were stopped out of
/// how many attack, and the damage done to the barn so far.
/// </summary>
public class UiCaterpillarHUDOptions : MonoBehaviour
{
    public Text smallCaterpillarCountTxt;
    public Text mediumCaterpillarCountTxt;
    public Text hugeCaterpillarCountTxt;
    public Text damageTxt;

    private int m_maxSmallCount;
    private int m_maxMediumCount;
    private int m_maxHugeCount;

    public void Init()
    {
        SetMaxCaterpillarCounts(0, 0, 0);
        SetCurrCaterpillarCount(0, 0, 0);
        SetDamageValue(0);
    }

    public void SetMaxCaterpillarCounts(int small, int medium, int huge)
    {
        m_maxSmallCount = small;
        m_maxMediumCount = medium;
        m_maxHugeCount = huge;
    }

    /// <summary>
    /// Each count is shown against its maximum, e.g. "2/5".
    /// </summary>
    public void SetCurrCaterpillarCount(int small, int medium, int huge)
    {
        smallCaterpillarCountTxt.text = small + "/" + m_maxSmallCount;
        mediumCaterpillarCountTxt.text = medium + "/" + m_maxMediumCount;
        hugeCaterpillarCountTxt.text = huge + "/" + m_maxHugeCount;
    }

    public void SetDamageValue(int damage)
    {
        damageTxt.text = damage.ToString();
    }
}

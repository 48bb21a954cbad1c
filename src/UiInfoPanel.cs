/*
 * Steps a horizontal scroll view through a set of panels with one Next button. The button switches
 * to Done near the end, and the following click resets the view, calls the callback and hides the
 * panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiInfoPanel : MonoBehaviour
{
    public ScrollRect scrollView;
    public Text BtnTxt;
    public int panelCount;
    private Action callback;
    private float skippingValue;

    void Awake()
    {
        // With panelCount 4 the step is 1/3: three clicks reach about 1.0, which clears 0.9
        // despite float rounding, and a fourth click closes.
        skippingValue = 1.0f / (panelCount - 1);
    }

    public void Init(Action _callback)
    {
        callback = _callback;
    }
    public void OnBtnClick()
    {
        if (scrollView.horizontalScrollbar.value < 0.9f)
        {
            scrollView.horizontalScrollbar.value += skippingValue;

            if (scrollView.horizontalScrollbar.value > 0.9f)
            {
                BtnTxt.text = "Done";
            }
        }
        else
        {
            Close();
        }
    }

    void Close()
    {
        BtnTxt.text = "Next";
        scrollView.horizontalScrollbar.value = 0;
        if (callback != null)
            callback();

        this.gameObject.SetActive(false);
    }
}

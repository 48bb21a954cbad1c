using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "+amount" of XP or coins shown over a target: it pops up, rises, calls back and goes back to
/// the particle pool.
/// </summary>
public class UiVisualFeedback : iParticle
{
    public enum FxType
    {
        Xp,
        Coins,
    }

    public Text valueTxt;
    public GameObject xpIcon;
    public GameObject coinsIcon;

    RectTransform rTrans;
    Action m_onCompletedCallback;

    /// <summary>
    /// A target in the world is placed through the main camera; a target on the UI
    /// (isTargetOnUI) is used as it is. The offset is added to the start position.
    /// </summary>
    public void Init(Transform target, FxType type, int amount, Action onCompleted, Vector3 offset = default(Vector3), bool isTargetOnUI = false)
    {
        this.rTrans = FVApplication.instance.m_references.m_uiCanvas.GetComponent<RectTransform>();
        this.m_onCompletedCallback = onCompleted;

        xpIcon.SetActive(type == FxType.Xp);
        coinsIcon.SetActive(type == FxType.Coins);
        valueTxt.text = "+" + amount.ToString();

        if (isTargetOnUI)
        {
            transform.position = target.position + offset;
        }
        else
        {
            // The viewport point is scaled to canvas size around the canvas centre.
            Vector3 targetViewport = Camera.main.WorldToViewportPoint(target.position);
            transform.localPosition = new Vector3((targetViewport.x - 0.5f) * rTrans.sizeDelta.x, (targetViewport.y - 0.5f) * rTrans.sizeDelta.y, 0) + offset;
        }

        // Starts at zero scale; the scale-up tween makes it appear.
        transform.localScale = Vector3.zero;
        LeanTween.scale(this.gameObject, Vector3.one, 0.3f).setOnComplete(Rise);
    }

    void Rise()
    {
        LeanTween.moveLocal(this.gameObject, transform.localPosition + Vector3.up * 100f, 1).setEase(LeanTweenType.easeOutSine).setOnComplete(DoneNDestroy);
    }

    void DoneNDestroy()
    {
        if (this.m_onCompletedCallback != null)
        {
            this.m_onCompletedCallback();
        }

        OnCompleted();
    }
}

/*
 * Row of clickable product slots shown over a finished unit. SetProductType and SetProductSprite
 * first pack the active slots to the front with PushUp, then fill the requested slot. A click
 * collects the first active slot that is not already animating: it runs the click callback, then
 * either shrinks the slot or resets it at once. Once no slot is active, the object reports
 * completion and calls the destroyed callback. Awake records each button's rest position and
 * scale, and ResetImage restores them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class UiProductCompletedHoverFeedback : iParticle
{
    [SerializeField]
    ImageDetails[] m_images;

    [Serializable]
    public class ImageDetails
    {
        [SerializeField]
        public Image m_images;

        [SerializeField]
        public Button m_buttons;

        [HideInInspector]
        public bool isInTransition;
    }

    Vector3[] m_originalPositions;
    Vector3[] m_originalScales;

    [SerializeField]
    GameObject productBg;
    [SerializeField]
    GameObject m_shineBG;

    Vector3 m_targetPos;
    Action m_onClickedCallback;
    Delegates.ReturnBoolDelegate m_isOnClickPossibleDelegate;
    Action m_ondestroyedCallback;

    protected bool m_enableButtons;
    bool m_doTransition = true;
    bool m_isShineEnabled = false;

    public void Awake()
    {
        // Parallel to m_images, so index i here always describes m_images[i].
        m_originalPositions = new Vector3[m_images.Length];
        m_originalScales = new Vector3[m_images.Length];
        for (int i = 0; i < m_originalPositions.Length; i++)
        {
            m_originalPositions[i] = m_images[i].m_buttons.transform.localPosition;
            m_originalScales[i] = m_images[i].m_buttons.transform.localScale;
        }
        if (m_shineBG != null)
        {
            m_shineBG.SetActive(false);
        }
    }

    public void Init(Transform destination, Transform parent, bool enableButtons, bool doTransition,
        Delegates.ReturnBoolDelegate isOnClickPossibleDelegate,
        Action onClickedCallback, Action ondestroyedCallback)
    {
        QDebug.Assert(destination != null, string.Empty);
        m_onClickedCallback = onClickedCallback;
        m_ondestroyedCallback = ondestroyedCallback;

        m_isOnClickPossibleDelegate = isOnClickPossibleDelegate;
        m_enableButtons = enableButtons;
        m_doTransition = doTransition;
        m_shineBG.SetActive(false);
        // Parenting to `destination` with local zero puts the object at that spot. Re-parenting
        // with worldPositionStays true keeps it there but makes it a child of `parent`.
        gameObject.transform.SetParent(destination, false);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.SetParent(parent, true);
    }


    public void EnableShine(bool enable)
    {
        m_shineBG.SetActive(enable);
    }

    public override void Reset()
    {
        base.Reset();
        EnableShine(false);
        ResetImages();
    }

    /// <summary>
    /// Skips the click entirely when every slot is already inactive.
    /// </summary>
    public void ForceClicked()
    {
        if (!IsEverythingDisabled())
        {
            OnClicked();
        }
    }

    public void OnClicked()
    {
        // The delegate can veto the click; without a delegate, clicks are allowed.
        if (m_isOnClickPossibleDelegate != null)
        {
            if (!m_isOnClickPossibleDelegate.Invoke())
                return;
        }

        if (m_enableButtons)
        {
            // Picks the first active slot not in transition: with slot 0 animating and slot 1
            // active, index becomes 1.
            int index = -1;
            for (int i = 0; i < m_images.Length; i++)
            {
                if (m_images[i].m_buttons.gameObject.activeSelf &&
                    !m_images[i].isInTransition)
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
                return;
            // Runs only if a slot was found, and before the slot starts its transition.
            if (m_onClickedCallback != null)
            {
                m_onClickedCallback();
            }

            if (m_doTransition)
            {
                DoTransation(index);
            }
            else
            {
                // Without a transition, the slot is reset at once, which may complete and destroy
                // the whole feedback in the same call.
                DoTransitionCompleted(index);
            }
        }
    }

    #region Image Push Code
    public void ResetImages()
    {
        for (int i = 0; i < m_images.Length; i++)
        {
            ResetImage(i);
        }
    }

    /// <summary>
    /// Restoring position and scale undoes the zero scale applied by DoTransation.
    /// </summary>
    public void ResetImage(int index)
    {
        m_images[index].m_images.sprite = null;
        m_images[index].m_buttons.gameObject.SetActive(false);
        m_images[index].m_buttons.transform.localPosition = m_originalPositions[index];
        m_images[index].m_buttons.transform.localScale = m_originalScales[index];
        m_images[index].isInTransition = false;
    }

    public void SetProductType(FVProductData productData, int index)
    {
        PushUp();
        // An out-of-range index returns after PushUp has already run, without changing any slot.
        QDebug.Assert(index < m_images.Length, string.Empty);
        if (index >= m_images.Length)
            return;
        if (productData != null)
        {
            m_images[index].m_images.sprite = productData.Icon;
            m_images[index].m_buttons.gameObject.SetActive(true);
            // productBg follows only the most recent call, not whether any slot is still filled.
            if (productBg != null)
            {
                productBg.SetActive(true);
            }
        }
        else
        {
            m_images[index].m_images.sprite = null;
            m_images[index].m_buttons.gameObject.SetActive(false);
            if (productBg != null)
            {
                productBg.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unlike SetProductType, there is no early return for an out-of-range index after the assert.
    /// </summary>
    public void SetProductSprite(Sprite sprite, int index = 0)
    {
        PushUp();
        QDebug.Assert(index < m_images.Length, string.Empty);
        if (sprite != null)
        {
            m_images[index].m_images.sprite = sprite;
            m_images[index].m_buttons.gameObject.SetActive(true);
        }
        else
        {
            m_images[index].m_images.sprite = null;
            m_images[index].m_buttons.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Repeats passes until nothing moves. Slots [off, off, on] become [off, on, off], then [on,
    /// off, off], and a third pass stops. Only sprite and active state move; isInTransition,
    /// position and scale stay with each slot.
    /// </summary>
    void PushUp()
    {
        while (true)
        {
            bool anyDo = false;
            for (int i = 1; i < m_images.Length; i++)
            {
                if (!m_images[i - 1].m_buttons.gameObject.activeSelf && m_images[i].m_buttons.gameObject.activeSelf)
                {
                    m_images[i - 1].m_images.sprite = m_images[i].m_images.sprite;
                    m_images[i - 1].m_buttons.gameObject.SetActive(true);
                    m_images[i].m_images.sprite = null;
                    m_images[i].m_buttons.gameObject.SetActive(false);
                    anyDo = true;
                }
            }
            if (!anyDo)
                break;
        }
    }
    #endregion

    void DoTransation(int index)
    {
        GameObject anim = m_images[index].m_buttons.gameObject;
        // When the scale tween completes, DoTransitionCompleted resets the icon and clears
        // isInTransition.
        LeanTween.scale(anim, Vector3.zero, 0.01f).setOnComplete(() => DoTransitionCompleted(index));
        // The flag keeps further clicks from choosing this slot while its 0.01-second shrink runs.
        m_images[index].isInTransition = true;
        EnableOrDisableShineIfNeeded();
    }

    void DoTransitionCompleted(object obj)
    {
        // The index arrives boxed as an object; anything other than an int only triggers the
        // assert.
        if (obj != null && obj is int)
        {
            ResetImage((int) obj);
        }
        else
        {
            QDebug.Assert(false, string.Empty);
        }

        EnableOrDisableShineIfNeeded();
        DestroySelfIfPossible();
    }

    void DestroySelfIfPossible()
    {
        // Init must have supplied a non-null ondestroyedCallback, because it is invoked without a
        // check.
        if (IsEverythingDisabled())
        {
            OnCompleted();
            m_ondestroyedCallback.Invoke();
        }
    }

    /// <summary>
    /// A slot that is still animating counts as active, so completion waits for its reset.
    /// </summary>
    bool IsEverythingDisabled()
    {
        for (int i = 0; i < m_images.Length; i++)
        {
            if (m_images[i].m_buttons.gameObject.activeSelf)
            {
                return false;
            }
        }
        return true;
    }

    void EnableOrDisableShineIfNeeded()
    {
        // The shine stays hidden unless m_isShineEnabled is set; when it is set, the shine shows
        // only while a slot can be clicked.
        if (!m_isShineEnabled)
        {
            m_shineBG.SetActive(false);
            return;
        }
        m_shineBG.SetActive(IsThereAnythingToClick());
    } 

    bool IsThereAnythingToClick()
    {
        for (int i = 0; i < m_images.Length; i++)
        {
            if (m_images[i].m_buttons.gameObject.activeSelf &&
                !m_images[i].isInTransition)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clicks can be processed only when buttons were enabled in Init and some slot is active and
    /// not in transition.
    /// </summary>
    public bool CanIProcessThis()
    {
        if (!m_enableButtons)
        {
            return false;
        }
        return IsThereAnythingToClick();
    }
}

/*
 * Popup that names a product and the count gained, placed over a target's screen position. Init
 * caches the placed-unit manager and the UI canvas, fills in the icon, name and "+count", and
 * starts the popup at zero scale. For types other than NONE, it grows to full size over 0.5
 * seconds. DoTransation then waits 0.5 seconds and flies it to the barn's screen position over 1
 * second. DoneNDestroy finally runs the callback and reports completion. Reset restores the local
 * position and scale captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Model;

/// <summary>
/// Popup showing a product and count over a target; popups of a type other than NONE then fly to the barn.
/// </summary>
public class UiProductVFX : iParticle
{
    public Transform m_target;
    [Range(0, 1)]
    public float offsetX;
    [Range(0, 1)]
    public float offsetY;
    public Image feedImg;
    public Text valueTxt;
    public Text nameTxt;

    Vector3 targetPos;
    RectTransform rTrans;
    System.Action m_onCompletedCallback;
    protected FVPlacedUnitManager m_placedUnitManger;
    private eProductType m_type;
    private Vector3 initialTransformPosition;
    private Vector3 initialTransformLocalScale;

    public void Awake()
    {
        this.initialTransformPosition = this.gameObject.transform.localPosition;
        this.initialTransformLocalScale = this.gameObject.transform.localScale;
    }

    public override void Reset()
    {
        base.Reset();
        this.gameObject.transform.localPosition = this.initialTransformPosition;
        this.gameObject.transform.localScale = this.initialTransformLocalScale;
    }

    public void Init(Transform target, eProductType type, int count, System.Action onCompleted)
    {
        // Cached for DoTransation, which looks up the barn when the grow tween ends.
        this.m_placedUnitManger = FVApplication.instance.m_session.userSession.PlacedUnitManager;
        this.rTrans = FVApplication.instance.m_references.m_uiCanvas.GetComponent<RectTransform>();
        transform.localScale = Vector3.zero;

        this.m_type = type;

        // Used without a null check, so GetProduct must return a product for this type.
        FVProductData product = FVApplication.instance.m_session.GetProduct(type);

        this.m_target = target;
        this.m_onCompletedCallback = onCompleted;

        this.feedImg.sprite = product.Icon;
        if (product.nonAliasType == eProductType.NONE)
        {
            nameTxt.text = product.Name;
        }
        else
        {
            nameTxt.text = product.Name;
        }
        // A count of 3 shows "+3".
        this.valueTxt.text = "+" + count.ToString();

        ShowOnObjectPosition();
    }

    public void OnClick()
    {
        
    }

    private void ShowOnObjectPosition()
    {
        if (this.m_target == null)
            return;
        // Viewport coordinates (0–1) are scaled to canvas size and shifted by the offset
        // fractions. On a 1920×1080 canvas, viewport (0.5, 0.5) with both offsets 0.5 gives (0,
        // 0).
        Vector3 targetWorld = Camera.main.WorldToViewportPoint(this.m_target.position);
        targetWorld.x = (targetWorld.x * rTrans.sizeDelta.x) - rTrans.sizeDelta.x * offsetX;
        targetWorld.y = (targetWorld.y * rTrans.sizeDelta.y) - rTrans.sizeDelta.y * offsetY;
        this.gameObject.transform.localPosition = targetWorld;

		// NONE popups stay at zero scale and never start the tween, so DoneNDestroy is not reached
		// for them.
		if (m_type != eProductType.NONE)
		{
			LeanTween.scale(this.gameObject, Vector3.one, 0.5f).setOnComplete(DoTransation);
		}
    }

    public void DoTransation()
    {
        FVUnitOnMap unit = m_placedUnitManger.GetBarn();
        Vector3 targetWorld = Camera.main.WorldToViewportPoint(unit.GetGlobalPosition());
        // The barn target uses fixed offsets 0.5 and 0.4. A barn at viewport y 0.5 on a 1080-high
        // canvas gives y = 540 − 432 = 108.
        targetWorld.x = (targetWorld.x * rTrans.sizeDelta.x) - rTrans.sizeDelta.x * 0.5f;
        targetWorld.y = (targetWorld.y * rTrans.sizeDelta.y) - rTrans.sizeDelta.y * 0.4f;
        this.targetPos = targetWorld;

        LeanTween.moveLocal(this.gameObject, this.targetPos, 1).setEase(LeanTweenType.easeOutSine).setDelay(0.5f).setOnComplete(DoneNDestroy);
    }

    public void DoneNDestroy()
    {
        // The caller's callback runs before OnCompleted.
        if (this.m_onCompletedCallback != null)
        {
            this.m_onCompletedCallback();
        }

        OnCompleted();
    }
}

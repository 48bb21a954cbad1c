/*
 * Pooled icon particle. Init sets the sprite, then drops the icon 20 units in world Y over 0.8
 * seconds while it shrinks to 0.7 scale over 0.5 seconds. When the drop ends, it reports
 * completion and restores the local position and scale captured in Awake, so the pooled object
 * starts fresh next time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDropIcon : iParticle
{
    public Image icon;
    private Vector3 initialTransformPosition;
    private Vector3 initialTransformLocalScale;

    public void Awake()
    {
        this.initialTransformPosition = this.gameObject.transform.localPosition;
        this.initialTransformLocalScale = this.gameObject.transform.localScale;
    }

    public void Init(Sprite _icon)
    {
        this.icon.sprite = _icon;
        LeanTween.moveY(this.gameObject, this.gameObject.transform.position.y-20, .8f).setOnComplete(ObjectDestroy);

        LeanTween.scale(this.gameObject, new Vector3(0.7f, 0.7f, 0.7f), 0.5f);
    }

    public override void Reset()
    {
        base.Reset();
        this.gameObject.transform.localPosition = this.initialTransformPosition;
        this.gameObject.transform.localScale = this.initialTransformLocalScale;
    }

    void ObjectDestroy()
    {
        OnCompleted();
        Reset();
    }
}

/*
 * Base for feedback particles that follow a world object on screen. InitBase caches the UI canvas
 * RectTransform, makes this object the first sibling and stores the target and source. While
 * tracking is on and a source is set, LateUpdate projects the source's world position to the
 * screen each frame. It then converts that to a UI position and moves this object there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiFeedbackBase : iParticle
{
    public enum FeedBackType
    {
        Product = 0,
        Emotion,
        Timer,
        Other,
        None
    }
    public FeedBackType feedBackType = FeedBackType.None;

    [SerializeField]
	private Transform m_source;

	[Range(0, 1)]
    public float offsetX;
	[Range(0, 1)]
    public float offsetY;

    public bool isTrackingOn;

    protected RectTransform rTrans;
    protected Transform m_target;

    public void InitBase(Transform target, Transform source)
    {
        this.rTrans = FVApplication.instance.m_references.m_uiCanvas.GetComponent<RectTransform>();
        // As first sibling it is drawn behind its later siblings.
        this.transform.SetAsFirstSibling();

        this.m_target = target;
        this.m_source = source;
    }

    /// <summary>
    /// Running in LateUpdate uses the source's position after this frame's movement.
    /// </summary>
    void LateUpdate()
    {
        if (!isTrackingOn)
            return;
        if (m_source == null)
        {
            return;
        }
        Vector3 source = Camera.main.WorldToScreenPoint(m_source.position);
		source = FVUtilities.GetUiPositionForScreenPos(source);
		this.transform.position = source;
    }
}

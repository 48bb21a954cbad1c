// Stand-in for LeanTween's LTDescr: one running tween, its settings (ease, delay, loops) and callbacks.
using System;
using UnityEngine;

public class LTDescr
{
    public int id { get; private set; }

    internal GameObject target;
    internal bool paused;
    internal bool cancelled;

    // Reads the start value when the tween begins and returns what applies an eased ratio (0..1);
    // the applier answers the value reported to onUpdate.
    readonly Func<Func<float, float>> m_begin;
    Func<float, float> m_apply;
    readonly float m_time;
    float m_passed;
    float m_delay;
    int m_loops = 1;
    LeanTweenType m_ease = LeanTweenType.linear;
    AnimationCurve m_curve;
    bool m_started;
    Action m_onComplete;
    Action m_onStart;
    Action<float> m_onUpdate;
    internal bool orientToPath;

    internal LTDescr(int id, GameObject target, float time, Func<Func<float, float>> begin)
    {
        this.id = id;
        this.target = target;
        m_time = time;
        m_begin = begin;
    }

    public LTDescr setEase(LeanTweenType ease) { m_ease = ease; m_curve = null; return this; }
    public LTDescr setEase(AnimationCurve curve) { m_curve = curve; return this; }
    public LTDescr setDelay(float delay) { m_delay = delay; return this; }
    public LTDescr setOnComplete(Action onComplete) { m_onComplete = onComplete; return this; }
    public LTDescr setOnStart(Action onStart) { m_onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { m_onUpdate = onUpdate; return this; }
    // A count below 1 loops for ever.
    public LTDescr setLoopCount(int loops) { m_loops = loops; return this; }
    public LTDescr setRepeat(int repeat) { return setLoopCount(repeat); }
    public LTDescr setOrientToPath(bool orient) { orientToPath = orient; return this; }

    // Advances the tween by dt; answers true when it has finished.
    internal bool Tick(float dt)
    {
        if (m_delay > 0f)
        {
            m_delay -= dt;
            return false;
        }
        if (!m_started)
        {
            m_started = true;
            m_apply = m_begin();
            if (m_onStart != null)
                m_onStart();
        }

        m_passed += dt;
        float ratio = m_time <= 0f ? 1f : Mathf.Clamp01(m_passed / m_time);
        float reported = m_apply(m_curve != null ? m_curve.Evaluate(ratio) : Ease(m_ease, ratio));
        if (m_onUpdate != null)
            m_onUpdate(reported);

        if (ratio < 1f)
            return false;
        if (m_loops != 1)
        {
            if (m_loops > 1)
                m_loops--;
            m_passed = 0f;
            return false;
        }
        if (m_onComplete != null)
            m_onComplete();
        return true;
    }

    static float Ease(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            case LeanTweenType.easeSpring:
                // Overshoots and settles at 1.
                return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case LeanTweenType.easeOutBounce:
                return BounceOut(t);
            case LeanTweenType.easeInBounce:
                return 1f - BounceOut(1f - t);
            // Ease types not listed run linear in this stub, unlike LeanTween, which gives each
            // its own curve.
            default:
                return t;
        }
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
            return 7.5625f * t * t;
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}

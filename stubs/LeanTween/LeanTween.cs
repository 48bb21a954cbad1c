// Stand-in for LeanTween: starts tweens on GameObjects' transforms (or a plain value) that run over the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static int s_nextId = 1;
    static readonly List<LTDescr> s_tweens = new List<LTDescr>();

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { Vector3 from = t.position; return r => { t.position = from + (to - from) * r; return r; }; });
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { Vector3 from = t.localPosition; return r => { t.localPosition = from + (to - from) * r; return r; }; });
    }

    public static LTDescr moveY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { float from = t.position.y; return r => { Vector3 p = t.position; p.y = from + (to - from) * r; t.position = p; return r; }; });
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { float from = t.localPosition.x; return r => { Vector3 p = t.localPosition; p.x = from + (to - from) * r; t.localPosition = p; return r; }; });
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { float from = t.localPosition.y; return r => { Vector3 p = t.localPosition; p.y = from + (to - from) * r; t.localPosition = p; return r; }; });
    }

    // Moves along a smooth (Catmull-Rom) path through every point, first to last.
    public static LTDescr moveSpline(GameObject go, Vector3[] points, float time)
    {
        Transform t = go.transform;
        LTDescr d = null;
        d = Start(go, time, () => r =>
        {
            Vector3 p = SplinePoint(points, r);
            if (d.orientToPath)
            {
                Vector3 ahead = SplinePoint(points, Mathf.Min(1f, r + 0.001f)) - p;
                if (ahead.sqrMagnitude > 0f)
                    t.forward = ahead;
            }
            t.position = p;
            return r;
        });
        return d;
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { Vector3 from = t.localScale; return r => { t.localScale = from + (to - from) * r; return r; }; });
    }

    public static LTDescr scaleX(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { float from = t.localScale.x; return r => { Vector3 s = t.localScale; s.x = from + (to - from) * r; t.localScale = s; return r; }; });
    }

    public static LTDescr rotateY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { float from = t.localEulerAngles.y; return r => { Vector3 e = t.localEulerAngles; e.y = from + (to - from) * r; t.localEulerAngles = e; return r; }; });
    }

    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Start(go, time, () => { float from = t.localEulerAngles.z; return r => { Vector3 e = t.localEulerAngles; e.z = from + (to - from) * r; t.localEulerAngles = e; return r; }; });
    }

    // Tweens a number from 'from' to 'to'; setOnUpdate receives the value.
    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        return Start(go, time, () => r => from + (to - from) * r);
    }

    public static void cancel(int id)
    {
        foreach (LTDescr d in s_tweens.ToArray())
            if (d.id == id)
                Remove(d);
    }

    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in s_tweens.ToArray())
            if (d.target == go)
                Remove(d);
    }

    public static void pause(int id)
    {
        foreach (LTDescr d in s_tweens)
            if (d.id == id)
                d.paused = true;
    }

    public static void resume(int id)
    {
        foreach (LTDescr d in s_tweens)
            if (d.id == id)
                d.paused = false;
    }

    static LTDescr Start(GameObject go, float time, Func<Func<float, float>> begin)
    {
        LTDescr d = new LTDescr(s_nextId++, go, time, begin);
        s_tweens.Add(d);
        VendorRunner.Run(Play(d));
        return d;
    }

    static IEnumerator Play(LTDescr d)
    {
        while (true)
        {
            yield return null;
            if (d.cancelled)
                yield break;
            // A tween whose object has been destroyed just stops.
            if (d.target == null)
            {
                Remove(d);
                yield break;
            }
            if (d.paused)
                continue;
            if (d.Tick(Time.deltaTime))
            {
                s_tweens.Remove(d);
                yield break;
            }
        }
    }

    static void Remove(LTDescr d)
    {
        d.cancelled = true;
        s_tweens.Remove(d);
    }

    static Vector3 SplinePoint(Vector3[] pts, float r)
    {
        if (pts.Length == 1)
            return pts[0];
        int segments = pts.Length - 1;
        float f = Mathf.Clamp01(r) * segments;
        int i = Mathf.Min((int)f, segments - 1);
        float u = f - i;
        // The end points stand in for their own missing neighbours, so this path starts exactly at
        // the first point and ends at the last. LeanTween's own spline works differently: it uses
        // the first and last points only as control points and never travels through them.
        Vector3 p0 = pts[Mathf.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Mathf.Min(i + 2, pts.Length - 1)];
        return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }
}

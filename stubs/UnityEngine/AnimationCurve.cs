// Stand-in for Unity's AnimationCurve and Keyframe: a curve of serialized keys evaluated with Hermite interpolation between them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_keys = new List<Keyframe>();

        public float Evaluate(float time)
        {
            if (m_keys.Count == 0) return 0f;
            // Outside its keys this curve always holds the end keys' values. Unity's curve can
            // instead loop or ping-pong there through its wrap modes, which this stub lacks.
            if (time <= m_keys[0].time) return m_keys[0].value;
            var last = m_keys[m_keys.Count - 1];
            if (time >= last.time) return last.value;
            int i = 0;
            while (m_keys[i + 1].time < time) i++;
            Keyframe a = m_keys[i], b = m_keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }
}

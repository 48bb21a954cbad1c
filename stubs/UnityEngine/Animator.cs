// Stand-in for Unity's Animator: keeps the int parameters it is given (by name hash); the controller is art, so only the clips a prefab view lists play: when a parameter takes a clip's value the clip starts, and its animation events are sent to the scripts on the Animator's object as their time passes.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// A clip of the controller: it plays while the parameter has the value; its events are SendMessage'd at their times.
        [Serializable]
        public class Clip
        {
            public string parameter;
            public int value;
            public List<ClipEvent> events = new List<ClipEvent>();
        }

        [Serializable]
        public class ClipEvent
        {
            public float time;
            public string functionName;
            public string stringParameter;
        }

        static readonly List<Animator> s_playing = new List<Animator>();

        /// The controller's clips that have events (given by a prefab view; the controller itself is art).
        public List<Clip> clips = new List<Clip>();
        readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
        Clip m_clip;
        float m_clipTime;
        int m_nextEvent;

        /// Unity hashes names with CRC32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetInteger(int id, int value)
        {
            int old;
            if (m_ints.TryGetValue(id, out old) && old == value) return;
            m_ints[id] = value;
            Clip clip = clips.Find(c => StringToHash(c.parameter) == id && c.value == value);
            if (clip == null && (m_clip == null || StringToHash(m_clip.parameter) != id)) return;
            m_clip = clip;
            m_clipTime = 0f;
            m_nextEvent = 0;
            if (clip != null && !s_playing.Contains(this)) s_playing.Add(this);
        }

        /// Called by the Player once a frame, after Update: the playing clips move on by Time.deltaTime and send the events they pass.
        internal static void Advance()
        {
            foreach (var animator in s_playing.ToArray())
            {
                Clip clip = animator.m_clip;
                if (clip == null || animator.m_destroyed || !animator.gameObject.activeInHierarchy)
                {
                    s_playing.Remove(animator);
                    continue;
                }
                animator.m_clipTime += Time.deltaTime;
                while (animator.m_clip == clip && animator.m_nextEvent < clip.events.Count && clip.events[animator.m_nextEvent].time <= animator.m_clipTime)
                {
                    ClipEvent e = clip.events[animator.m_nextEvent++];
                    foreach (var c in animator.gameObject.m_components.ToArray())
                    {
                        var mb = c as MonoBehaviour;
                        if (mb != null && !mb.m_destroyed) Player.CallMessage(mb, e.functionName, e.stringParameter);
                    }
                }
                if (animator.m_clip == clip && animator.m_nextEvent >= clip.events.Count) s_playing.Remove(animator);
            }
        }

        internal static void Reset() { s_playing.Clear(); }
    }
}

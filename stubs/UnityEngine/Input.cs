// Stand-in for Unity's Input: touches and the mouse read from a queue of frames that the start program or a test fills (QueueTap, QueueTouch, QueueDrag, QueueFrame); touch 0 also drives the mouse, and no key is down, as on a phone.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        sealed class Frame
        {
            public Touch[] touches;
            public KeyCode[] keys;
        }

        static readonly Queue<Frame> s_queue = new Queue<Frame>();
        static Touch[] s_touches = new Touch[0];
        static Vector3 s_mousePosition;
        static bool s_mouseDown;
        static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_keysPrev = new HashSet<KeyCode>();

        // ---- the queue (not Unity API) ----

        /// <summary>Queues one frame holding exactly these touches.</summary>
        public static void QueueFrame(params Touch[] touches) { s_queue.Enqueue(new Frame { touches = touches }); }

        /// <summary>Queues one frame with a single touch of the given phase.</summary>
        public static void QueueTouch(Vector2 position, TouchPhase phase, int fingerId = 0)
        {
            QueueFrame(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        /// <summary>Queues a tap at a screen point: a frame with the finger down (Began), then a frame with it lifted (Ended).</summary>
        public static void QueueTap(Vector2 position)
        {
            QueueTouch(position, TouchPhase.Began);
            QueueTouch(position, TouchPhase.Ended);
        }

        /// <summary>Queues a one-finger drag: Began at from, Moved over the given frames, Ended at to.</summary>
        public static void QueueDrag(Vector2 from, Vector2 to, int frames)
        {
            int n = Math.Max(1, frames);
            QueueTouch(from, TouchPhase.Began);
            for (int i = 1; i <= n; i++) QueueTouch(Vector2.Lerp(from, to, i / (float)n), TouchPhase.Moved);
            QueueTouch(to, TouchPhase.Ended);
        }


        /// <summary>Frames of input still waiting in the queue.</summary>
        public static int QueuedFrames { get { return s_queue.Count; } }

        internal static void NextFrame()
        {
            s_keysPrev = s_keys;
            s_keys = new HashSet<KeyCode>();
            var previous = s_touches;
            // a finger still down with nothing new queued stays where it is
            s_touches = previous.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
            if (s_queue.Count > 0)
            {
                var f = s_queue.Dequeue();
                if (f.keys != null) s_keys.UnionWith(f.keys);
                if (f.touches != null)
                    s_touches = f.touches.Select(t =>
                    {
                        var before = previous.Where(p => p.fingerId == t.fingerId).Select(p => (Vector2?)p.position).FirstOrDefault();
                        t.deltaPosition = before.HasValue && t.phase != TouchPhase.Began ? t.position - before.Value : Vector2.zero;
                        return t;
                    }).ToArray();
            }
            if (s_touches.Length > 0)
            {
                s_mousePosition = s_touches[0].position;
                s_mouseDown = s_touches[0].phase != TouchPhase.Ended && s_touches[0].phase != TouchPhase.Canceled;
            }
            else s_mouseDown = false;
        }

        internal static void Reset()
        {
            s_queue.Clear();
            s_touches = new Touch[0];
            s_mousePosition = Vector3.zero;
            s_mouseDown = false;
            s_keys.Clear();
            s_keysPrev.Clear();
        }

        // ---- Unity API ----
        public static int touchCount { get { return s_touches.Length; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_touches[index];
        }

        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static bool GetMouseButton(int button) { return button == 0 && s_mouseDown; }

        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key) && !s_keysPrev.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(ToKeyCode(name)); }

        static KeyCode ToKeyCode(string name)
        {
            KeyCode k;
            if (Enum.TryParse(name, true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}

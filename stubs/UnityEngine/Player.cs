// Stand-in for the Unity player loop (not a Unity API): steps deterministic frames (Start, Update, animation events, coroutines, Invoke, LateUpdate, end of frame, destroys) and calls the message methods by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float time; }

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        static readonly UnitySynchronizationContext s_mainThreadContext = new UnitySynchronizationContext();

        /// <summary>Seconds that one frame lasts (Time.deltaTime).</summary>
        public static float DeltaTime = 1f / 30f;

        /// <summary>Every error and exception logged (Debug.LogError, exceptions thrown by messages and coroutines).</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Every frame advances time by the fixed DeltaTime, whereas Unity measures
            // Time.deltaTime from the real length of each frame.
            Time.Advance(DeltaTime);
            Input.NextFrame();
            WWW.CompletePending();
            s_mainThreadContext.Install();
            s_mainThreadContext.RunPosted();
            RunStarts();
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_enableNotified && !mb.m_destroyed) CallMessage(mb, "Update", null);
            Animator.Advance();
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_started && mb.m_enableNotified && !mb.m_destroyed) CallMessage(mb, "LateUpdate", null);
            RunCoroutines(true);
            RunDestroys();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); false when maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>Empties the scene (every object, DontDestroyOnLoad too) and resets time, input, timers and loaded assets.</summary>
        public static void Reset()
        {
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent == null) go.DestroyGameObject();
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            Errors.Clear();
            Time.Reset();
            Input.Reset();
            Animator.Reset();
            WWW.ResetPending();
            s_mainThreadContext.Clear();
            Resources.ClearCache();
            Random.Reset();
            Application.ResetState();
        }

        internal static void ApplicationQuit() { Broadcast("OnApplicationQuit", null); }

        static void Broadcast(string message, object arg)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_enableNotified && !mb.m_destroyed) CallMessage(mb, message, arg);
        }

        /// <summary>The live objects of the scene, in creation order.</summary>
        public static GameObject[] SceneObjects() { return s_objects.Where(g => !g.m_destroyed).ToArray(); }

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static void Unregister(GameObject go) { s_objects.Remove(go); }

        // ---- lifecycle ----
        internal static void Activate(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.m_destroyed) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                s_behaviours.Add(mb);
                CallMessage(mb, "Awake", null);
                if (mb.m_destroyed || !mb.m_gameObject.m_notifiedActive) return;
            }
            if (mb.enabled && !mb.m_enableNotified)
            {
                mb.m_enableNotified = true;
                CallMessage(mb, "OnEnable", null);
            }
        }

        internal static void Deactivate(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            if (mb.m_enableNotified)
            {
                mb.m_enableNotified = false;
                CallMessage(mb, "OnDisable", null);
            }
            StopCoroutines(mb);
        }

        internal static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            if (mb.m_awoken && !mb.m_destroyed) CallMessage(mb, "OnDestroy", null);
            StopCoroutines(mb);
            CancelInvokes(mb);
            s_behaviours.Remove(mb);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (var mb in s_behaviours.ToArray())
                {
                    if (mb.m_started || !mb.m_enableNotified || mb.m_destroyed) continue;
                    mb.m_started = true;
                    any = true;
                    CallMessage(mb, "Start", null);
                }
                if (!any) return;
            }
        }

        // ---- reflection ----
        static readonly HashSet<string> s_noArgMessages = new HashSet<string> { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit" };

        static MethodInfo FindMethod(Type type, string name, bool allowArg)
        {
            var key = (type, name + (allowArg ? "/1" : "/0"));
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= (allowArg ? 1 : 0) && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        internal static void CallScriptableMessage(ScriptableObject so, string name)
        {
            var m = FindMethod(so.GetType(), name, false);
            if (m == null) return;
            try { m.Invoke(m.IsStatic ? null : so, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object arg)
        {
            var args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try { return m.Invoke(m.IsStatic ? null : mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        /// Calls a message method (Awake, Update, OnApplicationPause ...) if the behaviour has one; a message returning IEnumerator runs as a coroutine.
        internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, arg != null || !s_noArgMessages.Contains(name));
            if (m == null) return false;
            var result = Call(mb, m, arg);
            // Here, any message method that returns IEnumerator starts a coroutine, including
            // Update and Awake. Unity accepts a coroutine only from some messages, such as Start,
            // and reports an error when Update or Awake is written as one.
            var routine = result as IEnumerator;
            if (routine != null && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) StartCoroutine(mb, routine);
            return true;
        }

        static void CallMethod(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, false);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            Call(mb, m, null);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_coroutines.ToArray())
                if (co.m_owner == (object)owner) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
            // a coroutine waiting on this one goes on at once, in the same frame
            foreach (var waiting in s_coroutines.ToArray())
                if (waiting.m_wait == co && !waiting.m_done && waiting.m_waitFrame < Time.frameCount && !waiting.m_owner.m_destroyed && waiting.m_owner.m_gameObject.activeInHierarchy)
                    Advance(waiting);
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null) { co.m_stack.Push(nested); continue; }
                co.m_wait = y;
                co.m_waitFrame = Time.frameCount;
                var wfs = y as WaitForSeconds;
                if (wfs != null) co.m_waitUntil = Time.time + wfs.m_Seconds;
                return;
            }
        }

        static bool IsDue(Coroutine co, bool endOfFrame)
        {
            var y = co.m_wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.m_waitFrame) return false;
            if (y is WaitForSeconds) return Time.time + 1e-4f >= co.m_waitUntil;
            var c = y as Coroutine;
            if (c != null) return c.m_done;
            var w = y as WWW;
            if (w != null) return w.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy) { Finish(co); continue; }
                if (IsDue(co, endOfFrame)) Advance(co);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            s_invokes.RemoveAll(e => e.owner == (object)owner);
        }

        static void RunInvokes()
        {
            foreach (var e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e)) continue;
                if (e.owner.m_destroyed) { s_invokes.Remove(e); continue; }
                if (Time.time + 1e-4f < e.time) continue;
                s_invokes.Remove(e);
                CallMethod(e.owner, e.method);
            }
        }

        // ---- deferred destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 10 && s_destroys.Count > 0; pass++)
            {
                var due = s_destroys.Where(d => Time.time + 1e-4f >= d.Value).ToList();
                if (due.Count == 0) return;
                foreach (var d in due) s_destroys.Remove(d);
                foreach (var d in due) Object.DestroyNow(d.Key);
            }
        }

        /// Destroys everything that is not marked DontDestroyOnLoad (SceneManager.LoadScene).
        internal static void UnloadScene()
        {
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad) go.DestroyGameObject();
        }
    }
}

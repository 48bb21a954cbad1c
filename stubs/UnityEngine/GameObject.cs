// Stand-in for Unity's GameObject: components, hierarchy activation (Awake/OnEnable/OnDisable), Find, tags, placeholders for missing prefabs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a list of components that starts with the Transform and records in m_notifiedActive
    /// the activeInHierarchy state the components last heard about. SetActive and EnterScene then
    /// walk the hierarchy parent first and call Player.Activate or Deactivate only where that state
    /// changed. Objects built outside the scene, such as assets and clones, get no messages until
    /// EnterScene registers them.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_notifiedActive;      // the activeInHierarchy state its components were last told about
        internal bool m_inScene;             // false for assets (loaded prefabs) and clones under construction
        internal bool m_placeholder;         // a blank stand-in for a prefab/scene object that is not written
        internal bool m_dontDestroyOnLoad;
        /// <summary>
        /// Any string is taken as a tag here, while Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        string m_tag = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene, bool rectTransform = false)
        {
            this.name = name;
            m_transform = rectTransform ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (inScene)
            {
                m_inScene = true;
                m_notifiedActive = true;
                Player.Register(this);
            }
        }

        internal static GameObject CreatePlaceholder(string name, bool inScene)
        {
            var go = new GameObject(name, false, true);
            go.m_placeholder = true;
            if (inScene) go.EnterScene();
            return go;
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here, while Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag { get { return m_tag; } set { m_tag = value; } }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshActive();
        }

        // Tells components whose activeInHierarchy changed (Awake/OnEnable or OnDisable), parent first.
        internal void RefreshActive()
        {
            if (!m_inScene || m_destroyed) return;
            bool now = activeInHierarchy;
            if (now != m_notifiedActive)
            {
                m_notifiedActive = now;
                foreach (var c in m_components.ToArray())
                {
                    if (m_destroyed || m_notifiedActive != now) return;
                    if (now) Player.Activate(c); else Player.Deactivate(c);
                }
            }
            foreach (var child in m_transform.m_children.ToArray())
                child.m_gameObject.RefreshActive();
        }

        // Brings an object built outside the scene (a clone, a placeholder) into it, with Awake/OnEnable.
        internal void EnterScene()
        {
            MarkInScene(this);
            RefreshActive();
        }

        static void MarkInScene(GameObject go)
        {
            if (go.m_inScene) return;
            go.m_inScene = true;
            go.m_notifiedActive = false;
            Player.Register(go);
            foreach (var child in go.m_transform.m_children) MarkInScene(child.m_gameObject);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            if (type == typeof(RectTransform)) return EnsureRectTransform();
            // Only the first type of each RequireComponent is added here, while Unity also adds
            // the second and third.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            if (type.IsAbstract) throw new ArgumentException("Cannot add component of abstract type " + type.Name);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (m_placeholder) Cloner.FillPlaceholderFields(c);
            if (m_inScene && m_notifiedActive) Player.Activate(c);
            return c;
        }

        internal RectTransform EnsureRectTransform()
        {
            var rt = m_transform as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform();
            rt.m_gameObject = this;
            rt.CopyFrom(m_transform);
            m_transform.m_destroyed = true;
            m_components[0] = rt;
            m_transform = rt;
            return rt;
        }

        internal void RemoveComponent(Component c)
        {
            if (!m_components.Contains(c)) return;
            if (m_inScene) Player.Deactivate(c);
            Player.DestroyComponent(c);
            m_components.Remove(c);
            c.m_destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (var c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            // A placeholder adds and returns a missing concrete component, while Unity's
            // GetComponent gives null.
            if (m_placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (type == typeof(RectTransform)) return EnsureRectTransform();
                return AddComponent(type);
            }
            return null;
        }

        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = Descendants(includeInactive).SelectMany(g => g.m_components).FirstOrDefault(type.IsInstanceOfType);
            if (found == null && m_placeholder && (includeInactive || activeInHierarchy)) return GetComponent(type);
            return found;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.m_components).OfType<T>().ToArray(); }

        internal Component GetComponentInParent(Type type)
        {
            for (var t = m_transform; t != null; t = t.m_parent)
                foreach (var c in t.m_gameObject.m_components)
                    if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in m_transform.m_children.ToArray())
                foreach (var g in child.m_gameObject.Descendants(includeInactive))
                    yield return g;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in Player.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.m_transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!rooted || t.m_parent == null)) return go;
            }
            return null;
        }

        // ---- destroy ----
        internal void DestroyGameObject()
        {
            if (m_destroyed) return;
            foreach (var child in m_transform.m_children.ToArray()) child.m_gameObject.DestroyGameObject();
            if (m_inScene && m_notifiedActive)
            {
                m_notifiedActive = false;
                foreach (var c in m_components.ToArray()) Player.Deactivate(c);
            }
            foreach (var c in m_components.ToArray()) Player.DestroyComponent(c);
            if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
            m_transform.m_parent = null;
            foreach (var c in m_components) c.m_destroyed = true;
            m_destroyed = true;
            Player.Unregister(this);
        }
    }
}

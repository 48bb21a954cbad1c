// Stand-in for Unity's Object: name, instance id, Unity's "== null" for destroyed objects, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// For an Object, == null holds both for a null reference and for a destroyed object, and the
    /// bool conversion follows it. Instantiate copies a GameObject's hierarchy through Cloner,
    /// points references at the copies and then brings the clone into the scene for Awake/OnEnable.
    /// Destroy waits for the Player's schedule, while DestroyImmediate tears the object down at
    /// once.
    /// </summary>
    public class Object
    {
        static int s_nextId = 1;
        readonly int m_instanceId = s_nextId++;
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_destroyed;
            bool bNull = (object)b == null || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other)
        {
            if (other == null) return m_destroyed;
            var o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode() { return m_instanceId; }

        public override string ToString() { return m_name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// A copy of the object, its children and its components' serialized fields; references inside the copied hierarchy point at the copies.
        public static Object Instantiate(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = Cloner.CloneAsset(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.CloneHierarchy(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            if (srcGo.transform.parent != null)
            {
                clone.transform.position = srcGo.transform.position;
                clone.transform.rotation = srcGo.transform.rotation;
            }
            clone.EnterScene();
            return original is GameObject ? (Object)clone : map[original];
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Player.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyNow(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go != null) { go.DestroyGameObject(); return; }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                comp.gameObject.RemoveComponent(comp);
                return;
            }
            obj.m_destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            var root = go.m_transform;
            while (root.m_parent != null) root = root.m_parent;
            root.m_gameObject.m_dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        static Object FindObjectOfType(Type type)
        {
            foreach (var go in Player.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }
}

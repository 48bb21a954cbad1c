// Stand-in for Unity's serialization as Instantiate and prefab loading use it: copies serialized fields of a hierarchy, and fills placeholders' empty serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_engine = typeof(Object).Assembly;

        // Base classes whose fields are engine bookkeeping, never copied.
        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        /// Fields Unity serializes: public or [SerializeField], not static/const/readonly, not [NonSerialized].
        /// Stand-in types (this assembly) keep all their state, like the engine's own components do.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly == s_engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A list of lists or of arrays passes this check, though Unity serializes no array or
            // list placed directly inside another.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == s_engine) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        // ---- Instantiate ----
        internal static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneObjects(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            return root;
        }

        static GameObject CloneObjects(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, false, src.m_transform is RectTransform);
            go.m_activeSelf = src.m_activeSelf;
            go.m_placeholder = src.m_placeholder;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            var st = src.m_transform;
            var t = go.m_transform;
            map[st] = t;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            t.m_localPosition = st.m_localPosition;
            var srt = st as RectTransform;
            if (srt != null)
            {
                var rt = (RectTransform)t;
                rt.m_anchorMin = srt.m_anchorMin; rt.m_anchorMax = srt.m_anchorMax; rt.m_pivot = srt.m_pivot;
                rt.m_sizeDelta = srt.m_sizeDelta; rt.m_anchoredPosition = srt.m_anchoredPosition;
            }
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).enabled = b.enabled;
            }
            foreach (var child in src.m_transform.m_children)
            {
                var cc = CloneObjects(child.m_gameObject, map, pairs);
                cc.m_transform.m_parent = t;
                t.m_children.Add(cc.m_transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                if (src.GetType().Assembly != s_engine && !IsSerializableType(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var type = v.GetType();
            // Beyond depth 8 the source object itself is shared with the clone, whereas Unity
            // stops serializing nested classes past its depth limit.
            if (type.IsPrimitive || type.IsEnum || v is string || v is Delegate || depth > 8) return v;
            if (type.IsArray)
            {
                var arr = (Array)v;
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            var dict = v as IDictionary;
            if (dict != null && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            bool ownClass = type.Assembly == s_engine || (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && type.Assembly != typeof(object).Assembly);
            // Structs are copied as they are, so Object references inside them are not remapped to
            // the clones, and classes without [Serializable] are shared rather than copied; Unity
            // remaps references in serialized structs and leaves unserialized classes out.
            if (type.IsValueType || !ownClass) return v;
            object clone;
            // The clone takes the value's runtime type, so a derived instance stays derived,
            // whereas Unity serializes a plain [Serializable] field by its declared type and cuts
            // such an instance down to the base class.
            try { clone = Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    // Unlike SerializedFields, this loop keeps readonly fields and checks no field
                    // type, so readonly fields and dictionaries nested in a copied class are
                    // copied, though Unity serializes neither.
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly == s_engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        f.SetValue(clone, CopyValue(f.GetValue(v), map, depth + 1));
                }
            return clone;
        }

        internal static Object CloneAsset(Object original)
        {
            var so = original as ScriptableObject;
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<Object, Object>();
            if (so != null) CopyFields(original, copy, map);
            else
                for (var t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields))
                        if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(original), map, 0));
            return copy;
        }

        /// What Unity's deserializer gives a loaded asset: no null strings, arrays, lists or serializable class fields.
        internal static void FillDefaults(object target) { FillDefaults(target, 0); }

        static void FillDefaults(object target, int depth)
        {
            if (target == null || depth > 8) return;
            var list = target as IList;
            if (list != null)
            {
                foreach (var item in list) if (item != null && !(item is Object)) FillDefaults(item, depth + 1);
                return;
            }
            var type = target.GetType();
            if (type.IsPrimitive || type.IsEnum || target is string || type.Assembly == s_engine) return;
            foreach (var f in SerializedFields(type))
            {
                var ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft) || !IsSerializableType(ft)) continue;
                var v = f.GetValue(target);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsClass && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) v = Activator.CreateInstance(ft, true);
                    if (v == null) continue;
                    f.SetValue(target, v);
                }
                if (!ft.IsPrimitive && !ft.IsEnum && ft != typeof(string) && !ft.IsValueType) FillDefaults(v, depth + 1);
            }
        }

        // ---- placeholders ----
        [ThreadStatic] static List<Type> s_filling;

        /// Gives a component added to a placeholder what a written prefab would have given it: blank placeholders
        /// for its empty engine-object fields, empty arrays and lists, new instances of its serializable classes.
        internal static void FillPlaceholderFields(Component c)
        {
            if (s_filling == null) s_filling = new List<Type>();
            if (s_filling.Contains(c.GetType()) || s_filling.Count > 6) return;
            s_filling.Add(c.GetType());
            try { FillFields(c, c.m_gameObject, 0); }
            finally { s_filling.RemoveAt(s_filling.Count - 1); }
        }

        static void FillFields(object target, GameObject owner, int depth)
        {
            if (depth > 4) return;
            var type = target.GetType();
            foreach (var f in SerializedFields(type))
            {
                if (f.DeclaringType.Assembly == s_engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                // the inspector can't wire a [HideInInspector] field: a prefab holds it as the code sets it
                if (f.IsDefined(typeof(HideInInspector), true)) continue;
                // a Toggle has a group only where the code or a view file gives it one
                if (target is UI.Toggle && f.FieldType == typeof(UI.ToggleGroup)) continue;
                if (f.GetValue(target) != null || !IsSerializableType(f.FieldType)) continue;
                var value = Blank(f.FieldType, f.Name, owner, depth);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object Blank(Type t, string name, GameObject owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsAbstract || t.IsInterface) return null;
            if (t == typeof(GameObject)) return ChildPlaceholder(name, owner);
            if (typeof(Transform).IsAssignableFrom(t))
            {
                var child = ChildPlaceholder(name, owner);
                return t == typeof(Transform) ? child.m_transform : (object)child.EnsureRectTransform();
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (s_filling.Contains(t)) return null;
                return ChildPlaceholder(name, owner).AddComponent(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = ScriptableObject.CreateInstance(t);
                so.name = name;
                FillFields(so, owner, depth + 1);
                return so;
            }
            if (t == typeof(Object)) return GameObject.CreatePlaceholder(name, false);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var obj = Activator.CreateInstance(t);
                FillFields(obj, owner, depth + 1);
                return obj;
            }
            return null;
        }

        static GameObject ChildPlaceholder(string name, GameObject owner)
        {
            // a child of that name that the prefab's view file gives is the one the field is wired to
            var given = owner.m_transform.m_children.FirstOrDefault(c => c.name == name);
            if (given != null) return given.m_gameObject;
            var child = GameObject.CreatePlaceholder(name, false);
            child.m_transform.SetParent(owner.m_transform, false);
            if (owner.m_inScene) child.EnterScene();
            return child;
        }
    }
}

// Stand-in for Unity's Resources: loads <path>.json (a ScriptableObject's serialized fields), <path>.prefab.json (a prefab's object tree) or text files from the Resources folder beside the game; a missing prefab loads as a blank placeholder GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_textExtensions = { ".txt", ".json", ".xml", ".csv", ".bytes", ".html", ".yaml" };

        /// <summary>Not Unity API: the folder the assets are read from (default: Resources beside the game assembly).</summary>
        public static string RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Object cached;
            if (s_cache.TryGetValue(path, out cached) && cached != null)
            {
                if (systemTypeInstance.IsInstanceOfType(cached)) return cached;
                var go = cached as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            }
            var asset = LoadUncached(path, systemTypeInstance);
            if (asset != null)
            {
                var key = asset is Component ? ((Component)asset).gameObject : asset;
                s_cache[path] = key;
            }
            return asset;
        }

        static Object LoadUncached(string path, Type type)
        {
            string file = Path.Combine(RootPath, path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) { Debug.LogWarning("Resources.Load: no data file for " + path); return null; }
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = Path.GetFileName(path);
                JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), so, Settings);
                Cloner.FillDefaults(so);
                Player.CallScriptableMessage(so, "Awake");
                Player.CallScriptableMessage(so, "OnEnable");
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var ext = s_textExtensions.FirstOrDefault(e => File.Exists(file + e));
                if (ext != null) return new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) };
                if (type == typeof(TextAsset)) { Debug.LogWarning("Resources.Load: no text file for " + path); return null; }
            }
            string name = Path.GetFileName(path);
            // the sounds (art, missing) are asked for as Object under "Audio/": a blank clip stands in for each
            if (type == typeof(Object) && path.StartsWith("Audio/")) type = typeof(AudioClip);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // a prefab with a view file is built from it; any other prefab is not written: a blank placeholder stands in for one
                var go = File.Exists(file + ".prefab.json") ? LoadPrefab(file + ".prefab.json", name) : GameObject.CreatePlaceholder(name, false);
                if (type == typeof(Object) || type == typeof(GameObject)) return go;
                return type.IsAbstract ? null : go.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            // art is missing: a blank asset of the asked type
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in s_cache.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList()) s_cache.Remove(key);
        }

        internal static void ClearCache() { s_cache.Clear(); }

        // ---- prefab view files: an object tree {name, active, layer, position (local x,y,z), components: [{type, fields}], children: [...]} ----
        // Every object of the tree stays a placeholder, so what the file leaves out is made blank as for a missing prefab.
        // A field holding an engine object is given as the path of an object of the same tree (below the root; "." is the root), else as a Resources path.
        sealed class PrefabNode
        {
            public string name = "";
            public bool active = true;
            public string layer;
            public float[] position;
            public List<PrefabComponent> components = new List<PrefabComponent>();
            public List<PrefabNode> children = new List<PrefabNode>();
        }

        sealed class PrefabComponent
        {
            public string type;
            public JObject fields;
        }

        static GameObject LoadPrefab(string file, string name)
        {
            var built = new List<KeyValuePair<Component, JObject>>();
            var root = BuildNode(JsonConvert.DeserializeObject<PrefabNode>(File.ReadAllText(file)), null, built);
            root.name = name;
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = Settings.ContractResolver,
                Converters = { new AssetPathConverter(root) },
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            });
            foreach (var p in built)
                if (p.Value != null) using (var reader = p.Value.CreateReader()) serializer.Populate(reader, p.Key);
            foreach (var p in built) Cloner.FillPlaceholderFields(p.Key);
            return root;
        }

        static GameObject BuildNode(PrefabNode node, Transform parent, List<KeyValuePair<Component, JObject>> built)
        {
            var go = GameObject.CreatePlaceholder(node.name, false);
            go.m_activeSelf = node.active;
            if (node.layer != null) go.layer = LayerMask.NameToLayer(node.layer);
            if (parent != null) go.m_transform.SetParent(parent, false);
            if (node.position != null) go.m_transform.localPosition = new Vector3(node.position[0], node.position[1], node.position[2]);
            foreach (var c in node.components)
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.type, false)).FirstOrDefault(t => t != null);
                if (type == null) throw new JsonSerializationException("Unknown component type " + c.type + " in prefab " + node.name);
                // its fields are filled from the file first, the ones it leaves out then get placeholders
                go.m_placeholder = false;
                built.Add(new KeyValuePair<Component, JObject>(go.AddComponent(type), c.fields));
                go.m_placeholder = true;
            }
            foreach (var child in node.children) BuildNode(child, go.m_transform, built);
            return go;
        }

        static GameObject FindInTree(GameObject root, string path)
        {
            var t = root.m_transform;
            foreach (var part in path.Split('/'))
                if ((t = t.m_children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t.m_gameObject;
        }

        // ---- JSON: serialized fields by name; an engine-object field is given as its Resources path ----
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            Converters = { new AssetPathConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (objectType.Assembly == typeof(Object).Assembly) return base.GetSerializableMembers(objectType);
                return Cloner.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo) { p.Readable = true; p.Writable = true; }
                return p;
            }
        }

        sealed class AssetPathConverter : JsonConverter
        {
            readonly GameObject m_tree;

            public AssetPathConverter(GameObject tree = null) { m_tree = tree; }

            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType != JsonToken.String) throw new JsonSerializationException("An engine object field is given as a Resources path string, at " + reader.Path);
                var path = (string)reader.Value;
                if (path.Length == 0) return null;
                var go = m_tree == null ? null : path == "." ? m_tree : FindInTree(m_tree, path);
                if (go == null) return Load(path, objectType);
                if (objectType == typeof(GameObject) || objectType == typeof(Object)) return go;
                return go.GetComponent(objectType);
            }

            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
        }
    }
}

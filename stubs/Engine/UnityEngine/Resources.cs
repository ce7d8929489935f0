// Stand-in for the Unity engine: Resources.Load of prefabs. A prefab is src/Resources/<name>.prefab,
// a plain JSON tree of objects, components and field values; a field that points at another object
// of the prefab gives its path ("" is the root, "Body/Head" a child), and a field of an asset type
// (mesh, material, clip, sprite) gets a blank placeholder of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static bool building;
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly JsonSerializer json = JsonSerializer.Create(FieldsJson.Settings);

        /// <summary>The template is built once, outside the scene; Instantiate clones it.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!templates.TryGetValue(path, out var template))
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".prefab");
                if (!File.Exists(file)) return null;
                building = true;
                try
                {
                    var fields = new List<(Component, JObject)>();
                    template = Build(JObject.Parse(File.ReadAllText(file)), null, fields);
                    foreach (var (c, values) in fields) Assign(c, values, template);
                }
                finally { building = false; }
                templates[path] = template;
            }
            // The template is a GameObject, so asking for a component type gives null here, while
            // Unity's Resources.Load returns that component from the prefab root.
            return template as T;
        }

        static GameObject Build(JObject node, Transform parent, List<(Component, JObject)> fields)
        {
            var go = new GameObject((string)node["name"]) { tag = (string)node["tag"] ?? "Untagged", layer = (int?)node["layer"] ?? 0 };
            go.transform.SetParentRaw(parent);
            if (node["position"] != null) go.transform.localPosition = node["position"].ToObject<Vector3>(json);
            if (node["rotation"] != null) go.transform.localEulerAngles = node["rotation"].ToObject<Vector3>(json);
            if (node["active"] != null && !(bool)node["active"]) go.SetActive(false);
            foreach (var prop in ((JObject)node["components"] ?? new JObject()).Properties())
                fields.Add((go.AddComponent(FindType(prop.Name)), (JObject)prop.Value));
            foreach (JObject child in (JArray)node["children"] ?? new JArray()) Build(child, go.transform, fields);
            return go;
        }

        internal static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null)
            ?? throw new TypeLoadException("No component type " + name);

        static void Assign(Component c, JObject values, GameObject root)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var prop in values.Properties())
            {
                FieldInfo field = null;
                for (var t = c.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(prop.Name, flags | BindingFlags.DeclaredOnly);
                var property = field == null ? c.GetType().GetProperty(prop.Name, flags) : null;
                var type = field?.FieldType ?? property?.PropertyType ?? throw new MissingMemberException(c.GetType().Name, prop.Name);
                object value = Convert(prop.Value, type, root);
                if (field != null) field.SetValue(c, value); else property.SetValue(c, value);
            }
        }

        static object Convert(JToken token, Type type, GameObject root)
        {
            if (typeof(Object).IsAssignableFrom(type) && token.Type == JTokenType.String)
            {
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    var target = Find(root, (string)token) ?? throw new ArgumentException("No object at " + token);
                    return type == typeof(GameObject) ? (object)target : target.GetComponent(type);
                }
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = (string)token;
                return asset;
            }
            return token.ToObject(type, json);
        }

        static GameObject Find(GameObject root, string path)
        {
            var t = root.transform;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                if ((t = t.children.FirstOrDefault(ch => ch.name == part)) == null) return null;
            return t.gameObject;
        }
    }
}

// Stand-in for UnityEngine.Resources and the asset types TextAsset, Texture2D, Sprite, AudioClip (Unity engine): assets read from 002_Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    /// <summary>A blank texture: size only.</summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; private set; }
        public int height { get; private set; }
    }

    /// <summary>A blank sprite: its texture, rect and pivot.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
        }
    }

    /// <summary>A silent clip: name and length only.</summary>
    public class AudioClip : Object
    {
        /// <summary>
        /// A clip from Resources.Load keeps length 0 here. Unity gives the clip's real duration in
        /// seconds.
        /// </summary>
        public float length { get; internal set; }
    }

    /// <summary>Load(path) reads 002_Assets/Resources/&lt;path&gt;.*: text files as TextAsset, .json as a ScriptableObject filled by JsonUtility's rules
    /// (an asset field holds the Resources path of that asset), X.prefab.json as a prefab {"name", "components":[type names]};
    /// sprites, textures and audio clips are blank placeholders named after the path. Each asset loads once.</summary>
    public static class Resources
    {
        static readonly string[] _textExtensions = { ".txt", ".csv", ".bytes", ".json", ".xml", ".html", ".md", ".yaml" };
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        static string Folder { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            // Any path gives a placeholder, even one with no file behind it. Unity's Load returns
            // null for a missing asset.
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(AudioClip)) return Cached(path, type.Name, () => Placeholder(path, type));
            string file = FindFile(path, typeof(TextAsset).IsAssignableFrom(type) ? _textExtensions : null);
            if (file == null) return null;
            Object asset;
            if (file.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase)) asset = Cached(path, "prefab", () => LoadPrefab(file));
            else if (file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && !typeof(TextAsset).IsAssignableFrom(type)) asset = Cached(path, "asset", () => LoadScriptable(path, file, type));
            else if (_textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant())) asset = Cached(path, "text", () => new TextAsset(File.ReadAllBytes(file)));
            else return null;
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Folder, path);
            if (!Directory.Exists(dir)) return Array.Empty<Object>();
            return Directory.GetFiles(dir).Select(f => Path.GetFileName(f).Split('.')[0]).Distinct().OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => Load(path.TrimEnd('/') + "/" + n, type)).Where(o => o != null).ToArray();
        }

        internal static void UnloadAll() { _loaded.Clear(); }

        static Object Cached(string path, string kind, Func<Object> load)
        {
            string key = path + "|" + kind;
            if (_loaded.TryGetValue(key, out Object found) && found != null) return found;
            Object asset = load();
            if (asset != null && !(asset is GameObject)) asset.name = Path.GetFileName(path);
            if (asset != null) asset.resourcePath = path;
            return _loaded[key] = asset;
        }

        static string FindFile(string path, string[] extensions)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).Where(f => Path.GetFileName(f).StartsWith(name + ".", StringComparison.OrdinalIgnoreCase))
                .Where(f => extensions == null || extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase) ? 0 : 1).FirstOrDefault();
        }

        static Object Placeholder(string path, Type type)
        {
            // Placeholders are 100 by 100 pixels. A sprite gets 100 pixels per unit and a centered
            // pivot, so it spans 100 / 100 = 1 world unit each way.
            Texture2D texture = new Texture2D(100, 100) { name = Path.GetFileName(path) };
            if (type == typeof(Texture2D)) return texture;
            if (type == typeof(Sprite)) return Sprite.Create(texture, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            return new AudioClip();
        }

        /// <summary>The JSON's fields fill a new instance of the requested type (or of the type named by "$type" when that is not concrete).</summary>
        static Object LoadScriptable(string path, string file, Type type)
        {
            string json = File.ReadAllText(file);
            if (type.IsAbstract || type == typeof(ScriptableObject) || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                    type = doc.RootElement.TryGetProperty("$type", out JsonElement t) ? FindType(t.GetString()) : null;
                if (type == null) { Debug.LogError("Resources: '" + path + "' names no concrete ScriptableObject type."); return null; }
            }
            ScriptableObject asset = ScriptableObject.Create(type, false);
            asset.name = Path.GetFileName(path);
            asset.resourcePath = path;
            _loaded[path + "|asset"] = asset;
            JsonUtility.FromJsonOverwrite(json, asset);
            SerializedFields.FillDefaults(asset);
            Lifecycle.Call(asset, "Awake");
            Lifecycle.Call(asset, "OnEnable");
            return asset;
        }

        static Object LoadPrefab(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true });
            JsonElement root = doc.RootElement;
            GameObject.creatingAsset = true;
            try
            {
                GameObject prefab = new GameObject(root.TryGetProperty("name", out JsonElement n) ? n.GetString() : Path.GetFileName(file).Split('.')[0]);
                List<(Component, int)> pending = new List<(Component, int)>();
                if (root.TryGetProperty("components", out JsonElement list))
                    foreach (JsonElement typeName in list.EnumerateArray())
                    {
                        Type type = FindType(typeName.GetString());
                        if (type == null) Debug.LogError("Prefab " + file + ": no component type " + typeName.GetString());
                        else pending.Add((prefab.AddComponent(type), 0));
                    }
                for (int i = 0; i < pending.Count; i++)
                    if (pending[i].Item2 < 4)
                        foreach (Component c in SerializedFields.FillReferences(pending[i].Item1)) pending.Add((c, pending[i].Item2 + 1));
                return prefab;
            }
            finally { GameObject.creatingAsset = false; }
        }

        /// <summary>In the loaded assemblies, else in those they reference (loaded then).</summary>
        internal static Type FindType(string fullName)
        {
            Type found = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            HashSet<string> seen = new HashSet<string>();
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (found == null && queue.Count > 0)
                foreach (AssemblyName name in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (!seen.Add(name.FullName)) continue;
                    Assembly assembly;
                    try { assembly = Assembly.Load(name); }
                    catch (IOException) { continue; }
                    if ((found = assembly.GetType(fullName)) != null) break;
                    queue.Enqueue(assembly);
                }
            return found;
        }
    }
}
